/*
 * Declares a device tree with the device list, a settable selection of plain objects, and
 * AddIntegrationClient.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JALTEVIK.ViewModels.Surveillance
{
    public interface IDeviceTreeViewModel
    {
        IEnumerable<IDeviceViewModel> DeviceCollection { get; }
        ObservableCollection<object> SelectedItems { get; set; }

        void AddIntegrationClient();
    }
}
