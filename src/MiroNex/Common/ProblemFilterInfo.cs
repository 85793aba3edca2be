/*
 * Immutable criteria for a problem query, with defaults for page size and locale applied at
 * construction.
 */
using System;
using System.Collections.Generic;

namespace MiroNex.Common
{
    [Serializable]
    [GardalorSerializable]
    public class ProblemFilterInfo
    {
        public string ProblemId { get; }

        public List<string> Cameras { get; }

        public List<string> Servers { get; }

        public int Day { get; }

        public int Month { get; }

        public int Year { get; }

        public int Count { get; }

        public string LanguageLocale { get; }

        public int LastIndex { get; }

        /// <summary>
        /// Parameter order differs from property order, so positional callers must follow this
        /// list; the two lists are stored by reference as passed.
        /// </summary>
        public ProblemFilterInfo(List<string> servers, 
                                 List<string> cameras, 
                                 int count, string 
                                 languageLocale, 
                                 int lastIndex, 
                                 string problemId, 
                                 int day, 
                                 int month, 
                                 int year)
        {
            Servers = servers;
            Cameras = cameras;
            // Zero or negative counts become 50: 0 gives 50, -5 gives 50, and 20 stays 20.
            Count = count > 0 ? count : 50;
            LastIndex = lastIndex;
            ProblemId = problemId;
            Day = day;
            Month = month;
            Year = year;
            // A null or empty locale defaults to "ru".
            LanguageLocale = string.IsNullOrEmpty(languageLocale) ? "ru" : languageLocale;
        }
    }
}
