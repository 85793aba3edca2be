/*
 * Problem record prepared for a browser: id, ordering index, localized text, a ready-made local
 * time string beside the UTC time, and the server it concerns. Values are set only through the
 * constructor.
 */
using System;

namespace MiroNex.WebJson
{
    [Serializable]
    [GardalorSerializable]
    public class BrowserProblems
    {
        public BrowserProblems(Guid id, string localizedMessage,string localTime, string serverNameAndAddress, long index, DateTime timeUtc)
        {
            Id = id;
            LocalizedMessage = localizedMessage;
            LocalTime = localTime;
            ServerNameAndAddress = serverNameAndAddress;
            Index = index;
            TimeUtc = timeUtc;
        }

        public long Index { get; private set; }
        public Guid Id { get; private set; }

        public string LocalizedMessage { get; private set; }
        public string LocalTime { get; private set; }
        public DateTime TimeUtc { get; private set; }

        public string ServerNameAndAddress { get; private set; }
    }
}
