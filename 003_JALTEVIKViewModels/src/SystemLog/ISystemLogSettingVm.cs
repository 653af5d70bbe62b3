/*
 * Declares log retention settings: a settable KeepingDay alongside read-only MinValue and
 * MaxValue, a record count, a save command, SaveEvent and Reset.
 */
using System;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.SystemLog
{
    public interface ISystemLogSettingVm
    {
        String Title { get; }
        int KeepingDay { get; set; }
        int MinValue { get; }
        int MaxValue { get; }

        DelegateCommand SaveCommand { get; }

        event EventHandler SaveEvent;

        void Reset();

        int NumberRecords { get; set; }
    }
}
