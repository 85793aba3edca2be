/*
 * Carries five nullable archive-failure flags reported for a server. IsAny folds them into a
 * single yes or no.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace MiroNex.WebJson
{
    [Serializable]
    [GardalorSerializable]
    public class ArchiveErrors
    {
        public ArchiveErrors( bool? errorDb,  bool? errorFrameSaving,  bool? errorAllDrives,  bool? errorFramesShrinked, bool? badSmartStatus)
        {
            this.ErrorDb = errorDb;
            this.ErrorFrameSaving = errorFrameSaving;
            this.ErrorAllDrives = errorAllDrives;
            this.ErrorFramesShrinked = errorFramesShrinked;
            this.BadSmartStatus = badSmartStatus;
        }

        public bool? ErrorDb { get; }
        public bool? ErrorFrameSaving { get; }
        public bool? ErrorAllDrives { get; }
        public bool? ErrorFramesShrinked { get; }
        public bool? BadSmartStatus { get; }

        /// <summary>
        /// A flag counts only when it is exactly true. Null is treated like false, so all-null
        /// gives false, and one true among nulls gives true.
        /// </summary>
        public bool IsAny =>
            ErrorDb == true || ErrorAllDrives == true || ErrorFrameSaving == true || ErrorFramesShrinked == true||BadSmartStatus ==true;
    }
}
