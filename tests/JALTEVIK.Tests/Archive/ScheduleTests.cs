/*
 * Exercises the schedules screen on a fresh database: creating a schedule, adding intervals per
 * day, saving and reloading, copying a day across the week, and the merge and validation rules of
 * saving. NewSchedulesScreen builds the view model with the given planner, or a new one, and marks
 * its tab selected. Plan flattens one day of the selected schedule into the string the assertions
 * compare. Each reload goes through a new ArchiveSettings, so values come back from the store
 * rather than from the edited objects.
 */
using System;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.Tests.Data;
using JALTEVIK.ViewModels;
using JALTEVIK.ViewModels.Archive;
using Xunit;

namespace JALTEVIK.Tests.Archive
{
    [Collection("Database")]
    public class ScheduleTests
    {
        private static SchedulesViewModel NewSchedulesScreen(ArchiveSettings settings, RecordPlanner planner = null)
        {
            return new SchedulesViewModel(settings, planner ?? new RecordPlanner(settings), new RuleService()) { IsTabSelected = true };
        }

        private static string Plan(SchedulesViewModel vm, DayOfWeek day)
        {
            // A day with 08:00-10:00 and 13:00-14:00 gives "08:00:00-10:00:00,13:00:00-14:00:00";
            // a day without intervals gives an empty string.
            return string.Join(",", vm.SelectedSchedule.GetDailyScheduleByDayOfWeek(day).Intervals.Select(i => i.Start + "-" + i.Stop));
        }

        [SqliteFact]
        public void ANewScheduleWithIntervalsOnTwoDaysSavesReloadsAndEditsAgainAndDeletingOneAChannelUsesEndsItsPlan()
        {
            using (new TestDatabase())
            {
                var vm = NewSchedulesScreen(new ArchiveSettings());
                vm.AddNewScheduleCommand.Execute(null);
                vm.SelectedSchedule = vm.Schedules.Single();
                vm.SelectedDailySchedule = vm.MondaySchedule;
                // An added interval spans the whole day, 00:00:00-23:59:59, as the Monday check
                // after the reload shows.
                vm.AddIntervalCommand.Execute(null);
                vm.SelectedDailySchedule = vm.FridaySchedule;
                vm.AddIntervalCommand.Execute(null);
                vm.FridaySchedule.Intervals.Single().Stop = new TimeSpan(12, 0, 0);
                Assert.True(vm.SaveScheduleCommand.CanExecute(null));

                vm.SaveScheduleCommand.Execute(null);
                // This later edit makes the screen savable again but is never saved, so the reload
                // still reads 12:00 on Friday.
                vm.FridaySchedule.Intervals.Single().Stop = new TimeSpan(13, 0, 0);
                Assert.True(vm.SaveScheduleCommand.CanExecute(null));

                var settings = new ArchiveSettings();
                var planner = new RecordPlanner(settings);
                var reloaded = NewSchedulesScreen(settings, planner);
                Assert.Equal(Resources.DefaultScheduleName, reloaded.SelectedSchedule.Name);
                Assert.Equal("00:00:00-23:59:59", Plan(reloaded, DayOfWeek.Monday));
                Assert.Equal("00:00:00-12:00:00", Plan(reloaded, DayOfWeek.Friday));
                Assert.Equal("", Plan(reloaded, DayOfWeek.Tuesday));
                // A screen that was just loaded has no changes, so there is nothing to save.
                Assert.False(reloaded.SaveScheduleCommand.CanExecute(null));

                var id = reloaded.SelectedSchedule.Id;
                // Channel 5 is linked to the saved schedule in the same settings object the
                // planner holds, so the planner sees it without a reload.
                settings.ScheduleSettings.AddOrUpdate(5, settings.ScheduleSettings.Schedules.Single(s => s.Id == id));
                Assert.True(reloaded.IsScheduleUsedInSystem(id));
                // The moment is a Monday at 10:00, inside the whole-day Monday interval.
                var monday = new DateTime(2024, 1, 1, 10, 0, 0);
                Assert.True(planner.IsRecordTime(5, monday));

                // Another schedule is added so the list still holds one after the delete. The
                // asserts below show that the schedule removed is the one channel 5 used, which
                // ends its record time.
                reloaded.AddNewScheduleCommand.Execute(null);
                reloaded.DeleteScheduleCommand.Execute(null);
                // The list lets go of the deleted schedule while another one is left.
                reloaded.SelectedSchedule = null;

                Assert.False(planner.IsRecordTime(5, monday));
                Assert.False(reloaded.IsScheduleUsedInSystem(id));
            }
        }

