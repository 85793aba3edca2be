/*
 * Contract for checking and saving login credentials.
 */
namespace MiroNex.Settings
{
	public interface IAuthProvider
	{
		bool IsUserExists(string userName, string pass, string debugInfo);

		void SaveAuthInfo(string userName, string pass);
	}

}
