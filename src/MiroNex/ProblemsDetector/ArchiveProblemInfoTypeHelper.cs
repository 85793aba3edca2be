/*
 * Maps each ArchiveProblemInfoType to its flag in an ArchiveErrors report and to the problem
 * identifier used when that flag raises a Problem. The two switches list the same five types, so a
 * type is only fully supported when both switches handle it.
 */
using System;
using MiroNex.WebJson;

namespace MiroNex.ProblemsDetector
{
    internal static class ArchiveProblemInfoTypeHelper
    {
        public static bool IsTypeErrorInList(ArchiveProblemInfoType type, ArchiveErrors error)
        {
            switch (type)
            {
                case ArchiveProblemInfoType.ErrorAllDrives:
                    return error.ErrorAllDrives == true;
                case ArchiveProblemInfoType.ErrorDb:
                    return error.ErrorDb == true;
                case ArchiveProblemInfoType.ErrorFrameSaving:
                    return error.ErrorFrameSaving == true;
                case ArchiveProblemInfoType.ErrorFramesShrinked:
                    return error.ErrorFramesShrinked == true;
                case ArchiveProblemInfoType.BadSmartStatus:
                    return error.BadSmartStatus == true;
                // Types not listed here never count as an error. Because of this, CheckErrorType
                // stops before it ever asks GetErrorId about such a type.
                default:
                    return false;
            }
        }
        public static Guid GetErrorId(ArchiveProblemInfoType type)
        {
            switch (type)
            {
                case ArchiveProblemInfoType.ErrorAllDrives:
                    return ProblemIdentifiers.ArchiveAllDrivesIsBrokenId;
                case ArchiveProblemInfoType.ErrorDb:
                    return ProblemIdentifiers.ArchiveDbIsBrokenId;
                case ArchiveProblemInfoType.ErrorFrameSaving:
                    return ProblemIdentifiers.ArchiveFrameSavingIsBrokenId;
                case ArchiveProblemInfoType.ErrorFramesShrinked:
                    return ProblemIdentifiers.ArchiveFramesShrinkedIsBrokenId;
                case ArchiveProblemInfoType.BadSmartStatus:
                    return ProblemIdentifiers.BadDriveSmartStatus;
                // Unlisted types map to Guid.Empty. Given the check in IsTypeErrorInList, this
                // value is not reached from CheckErrorType.
                default:
                    return Guid.Empty;
            }
        }
    }
}
