// Stand-in for the Photon client library's core types: Hashtable, the custom type registry that
// payloads use on the wire, and the protocol enums.
using System;
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol
    {
        Udp = 0,
        Tcp = 1
    }

    public enum DebugLevel : byte
    {
        OFF = 0,
        ERROR = 1,
        WARNING = 2,
        INFO = 3,
        ALL = 5
    }

    /// <summary>
    /// A missing key reads as null, as in Photon.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }
    }

    public delegate byte[] SerializeMethod(object customObject);

    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    public class PhotonPeer
    {
        private static readonly Dictionary<Type, Tuple<byte, SerializeMethod>> writers = new Dictionary<Type, Tuple<byte, SerializeMethod>>();
        private static readonly Dictionary<byte, DeserializeMethod> readers = new Dictionary<byte, DeserializeMethod>();

        /// <summary>
        /// A code or type can be registered once; a second registration is refused.
        /// </summary>
        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            if (writers.ContainsKey(customType) || readers.ContainsKey(code))
            {
                return false;
            }
            writers[customType] = Tuple.Create(code, serializeMethod);
            readers[code] = constructor;
            return true;
        }

        /// <summary>
        /// What the other side receives of a value sent over the wire: plain values as they are,
        /// arrays and tables item by item, a registered type written and read back through its
        /// two methods; any other type cannot be sent.
        /// </summary>
        public static object CrossWire(object value)
        {
            if (value == null || value is string || value.GetType().IsPrimitive)
            {
                return value;
            }
            Tuple<byte, SerializeMethod> writer;
            if (writers.TryGetValue(value.GetType(), out writer))
            {
                return readers[writer.Item1](writer.Item2(value));
            }
            if (value is Array)
            {
                var source = (Array)value;
                var copy = Array.CreateInstance(value.GetType().GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(CrossWire(source.GetValue(i)), i);
                }
                return copy;
            }
            if (value is IDictionary)
            {
                var table = new Hashtable();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    table[CrossWire(entry.Key)] = CrossWire(entry.Value);
                }
                return table;
            }
            throw new ArgumentException("Cannot serialize type " + value.GetType());
        }
    }
}
