using Prime31;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// The account's login to the web server, kept in prefs.
    /// </summary>
    public class CredentialsInfo
    {
        public string Uid { get; set; }

        public string Pwd { get; set; }

        public static CredentialsInfo LoadLocal()
        {
            return new CredentialsInfo
            {
                Uid = P31Prefs.getString("uid", string.Empty),
                Pwd = P31Prefs.getString("pwd", string.Empty)
            };
        }
    }
}
