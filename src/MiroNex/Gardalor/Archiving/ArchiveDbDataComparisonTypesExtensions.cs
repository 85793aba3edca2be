/*
 * Tells whether an archive comparison type checks a value against a set of items rather than a
 * single one.
 */
namespace Gardalor.Archiving
{
    public static class ArchiveDbDataComparisonTypesExtensions
    {
        public static bool IsMultiItemComparison(this ArchiveDbDataComparisonTypes comparisonType)
        {
            switch (comparisonType)
            {
                case ArchiveDbDataComparisonTypes.EqualAnyOf:
                case ArchiveDbDataComparisonTypes.NotAnyOf:
                    return true;

                // Any other value, including an undefined enum value, counts as single-item.
                default:
                    return false;
            }
        }
    }
}
