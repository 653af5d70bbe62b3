/*
 * Declares the archive download page contract: all channels and a settable selection, the
 * fragments view model, an ArchivePackBuilder export mode, an export command with an OnExport
 * event carrying DownloadArchivePageEventArgs, plus SetChannel and an initialization told whether
 * the archive is local.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ArchivePackBuilder = JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder;
using Entities.DeviceOriented;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.Controls.DownloadArchive
{
    public interface IDownloadArchivePageControlVm
    {
        List<IChannelViewModel> Channels { get; }
        ObservableCollection<IChannelViewModel> SelectedChannels { get; set; }
        IDownloadArchiveFragmentsVm DownloadArchiveFragmentsVm { get; }
        ArchivePackBuilder.ExportArchiveMode ExportArchiveMode { get; set; }
        DelegateCommand ExportCommand { get; }
        event EventHandler<DownloadArchivePageEventArgs> OnExport;

        void SetChannel(IChannel channel);

        void Initalization(bool isLocalArchive);
    }
}
