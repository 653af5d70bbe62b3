/*
 * Keeps the device list of the tree in step with the system perimeter. The constructor fills the
 * list from the perimeter's current devices and then subscribes to its CollectionChanged, whose
 * removals and additions are applied on the UI thread through DispatcherHelper. A removed device
 * also leaves SelectedItems, so the selection holds no view model that has gone from the list.
 * AddIntegrationClient reads the users with the integration role from the database and adds a
 * FakeIntegrationClientDevice for each one whose Guid is not yet a DeviceGuid in the list. Each
 * DeviceViewModel gets the repository manager, the system log and this tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;
using GalaSoft.MvvmLight.Threading;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.Data;
using JALTEVIK.ViewModels.AlarmRules;

namespace JALTEVIK.ViewModels.Surveillance
{
    /// <summary>
    /// The devices of the perimeter, following its changes on the UI thread, and, once
    /// AddIntegrationClient is called, the integration clients (users in the integration role).
    /// </summary>
    public class DeviceTreeViewModel : ViewModelBase, IDeviceTreeViewModel
    {
        private readonly IRepositoryManager _repositoryManager;
        private readonly ISystemLog _systemLog;
        /// <summary>
        /// Outside this class the list is seen only as IEnumerable through DeviceCollection, so
        /// only Add and the change handler alter it; being observable, bound views see each add and
        /// remove.
        /// </summary>
        private readonly ObservableCollection<IDeviceViewModel> _deviceCollection = new ObservableCollection<IDeviceViewModel>();
        private ObservableCollection<object> _selectedItems = new ObservableCollection<object>();

        public DeviceTreeViewModel(ISystemPerimeter systemPerimeter, IRepositoryManager repositoryManager, ISystemLog systemLog)
        {
            _repositoryManager = repositoryManager;
            _systemLog = systemLog;
            foreach (var device in systemPerimeter.DeviceCollection)
                Add(device);
            // Subscribing after the initial fill means each later perimeter change reaches
            // SystemPerimeterCollectionChanged, while the devices already present were added by
            // the loop above.
            systemPerimeter.CollectionChanged += SystemPerimeterCollectionChanged;
        }

        public IEnumerable<IDeviceViewModel> DeviceCollection
        {
            get { return _deviceCollection; }
        }

        public ObservableCollection<object> SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                _selectedItems = value;
                RaisePropertyChanged("SelectedItems");
            }
        }

        /// <summary>
        /// Lists the integration clients not listed yet.
        /// </summary>
        public void AddIntegrationClient()
        {
            using (var db = new JalteVikEntities())
            {
                // ToList reads the users before the loop adds anything and before the context is
                // disposed at the end of the using block.
                foreach (var client in db.users.Where(user => user.roles.Any(role => role.id == RolesHelper.IntegrationRoleId)).ToList())
                {
                    // A user id the Guid constructor cannot take throws out of the method, and the
                    // clients added before it stay in the list.
                    var clientGuid = new Guid(client.id);
                    // The check runs against every entry, real devices included, so a second call
                    // adds nothing for clients already listed.
                    if (_deviceCollection.All(device => device.DeviceModel.DeviceGuid != clientGuid))
                        Add(new FakeIntegrationClientDevice(client.username, clientGuid));
                }
            }
        }

        private void Add(IDevice device)
        {
            _deviceCollection.Add(new DeviceViewModel(device, _repositoryManager, _systemLog, this));
        }

        private void SystemPerimeterCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Perimeter events may come from another thread; CheckBeginInvokeOnUI runs the block
            // at once on the UI thread and queues it otherwise.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (e.OldItems != null)
                {
                    // ToList takes the matches first, so removing from _deviceCollection does not
                    // change the sequence being enumerated.
                    foreach (var removed in _deviceCollection.Where(device => e.OldItems.Contains(device.DeviceModel)).ToList())
                    {
                        _deviceCollection.Remove(removed);
                        SelectedItems.Remove(removed);
                    }
                }
                // Removals run before additions, so an event carrying both old and new items, such
                // as a replace, ends with only the new device in the list.
                if (e.NewItems != null)
                {
                    foreach (IDevice device in e.NewItems)
                        Add(device);
                }
            });
        }
    }
}
