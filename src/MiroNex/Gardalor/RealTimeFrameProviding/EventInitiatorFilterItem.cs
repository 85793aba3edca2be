using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Элемент фильтра по инициаторам событий. 
    /// <para> Описывает фильтр только для одного типа инициаторов </para>
    /// <para> (оборудование, хосты и т.п) </para>
    /// </summary>
    [Serializable, GardalorSerializable]
    public class EventInitiatorFilterItem
    {
        /// <summary>
        /// Each item covers exactly one initiator type; the selected and excluded sets apply only
        /// to that type.
        /// </summary>
        private readonly EventInitiatorTypes _initiatorType;
        private readonly SelectedItems<Guid> _selectedInitiators;
        private readonly SelectedItemsStrict<Guid> _excludedInitiators;

        /// <summary>
        /// Both sets are required; a null for either throws, so callers never see a null set here.
        /// </summary>
        public EventInitiatorFilterItem(EventInitiatorTypes initiatorType,
            SelectedItems<Guid> selectedInitiators, SelectedItemsStrict<Guid> excludedInitiators)
        {
            ArgumentNullException.ThrowIfNull(selectedInitiators, nameof(selectedInitiators));
            ArgumentNullException.ThrowIfNull(excludedInitiators, nameof(excludedInitiators));

            _initiatorType = initiatorType;
            _selectedInitiators = selectedInitiators;
            _excludedInitiators = excludedInitiators;
        }     
        
        /// <summary>
        /// Тип инициатора событий
        /// </summary>
        public EventInitiatorTypes InitiatorType
        {
            get { return _initiatorType; }
        }

        /// <summary>
        /// Выбранные инициаторы событий
        /// </summary>
        public SelectedItems<Guid> SelectedInitiators
        {
            get { return _selectedInitiators; }
        }

        /// <summary>
        /// Исключенные инициаторы событий
        /// </summary>
        public SelectedItemsStrict<Guid> ExcludedInitiators
        {
            get { return _excludedInitiators; }
        }

        /// <summary>
        /// Builds an item that takes every initiator of the given type and excludes none, via the
        /// strict empty exclusion set.
        /// </summary>
        public static EventInitiatorFilterItem CreateAll(EventInitiatorTypes initiatorType)
        {
            return new EventInitiatorFilterItem(initiatorType, 
                SelectedItems<Guid>.CreateAll(), SelectedItemsStrict<Guid>.CreateStrictNothing());
        }
    }
}
