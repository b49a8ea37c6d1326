/*
 * Registers Photon serializers for Unity vectors and quaternions, item, squad and private-message
 * types, each under its own one-byte type code. Most write fields with a BinaryWriter over a
 * MemoryStream, and the matching reader must read the same fields in the same order. Nested
 * objects, such as squad players inside squad info inside an invite message, travel as a
 * length-prefixed block made by the inner serializer. Deserializers check these lengths with
 * FitsRemaining before reading. Item deserializers resolve ids against the StuffManager catalogs
 * and return null for unknown ids.
 */
using UnityEngine;
using System.IO;
using UniLinq;
using ExitGames.Client.Photon;

namespace DalriVex.FlatArmy
{
	/// <summary>
	/// Container for custom serialization methods and type registration.
	/// </summary>
	public static class CustomTypes
	{
		/// <summary>
		/// Register the custom types.
		/// </summary>
		public static void Register()
		{
			// Type codes are case-sensitive ('W' for Vector2, 'w' for WeaponItem). Every client
			// must register the same code for each type.
			PhotonPeer.RegisterType(typeof(Vector2), (byte) 'W', SerializeVector2, DeserializeVector2);
			PhotonPeer.RegisterType(typeof(Vector3), (byte) 'V', SerializeVector3, DeserializeVector3);
			PhotonPeer.RegisterType(typeof(Quaternion),(byte) 'Q', SerializeQuaternion, DeserializeQuaternion);
			PhotonPeer.RegisterType(typeof(ArmorItem),(byte) 'A', SerializeArmorItem, DeserializeArmorItem);
			PhotonPeer.RegisterType(typeof(WeaponItem),(byte) 'w', SerializeWeaponItem, DeserializeWeaponItem);
			PhotonPeer.RegisterType(typeof(SquadPlayerInfo), (byte) 'S', SerializeSquadPlayer, DeserializeSquadPlayer);
			PhotonPeer.RegisterType(typeof(SquadGameInfo), (byte)'g', SerializeSquadInfo, DeserializeSquadInfo);
			PhotonPeer.RegisterType(typeof(PrivateMessage), (byte)'p', SerializePrivate, DeserializePrivate);
		}

			static byte[] SerializePrivate(object customobject)
			{
				PrivateMessage newP = customobject as PrivateMessage;

				using (var m = new MemoryStream())
				{
					using (var writer = new BinaryWriter(m))
					{
						// The message type goes first as an int32. Only InviteToSquad and Text add
						// a payload, so other types serialize to those 4 bytes alone.
						writer.Write((int)newP.Type);
						byte[] bytes = new byte[]{};
						switch(newP.Type)
						{
						case PrivateMessage.TypeEnum.InviteToSquad:
							// The nested squad blob is length-prefixed so DeserializePrivate can
							// read exactly that many bytes.
							bytes = SerializeSquadInfo(newP.Message);
							writer.Write(bytes.Length);
							writer.Write(bytes);
							break;
						case PrivateMessage.TypeEnum.Text:
							// BinaryWriter.Write(string) adds its own length prefix, which
							// ReadString in DeserializePrivate consumes.
							writer.Write((string)newP.Message);
							break;
						}

						
						return m.ToArray ();
					}
				}
			}

			/// <summary>
			/// Layout: MapKey, Master and ChannelName as length-prefixed strings, then GameType and
			/// player count as int32s, then each player as an int32 length followed by that
			/// player's bytes.
			/// </summary>
			static byte[] SerializeSquadInfo(object customobject)
			{
				SquadGameInfo newP = customobject as SquadGameInfo;
				
				using (var m = new MemoryStream())
				{
					using (var writer = new BinaryWriter(m))
					{
						writer.Write(newP.MapKey);
						writer.Write(newP.Master);
						writer.Write(newP.ChannelName);
						writer.Write((int)newP.GameType);
						writer.Write(newP.Players.Count);
						for(int i = 0; i < newP.Players.Count; i++)
						{
							byte[] bytes = SerializeSquadPlayer(newP.Players[i]);
							writer.Write(bytes.Length);
							writer.Write(bytes);
						}

						return m.ToArray ();
					}
				}
			}

			/// <summary>
			/// Layout: Nickname as a length-prefixed string, then Status, Team and Level as int32s.
			/// </summary>
			static byte[] SerializeSquadPlayer(object customobject)
			{
				SquadPlayerInfo newP = customobject as SquadPlayerInfo;
				
				using (var m = new MemoryStream())
				{
					using (var writer = new BinaryWriter(m))
					{
						writer.Write(newP.Nickname);
						writer.Write((int)newP.Status);
						writer.Write(newP.Team);		
						writer.Write(newP.Level);					
						return m.ToArray ();
					}
				}
			}

