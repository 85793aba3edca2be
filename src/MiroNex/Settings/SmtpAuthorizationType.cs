/*
 * SMTP authorization choices with the explicit numbers 0, 1 and 2.
 */
namespace MiroNex.Settings
{
	public enum SmtpAuthorizationType
	{
		Google	= 0,
		Yandex	= 1,
		Other	= 2
	}
}
