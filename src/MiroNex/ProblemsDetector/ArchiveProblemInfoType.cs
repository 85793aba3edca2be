/*
 * Archive problem kinds, each pinned to an explicit number from 0 to 4.
 */
namespace MiroNex.ProblemsDetector
{
    enum ArchiveProblemInfoType
    {
        ErrorDb = 0,
        ErrorFrameSaving = 1,
        ErrorAllDrives = 2,
        ErrorFramesShrinked = 3,
        BadSmartStatus = 4
    }
}