			static byte[] SerializeArmorItem(object customobject)
			{
				ArmorItem newP = customobject as ArmorItem;
				
				using (var m = new MemoryStream())
				{
					using (var writer = new BinaryWriter(m))
					{
						// Layout is 8 bytes: byte Level, float Modifier, ushort StuffId, byte
						// Upgrades. Level and Upgrades must fit 0–255 and StuffId 0–65535, because
						// the casts keep only the low bits.
						writer.Write((byte)newP.Level);
						writer.Write((float)newP.Modifier);
						writer.Write((ushort)newP.StuffArmor.StuffId);
						writer.Write((byte)newP.Upgrades);
						
						return m.ToArray ();
					}
				}
			}
			
			static object DeserializeArmorItem(byte[] bytes)
			{
				using (var m = new MemoryStream(bytes))
				{
					using (var reader = new BinaryReader(m))
					{
						int Level = reader.ReadByte();
						float Modifier = reader.ReadSingle();
						int StuffId = reader.ReadUInt16();
						int upgrades = reader.ReadByte();
						
						// An id missing from the armor catalog makes the whole item deserialize to
						// null, with a logged error.
						StuffArmor stuff = StuffManager.Instance.Armors.FirstOrDefault(a=>a.StuffId == StuffId);
						if(stuff == null) 
						{
							Debug.LogError("Can't find armor with id " + StuffId);
							return null;
						}
						return new ArmorItem(stuff.StuffId, Level, Modifier, upgrades);
					}
				}
			}
			
			static byte[] SerializeWeaponItem(object customobject)
			{
				WeaponItem newP = customobject as WeaponItem;
				
				using (var m = new MemoryStream())
				{
					using (var writer = new BinaryWriter(m))
					{
						// Layout is 18 bytes: byte Level, three floats, an int32 StuffId (not a
						// ushort as for armor), then byte Upgrades.
						writer.Write((byte)newP.Level);
						writer.Write((float)newP.AccuracyModifier);
						writer.Write((float)newP.RateOfFireModifier);
						writer.Write((float)newP.DpsModifier);
						writer.Write(newP.StuffId);
						writer.Write((byte)newP.Upgrades);
						
						return m.ToArray ();
					}
				}
			}
			
			static object DeserializePrivate(byte[] bytes)
			{
				using (var m = new MemoryStream(bytes))
				{
					using (var reader = new BinaryReader(m))
					{
						PrivateMessage newP = new PrivateMessage();
						newP.Type = (PrivateMessage.TypeEnum)reader.ReadInt32();

						switch(newP.Type)
						{
						case PrivateMessage.TypeEnum.InviteToSquad:
							int cnt = reader.ReadInt32();
							// A length that is negative or larger than the bytes left rejects the
							// whole message; for example, cnt 20 with 10 bytes left returns null.
							if(!FitsRemaining(m, cnt))
							{
								Debug.LogError("Invalid squad info length " + cnt);
								return null;
							}
							newP.Message = DeserializeSquadInfo(reader.ReadBytes(cnt));
							break;
						case PrivateMessage.TypeEnum.Text:
							newP.Message = reader.ReadString();
							break;
						}
						
						return newP;
					}
				}
			}
			
			static object DeserializeSquadInfo(byte[] bytes)
			{
				using (var m = new MemoryStream(bytes))
				{
					using (var reader = new BinaryReader(m))
					{
						SquadGameInfo newP = new SquadGameInfo();
						newP.MapKey = reader.ReadString();
						newP.Master = reader.ReadString();
						newP.ChannelName = reader.ReadString();
						newP.GameType = (GameRoom.GameTypeEnum)reader.ReadInt32();
						int cnt = reader.ReadInt32();
						// Each player entry needs at least its 4-byte length prefix, so 12
						// remaining bytes allow at most 3 players.
						if(cnt < 0 || cnt > (m.Length - m.Position) / sizeof(int))
						{
							Debug.LogError("Invalid squad player count " + cnt);
							return null;
						}
						for(int i = 0; i < cnt; i++)
						{
							int lnth = reader.ReadInt32();
							if(!FitsRemaining(m, lnth))
							{
								Debug.LogError("Invalid squad player length " + lnth);
								return null;
							}
							newP.Players.Add((SquadPlayerInfo)DeserializeSquadPlayer(reader.ReadBytes(lnth)));
						}
						
						return newP;
					}
				}
			}