        [SqliteFact]
        public void CopyingADayToAllDaysGivesEveryDayItsIntervalsAndTheHolidaysACopyOfThem()
        {
            using (new TestDatabase())
            {
                var vm = NewSchedulesScreen(new ArchiveSettings());
                vm.AddNewScheduleCommand.Execute(null);
                vm.SelectedSchedule = vm.Schedules.Single();
                vm.SelectedDailySchedule = vm.WednesdaySchedule;
                vm.AddIntervalCommand.Execute(null);
                vm.WednesdaySchedule.Intervals.Single().Start = new TimeSpan(8, 0, 0);
                var copy = new SchedulesCopyViewModel(vm);
                // The test expects the hidden copy mode to be the one copying from Wednesday, the
                // day selected on the screen.
                copy.Initialization();
                Assert.Equal(ScheduleCopy.CopySelectedDailyScheduleFromWednesday, copy.HideScheduleCopyMode);

                copy.ScheduleCopyMode = ScheduleCopy.CopySelectedDailyScheduleToAllDays;
                copy.ApplyCommand.Execute(null);

                foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                {
                    Assert.Equal("08:00:00-23:59:59", Plan(vm, day));
                }
                // Copying to all days leaves the holiday schedule out.
                Assert.Empty(vm.HolidaySchedule.Intervals);

                copy.ScheduleCopyMode = ScheduleCopy.CopySelectedDailyScheduleToAllDaysAndHolidays;
                copy.ApplyCommand.Execute(null);
                vm.WednesdaySchedule.Intervals.Single().Start = new TimeSpan(9, 0, 0);
                // The holiday got its own copy: changing Wednesday afterwards leaves it at 08:00.
                Assert.Equal(new TimeSpan(8, 0, 0), vm.HolidaySchedule.Intervals.Single().Start);
            }
        }

        [SqliteFact]
        public void SavingMergesOverlappingIntervalsAndAnIntervalEndingBeforeItStartsIsAnError()
        {
            using (new TestDatabase())
            {
                var vm = NewSchedulesScreen(new ArchiveSettings());
                vm.AddNewScheduleCommand.Execute(null);
                vm.SelectedSchedule = vm.Schedules.Single();
                vm.SelectedDailySchedule = vm.MondaySchedule;
                foreach (var hours in new[] { 13, 9, 8 })
                {
                    vm.AddIntervalCommand.Execute(null);
                    var added = vm.MondaySchedule.Intervals.Last();
                    added.Start = TimeSpan.FromHours(hours);
                    // The intervals are 13-14, 9-10 and 8-10, added out of order. Saving sorts
                    // them and merges the overlapping 8-10 and 9-10 into 8-10, which gives the two
                    // intervals checked below.
                    added.Stop = TimeSpan.FromHours(hours == 8 ? 10 : hours + 1);
                }

                vm.SaveScheduleCommand.Execute(null);

                var reloaded = NewSchedulesScreen(new ArchiveSettings());
                Assert.Equal("08:00:00-10:00:00,13:00:00-14:00:00", Plan(reloaded, DayOfWeek.Monday));
                reloaded.SelectedDailySchedule = reloaded.MondaySchedule;
                reloaded.AddIntervalCommand.Execute(null);
                // The new whole-day interval overlaps the others, yet saving stays allowed, as
                // overlaps are merged on save.
                Assert.True(reloaded.SaveScheduleCommand.CanExecute(null));
                reloaded.MondaySchedule.Intervals.Last().Start = TimeSpan.FromHours(5);
                reloaded.MondaySchedule.Intervals.Last().Stop = TimeSpan.FromHours(4);
                // With the stop at 04:00 before the start at 05:00 the interval is invalid and the
                // command is disabled.
                Assert.False(reloaded.SaveScheduleCommand.CanExecute(null));
            }
        }
    }
}
