/*
 * The members have no explicit values, so Desktop is 0 and Server is 4.
 */
namespace MiroNex.WebJson
{
	public enum ClientType
	{
		Desktop,
		Web,
		Mobile,
		Unknown ,
		Server
	}
}
