using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.Tests.Data;
using JALTEVIK.ViewModels;
using JALTEVIK.ViewModels.AlarmWindow;
using Xunit;

namespace JALTEVIK.Tests.Alarms
{
    [Collection("Database")]
    public class AlarmWindowTests
    {
        // The window states the controller asks for at the start, on a new event and when the events
        // have finished, as the settings choose the strategies. A state that waits for a countdown
        // is handed to the UI thread through DispatcherHelper, which Mono's WindowsBase cannot do
        // from another thread: here the countdown is seen to run out after its second and the
        // state it then hands on is read from the strategy.
        [Theory]
        [InlineData(AlarmWindowStatusOnNewEvents.MessageFromAllOperator, AlarmWindowStatusFinishEvents.Close, "Minimized | |", true)]
        [InlineData(AlarmWindowStatusOnNewEvents.ShowNewEvent, AlarmWindowStatusFinishEvents.Minimize, "Show | Show |", false)]
        [InlineData(AlarmWindowStatusOnNewEvents.NotShowNewEvent, AlarmWindowStatusFinishEvents.Show, "Minimized | Minimized | -", false)]
        public void TheControllerShowsMinimizesOrClosesTheWindowAsTheSettingsSay(AlarmWindowStatusOnNewEvents onNew,
            AlarmWindowStatusFinishEvents finish, string expected, bool countdown)
        {
            var actions = new List<string>();
            var onNewEvents = new OnNewEventsStrategyContext(AlarmWindowStrategies.OnNewEvents(onNew, 1));
            var controller = new AlarmWindowStrategyController(onNewEvents,
                new FinishEventsStrategyContext(AlarmWindowStrategies.FinishEvents(finish, 1)));
            AlarmWindowActionEventHandler record = (sender, e) => actions.Add(e.WindowState == null ? "-" : e.WindowState.ToString());
            controller.OnActionEventOnNewEvents += record;
            controller.OnActionEventFinishEvents += record;
            var watch = Stopwatch.StartNew();
            var runOut = new ManualResetEventSlim();
            onNewEvents.TimeBeforeAction += (sender, e) => { if (e.Time == TimeSpan.Zero) runOut.Set(); };

            controller.Start();
            actions.Add("|");
            controller.ReceiveEvent(true);
            actions.Add("|");
            controller.ReceiveEvent(false);

            Assert.Equal(expected, string.Join(" ", actions));
            Assert.Equal(countdown, runOut.Wait(3000));
            Assert.True(!countdown || watch.ElapsedMilliseconds >= 900);
            controller.Stop();
        }

        [SqliteFact]
        public void TheAlarmWindowSettingsAreSavedAndReadBack()
        {
            using (new TestDatabase())
            {
                var settings = new AlarmWindowSettingsVm(new RepositoryManager());
                Assert.Equal(new object[] { AlarmWindowStatusOnNewEvents.MessageFromAllOperator, 10L },
                    new object[] { settings.StatusOnNewEvents, settings.SecondOnNewEvents });
                var saved = 0;
                settings.SaveEvent += (sender, e) => saved++;
                settings.StatusOnNewEvents = AlarmWindowStatusOnNewEvents.ShowNewEvent;
                settings.StatusFinishEvents = AlarmWindowStatusFinishEvents.Close;
                settings.SecondFinishEvents = 30;

                settings.SaveCommand.Execute(null);
                var read = new AlarmWindowSettingsVm(new RepositoryManager());
                read.SecondOnNewEvents = 5;
                read.Save(false);

                Assert.Equal(1, saved);
                var again = new AlarmWindowSettingsVm(new RepositoryManager());
                Assert.Equal(new object[] { AlarmWindowStatusOnNewEvents.ShowNewEvent, 5L, AlarmWindowStatusFinishEvents.Close, 30L },
                    new object[] { again.StatusOnNewEvents, again.SecondOnNewEvents, again.StatusFinishEvents, again.SecondFinishEvents });
            }
        }
    }
}
