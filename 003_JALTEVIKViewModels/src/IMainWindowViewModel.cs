/*
 * Contract for the main window. It exposes the current user, which areas are available (settings,
 * system log, archive), the surveillance and settings view models, the clock, and the view model
 * currently shown. Commands open the settings, surveillance and archive player tools, and the
 * open-window events ask the view to create those windows.
 */
using System;
using DevExpress.Xpf.Mvvm;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.ComponentModel;
using JALTEVIK.BusinessLogic;
using JALTEVIK.ViewModels.Surveillance;
using JALTEVIK.ViewModels.SystemTab.Interface;
using JALTEVIK.ViewModels.Security.Interface;
using JALTEVIK.ViewModels.AlarmRules;
using JALTEVIK.BusinessLogic.Security.Interfaces;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;
using CommonServiceLocator;
using JALTEVIK.BusinessLogic.Archive.ManualRecordController;
using JALTEVIK.BusinessLogic.RuleService;

namespace JALTEVIK.ViewModels
{
    public interface IMainWindowViewModel : IViewModelBase
    {
        String CurrentUsername { get; }
        Boolean IsSettingsAvailable { get; }
        Boolean IsSystemLogAvailable { get; }
        Boolean IsArchiveAvailable { get; }
        ISurveillanceViewModel SurveillanceViewModel { get; }
        IAppSettingsViewModel AppSettingsViewModel { get; }
        DateTime CurrentTime { get; }
        IViewModelBase VisibleViewModel { get;}
        DelegateCommand OpenAppSettingsToolCommand { get; }
        DelegateCommand OpenSurveillanceToolCommand { get; }
        DelegateCommand OpenArchivePlayerCommand { get; }

        event EventHandler<OpenSurveillanceWindowEventArgs> OpenSurveillanceWindowRequest;
        event EventHandler OpenArchivePlayerWindowRequest;

        void Close();

        /// <summary>
        /// Takes the main window's position, size and state as plain values, so the view model
        /// needs no Window object; GetMainWindowProperties hands properties back as an
        /// IWindowProperties.
        /// </summary>
        void SaveOpenedWindowsProperties(double mainLeft, double mainTop, double mainWidth, double mainHeight,
         WindowState windowState);

        IWindowProperties GetMainWindowProperties();

        void InitSurvWindows();


        /// <summary>
        /// Has the signature of a Window.Closing handler, so it can be attached directly to that
        /// event; setting e.Cancel to true keeps the window open.
        /// </summary>
        void OnWindowClosing(object sender, CancelEventArgs e);

        IBlockService BlockService { get; }

        event EventHandler ActivateOnEvent;

        /// <summary>
        /// This is a plain method alongside the ActivateOnEvent event, which is what subscribers
        /// attach to.
        /// </summary>
        void ActivateWindowOnEvent();
    }
}
