using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Security.Interfaces;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// The devices of the system, kept in devices and channels; a removed device keeps its rows.
    /// </summary>
    public interface ISystemPerimeter
    {
        /// <summary>An ObservableCollection; changes are also raised as CollectionChanged.</summary>
        IEnumerable<IDevice> DeviceCollection { get; }
        IEnumerable<IDevice> RemovedDeviceCollection { get; }

        event NotifyCollectionChangedEventHandler CollectionChanged;
        event EventHandler<AddCompletedEventEventArgs> AddCompletedEvent;
        event EventHandler<DeviceRemovalEventArgs> DeviceRemovalStarted;
        event EventHandler<DeviceRemovalEventArgs> DeviceRemovalCompleted;

        /// <summary>
        /// The alarm inputs and motion the devices of the perimeter report, on their threads.
        /// </summary>
        event EventHandler<AlarmEventArgs> AlarmEvent;

        /// <summary>
        /// Logs the device in on the caller's thread, with its own login or else with each default
        /// login in turn, stores it and raises AddCompletedEvent; a failure is also logged. A
        /// cancelled (or aborted) add closes its connection and raises nothing.
        /// </summary>
        void StartAddDevice(IDevice device, IEnumerable<IPasswordsRecord> defaultPasswords, CancellationToken cancellationToken);

        /// <summary>Cancels every add in progress.</summary>
        void CancelAddDevices();

        void RemoveDevice(IDevice device);
        void CloseAllConnections();
        IChannel GetChannelById(long id, bool searchRemoved);
        bool IsDeletedChannel(long id);
    }

    public class AddCompletedEventEventArgs : EventArgs
    {
        public AddCompletedEventEventArgs(bool sucessful, IDevice device)
        {
            Sucessful = sucessful;
            Device = device;
        }

        public bool Sucessful { get; private set; }
        public IDevice Device { get; private set; }
    }

    public class DeviceRemovalEventArgs : EventArgs
    {
        public DeviceRemovalEventArgs(IDevice device)
        {
            Device = device;
        }

        public IDevice Device { get; private set; }
    }
}
