/*
 * Groups the autorun and record file verifier view models for one settings screen and offers a
 * single apply command. Applying runs only the autorun save command, and the apply command is
 * enabled exactly when that save command is. The verifier view model is exposed for binding and
 * not otherwise used here.
 */
using DevExpress.Xpf.Mvvm;
using JALTEVIK.ViewModels.Archive;
using JALTEVIK.ViewModels.SystemTab.Interface;

namespace JALTEVIK.ViewModels.SystemTab
{
    public class SystemSettingsViewModel : ViewModelBase, ISystemSettingsViewModel
    {
        #region fields
        private readonly IAutorunViewModel _autorunViewModel;
        private readonly IRecordFilesVerifierViewModel _recordFilesVerifierViewModel;
        private DelegateCommand _applySettingsCommand;
        #endregion

        #region members
        #endregion

        #region properties
        public IAutorunViewModel AutorunViewModel
        {
            get { return _autorunViewModel; }
        }

        public DelegateCommand ApplySettingsCommand
        {
            get
            {
                return _applySettingsCommand ??
                       (_applySettingsCommand =
                           new DelegateCommand(ApplySettings, CanExecuteApplySettingsCommand)
                           );
            }
        }

        public IRecordFilesVerifierViewModel RecordFilesVerifierViewModel
        {
            get { return _recordFilesVerifierViewModel; }
        }
        #endregion
        public SystemSettingsViewModel(IAutorunViewModel autorunViewModel, IRecordFilesVerifierViewModel recordFilesVerifierViewModel)
        {
            _autorunViewModel = autorunViewModel;
            _recordFilesVerifierViewModel = recordFilesVerifierViewModel;
        }

        #region commands
        private void ApplySettings()
        {
            // Passes null because the autorun command takes no parameter.
            _autorunViewModel.SaveAutorunCommand.Execute(null);
        }

        private bool CanExecuteApplySettingsCommand()
        {
            // Mirrors the autorun command, so unsaved changes on the autorun form enable the apply
            // button.
            return _autorunViewModel.SaveAutorunCommand.CanExecute(null);
        }
        #endregion
    }
}
