/*
 * Exports archive fragments to files and checks their contents. The Export fixture wires a
 * DownloadArchivePageControlVm to a DownloadArhive or DeviceDownloadArhive helper over a Site,
 * with two one-frame record files on disk. Run fills the page's fragments, executes its export
 * command and waits through the dispatcher until the helper's ExportFinished count rises. It then
 * returns the text of each file written under the mode's folder. The busy overlay's property
 * changes are logged in order to check the progress sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Entities.DeviceOriented;
using GUI.Client;
using GUI.UiCore;
using JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.Controls.TabControl.TabCommandControls;
using JALTEVIK.Tests.Data;
using JALTEVIK.Tests.Devices;
using JALTEVIK.ViewModels;
using JALTEVIK.ViewModels.Controls.DownloadArchive;
using JALTEVIK.ViewModels.Controls.Utils;
using Xunit;

namespace JALTEVIK.Tests.Export
{
    [Collection("Database")]
    public class ExportTests
    {
        // The export page over the stand-in camera's channel, with two recorded files of today
        // (10:00-10:10 "A", 11:00-11:10 "B"), handing its request to the export helper as the
        // page's view does, and the busy overlay.
        private sealed class Export : IDisposable
        {
            /// <summary>
            /// A unique temporary folder per fixture, so runs never read each other's files.
            /// </summary>
            public readonly string Folder = Path.Combine(Path.GetTempPath(), "jaltevik-export-" + Guid.NewGuid().ToString("N"));
            /// <summary>
            /// Built by a field initializer, so the constructor body can already use its perimeter.
            /// </summary>
            public readonly DeviceTests.Site Site = new DeviceTests.Site();
            public readonly IChannel Channel;
            public readonly DownloadArchivePageControlVm Page;
            public readonly BusyIndicatorViewModel Busy = new BusyIndicatorViewModel();
            public readonly List<string> Overlay = new List<string>();
            public readonly DownloadArhive Helper;
            /// <summary>
            /// Incremented on each ExportFinished; Run and the tests wait for it to rise.
            /// </summary>
            public int Finished;

            public Export(bool fromDevice = false)
            {
                // With fromDevice the helper reads records from the device itself rather than from
                // local files.
                Helper = fromDevice ? new DeviceDownloadArhive() : new DownloadArhive();
                Helper.Initialization(Site.Perimeter, null);
                Helper.ExportFinished += (sender, e) => Finished++;
                Channel = Site.AddByHand(Site.Camera, "12345").Channels.Single();
                Directory.CreateDirectory(Folder);
                var records = new RecordFileRepository();
                foreach (var hour in new[] { 10, 11 })
                {
                    var path = Path.Combine(Folder, hour + ".rec");
                    // One frame as RecordService keeps it: time, length, data.
                    File.WriteAllBytes(path, BitConverter.GetBytes(DateTime.Today.AddHours(hour).Ticks).Concat(BitConverter.GetBytes(1)).Concat(Encoding.ASCII.GetBytes(hour == 10 ? "A" : "B")).ToArray());
                    // Each record runs from the hour to ten minutes past it.
                    records.SetStop(records.Add(Channel.Id, path, DateTime.Today.AddHours(hour)), DateTime.Today.AddHours(hour).AddMinutes(10));
                }
                // Logs every change as name=value, read by reflection, which gives the ordered
                // trace the progress test filters.
                Busy.PropertyChanged += (sender, e) => { lock (Overlay) Overlay.Add(e.PropertyName + "=" + typeof(BusyIndicatorViewModel).GetProperty(e.PropertyName).GetValue(Busy)); };
                Page = new DownloadArchivePageControlVm(Site.Perimeter, new RepositoryManager(), Site.Log, new DownloadArchiveFragmentsVm());
                // Output goes into a subfolder named after the mode, so OneFile and Separate runs
                // stay apart.
                Page.OnExport += (sender, e) => Helper.Export(new DownloadArhiveInfoByFragment(e.Fragments, Path.Combine(Folder, e.Mode.ToString()), true, e.IdChannels, e.Mode));
            }

            public string[] Run(ExportArchiveMode mode, params int[] hours)
            {
                Page.Initalization(true);
                // Cleared so each run exports only the fragments it names.
                Page.DownloadArchiveFragmentsVm.Fragments.Clear();
                foreach (var hour in hours)
                    Page.DownloadArchiveFragmentsVm.Fragments.Add(new DownloadArchiveFragment { Date = DateTime.Today, Start = TimeSpan.FromHours(hour - 0.1), End = TimeSpan.FromHours(hour + 0.5) });
                Page.ExportArchiveMode = mode;
                // The count before the export; the wait ends once it is higher.
                var finished = Finished;
                Page.ExportCommand.Execute(null);
                DeviceTests.Site.WaitFor(() => Finished > finished);
                var folder = Path.Combine(Folder, mode.ToString());
                // Files are read in name order; if no folder was made, nothing was exported and
                // the result is empty.
                return Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f).Select(File.ReadAllText).ToArray() : new string[0];
            }

            public void Dispose()
            {
                Site.Dispose();
                // Recursive delete, after the Site is disposed.
                Directory.Delete(Folder, true);
            }
        }

        [Fact]
        public void AFragmentLyingInsideAnotherIsDroppedBeforeTheExportWithoutAQuestion()
        {
            // The page gets no perimeter, repositories or log; only its fragment handling is
            // exercised.
            var page = new DownloadArchivePageControlVm(null, null, null, new DownloadArchiveFragmentsVm());
            page.SelectedChannel = new ChannelViewModel(new Entities.DeviceOriented.Fakes.FakeChannel(), null, null);
            // The second 10 to 12 fragment lies inside the first and is dropped, leaving two.
            foreach (var hours in new[] { new[] { 10, 12 }, new[] { 10, 12 }, new[] { 13, 14 } })
                page.DownloadArchiveFragmentsVm.Fragments.Add(new DownloadArchiveFragment { Date = DateTime.Today, Start = TimeSpan.FromHours(hours[0]), End = TimeSpan.FromHours(hours[1]) });
            List<PackFragment> exported = null;
            page.OnExport += (sender, e) => exported = e.Fragments;

            page.ExportCommand.Execute(null);

            Assert.Equal(new[] { "10:00:00-12:00:00", "13:00:00-14:00:00" }, exported.Select(f => f.Start + "-" + f.End));
            // A fragment whose start is after its end is invalid.
            Assert.False(new DownloadArchiveFragment { Start = TimeSpan.FromHours(12), End = TimeSpan.FromHours(10) }.IsValid);
        }

        [SqliteFact]
        public void TwoFragmentsGoIntoOneFileOrOneFileEachWithTheProgressOnTheBusyOverlay()
        {
            using (var export = new Export())
            {
                // OneFile joins the data of both files into AB, while Separate writes one file
                // each.
                Assert.Equal(new[] { "AB" }, export.Run(ExportArchiveMode.OneFile, 10, 11));
                Assert.Equal(new[] { "A", "B" }, export.Run(ExportArchiveMode.Separate, 10, 11));

                // The trace starts at the last start of a download; values of -1 and 0 and the
                // fragment flags are filtered out, leaving the file count, each file's progress
                // and index, and the end.
                Assert.Equal(new[] { "IsDownloadStarted=True", "DownloadedFilesCount=2", "DownloadProgress=100", "DownloadedFileIndex=1", "DownloadProgress=100", "DownloadedFileIndex=2", "IsDownloadStarted=False" },
                    export.Overlay.Skip(export.Overlay.LastIndexOf("IsDownloadStarted=True")).Where(p => !p.StartsWith("IsDownloadFragement") && !p.EndsWith("=-1") && !p.EndsWith("=0")));
                // Each run finished exactly once.
                Assert.Equal(2, export.Finished);
            }
        }

        [SqliteFact]
        public void ARemovedDevicesChannelStillFindsItsRecordsAndAStoppedExportEndsOnce()
        {
            using (var export = new Export())
            {
                export.Site.Perimeter.RemoveDevice(export.Channel.CoupledDevice);

                // The removed device's channel still finds the 11:00 record.
                Assert.Equal(new[] { "B" }, export.Run(ExportArchiveMode.OneFile, 11));

                // Stops the export as soon as the overlay reports it started.
                export.Busy.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "IsDownloadStarted" && export.Busy.IsDownloadStarted)
                        export.Busy.StopDownloadedCommand.Execute(null);
                };
                // The stopped export writes no files.
                Assert.Empty(export.Run(ExportArchiveMode.Separate, 10, 11));
                // The pause leaves time for a second ExportFinished; the count stays at 2, one per
                // run.
                System.Threading.Thread.Sleep(300);
                Assert.Equal(2, export.Finished);
            }
        }

        // The page exports the channels its list puts into SelectedChannels (the view's list fills
        // them as the user picks): the recorder's channel 2, not the first channel.
        [SqliteFact]
        public void ThePageExportsTheChannelPickedInItsList()
        {
            using (var export = new Export(true))
            {
                // ElementAt(1) is the recorder's channel 2.
                var channel = export.Site.AddByHand(export.Site.Recorder, "54321").Channels.ElementAt(1);
                // 200 ms of recording on channel 2, which at 100 ms per frame gives frames 0 and
                // 1.
                export.Site.Recorder.AddRecording(2, DateTime.Today.AddHours(10), DateTime.Today.AddHours(10).AddMilliseconds(200));
                var changed = new List<string>();
                export.Page.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
                export.Page.Initalization(true);
                // A list bound before the initialization follows the new channels and selection.
                Assert.Contains("Channels", changed);
                // Both notifications must come from Initalization so a list bound earlier follows
                // them.
                Assert.Contains("SelectedChannels", changed);
                var picked = export.Page.Channels.Single(c => c.ChannelModel.Id == channel.Id);
                export.Page.SelectedChannel = picked;
                export.Page.SelectedChannels = new System.Collections.ObjectModel.ObservableCollection<IChannelViewModel> { picked };
                export.Page.DownloadArchiveFragmentsVm.Fragments.Add(new DownloadArchiveFragment { Date = DateTime.Today, Start = TimeSpan.FromHours(9.9), End = TimeSpan.FromHours(10.5) });

                export.Page.ExportCommand.Execute(null);

                DeviceTests.Site.WaitFor(() => export.Finished == 1);
                var file = Directory.GetFiles(Path.Combine(export.Folder, ExportArchiveMode.OneFile.ToString())).Single();
                // The file name starts with the picked channel's id and an underscore.
                Assert.StartsWith(channel.Id + "_", Path.GetFileName(file));
                Assert.Equal("frame 0\nframe 1\n", File.ReadAllText(file));
            }
        }

        // The camera recorded by RecordService for 3 s: the tab's export of one second of it holds
        // the frames of that second only, where an export of all its time holds them all.
        [SqliteFact]
        public void ALocalExportHoldsTheRecordedFramesOfItsRangeOnly()
        {
            using (var archive = new Archive.RecordFolderTests.Archive())
            {
                // The archive's site holds one device with one channel.
                var channel = archive.Site.Perimeter.DeviceCollection.Single().Channels.Single();
                var helper = new DownloadArhive();
                helper.Initialization(archive.Site.Perimeter, null);
                var finished = 0;
                helper.ExportFinished += (sender, e) => finished++;
                archive.Recorder.StartManualRecord(channel.Id);
                // About three seconds of manual recording.
                System.Threading.Thread.Sleep(3000);
                archive.Recorder.StopManualRecord(channel.Id);
                DateTime start;
                using (var db = new JALTEVIK.Data.JalteVikEntities())
                    start = db.record_file.Single().start_record;
                // Truncates the start to a whole second, e.g. 10:00:00.7 becomes 10:00:00, so the
                // offsets below fall on second boundaries.
                start = start.AddTicks(-(start.Ticks % TimeSpan.TicksPerSecond));
                Func<int, int, string> export = (from, to) =>
                {
                    var folder = Path.Combine(archive.Folder, "export" + from);
                    var done = finished;
                    // The node spans four seconds, covering the whole three-second recording.
                    var node = new NodeViewData(new RecordNodeData(channel.Id, start, start.AddSeconds(4), null, channel), null);
                    helper.Export(new DownloadArhiveInfo(new List<NodeViewData> { node }, start.AddSeconds(from), start.AddSeconds(to), folder, false));
                    DeviceTests.Site.WaitFor(() => finished > done);
                    return File.ReadAllText(Directory.GetFiles(folder).Single());
                };

                // Zero to sixty seconds covers everything recorded.
                var all = export(0, 60);
                var second = export(1, 2);

                Assert.StartsWith("Primary frame 0\n", all);
                Assert.StartsWith("Primary frame ", second);
                // The one-second export is a continuous part of the full one and shorter.
                Assert.Contains(second, all);
                Assert.True(second.Length < all.Length);
            }
        }

        [SqliteFact]
        public void AnExportFromTheDeviceWritesTheFramesItKeeps()
        {
            using (var export = new Export(true))
            {
                // 300 ms of recording, three frames at 100 ms each.
                export.Site.Camera.AddRecording(1, DateTime.Today.AddHours(10), DateTime.Today.AddHours(10).AddMilliseconds(300));

                // Only the 10:00 recording exists on the device, so one file holds its three
                // frames.
                Assert.Equal(new[] { "frame 0\nframe 1\nframe 2\n" }, export.Run(ExportArchiveMode.OneFile, 10, 11));

                // The tab's command bar hands on the selected record nodes.
                var start = DateTime.Today.AddHours(10);
                var node = new NodeViewData(new RecordNodeData(export.Channel.Id, start, start.AddSeconds(1), null, export.Channel), null);
                // The node path goes through DownloadArhiveInfo rather than the page.
                export.Helper.Export(new DownloadArhiveInfo(new List<NodeViewData> { node }, start, start.AddSeconds(1), Path.Combine(export.Folder, "nodes"), false));
                DeviceTests.Site.WaitFor(() => export.Finished == 2);
                // The device export's file is found by its .rva extension.
                Assert.Equal("frame 0\nframe 1\nframe 2\n", File.ReadAllText(Directory.GetFiles(Path.Combine(export.Folder, "nodes"), "*.rva").Single()));
            }
        }
    }
}
