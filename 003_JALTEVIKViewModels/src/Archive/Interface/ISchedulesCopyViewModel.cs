/*
 * Declares a schedule copy contract: two ScheduleCopy mode properties, an apply command, an
 * OnApply event and an Initialization call.
 */
using System;
using JALTEVIK.ViewModels.Archive;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.Archive.Interface
{
    public interface ISchedulesCopyViewModel
    {
        string Title { get; }
        ScheduleCopy HideScheduleCopyMode { get; set; }
        ScheduleCopy ScheduleCopyMode { get; set; }
        DelegateCommand ApplyCommand { get; }

        event EventHandler OnApply;

        void Initialization();
    }
}
