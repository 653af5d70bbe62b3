/*
 * Implements IMainWindowViewModel with fixed sample state. The constructor creates a
 * DesignSurveillanceViewModel and a DesignAppSettingsViewModel and makes the surveillance one
 * visible. VisibleViewModel is the only value switched after construction. The two lazily created
 * commands change it, either back to the surveillance view model or to null, and each change
 * raises PropertyChanged through ViewModelBase. The user name and the availability flags are
 * constants.
 */
using System;
using System.ComponentModel;
using System.Windows;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Security.Interfaces;
using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;
using JALTEVIK.ViewModels.DesignImpl;

namespace JALTEVIK.ViewModels
{
    public class DesignMainWindowViewModel : ViewModelBase, IMainWindowViewModel
    {
        public DesignMainWindowViewModel()
        {
            _surveillanceViewModel = new DesignSurveillanceViewModel();
            _appSettingsViewModel = new DesignAppSettingsViewModel();
            // The window starts on the surveillance view model. OpenSurveillanceToolCommand later
            // restores this same instance rather than creating a new one.
            _visibleViewModel = _surveillanceViewModel;
        }
        public string CurrentUsername
        {
            // A fixed user name, and every availability flag below returns true, so each feature
            // reports itself as available.
            get { return "admin"; }
        }
        public bool IsSettingsAvailable
        {
            get { return true; }
        }
        public bool IsSystemLogAvailable
        {
            get { return true; }
        }
        public bool IsArchiveAvailable
        {
            get { return true; }
        }

        #region Поля

        private ISurveillanceViewModel _surveillanceViewModel;
        private readonly IAppSettingsViewModel _appSettingsViewModel;
        private IViewModelBase _visibleViewModel;
        private DelegateCommand _openAppSettingsToolCommand;
        private DelegateCommand _openSurveillanceToolCommand;
        private DelegateCommand _openArchivePlayerCommand;

        private DateTime _currentTime;

        #endregion
        #region Свойства

        public ISurveillanceViewModel SurveillanceViewModel
        {
            get { return _surveillanceViewModel; }
        }

        public IAppSettingsViewModel AppSettingsViewModel
        {
            get { return _appSettingsViewModel; }
        }

        public DateTime CurrentTime
        {
            get { return _currentTime; }
        }

        public IViewModelBase VisibleViewModel
        {
            get { return _visibleViewModel; }
            // The setter is private, so only the command handlers in this class switch the view.
            // The notification passes the property name as a literal, which must be kept in step
            // if the property is renamed.
            private set
            {
                _visibleViewModel = value;
                RaisePropertyChanged("VisibleViewModel");
            }
        }

        #endregion

        #region Команды

        public DelegateCommand OpenAppSettingsToolCommand
        {
            get
            {
                // The command is created on first read and then cached in the field, so every
                // binding gets the same instance.
                return _openAppSettingsToolCommand ??
                       (_openAppSettingsToolCommand =
                        new DelegateCommand(OpenAppSettingsTool, true));
            }
        }
        private void OpenAppSettingsTool()
        {
            // Sets VisibleViewModel to null, so anything bound to it receives null.
            // AppSettingsViewModel stays reachable only through its own property.
            VisibleViewModel = null;
        }

        public DelegateCommand OpenSurveillanceToolCommand
        {
            get
            {
                // Cached the same way as OpenAppSettingsToolCommand. Running it calls
                // OpenSurveiilanceTool below.
                return _openSurveillanceToolCommand ??
                       (_openSurveillanceToolCommand =
                        new DelegateCommand(OpenSurveiilanceTool, true));
            }
        }

        public DelegateCommand OpenArchivePlayerCommand
        {
            get { return _openArchivePlayerCommand; }
        }
        #endregion

        #region Обработчики

        private void OpenSurveiilanceTool()
        {
            // Goes through the private setter so the PropertyChanged notification fires.
            VisibleViewModel = SurveillanceViewModel;
        }

        #endregion

        #region События

        public event EventHandler<OpenSurveillanceWindowEventArgs> OpenSurveillanceWindowRequest;
        public event EventHandler OpenArchivePlayerWindowRequest;
        public event EventHandler ActivateOnEvent;

        #endregion

        #region Методы

        public void Close()
        {
            throw new NotImplementedException();
        }

        public void SaveOpenedWindowsProperties(double mainLeft, double mainTop, double mainWidth, double mainHeight,
                                                WindowState windowState)
        {
            throw new NotImplementedException();
        }

        public IWindowProperties GetMainWindowProperties()
        {
            throw new NotImplementedException();
        }

        public void InitSurvWindows()
        {
            throw new NotImplementedException();
        }

        public void OnWindowClosing(object sender, CancelEventArgs e)
        {
            throw new NotImplementedException();
        }


        public IBlockService BlockService { get; private set; }

        /// <summary>
        /// Raises ActivateOnEvent with an empty EventArgs only when a handler is attached. Without
        /// subscribers the call does nothing, instead of failing on a null delegate.
        /// </summary>
        public void ActivateWindowOnEvent()
        {
            if (ActivateOnEvent != null)
                ActivateOnEvent(this, new EventArgs());
        }

        #endregion


        public bool IsEnableWindowsOpen
        {
            get { throw new NotImplementedException(); }
        }

        public void RefreshSurveillanceGrid(bool isDeleted = false)
        {
            throw new NotImplementedException();
        }

        public void RefreshViewModelGrid(bool isDeleted = false)
        {
            throw new NotImplementedException();
        }
    }
}
