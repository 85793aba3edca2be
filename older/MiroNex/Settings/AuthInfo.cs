/*
 * Immutable pair of user name and password hash, the record that AuthProvider stores and checks
 * logins against.
 */
namespace MiroNex.Settings
{
    class AuthInfo
    {
        public AuthInfo(string userName, string passHash)
        {
            UserName = userName;
            PassHash = passHash;
        }
        
        public string UserName { get; }
        public string PassHash { get; }

        public static AuthInfo Empty => new AuthInfo(string.Empty, string.Empty);
    }
}
