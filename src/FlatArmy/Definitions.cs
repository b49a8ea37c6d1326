/*
 * Gathers the small enums and the DResponse callback type shared across the FlatArmy code. Several
 * of the enums are byte-backed with fixed numeric values.
 */
using System;


namespace DalriVex.FlatArmy {

    public enum ArmorSlotEnum : byte
    {
        Headgear = 0,
        Body = 1,
        Legs = 2
    }

    public enum BodyPartEnum : byte
    {
        Unknown = 0,
        Head = 1,
        Body = 2,
        Legs = 3,
    }

    public enum CombatModeEnum
    {
        Online,
        Offline,
        Friends,
    }

    public enum DamageTypeEnum : byte
    {
        Melee = 0,
        Rifle = 1,
        Shotgun = 2,
        Sniper = 3,
        Launcher = 4,

        /// <summary>
        /// Non-weapon damage sources sit at the top of the byte range, well apart from the 0 to 4
        /// weapon values.
        /// </summary>
        Accident = 253,
        HandGrenade = 254,
        Unknown = 255
    }

    [Flags]
    public enum BodyEffectEnum
    {
        None = 0,
        Berserk = 1,
        Regen = 2,
        /// <summary>
        /// Godlike's value 3 equals Berserk | Regen, so a HasFlag or mask test for either of those
        /// flags also matches Godlike.
        /// </summary>
        Godlike = 3,
        Invulnerable = 4
    }

    public enum GuideDirectionEnum
    {
        None,
        Forward,
        ForwardUp,
        Down,
        Melee
    }

    public delegate void DResponse(int status, System.Xml.XmlNode data);

    public enum ChatUserStatusEnum
    {
        Offline,
        Invisible, 
        Online, 
        InSquad, 
        InGame,
    }

    public enum ConnectionQualityEnum {
        None,
        BadConnection,
        NormalConnection,
        GoodConnection
    }
}
