/*
 * Serializable preset durations of a day, week or month.
 */
using System;

namespace Services.Common.DateTimeTools
{
    [Serializable]
    public enum TimeDurationPreset
    {
        /// <summary>
        /// Numbering starts at 2, so no member equals 0 and a default value matches none of them.
        /// </summary>
        Day = 2,
        Week = 3,
        Month = 4
    }
}
