/*
 * Declares alarm window settings: status choices for finished and new events, each paired with a
 * long seconds value, plus a TimeSpan, a title, a save command and SaveEvent.
 */
using System;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.RuleService;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.AlarmWindow
{
    public interface IAlarmWindowSettings
    {
        AlarmWindowStatusFinishEvents StatusFinishEvents { get; set; }
        AlarmWindowStatusOnNewEvents StatusOnNewEvents { get; set; }
        long SecondFinishEvents { get; set; }
        long SecondOnNewEvents { get; set; }

        TimeSpan Time { get; set; }

        string Title { get; }
        /// <summary>
        /// isClose defaults to true, so Save() with no argument is the same as Save(true).
        /// </summary>
        void Save(bool isClose = true);

        DelegateCommand SaveCommand { get; }

        event EventHandler SaveEvent;

        void InitializationStatusOnNewEvents();
    }
}