			/// <summary>
			/// True when count is non-negative and no larger than the bytes after the stream's
			/// current position.
			/// </summary>
			private static bool FitsRemaining(MemoryStream m, int count)
			{
				return count >= 0 && count <= m.Length - m.Position;
			}
			
			static object DeserializeSquadPlayer(byte[] bytes)
			{
				using (var m = new MemoryStream(bytes))
				{
					using (var reader = new BinaryReader(m))
					{
						SquadPlayerInfo newP = new SquadPlayerInfo();
						newP.Nickname = reader.ReadString();
						newP.Status = (SquadPlayerStatusEnum)reader.ReadInt32();
						newP.Team = reader.ReadInt32();
						newP.Level = reader.ReadInt32();
						
						return newP;
					}
				}
			}
			
			static object DeserializeWeaponItem(byte[] bytes)
			{
				using (var m = new MemoryStream(bytes))
				{
					using (var reader = new BinaryReader(m))
					{
						int Level = reader.ReadByte();
						float AccuracyModifier = reader.ReadSingle();
						float RateOfFireModifier = reader.ReadSingle();
						float DpsModifier = reader.ReadSingle();
						int StuffId = reader.ReadInt32();
						int upgrades = reader.ReadByte();
						
						StuffWeapon stuff = StuffManager.Instance.Weapons.FirstOrDefault(a=>a.StuffId == StuffId);
						if(stuff == null) 
						{
							Debug.LogError("Can't find weapon with id " + StuffId);
							return null;
						}
						return new WeaponItem(StuffId, Level, AccuracyModifier, RateOfFireModifier, DpsModifier, upgrades);
					}
				}
			}

			/// <summary>
			/// Vector3 travels as 12 bytes (x, y, z floats); Vector2 below uses 8 bytes (x, y).
			/// </summary>
			private static byte[] SerializeVector3(object customobject)
			{
				Vector3 vo = (Vector3)customobject;
				
				using (var m = new MemoryStream())
				{
					using (var writer = new BinaryWriter(m))
					{
						writer.Write(vo.x);
						writer.Write(vo.y);
						writer.Write(vo.z);
						
						return m.ToArray ();
					}
				}
			}
			
			private static object DeserializeVector3(byte[] bytes)
			{
				Vector3 vo = new Vector3();
				using (var m = new MemoryStream(bytes))
				{
					using (var reader = new BinaryReader(m))
					{
						vo.x = reader.ReadSingle();
						vo.y = reader.ReadSingle();
						vo.z = reader.ReadSingle();
					}
				}
				
				return vo;
			}
			
			private static byte[] SerializeVector2(object customobject)
			{
				Vector2 vo = (Vector2)customobject;
				
				using (var m = new MemoryStream())
				{
					using (var writer = new BinaryWriter(m))
					{
						writer.Write(vo.x);
						writer.Write(vo.y);
						
						return m.ToArray ();
					}
				}
			}
			
			private static object DeserializeVector2(byte[] bytes)
			{
				Vector2 vo = new Vector2();
				using (var m = new MemoryStream(bytes))
				{
					using (var reader = new BinaryReader(m))
					{
						vo.x = reader.ReadSingle();
						vo.y = reader.ReadSingle();
					}
				}
				
				return vo;
			}

		/// <summary>
		/// Writes 16 bytes in w, x, y, z order with BitConverter, so the bytes follow the machine's
		/// byte order rather than BinaryWriter's fixed little-endian order.
		/// </summary>
		public static byte[] SerializeQuaternion(object obj)
		{
			Quaternion o = (Quaternion)obj;
			byte[] ret;
			using (MemoryStream ms = new MemoryStream(4*3))
			{
				ms.Write(System.BitConverter.GetBytes(o.w), 0, 4);
				ms.Write(System.BitConverter.GetBytes(o.x), 0, 4);
				ms.Write(System.BitConverter.GetBytes(o.y), 0, 4);
				ms.Write(System.BitConverter.GetBytes(o.z), 0, 4);
				ret = ms.ToArray();
			}
			return ret;
		}

		/// <summary>
		/// Reads w, x, y, z at offsets 0, 4, 8 and 12, matching SerializeQuaternion; the input
		/// needs at least 16 bytes.
		/// </summary>
		public static object DeserializeQuaternion(byte[] bytes)
		{
			Quaternion result = new Quaternion();
			result.w = System.BitConverter.ToSingle(bytes, 0);
			result.x = System.BitConverter.ToSingle(bytes, 4);
			result.y = System.BitConverter.ToSingle(bytes, 8);
			result.z = System.BitConverter.ToSingle(bytes, 12);
			return result;
		}
	}
}
