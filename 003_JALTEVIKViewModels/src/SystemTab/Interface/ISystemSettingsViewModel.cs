/*
 * Declares system settings made up of autorun and record file verifier view models plus an apply
 * command.
 */
using DevExpress.Xpf.Mvvm;
using JALTEVIK.ViewModels.Archive;

namespace JALTEVIK.ViewModels.SystemTab.Interface
{
    public interface ISystemSettingsViewModel
    {
        IAutorunViewModel AutorunViewModel { get; }

        DelegateCommand ApplySettingsCommand { get; }

        IRecordFilesVerifierViewModel RecordFilesVerifierViewModel { get; }
    }
}
