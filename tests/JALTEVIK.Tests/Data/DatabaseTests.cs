using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALTEVIK.Data;
using Xunit;

namespace JALTEVIK.Tests.Data
{
    [Collection("Database")]
    public class DatabaseTests
    {
        [Fact]
        public void AnExistingFileIsLeftAsItIs()
        {
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "kept");

                JalteVikDatabase.CreateIfMissing(path);

                Assert.Equal("kept", File.ReadAllText(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [SqliteFact]
        public void ANewDatabaseHoldsTheRowsTheCodeReliesOn()
        {
            using (new TestDatabase())
            using (var db = new JalteVikEntities())
            {
                Assert.Equal(new[] { 1L, 2L }, db.schedules.Where(s => s.is_permanent).Select(s => s.id).OrderBy(id => id));
                Assert.Equal(8, db.day_type.Count());
                Assert.NotNull(db.session_info.Find(1));
                Assert.NotNull(db.archive_settings.First().record_folder);
                Assert.Contains(db.grid_scheme.ToList(), g => g.scheme.Skip(2).Distinct().Count() == 4);
                Assert.Equal(3, db.roles.Count());

                // Read as the system log reads its filter tree: nested lazy loads under an open reader.
                var concreteIds = new List<long>();
                foreach (var general in db.event_general_type)
                    foreach (var subtype in general.event_subtype)
                        concreteIds.AddRange(subtype.event_concrete_type.Select(c => c.id));
                Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6, 7, 8, 21, 54 }, concreteIds.OrderBy(id => id));
                Assert.NotNull(db.event_general_type.Find(3L));
            }
        }

        [SqliteFact]
        public void ADeviceWithItsChannelsInAGroupAndAFolderIsReadBack()
        {
            var added = new DateTime(2024, 1, 2, 3, 4, 5);
            using (new TestDatabase())
            {
                using (var db = new JalteVikEntities())
                {
                    var device = new device { name = "dvr", ip = "10.0.0.1", port = 8000, addition_date = added,
                                              vendor = new vendor { name = "vendor" }, device_type = new device_type { name = "type" } };
                    var first = new channel { name = "ch1", channel_number = 1, record_folder = db.record_folder.Find(1L) };
                    device.channels.Add(first);
                    device.channels.Add(new channel { name = "ch2", channel_number = 2 });
                    // A top group: parent_id names no group (with 0, the id of every unsaved row, EF
                    // would take the group for its own parent and find no order to insert in).
                    var group = new channel_group { name = "group", parent_id = -1 };
                    group.channels.Add(first);
                    db.devices.Add(device);
                    db.channel_group.Add(group);
                    db.SaveChanges();
                }
                using (var db = new JalteVikEntities())
                {
                    var device = db.devices.Single();
                    Assert.Equal(added, device.addition_date);
                    Assert.Equal("vendor", device.vendor.name);
                    Assert.Equal(new[] { "ch1", "ch2" }, device.channels.OrderBy(c => c.channel_number).Select(c => c.name));
                    var first = device.channels.Single(c => c.channel_number == 1);
                    Assert.Equal("group", first.channel_groups.Single().name);
                    Assert.Equal(1L, first.record_folder.id);
                    Assert.Null(device.channels.Single(c => c.channel_number == 2).record_folder);
                }
            }
        }

        [SqliteFact]
        public void AScheduleWithItsDailySchedulesAndIntervalsIsReadBack()
        {
            var start = new DateTime(2000, 1, 1, 8, 0, 0);
            using (new TestDatabase())
            {
                using (var db = new JalteVikEntities())
                {
                    var monday = new daily_schedule { day_type_id = 1 };
                    monday.schedule_interval.Add(new schedule_interval { start_time = start, stop_time = start.AddHours(10) });
                    var schedule = new schedule { name = "plan" };
                    schedule.daily_schedule.Add(monday);
                    schedule.daily_schedule.Add(new daily_schedule { day_type_id = 8 });
                    db.schedules.Add(schedule);
                    db.SaveChanges();
                }
                using (var db = new JalteVikEntities())
                {
                    var schedule = db.schedules.Single(s => s.name == "plan");
                    Assert.False(schedule.is_permanent);
                    Assert.Equal(new[] { "Понедельник", "Праздник" }, schedule.daily_schedule.OrderBy(d => d.day_type_id).Select(d => d.day_type.name));
                    var interval = schedule.daily_schedule.Single(d => d.day_type_id == 1).schedule_interval.Single();
                    Assert.Equal(start, interval.start_time);
                    Assert.Equal(start.AddHours(10), interval.stop_time);
                }
            }
        }

        [SqliteFact]
        public void AUserWithARoleIsReadBack()
        {
            using (new TestDatabase())
            {
                using (var db = new JalteVikEntities())
                {
                    db.users.Add(new user { id = "u1", username = "operator1", roles = { db.roles.Find("operator") } });
                    db.SaveChanges();
                }
                using (var db = new JalteVikEntities())
                {
                    Assert.Equal("operator", db.users.Find("u1").roles.Single().id);
                    Assert.Equal("operator1", db.roles.Find("operator").users.Single().username);
                }
            }
        }

        [SqliteFact]
        public void ASystemLogRowIsReadThroughTheViewWithItsTypeNames()
        {
            var time = new DateTime(2024, 5, 6, 7, 8, 9);
            using (new TestDatabase())
            {
                using (var db = new JalteVikEntities())
                {
                    var device = new device { name = "dvr", vendor = new vendor(), device_type = new device_type() };
                    db.system_log.Add(new system_log { event_concrete_type_id = 1, datetime = time, username = "admin",
                                                       message = "m", device_txt = "dvr", channel_txt = "ch1", device = device });
                    db.SaveChanges();
                }
                using (var db = new JalteVikEntities())
                {
                    // As the session log asks: chosen types, since a time, newest first.
                    var ids = new List<long> { 1 };
                    var row = db.system_log_view.Where(r => ids.Contains(r.event_concrete_type_id) && r.datetime >= time)
                        .OrderByDescending(r => r.datetime).Take(1).Single();
                    Assert.Equal(time, row.datetime);
                    Assert.Equal("admin", row.username);
                    Assert.Equal("dvr", row.device);
                    Assert.Equal("ch1", row.channel);
                    Assert.Equal("Ошибка добавления устройства", row.concrete_name);
                    Assert.Equal("Устройства", row.subtype_name);
                    Assert.Equal("Система", row.general_name);
                    Assert.Equal("dvr", db.system_log.Single().device.name);
                }
            }
        }
    }
}
