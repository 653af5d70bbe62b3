/*
 * A placeholder IDevice that keeps whatever connection settings it is given but never uses them.
 * Authorize, StartAuthorize and Close are empty, so Status stays Unknown, AuthorizationCompleted
 * is never raised and Channels stays an empty list. Id is 0, and DeviceType is the default 0,
 * which no DeviceTypes member names; AlarmInPortNum is 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Entities.DeviceOriented.Fakes
{
    /// <summary>
    /// A placeholder device for design-time data: it has no channels and never connects.
    /// </summary>
    public class FakeDevice : IDevice
    {
        public FakeDevice()
        {
            DeviceGuid = Guid.NewGuid();
            Channels = new List<IChannel>();
        }

        public long Id { get; private set; }
        public Guid DeviceGuid { get; private set; }
        public string Name { get; set; }
        public string IP { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public DeviceStatuses Status { get; private set; }
        public IEnumerable<IChannel> Channels { get; private set; }
        public DeviceTypes DeviceType { get; private set; }
        public byte AlarmInPortNum { get; private set; }

        public void Authorize()
        {
        }

        public void StartAuthorize(bool performOnlyOneAttempt = false)
        {
        }

        public void Close()
        {
        }

        public event EventHandler<AuthorizationCompletedEventArgs> AuthorizationCompleted;
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
