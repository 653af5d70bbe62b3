using System.IO;
using System.Linq;
using System.Threading;
using Entities.DeviceOriented;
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
        public void ACellPlaysItsChannelRecordsItByHandAndClosingStopsBothUnlessTheRecordingIsKept()
        {
            using (var archive = new RecordFolderTests.Archive())
            {
                var channel = archive.Site.Perimeter.DeviceCollection.Single().Channels.Single();
                var manualRecord = new ManualRecordControllerManager(archive.Recorder);
                var cell = new SurveillanceCellViewModel(new SurveillanceCell(0, channel), new VisibleFormatParameters(),
                    manualRecord, StreamTypes.Secondary, archive.Settings);
                var closeRequests = 0;
                cell.CloseRequest += (sender, e) => closeRequests++;

                Assert.Equal(new[] { StreamTypes.Primary, StreamTypes.Secondary }, cell.AvaliableStreamTypes.ToArray());
                Assert.Equal(StreamTypes.Secondary, cell.SelectedMediaSource.Stream.StreamType);
                var source = cell.SelectedMediaSource.MediaSource;
                DeviceTests.Site.WaitFor(() => source.DrawnFrames >= 2);

                cell.StartRecord();
                Thread.Sleep(1500);

                Assert.True(cell.IsRecorded);
                var file = Directory.GetFiles(archive.Settings.DefaultRecordFolder.Path, "*.rec").Single();
                DeviceTests.Site.WaitFor(() => new FileInfo(file).Length > 0);

                cell.Close();

                Assert.Equal(1, closeRequests);
                Assert.False(source.IsPlaying);
                Assert.False(archive.Recorder.IsRecording(channel.Id));
                using (var db = new JalteVikEntities())
                    Assert.True(db.record_file.Single().stop_record.HasValue);

                var kept = new SurveillanceCellViewModel(new SurveillanceCell(0, channel), new VisibleFormatParameters(),
                    manualRecord, StreamTypes.Primary, archive.Settings);
                kept.StartRecord();
                kept.Close(false);

                Assert.True(archive.Recorder.IsRecording(channel.Id));
                Assert.False(kept.SelectedMediaSource.MediaSource.IsPlaying);
            }
        }
    }
}
