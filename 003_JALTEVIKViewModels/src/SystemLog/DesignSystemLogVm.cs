/*
 * Implements the system log view-model contract with plain auto-properties and no logic or
 * constructor, so members with private setters (title, field names, commands, results, filter
 * tree, settings) stay null, while dates, flags and the record count start at their defaults
 * unless a caller sets them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.Data;
using JALTEVIK.Utils;

namespace JALTEVIK.ViewModels.SystemLog
{
    public class DesignSystemLogVm : ISystemLogVm, INotifyPropertyChanged
    {
        /// <summary>
        /// No setter raises this event, so bindings do not see values changed after they first read
        /// them.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get; private set; }

        /// <summary>
        /// Starts as DateTime.MinValue, like EndDateTime, until assigned.
        /// </summary>
        public DateTime StartDateTime { get; set; }

        public string[] FieldNames { get; private set; }

        public DateTime EndDateTime { get; set; }

        public bool IsDateTimeFilterEnabled { get; set; }

        public DelegateCommand<string> FillWithRandomRecordsCommand { get; private set; }

        public DelegateCommand<IEnumerable<object>> ExportSystemLogCommand { get; private set; }

        public DelegateCommand ClearAllSystemLogRecordsCommand { get; private set; }

        public ObservableCollection<system_log_view> SearchResults { get; private set; }

        public bool IsFilterTreeEnabled { get; set; }

        public List<ICheckableItemVm> FilterTree { get; private set; }

        public DelegateCommand StartSearchCommand { get; private set; }

        public ISystemLogSettingVm SystemLogSettingVm { get; private set; }

        public int NumberRecords { get; set; }

        public bool AutoSearchByAddLog { get; set; }
    }
}
