/*
 * Presents a bare device record through IDevice that holds only a name and a GUID set in the
 * constructor. It reports itself as connected, with no channels, zero alarm inputs and an Id of 0,
 * and nearly every other member throws NotSupportedException. Callers must therefore read only
 * those few members. The events exist to satisfy the interfaces, and nothing in this class raises
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Entities.DeviceOriented;

namespace JALTEVIK.ViewModels.AlarmRules
{
    internal class FakeIntegrationClientDevice : IDevice, INotifyPropertyChanged
    {
        /// <summary>
        /// Neither argument is checked, so a null name or an empty GUID is stored as given.
        /// </summary>
        public FakeIntegrationClientDevice(string name, Guid deviceGuid)
        {
            Name = name;
            DeviceGuid = deviceGuid;
        }

        /// <summary>
        /// Reading this or any other throwing member fails at once, so code that walks every
        /// property of an IDevice cannot be used with this type.
        /// </summary>
        public API.Vendor Vendor
        {
            get { throw new NotSupportedException(); }
        }

        public string IP
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public string Mac
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public int Port
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public string UserName
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public string Password
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public string DeviceId
        {
            get { throw new NotSupportedException(); }
        }

        public DeviceStatuses Status
        {
            // The status is a constant, which is consistent with DeviceStatusChanged never being
            // raised here.
            get { return DeviceStatuses.Connected; }
        }

        public IEnumerable<IChannel> Channels
        {
            // A new empty list is built on each read, so a caller that casts and adds to it
            // changes nothing seen by later reads.
            get { return new List<IChannel>(); }
        }

        public byte AlarmInPortNum
        {
            // Unlike AlarmOutPortNum and ChannelNum, this returns 0 instead of throwing, so a loop
            // bounded by it simply runs no iterations.
            get { return 0; }
        }

        public byte AlarmOutPortNum
        {
            get { throw new NotSupportedException(); }
        }

        public byte ChannelNum
        {
            get { throw new NotSupportedException(); }
        }

        public byte[] Serial
        {
            get { throw new NotSupportedException(); }
        }

        public DeviceTypes DeviceType
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The setter does not raise PropertyChanged, so bound views do not see a renamed value
        /// until they read it again.
        /// </summary>
        public string Name { get; set; }

        public string ModelName
        {
            get { throw new NotSupportedException(); }
        }

        public bool PtzEnabled
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The private setter is used only by the constructor, so the GUID cannot change after
        /// creation.
        /// </summary>
        public Guid DeviceGuid { get; private set; }

        public string Message
        {
            get { throw new NotSupportedException(); }
        }

        public bool HasLocalRecords
        {
            get { throw new NotSupportedException(); }
        }

        public long Id
        {
            // Every instance reports the same Id, so it cannot tell two of these devices apart;
            // DeviceGuid is the only value that can.
            get { return 0; }
        }

        public void Authorize()
        {
            throw new NotSupportedException();
        }

        public void TestConnection()
        {
            throw new NotSupportedException();
        }

        public void Close()
        {
            throw new NotSupportedException();
        }

        public void StartAuthorize()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Declared events have no raising code here, so handlers attached to them are never
        /// called.
        /// </summary>
        public event EventHandler<AuthorizationCompletedEventArgs> AuthorizationCompleted;

        public void Logout(bool whetherRemoveConnections)
        {
            throw new NotSupportedException();
        }

        public void StartUpdateChannelNames()
        {
            throw new NotSupportedException();
        }

        public event EventHandler ChannelNamesUpdated;

        public event EventHandler<DeviceStatusChangedEventArgs> DeviceStatusChanged;

        public IEnumerable<DeviceConnection> DeviceConnections
        {
            get { throw new NotSupportedException(); }
        }

        public VendorFactory Factory
        {
            get { throw new NotSupportedException(); }
        }

        public StreamTypes ExtraStreamNum
        {
            get { throw new NotSupportedException(); }
        }

        public DateTime? AdditionDate
        {
            get { throw new NotSupportedException(); }
        }

        public DateTime? RemovalDate
        {
            get { throw new NotSupportedException(); }
        }

        public DeviceConnection StartLogin()
        {
            throw new NotSupportedException();
        }

        public List<string> GetChannelNames()
        {
            throw new NotSupportedException();
        }

        public void StartReconnect()
        {
            throw new NotSupportedException();
        }

        public event EventHandler Disconnect;

        public event EventHandler Reconnect;

        public event EventHandler VideoStreamLost;

        public event EventHandler VideoStreamRecovery;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A call with no arguments binds to the parameterless StartAuthorize above, because C#
        /// prefers the overload that needs no default filled in; both overloads throw.
        /// </summary>
        public void StartAuthorize(bool performOnlyOneAttempt = false)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The same overload rule applies here against StartLogin().
        /// </summary>
        public DeviceConnection StartLogin(bool performOnlyOneAttempt = false)
        {
            throw new NotSupportedException();
        }
    }
}
