/*
 * Drives the main window: it switches the tool shown inside it, opens extra surveillance windows
 * and tracks them, and saves or restores the layout of all windows. Extra windows are requested
 * from the view through OpenSurveillanceWindowRequest, while their view models stay in a list
 * until each raises its close event. When saving, SaveOpenedWindowsProperties writes each window's
 * bounds together with the id of a grid saved for it. On startup the constructor restores the main
 * window's grid through InitMainWindow, and InitSurvWindows, called separately, reopens the other
 * windows from the same records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.BusinessLogic.Security.Interfaces;
using JALTEVIK.BusinessLogic.SystemMaintenance;
using JALTEVIK.BusinessLogic.SystemMaintenance.Enums;
using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;
using JALTEVIK.ViewModels.Security.Interface;
using JALTEVIK.ViewModels.SystemLog;
using System.Windows.Threading;
using System.Windows;

namespace JALTEVIK.ViewModels.Surveillance
{
	public class MainWindowViewModel : WindowDataContextViewModel, IMainWindowViewModel
	{
		/// <summary>
		/// View models of the extra surveillance windows only, not the main one; entries are added
		/// when a window opens and removed by RemoveSurvViewModel when it raises its close event.
		/// </summary>
		private readonly List<ISurveillanceViewModel> _openedSurveillanceViewModels = new List<ISurveillanceViewModel>();

		private IViewModelBase _visibleViewModel;
		/// <summary>
		/// Surveillance view model of the main window itself, created once in the constructor and
		/// also the first VisibleViewModel.
		/// </summary>
		private readonly ISurveillanceViewModel _surveillanceViewModel;
		private readonly IAppSettingsViewModel _appSettingsViewModel;
		private readonly ISystemPerimeter _systemPerimeter;
		private readonly ISystemLogVm _systemLogVm;
		private readonly ISystemStateManager _systemStateManager;
		private readonly ISurveillanceSystemGridRepository _surveillanceSystemGridRepository;
		private readonly IBlockService _blockService;
		private readonly IViewModelFactory _viewModelFactory;
		/// <summary>
		/// Set up in the constructor to tick once a second so that CurrentTime bindings refresh.
		/// </summary>
		private DispatcherTimer _timer = new DispatcherTimer();
		private bool _isWindowListEnabled;
		public ISurveillanceViewModel SurveillanceViewModel
		{
			get { return _surveillanceViewModel; }
		}

		public IAppSettingsViewModel AppSettingsViewModel
		{
			get { return _appSettingsViewModel; }
		}

		/// <summary>
		/// The tool shown inside the main window, switched between the surveillance and settings
		/// view models by the open commands.
		/// </summary>
		public IViewModelBase VisibleViewModel
		{
			get { return _visibleViewModel; }
			private set
			{
				_visibleViewModel = value;
				RaisePropertyChanged("VisibleViewModel");
			}
		}

		public IBlockService BlockService
		{
			get { return _blockService; }
		}

		/// <summary>
		/// The repository is cleared before any grid is saved, so the clearing cannot remove the
		/// grids saved below. The main window goes first in the list, followed by one entry per
		/// extra window, so a main window plus two extra windows yields three records.
		/// </summary>
		public void SaveOpenedWindowsProperties(double mainLeft, double mainTop, double mainWidth, double mainHeight, WindowState windowState)
		{
			//Delete previously saved surveillance grids 
			_surveillanceSystemGridRepository.DeleteAll();
			
			//list of windows sizes and positions
			List<IWindowProperties> windows = new List<IWindowProperties>();

			//Save main window position and id of saved surveillance grid
			var gridId = _surveillanceViewModel.SaveTempSurviellanceGrid();
			var mainWindowProperties = new WindowProperties { Left = mainLeft, Top = mainTop,Height = mainHeight, Width = mainWidth, WindowType = WindowType.MainWindow, SurveillanceGridId = gridId, WindowState = windowState};
			windows.Add(mainWindowProperties);

			//Iterate all opened surveillance windows, save position and id of surveillance grid for all of them
			foreach (var survViewModel in _openedSurveillanceViewModels)
			{
				var id = survViewModel.SaveTempSurviellanceGrid();
				// Extra windows are tagged NewWindow, which is the type InitSurvWindows filters on
				// when restoring them.
				var windowProperties = new WindowProperties { Left =survViewModel.WindowLeft, Top = survViewModel.WindowTop, Width = survViewModel.WindowWidth, Height = survViewModel.WindowHeigth, WindowType = WindowType.NewWindow, SurveillanceGridId = id, WindowState = survViewModel.WindowState};
				windows.Add(windowProperties);
			}

			//Save all settings about opened windows
			_systemStateManager.SaveWindowsStates(windows);
		}

		public IWindowProperties GetMainWindowProperties()
		{
			// Returns null when no main window record was saved; only the first MainWindow record
			// is used.
			return _systemStateManager.LoadWindowsStates().FirstOrDefault(s => s.WindowType == WindowType.MainWindow);
		}

		public void InitMainWindow()
		{
			var mainWindowProperties = _systemStateManager.LoadWindowsStates().FirstOrDefault(s => s.WindowType == WindowType.MainWindow);
			// A grid id of zero or below counts as no saved grid, and a missing repository entry
			// is skipped too; in both cases the main surveillance view is left as it was.
			if ((mainWindowProperties != null) && (mainWindowProperties.SurveillanceGridId > 0))
			{
				var surveillanceGridInfo = _surveillanceSystemGridRepository.GetById(mainWindowProperties.SurveillanceGridId);
				if (surveillanceGridInfo != null)
				{
					_surveillanceViewModel.OpenSavedGrid(surveillanceGridInfo);
				}
			}
		}

		public void InitSurvWindows()
		{
			var windowsProperties = _systemStateManager.LoadWindowsStates().ToList();
			var surveillanceWindows = windowsProperties.Where(wp => wp.WindowType == WindowType.NewWindow).ToList();
			foreach(IWindowProperties surveillanceWindow in surveillanceWindows)
			{
				// A view model is created for every NewWindow record, but it is kept and shown
				// only if its grid still exists; unlike InitMainWindow, no id check is made before
				// the lookup.
				var survViewModel = _viewModelFactory.GetSurveillanceViewModel();
				var surveillanceGridInfo = _surveillanceSystemGridRepository.GetById(surveillanceWindow.SurveillanceGridId);
				if (surveillanceGridInfo != null)
				{
					survViewModel.OpenSavedGrid(surveillanceGridInfo);
					_openedSurveillanceViewModels.Add(survViewModel);
					// Subscribing lets RemoveSurvViewModel drop it from the list when its window
					// closes, so a closed window is not saved on the next save.
					survViewModel.SurvViewModelCloseEvent += RemoveSurvViewModel;
					// The saved record is passed along so the view can place the window at its
					// stored bounds and state.
					RaiseOpenSurveillanceWindowRequest(new OpenSurveillanceWindowEventArgs(survViewModel, surveillanceWindow));
				}
			}
		}

		public void OnWindowClosing(object sender, CancelEventArgs e)
		{
			// While the block service reports blocked, any attempt to close the window is
			// cancelled.
			if (_blockService.IsBlocked)
			{
				e.Cancel = true;
			}
		}


		public void Close()
		{
			// Stops playback of the main surveillance view first, then closes every connection of
			// the system perimeter.
			SurveillanceViewModel.StopPlaybackCommand.Execute(this);
			_systemPerimeter.CloseAllConnections();
		}

		/// <summary>
		/// Read fresh on each get; the timer raises its change notice once a second so bound clocks
		/// update.
		/// </summary>
		public DateTime CurrentTime
		{
			get { return DateTime.Now; }
		}

		/// <summary>
		/// These getters, like the admin checks below, have no backing field, so the LoggedIn
		/// handler in the constructor raises their change notices after a login.
		/// </summary>
		public string CurrentUsername
		{
			get { return AccountHelper.CurrentUserIdentityName; }
		}
		public bool IsSettingsAvailable
		{
			get { return RolesHelper.IsAdmin(); }
		}

		public bool IsSystemLogAvailable
		{
			get { return RolesHelper.IsAdmin(); }
		}

		public bool IsArchiveAvailable
		{
			get { return RolesHelper.IsAdmin(); }
		}

		public bool IsWindowListEnabled
		{
			get { return _isWindowListEnabled; }
		}

		public MainWindowViewModel(IViewModelFactory viewModelFactory, IAppSettingsViewModel appSettingsViewModel, ISystemPerimeter systemPerimeter, ISystemLogVm systemLogVm, IAccountViewModel accountViewModel, ISystemStateManager systemStateManager, ISurveillanceSystemGridRepository surveillanceSystemGridRepository, IBlockService blockService)
		{
			_viewModelFactory = viewModelFactory;
			_appSettingsViewModel = appSettingsViewModel;
			_systemPerimeter = systemPerimeter;
			_systemLogVm = systemLogVm;
			_systemStateManager = systemStateManager;
			_surveillanceSystemGridRepository = surveillanceSystemGridRepository;
			_blockService = blockService;
			// The main surveillance view model is made visible before InitMainWindow loads the
			// saved grid into it.
			_surveillanceViewModel = viewModelFactory.GetSurveillanceViewModel();
			VisibleViewModel = _surveillanceViewModel;
			InitMainWindow();


			//start timers
			_timer.Tick += new EventHandler(_timer_Tick);
			_timer.Interval = new TimeSpan(0, 0, 1);
			_timer.Start();

			// The username and admin-only flags are computed on each read, so after a login the
			// view is told to read them again.
			accountViewModel.LoggedIn += (sender, args) =>
			{
				RaisePropertyChanged("CurrentUsername");
				RaisePropertyChanged("IsSettingsAvailable");
				RaisePropertyChanged("IsSystemLogAvailable");
				RaisePropertyChanged("IsArchiveAvailable");
			};
		}


		#region Window open commands
		private DelegateCommand _openSystemLogCommand;
		public DelegateCommand OpenSystemLogCommand
		{
			// Built on first read and cached, so bindings receive the same command instance every
			// time.
			get { return _openSystemLogCommand ?? (_openSystemLogCommand = new DelegateCommand(OpenSystemLogWindow)); }
		}

		private void OpenSystemLogWindow()
		{
			
		}

		private DelegateCommand _openSurveillanceToolCommand;
		public DelegateCommand OpenSurveillanceToolCommand
		{
			get { return _openSurveillanceToolCommand ?? (_openSurveillanceToolCommand = new DelegateCommand(OpenSurveillanceTool)); }
		}

		private void OpenSurveillanceTool()
		{
			VisibleViewModel = SurveillanceViewModel;
		}

		private DelegateCommand _openSurveilanceToolInNewWindowCommand;
		public DelegateCommand OpenSurveilanceToolInNewWindowCommand
		{
			get { return _openSurveilanceToolInNewWindowCommand ?? (_openSurveilanceToolInNewWindowCommand = new DelegateCommand(OpenSurveilanceViewModelInNewWindow)); }
		}

		private DelegateCommand _openArchivePlayerCommand;
		public DelegateCommand OpenArchivePlayerCommand
		{
			get { return _openArchivePlayerCommand ?? (_openArchivePlayerCommand = new DelegateCommand(OpenArchivePlayer)); }
		}

		private DelegateCommand _openAppSettingsToolCommand;

		public DelegateCommand OpenAppSettingsToolCommand
		{
			get { return _openAppSettingsToolCommand ?? (_openAppSettingsToolCommand = new DelegateCommand(OpenAppSettingsTool)); }
		}

		private void OpenSurveilanceViewModelInNewWindow()
		{
			var survViewModel = _viewModelFactory.GetSurveillanceViewModel();
			_openedSurveillanceViewModels.Add(survViewModel);
			survViewModel.SurvViewModelCloseEvent += RemoveSurvViewModel;
			// Null window properties mark a fresh window with no stored bounds, unlike the
			// restored windows in InitSurvWindows.
			RaiseOpenSurveillanceWindowRequest(new OpenSurveillanceWindowEventArgs(survViewModel, null));
		}

		private void RemoveSurvViewModel(object sender, EventArgs eventArgs)
		{
			try 
			{
				// If the sender is not a surveillance view model, the cast throws and the handler
				// does nothing.
				var surveillanceViewModel = (ISurveillanceViewModel) sender;
				surveillanceViewModel.SurvViewModelCloseEvent -= RemoveSurvViewModel;
				_openedSurveillanceViewModels.Remove(surveillanceViewModel);
			}
			catch (InvalidCastException) {}
		}

		private void _timer_Tick(object sender, EventArgs e)
		{
			RaisePropertyChanged("CurrentTime");
		}

		public event EventHandler<OpenSurveillanceWindowEventArgs> OpenSurveillanceWindowRequest;

		public event EventHandler OpenArchivePlayerWindowRequest;
		public event EventHandler ActivateOnEvent;
		
		public void ActivateWindowOnEvent()
		{
			// Returns without raising anything when no view has subscribed.
			if (ActivateOnEvent == null)
				return;
			ActivateOnEvent(this, new EventArgs());
		}

		protected virtual void RaiseOpenArchivePlayerWindowRequest()
		{
			// Copying the delegate to a local before the null check means a handler removed on
			// another thread between the check and the call cannot cause a null reference.
			EventHandler handler = OpenArchivePlayerWindowRequest;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		protected virtual void RaiseOpenSurveillanceWindowRequest(OpenSurveillanceWindowEventArgs args)
		{
			EventHandler<OpenSurveillanceWindowEventArgs> handler = OpenSurveillanceWindowRequest;
			if (handler != null) handler(this, args);
		}


		private void OpenArchivePlayer()
		{
			RaiseOpenArchivePlayerWindowRequest();
		}

		private void OpenAppSettingsTool()
		{
			VisibleViewModel = AppSettingsViewModel;
		}
		#endregion Window open commands

		/// <summary>
		/// Each read builds a new command that closes all connections of the system perimeter when
		/// run.
		/// </summary>
		public DelegateCommand WindowClosed
		{
			get 
			{
				return new DelegateCommand(
					() =>
					{
						_systemPerimeter.CloseAllConnections();
					});
	
			}
		}

	}
}
