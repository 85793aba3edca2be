/*
 * Generic envelope that pairs any payload with a login and password, so one serialized object
 * carries both the credentials and the data.
 */
using System;

namespace MiroNex.WebJson
{
    [Serializable]
    [GardalorSerializable]
    public class SerializedDataWithAuth<T>
    {
        public SerializedDataWithAuth(string login,string password, T data)
        {
            Login = login;
            Password = password;
            Data = data;
        }

        public string Login { get; private set; }
        public string Password { get; private set; }
        public T Data { get; private set; }
    }
}
