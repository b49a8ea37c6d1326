namespace DalriVex
{
    /// <summary>
    /// The build's identity.
    /// </summary>
    public static class Bundle
    {
        public const string identifier = "com.example.shooter";
    }
}
