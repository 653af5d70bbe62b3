/*
 * Tests the alarm-window controller and its settings view model. The theory hooks one handler to
 * both of the controller's events and runs start, a new event and the end of events in one task,
 * pushing "|" between the phases. It then compares the joined states with the expected string. The
 * fact saves settings through two view-model instances in turn and reads a third to see both saves
 * in the store.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Threading;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.Tests.Data;
using JALTEVIK.Tests.Devices;
using JALTEVIK.ViewModels;
using JALTEVIK.ViewModels.AlarmWindow;
using Xunit;

namespace JALTEVIK.Tests.Alarms
{
    [Collection("Database")]
    public class AlarmWindowTests
    {
        // The window states the controller asks for at the start, on a new event and when the events
        // have finished, as the settings choose the strategies. A countdown hands its state to the
        // UI thread through DispatcherHelper, which Mono's Dispatcher cannot take from another
        // thread: here the controller is driven from a task on the test thread's scheduler, so
        // the countdowns run on that thread too and their states come through at once.
        [Theory]
        [InlineData(AlarmWindowStatusOnNewEvents.MessageFromAllOperator, AlarmWindowStatusFinishEvents.Close, "Minimized | | Show Close")]
        [InlineData(AlarmWindowStatusOnNewEvents.ShowNewEvent, AlarmWindowStatusFinishEvents.Minimize, "Show | Show | Minimized")]
        [InlineData(AlarmWindowStatusOnNewEvents.NotShowNewEvent, AlarmWindowStatusFinishEvents.Show, "Minimized | Minimized | -")]
        public void TheControllerShowsMinimizesOrClosesTheWindowAsTheSettingsSay(AlarmWindowStatusOnNewEvents onNew,
            AlarmWindowStatusFinishEvents finish, string expected)
        {
            // Reset comes first so that Initialize binds the helper to the current thread, even if
            // an earlier test in the process already initialized it.
            DispatcherHelper.Reset();
            DispatcherHelper.Initialize();
            // The caller's context is kept so it can be put back before the assertion, whether or
            // not the assertion passes.
            var previousContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new DeviceTests.UiContext());
            var actions = new List<string>();
            var controller = new AlarmWindowStrategyController(new OnNewEventsStrategyContext(AlarmWindowStrategies.OnNewEvents(onNew, 1)),
                new FinishEventsStrategyContext(AlarmWindowStrategies.FinishEvents(finish, 1)));
            // A null state is recorded as "-", which is the last token of the third case.
            AlarmWindowActionEventHandler record = (sender, e) => actions.Add(e.WindowState == null ? "-" : e.WindowState.ToString());
            controller.OnActionEventOnNewEvents += record;
            controller.OnActionEventFinishEvents += record;

            Task.Factory.StartNew(() =>
            {
                controller.Start();
                actions.Add("|");
                controller.ReceiveEvent(true);
                actions.Add("|");
                controller.ReceiveEvent(false);
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

            // Waits until there are as many entries as the expected string has space-separated
            // tokens. For "Minimized | | Show Close" that is five, counting the two "|" markers,
            // so a phase that raises nothing still leaves a count to reach.
            DeviceTests.Site.WaitFor(() => actions.Count >= expected.Split(' ').Length);
            SynchronizationContext.SetSynchronizationContext(previousContext);
            Assert.Equal(expected, string.Join(" ", actions));
            controller.Stop();
        }

        [SqliteFact]
        public void TheAlarmWindowSettingsAreSavedAndReadBack()
        {
            using (new TestDatabase())
            {
                var settings = new AlarmWindowSettingsVm(new RepositoryManager());
                // A fresh database starts with MessageFromAllOperator and 10 for the new-events
                // settings.
                Assert.Equal(new object[] { AlarmWindowStatusOnNewEvents.MessageFromAllOperator, 10L },
                    new object[] { settings.StatusOnNewEvents, settings.SecondOnNewEvents });
                var saved = 0;
                settings.SaveEvent += (sender, e) => saved++;
                settings.StatusOnNewEvents = AlarmWindowStatusOnNewEvents.ShowNewEvent;
                settings.StatusFinishEvents = AlarmWindowStatusFinishEvents.Close;
                settings.SecondFinishEvents = 30;

                settings.SaveCommand.Execute(null);
                // A second instance loads what the command saved, changes only the new-events
                // seconds and saves with false.
                var read = new AlarmWindowSettingsVm(new RepositoryManager());
                read.SecondOnNewEvents = 5;
                read.Save(false);

                // The handler is attached to the first instance only, so this counts the one save
                // the command raised.
                Assert.Equal(1, saved);
                var again = new AlarmWindowSettingsVm(new RepositoryManager());
                // Both writes show up: the status and finish values from the first save and 5 from
                // the second. The second instance therefore wrote back the fields it had read.
                Assert.Equal(new object[] { AlarmWindowStatusOnNewEvents.ShowNewEvent, 5L, AlarmWindowStatusFinishEvents.Close, 30L },
                    new object[] { again.StatusOnNewEvents, again.SecondOnNewEvents, again.StatusFinishEvents, again.SecondFinishEvents });
            }
        }
    }
}
