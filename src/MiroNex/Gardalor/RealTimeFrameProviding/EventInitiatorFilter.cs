using System;
using System.Collections.Generic;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Содержит фильтры по инициаторам событий
    /// </summary>
    [Serializable, GardalorSerializable]
    public class EventInitiatorFilter
    {
        private readonly List<EventInitiatorFilterItem> _filters;

        public EventInitiatorFilter(IEnumerable<EventInitiatorFilterItem> filters)
        {
            // The constructor copies the items into a new list, so later changes to the caller's
            // sequence do not reach this filter; a null sequence throws.
            _filters = new List<EventInitiatorFilterItem>(filters);
        }

        /// <summary>
        /// Фильтры событий по инициатору
        /// </summary>
        public List<EventInitiatorFilterItem> Filters { get { return _filters; } }
    }
}
