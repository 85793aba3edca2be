/*
 * Shape of a translation JSON file: languages, each with a locale and Guid-keyed phrases.
 */
using System;
using System.Collections.Generic;

namespace MiroNex.Common
{
	class Language
    {
        public string Locale { get; set; }
        public Dictionary<Guid, string> Phrases { get; set; }
    }
    class Translating
    {
        public List<Language> Languages { get; set; }
    }
}
