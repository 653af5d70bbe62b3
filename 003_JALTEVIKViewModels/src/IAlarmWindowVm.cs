/*
 * Contract for the alarm window. It exposes the message list with a NewMessage event and
 * ClearMessages, the window settings, an embedded surveillance view with ResetSurveillanceVm, the
 * title, the visibility flags and the alarm rules shown. OnActionEvent forwards window actions.
 */
using System;
using System.Collections.Generic;
using JALTEVIK.ViewModels.Surveillance;
using JALTEVIK.ViewModels.AlarmWindow;
using JALTEVIK.ViewModels.AlarmRules;
using System.Collections.ObjectModel;

namespace JALTEVIK.ViewModels
{
    public interface IAlarmWindowVm : IViewModelBase
    {
        IEnumerable<AlarmMessageVm> AlarmMessageCollection { get; }

        IAlarmWindowSettings AlarmWindowSettings { get; }

        ISurveillanceViewModel SurveillanceViewModel { get; }

        string Title { get; }

        bool IsShow { get; }

        bool IsOpenHandle { get; set; }

        event EventHandler NewMessage;

        void ClearMessages();

        event AlarmWindowActionEventHandler OnActionEvent;

        void ResetSurveillanceVm();

        ObservableCollection<IAlarmRuleVm> RulesVms { get; }
    }
}
