/*
 * Fills the designer's tree once in the constructor; DeviceCollection cannot be replaced from
 * outside, while SelectedItems has a public setter, so a view may swap in its own collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JALTEVIK.ViewModels.Surveillance;

namespace JALTEVIK.ViewModels.DesignImpl
{
    /// <summary>
    /// Sample-data device tree for the designer: two sample devices, nothing selected.
    /// </summary>
    public class DesignDeviceTreeViewModel : IDeviceTreeViewModel
    {
        public DesignDeviceTreeViewModel()
        {
            DeviceCollection = new List<IDeviceViewModel> { new DesignDeviceViewModel(), new DesignDeviceViewModel() };
            SelectedItems = new ObservableCollection<object>();
        }

        public IEnumerable<IDeviceViewModel> DeviceCollection { get; private set; }
        public ObservableCollection<object> SelectedItems { get; set; }

        /// <summary>
        /// Has an empty body, so a designer command bound to it has no effect.
        /// </summary>
        public void AddIntegrationClient()
        {
        }
    }
}
