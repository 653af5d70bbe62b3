/*
 * Plays a recording from a loopback device through PlayBackDeviceRecord with no window. The test
 * authorizes a Device, finds its channel's record for the day and collects frame times from
 * NewFrameInfo. It then stops and restarts playback at a later time to check the seek, and checks
 * the speed limits. The frame list is read and written under its own lock while
 * DeviceTests.Site.WaitFor pumps the dispatcher and polls it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devices;
using Entities.DeviceOriented;
using JALTEVIK.Tests.Devices;
using Xunit;

namespace JALTEVIK.Tests.Export
{
    public class DevicePlaybackTests
    {
        // As DeviceArchivePlayBackViewModel drives it (its hidden WinForms host needs a window):
        // the records of the tree's channel, start at the record's start, seek by a restart later on.
        [Fact]
        public void AStandInRecordingPlaysFrameByFramePastAMotionReportAndASeekMovesTheFrameTimes()
        {
            var start = new DateTime(2026, 3, 2, 10, 0, 0);
            using (var standIn = new StandInDevice("127.0.0.9", "admin", "12345", 1, 0))
            {
                // A ten-second recording on channel 1.
                standIn.AddRecording(1, start, start.AddSeconds(10));
                var device = new Device(standIn.Address, standIn.Port, "admin", "12345");
                device.Authorize();
                // Searches the whole day holding the start; Single fails if the recording comes
                // back split or missing.
                var record = PlayBackDeviceRecord.Find(device.Channels.Single(), start.Date, start.Date.AddDays(1)).Single();
                Assert.Equal(new[] { start, start.AddSeconds(10) }, new[] { record.NetRecordFileInfo.StartTime, record.NetRecordFileInfo.EndTime });
                var frames = new List<DateTime>();
                record.NewFrameInfo += (sender, e) => { lock (frames) frames.Add(e.DateTime); };

                // IntPtr.Zero: no window handle is given for drawing.
                record.StartPlaybackByTime(IntPtr.Zero, record.NetRecordFileInfo.StartTime);
                DeviceTests.Site.WaitFor(() => { lock (frames) return frames.Count >= 1; });
                // The motion report arrives mid-playback, and frames must keep coming past it.
                standIn.RaiseMotion(1, true); // the device reports it on every session, the playback's too
                DeviceTests.Site.WaitFor(() => { lock (frames) return frames.Count >= 3; });
                record.StopPlayBack();
                lock (frames)
                {
                    // Frames are 100 ms apart from the record's start.
                    Assert.Equal(new[] { start, start.AddMilliseconds(100), start.AddMilliseconds(200) }, frames.Take(3));
                    frames.Clear();
                }
                // A restart five seconds in acts as the seek.
                record.StartPlaybackByTime(IntPtr.Zero, start.AddSeconds(5));
                DeviceTests.Site.WaitFor(() => { lock (frames) return frames.Count >= 1; });

                Assert.Equal(start.AddSeconds(5), frames[0]);
                // Three speed-ups succeed and a fourth is refused; a slow-down then succeeds.
                Assert.Equal(new[] { true, true, true, false, true }, new[] { record.FastPlayBack(), record.FastPlayBack(), record.FastPlayBack(), record.FastPlayBack(), record.SlowPlayBack() });
                record.StopPlayBack();
                device.Close();
            }
        }
    }
}
