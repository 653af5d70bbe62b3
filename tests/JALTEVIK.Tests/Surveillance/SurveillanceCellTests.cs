/*
 * Tests SurveillanceCellViewModel on a live channel and on a bare one. The first test builds a
 * cell on the single channel of a test archive and waits for frames. It then starts a manual
 * recording through a ManualRecordControllerManager that two cells share, and checks what Close
 * and Close(false) each stop. It also checks that an alarm recording outlasts the cell's
 * StopRecord. The second test closes a cell before its channel is initialized through reflection,
 * then checks that the late report gives the cell no media source.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Entities.DeviceOriented;
using GalaSoft.MvvmLight.Threading;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Archive.ManualRecordController;
using JALTEVIK.Data;
using JALTEVIK.Tests.Archive;
using JALTEVIK.Tests.Data;
using JALTEVIK.Tests.Devices;
using JALTEVIK.ViewModels;
using JALTEVIK.ViewModels.Surveillance;
using Xunit;

namespace JALTEVIK.Tests.Surveillance
{
    // SurveillanceViewModel keeps a WindowState (PresentationFramework) and does not load under Mono:
    // its cells are built here as it builds them.
    [Collection("Database")]
    public class SurveillanceCellTests
    {
        [SqliteFact]
        public void ACellPlaysItsChannelRecordsItByHandAndClosingStopsBothUnlessTheRecordingIsKeptOrAnAlarmRecordsIt()
        {
            using (var archive = new RecordFolderTests.Archive())
            {
                // Single() fails the test unless the archive's perimeter holds exactly one device
                // with exactly one channel.
                var channel = archive.Site.Perimeter.DeviceCollection.Single().Channels.Single();
                var manualRecord = new ManualRecordControllerManager(archive.Recorder);
                // The cell asks for the Secondary stream; the asserts below check that both stream
                // types are offered and the requested one is selected.
                var cell = new SurveillanceCellViewModel(new SurveillanceCell(0, channel), new VisibleFormatParameters(),
                    manualRecord, StreamTypes.Secondary, archive.Settings);
                var closeRequests = 0;
                cell.CloseRequest += (sender, e) => closeRequests++;

                Assert.Equal(new[] { StreamTypes.Primary, StreamTypes.Secondary }, cell.AvaliableStreamTypes.ToArray());
                Assert.Equal(StreamTypes.Secondary, cell.SelectedMediaSource.Stream.StreamType);
                var source = cell.SelectedMediaSource.MediaSource;
                // WaitFor blocks until two frames are drawn, so playback is running before
                // recording starts.
                DeviceTests.Site.WaitFor(() => source.DrawnFrames >= 2);

                cell.StartRecord();
                // The pause gives the recorder time to write before IsRecorded and the record file
                // are checked.
                Thread.Sleep(1500);

                Assert.True(cell.IsRecorded);
                // Single() requires exactly one .rec file in the default record folder, so the
                // manual start made one file.
                var file = Directory.GetFiles(archive.Settings.DefaultRecordFolder.Path, "*.rec").Single();
                DeviceTests.Site.WaitFor(() => new FileInfo(file).Length > 0);

                // Close with no argument ends both playback and recording: the request event fires
                // once, the source stops, the recorder drops the channel and the database row gets
                // its stop time.
                cell.Close();

                Assert.Equal(1, closeRequests);
                Assert.False(source.IsPlaying);
                Assert.False(archive.Recorder.IsRecording(channel.Id));
                using (var db = new JalteVikEntities())
                    Assert.True(db.record_file.Single().stop_record.HasValue);

                // A second cell on the same channel, on the Primary stream, shares the same
                // manual-record manager.
                var kept = new SurveillanceCellViewModel(new SurveillanceCell(0, channel), new VisibleFormatParameters(),
                    manualRecord, StreamTypes.Primary, archive.Settings);
                kept.StartRecord();
                // Close(false) stops playback but leaves the manual recording running, as the next
                // two asserts check.
                kept.Close(false);

                Assert.True(archive.Recorder.IsRecording(channel.Id));
                Assert.False(kept.SelectedMediaSource.MediaSource.IsPlaying);

                // An alarm reaction's recording outlasts the cell's stop; it ends with the alarm.
                archive.Recorder.StartAlarmRecord(channel.Id);
                kept.StopRecord();
                Assert.True(archive.Recorder.IsRecording(channel.Id));
                // Only stopping the alarm ends the channel's recording.
                archive.Recorder.StopAlarmRecord(channel.Id);
                Assert.False(archive.Recorder.IsRecording(channel.Id));
            }
        }

        // A layout opened while its devices still connect and closed before they report: the
        // closed cells must not start playing when the channel reports its streams later.
        [Fact]
        public void ACellClosedBeforeItsChannelReportsDoesNotPlayWhenItReports()
        {
            // Reset before Initialize sets the helper up anew in this test, whatever earlier tests
            // left.
            DispatcherHelper.Reset();
            DispatcherHelper.Initialize();
            // The channel is built directly rather than through a site, so it reports nothing
            // until its non-public Initialize is invoked below.
            var channel = new Channel(new Device("127.0.0.1", 1, "admin", "12345"), 0, "Камера");
            var cell = new SurveillanceCellViewModel(new SurveillanceCell(0, channel), new VisibleFormatParameters(),
                null, StreamTypes.Primary, null);

            cell.Close();
            // Reflection calls Channel's non-public Initialize with a Connected status and one
            // Primary stream, the report the closed cell must ignore.
            typeof(Channel).GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(channel,
                new object[] { ChannelStatuses.Connected, new List<IStream> { new Entities.DeviceOriented.Stream(StreamTypes.Primary) } });

            // A null SelectedMediaSource shows the closed cell did not take up the reported
            // stream.
            Assert.Null(cell.SelectedMediaSource);
        }
    }
}
