/*
 * Three thin wrappers fit the general-type, concrete-type and subtype data records into the
 * checkable EventVm tree. Each one shows the record's id and name as Id and Name. Check state,
 * parent and children all come from EventVm, so the wrappers differ only in which record type they
 * hold.
 */
using JALTEVIK.Data;

namespace JALTEVIK.ViewModels.SystemLog
{
    // для EventGeneralType
    public class EventGeneralTypeVm : EventVm
    {
        /// <summary>
        /// Set once in the constructor. Id and Name read from it on each access instead of caching
        /// values.
        /// </summary>
        private readonly event_general_type _eventGeneralType;

        public EventGeneralTypeVm(event_general_type eventGeneralType)
        {
            _eventGeneralType = eventGeneralType;
        }

        public override long Id
        {
            get { return _eventGeneralType.id; }
        }

        public override string Name
        {
            get { return _eventGeneralType.name; }
        }
    }

    // для EventConcreteType
    public class EventConcreteTypeVm : EventVm
    {
        private readonly event_concrete_type _eventConcreteType;

        public EventConcreteTypeVm(event_concrete_type eventConcreteType)
        {
            _eventConcreteType = eventConcreteType;
        }

        public override long Id
        {
            get { return _eventConcreteType.id; }
        }

        public override string Name
        {
            get { return _eventConcreteType.name; }
        }
    }

    // для EventSubtype
    public class EventSubtypeVm : EventVm
    {
        private readonly event_subtype _eventSubtype;

        public EventSubtypeVm(event_subtype eventSubtype)
        {
            _eventSubtype = eventSubtype;
        }

        public override long Id
        {
            get { return _eventSubtype.id; }
        }

        public override string Name
        {
            get { return _eventSubtype.name; }
        }
    }
}
