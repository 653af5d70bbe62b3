/*
 * Declares session log settings: selected type ids, a checkable filter tree, a record count, a
 * save command and SaveEvent, with change notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.SystemLog
{
    public interface ISessionLogSettingsViewModel:INotifyPropertyChanged
    {
        List<long> SelectedTypeIDCollection { get; }

        List<ICheckableItemVm> FilterTree { get; }

        int NumberRecords { get; set; }

        string Title { get; }
        DelegateCommand SaveCommand { get; }

        event EventHandler SaveEvent;
    }
}
