/*
 * Loads translated problem descriptions and subjects once, in the static constructor, from two
 * JSON files. It exposes them as dictionaries from locale to phrases, with each phrase keyed by a
 * Guid.
 */
using MiroNex.ProblemsDetector;
using System;
using System.Collections.Generic;
using System.IO;

namespace MiroNex.Common
{
	static class ProblemsLocalization
	{
		public static readonly Dictionary<string, Dictionary<Guid, string>> TranslatedDescriptionsDictionary;
		public static readonly Dictionary<string, Dictionary<Guid, string>> TranslatedSubjectsDictionary;

		static ProblemsLocalization()
		{
			TranslatedDescriptionsDictionary = new Dictionary<string, Dictionary<Guid, string>>();
			TranslatedSubjectsDictionary = new Dictionary<string, Dictionary<Guid, string>>();

			// A missing or unreadable file throws here, which surfaces as
			// TypeInitializationException on first use of the class.
			var descriptionsText = File.ReadAllText(MonitoringGlobals.MonitoringTranslatingFile);
			var subjectsText = File.ReadAllText(MonitoringGlobals.MonitoringSubjectTranslatingFile);
			
			var translationsOfDescriptions = JsonConverter.DeserializeObject<Translating>(descriptionsText);
			var translationsOfSubjects = JsonConverter.DeserializeObject<Translating>(subjectsText);

			foreach (var language in translationsOfDescriptions.Languages)
			{
				// A locale listed twice keeps its last phrase set.
				TranslatedDescriptionsDictionary[language.Locale] = language.Phrases;
			}

			foreach (var language in translationsOfSubjects.Languages)
			{
				TranslatedSubjectsDictionary[language.Locale] = language.Phrases;
			}
		}
	}
}
