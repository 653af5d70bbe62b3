/*
 * Contract for an alarm rule's event grid. Columns and Source feed a grid of ChannelRecordSettings
 * rows, SelectedItem and SelectedItems track the selection, and the add and delete commands edit
 * the rows. Initialization receives the IAlarmRuleVm to work on, and GetReactionWithRecord returns
 * a ReactionWithRecord.
 */
using System.Collections.ObjectModel;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.ViewModels.Utilities;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.AlarmRules
{
    public interface IAlarmRuleEventsVm
    {
        ObservableCollection<Column> Columns { get; }
        ObservableCollection<ChannelRecordSettings> Source { get; }

        ReactionWithRecord GetReactionWithRecord();

        ChannelRecordSettings SelectedItem { get; set; }
        ObservableCollection<ChannelRecordSettings> SelectedItems { get; set; }
        bool IsEnableControl { get; set; }

        DelegateCommand AddEventCommand { get; }
        DelegateCommand DeleteEventCommand { get; }

        void Initialization(IAlarmRuleVm alarmRule);
        void ResetEnabledChannel();

        bool IsRegisterEvent { get; set; }
    }
}
