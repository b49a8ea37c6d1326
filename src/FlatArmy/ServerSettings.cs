using System;
using System.Collections.Generic;

namespace DalriVex.FlatArmy
{
    public static class ServerSettings
    {
        /// <summary>
        /// Drawn once at start, so protected values mask and unmask with one key for the run.
        /// </summary>
        public static readonly int secretKey = new Random().Next(1, int.MaxValue);

        public static readonly Dictionary<Rarity, float> RarityMultiplier = new Dictionary<Rarity, float>
        {
            { Rarity.Common, 0f },
            { Rarity.Uncommon, 0.25f },
            { Rarity.Rare, 0.5f }
        };

        public static float UpgradeMultiplier = 0.1f;

        public static TimeSpan FreeChestInterval = TimeSpan.FromHours(4);
    }
}
