/*
 * Declares a session log view: an auto-search flag, its settings view model, observable
 * system_log_view results, field names, and InitStartSearch.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JALTEVIK.Data;

namespace JALTEVIK.ViewModels.SystemLog
{
    public interface ISessionLogViewModel : INotifyPropertyChanged
    {
        bool AutoSearchByAddLog { get; set; }
        ISessionLogSettingsViewModel SessionLogSettingsViewModel { get; }
        ObservableCollection<system_log_view> SearchResults { get; }

        void InitStartSearch();

        IEnumerable<string> FieldNames { get; }
    }
}
