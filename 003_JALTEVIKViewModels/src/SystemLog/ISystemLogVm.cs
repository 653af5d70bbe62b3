/*
 * Declares the system log screen: a title, start and end times with an enable flag, field names as
 * an array, observable results, a checkable filter tree with its own enable flag, a search command
 * and the settings view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JALTEVIK.Data;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.SystemLog
{
    public interface ISystemLogVm : INotifyPropertyChanged
    {
        String Title { get; }
        DateTime StartDateTime { get; set; }
        String[] FieldNames { get; }
        DateTime EndDateTime { get; set; }

        bool IsDateTimeFilterEnabled { get; set; }

        ObservableCollection<system_log_view> SearchResults { get; }

        bool IsFilterTreeEnabled { get; set; }

        List<ICheckableItemVm> FilterTree { get;  }

        DelegateCommand StartSearchCommand { get; }

        ISystemLogSettingVm SystemLogSettingVm { get; }
    }


}
