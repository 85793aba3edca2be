/*
 * Kinds of SMTP authorization: Google, Yandex, or any other server; Google is the default value.
 */
namespace Services.Common.Notifications.Email
{
    public enum SmtpAuthorizationType
    {
        Google,
        Yandex,
        Other
    }
}
