/*
 * Returns the absolute gap in milliseconds between two DateTime values, so argument order never
 * matters.
 */
using System;

namespace MiroNex.Common
{
    internal static class DateTimeExtensions
    {
        public static double GetMillisecondsTo(this DateTime from, DateTime to)
        {
            var milliseconds = (from - to).TotalMilliseconds;
            return Math.Abs(milliseconds);
        } 
    }
}
