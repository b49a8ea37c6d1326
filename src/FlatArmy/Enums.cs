namespace DalriVex.FlatArmy
{
    /// <summary>
    /// Lowest first: code compares rarities by their order.
    /// </summary>
    public enum Rarity
    {
        Common,
        Uncommon,
        Rare
    }

    public enum WeaponSlotEnum
    {
        Melee,
        Primary,
        Grenade,
        ExplosiveBelt
    }

    /// <summary>
    /// Unity layer indices.
    /// </summary>
    public enum LayerEnum
    {
        Player = 8,
        Interactive = 9
    }

    public enum StickerType
    {
        Moving,
        Shooting
    }

    public enum StickerTypeEnum
    {
        Static = 0,
        DynamicFloating = 1
    }
}
