using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Entities.DeviceOriented
{
    /// <summary>
    /// A camera or recorder of the perimeter. Raises PropertyChanged for "Name" and "Status".
    /// </summary>
    public interface IDevice : INotifyPropertyChanged
    {
        long Id { get; }
        Guid DeviceGuid { get; }
        string Name { get; set; }
        string IP { get; set; }
        int Port { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        DeviceStatuses Status { get; }
        IEnumerable<IChannel> Channels { get; }
        DeviceTypes DeviceType { get; }
        byte AlarmInPortNum { get; }

        /// <summary>
        /// Connects and logs in with UserName and Password on the calling thread; Status tells the
        /// outcome (Connected, AuthorizationFailed or Disconnected).
        /// </summary>
        void Authorize();

        /// <summary>
        /// Authorizes on a thread of its own, retrying an unreachable device until Close unless
        /// performOnlyOneAttempt, then raises AuthorizationCompleted.
        /// </summary>
        void StartAuthorize(bool performOnlyOneAttempt = false);

        event EventHandler<AuthorizationCompletedEventArgs> AuthorizationCompleted;

        /// <summary>
        /// Drops the connection and stops any retry.
        /// </summary>
        void Close();
    }
}
