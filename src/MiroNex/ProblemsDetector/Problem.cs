/*
 * One detected problem, stored as an EF Core entity with a database-generated key, plus the data
 * needed to render its text in a chosen language. ProblemId selects a description template from
 * ProblemsLocalization. NotLocalizedArgs fill that template's placeholders in
 * GetLocalizedDescription. Equals compares every stored field, including the key and each
 * argument. Detectors create instances with a fresh Id and the current UTC time and hand them to
 * IProblemsProvider.SaveProblem.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using MiroNex.Common;
using Microsoft.EntityFrameworkCore;

namespace MiroNex.ProblemsDetector
{
    /// <summary>
    /// This declares one composite index over these columns, in the listed order.
    /// </summary>
    [Serializable]
    [Index(nameof(AutoIncId), nameof(CameraId), nameof(ServerId), nameof(ProblemId), nameof(NotLocalizedArgs), nameof(Id), nameof(TimeUtc))]
    [System.AlarusSerializable]
    public class Problem : IEquatable<Problem>
    {
        /// <summary>
        /// Filled by the database on insert. The constructors never set it, so it stays 0 until the
        /// row is saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long AutoIncId { get; set; }
        public Guid CameraId { get; set; }
        public Guid ServerId { get; set; }
        public Guid ProblemId { get; set; }
        public object[] NotLocalizedArgs { get; set; }
        /// <summary>
        /// Identifies this occurrence. The detectors pass Guid.NewGuid(), whereas ProblemId names
        /// the kind of problem.
        /// </summary>
        public Guid Id { get; set; }
        public DateTime TimeUtc { get; set; }

        public Problem(Guid problemId, object[] notLocalizedArgs, Guid serverId, DateTime timeUtc, Guid id, Guid cameraId)
        {
            ProblemId = problemId;
            NotLocalizedArgs = notLocalizedArgs;
            ServerId = serverId;
            TimeUtc = timeUtc;
            Id = id;
            CameraId = cameraId;
        }

        public Problem()
        {
        }

        /// <summary>
        /// Создает непопулированный объект с одной целью - запрос LocalizedDescription.
        /// </summary>
        /// <param name="problemId">ProblemId</param>
        /// <param name="notLocalizedArgs">NotLocalizedDescription</param>
        public Problem(Guid problemId, object[] notLocalizedArgs)
        {
            ProblemId = problemId;
            NotLocalizedArgs = notLocalizedArgs;
        }

        /// <summary>
        /// Для локализации используется файл "Translate/MonitoringTranslate.json" и ProblemIdentifiers.cs
        /// Для того чтобы локализовать проблу, нужно в ProblemIdentifiers.cs добавить её GUID, а text описания проблемы добавить в "MonitoringTranslate.json", использую этот GUID в качестве ключа. 
        /// </summary>
        /// <returns>Локализованное описание для данной проблемы</returns>
        public string GetLocalizedDescription(string locale)
        {
            // An unknown locale falls back to the "en" dictionary. If "en" is also missing, the
            // indexer throws KeyNotFoundException.
            Dictionary<Guid, string> dicForLocale;
            var hasDictionary =
                ProblemsLocalization.TranslatedDescriptionsDictionary.TryGetValue(locale, out dicForLocale);
            if (hasDictionary == false)
                dicForLocale = ProblemsLocalization.TranslatedDescriptionsDictionary["en"]; //default

            // This throws KeyNotFoundException when ProblemId has no entry in the chosen
            // dictionary.
            var templateDescription = dicForLocale[ProblemId];

            if (NotLocalizedArgs != null)
                return string.Format(templateDescription, NotLocalizedArgs);

            return templateDescription;
        }

        public bool Equals(Problem other)
        {
            if (other == null)
                return false;
            // Because the key takes part, an unsaved instance (AutoIncId 0) never equals its saved
            // row.
            if (!AutoIncId.Equals(other.AutoIncId))
                return false;
            if (!Id.Equals(other.Id))
                return false;
            if (!CameraId.Equals(other.CameraId))
                return false;
            if (!ServerId.Equals(other.ServerId))
                return false;
            if (!TimeUtc.Equals(other.TimeUtc))
                return false;
            if (!ProblemId.Equals(other.ProblemId))
                return false;
            // Two null argument arrays are equal. A null array never equals a non-null one.
            if (NotLocalizedArgs == null || other.NotLocalizedArgs == null)
                return NotLocalizedArgs == other.NotLocalizedArgs;
            if (NotLocalizedArgs.Length != other.NotLocalizedArgs.Length)
                return false;

            for (var i = 0; i < NotLocalizedArgs.Length; i++)
            {
                // Elements are compared with their own Equals, so a null element on this side
                // throws NullReferenceException.
                if (!NotLocalizedArgs[i].Equals(other.NotLocalizedArgs[i]))
                    return false;
            }

            return true;
        }
    }
}
