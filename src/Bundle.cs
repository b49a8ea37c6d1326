/*
 * Fixed identity of the build: its bundle identifier, its version string and its Android build
 * number.
 */
namespace DalriVex
{
    /// <summary>
    /// The build's identity.
    /// </summary>
    public static class Bundle
    {
        public const string identifier = "com.example.shooter";
        public const string version = "1.0.0";
        public const int buildNuimberAndroid = 1;
    }
}
