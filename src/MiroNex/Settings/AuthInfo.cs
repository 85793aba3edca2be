/*
 * An immutable pair of user name and password hash; Empty builds a new instance with empty
 * strings.
 */
namespace MiroNex.Settings;

class AuthInfo
{
    public string UserName { get; }
    public string PassHash { get; }

    public static AuthInfo Empty => new(string.Empty, string.Empty);

    public AuthInfo(string userName, string passHash)
    {
        UserName = userName;
        PassHash = passHash;
    }
}
