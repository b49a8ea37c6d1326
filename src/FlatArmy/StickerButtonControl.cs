namespace DalriVex.FlatArmy
{
    /// <summary>
    /// The model keys that turn a stick on and show it.
    /// </summary>
    public static class StickerButtonControl
    {
        public static string GetEnabledDataname(StickerType type)
        {
            return string.Format("sticker_{0}_enabled", type.ToString().ToLower());
        }

        public static string GetVisibleDataname(StickerType type)
        {
            return string.Format("sticker_{0}_visible", type.ToString().ToLower());
        }
    }
}
