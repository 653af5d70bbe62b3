using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using CommonServiceLocator;
using Entities.DeviceOriented;
using GalaSoft.MvvmLight.Ioc;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.Data;
using JALTEVIK.Tests.Archive;
using JALTEVIK.Tests.Data;
using JALTEVIK.Tests.Devices;
using JALTEVIK.ViewModels;
using JALTEVIK.ViewModels.AlarmRules;
using Xunit;

namespace JALTEVIK.Tests.Alarms
{
    [Collection("Database")]
    public class AlarmRuleTests
    {
        // The rule view models take the system log from the service locator, as the start registers it.
        internal static void RegisterLog(ISystemLog log)
        {
            var ioc = new SimpleIoc();
            ioc.Register(() => log);
            ServiceLocator.SetLocatorProvider(() => ioc);
        }

        private static ReactionWithRecord Reaction(IChannel channel, int duration = 15)
        {
            var reaction = new ReactionWithRecord();
            reaction.AddRecordedChannel(new ChannelRecordSettings { Channel = channel, IsShowWindow = true, IsRecording = true, Duration = duration });
            return reaction;
        }

        [SqliteFact]
        public void AnAlarmInputRuleSavedWithAReactionIsReadBackWithItAndDeletedWithIt()
        {
            using (var site = new DeviceTests.Site())
            {
                RegisterLog(site.Log);
                var recorder = site.AddByHand(site.Recorder, "54321");
                var channel = recorder.Channels.Last();
                var rule = new AlarmInputRule(AlarmInputRule.ToName(recorder, 2), false, recorder, 2, Reaction(channel)) { Status = RuleStatus.Enabled };
                Assert.True(new AlarmRuleVm(rule).Validate(true));

                new RuleService(site.Perimeter, new ArchiveSettings()).SaveRule(rule);

                var rulesVm = new AlarmRulesVm(new RuleService(site.Perimeter, new ArchiveSettings()), new ArchiveSettings());
                var read = (AlarmInputRule)rulesVm.Rules.Single().Rule;
                Assert.Equal(new object[] { rule.Id, rule.Name, recorder, 2, RuleStatus.Enabled, false },
                    new object[] { read.Id, read.Name, read.Device, read.AlarmInputNumber, read.Status, read.IsRegisterEvent });
                var reaction = read.ReactionWithRecord.ChannelRecordSettings.Single();
                Assert.Equal(new object[] { channel, true, true, 15 }, new object[] { reaction.Channel, reaction.IsShowWindow, reaction.IsRecording, reaction.Duration });

                // Deleting it from the list removes it with its source and reactions.
                rulesVm.SelectedRules.Add(rulesVm.Rules.Single());
                rulesVm.DeleteCommand.Execute(null);
                Assert.Empty(rulesVm.Rules);
                Assert.Empty(new RuleService(site.Perimeter, new ArchiveSettings()).AlarmInputRules);
                using (var db = new JalteVikEntities())
                    Assert.Equal(0, db.alarm_input_rule.Count() + db.rule_reaction_with_record.Count());
            }
        }

        [Fact]
        public void TwoRulesMayNotShareANameWhateverItsCase()
        {
            RegisterLog(new SystemLogService());
            var stored = new AlarmRuleVm(new MotionDetectionRule("Вход", true, null, null));
            var other = new AlarmRuleVm(new MotionDetectionRule("Двор", true, null, null));
            var rules = new ObservableCollection<IAlarmRuleVm> { stored, other };

            Assert.False(new AlarmRuleVm { Name = "вход" }.Validate(rules));
            Assert.True(new AlarmRuleVm { Name = "Гараж" }.Validate(rules));
            // A stored rule keeps its own name.
            Assert.True(stored.Validate(rules));
        }

        [SqliteFact]
        public void CopyingStatusAndScheduleChangesExactlyTheSelectedRules()
        {
            using (var site = new DeviceTests.Site())
            {
                RegisterLog(site.Log);
                var recorder = site.AddByHand(site.Recorder, "54321");
                var service = new RuleService(site.Perimeter, new ArchiveSettings());
                foreach (var channel in recorder.Channels.Take(3))
                    service.SaveRule(new MotionDetectionRule(MotionDetectionRule.ToName(channel), true, channel, Reaction(channel)));
                var rulesVm = new AlarmRulesVm(service, new ArchiveSettings());
                var source = rulesVm.Rules[0];
                source.Status = RuleStatus.Сonditionally;
                source.Schedule = rulesVm.Schedules.Single(s => s.Id == 2);
                AlarmRuleCopySettingsEventArgs copy = null;
                rulesVm.CopyEvent += (sender, e) => copy = e;
                rulesVm.SelectedRules.Add(source);
                rulesVm.CopySomeCommand.Execute(null);
                var copyVm = new AlarmRulesCopyVm(rulesVm, copy.AlarmRuleVm, copy.IsSelectedAll);
                copyVm.SelectedRules.Add(rulesVm.Rules[1]);
                // Every rule but the source selected checks Все правила.
                copyVm.SelectedRules.Add(rulesVm.Rules[2]);
                copyVm.CheckIsSelected();
                Assert.True(copyVm.IsSelectedAll);
                copyVm.SelectedRules.Remove(rulesVm.Rules[2]);

                copyVm.SaveCommand.Execute(null);
                rulesVm.SaveCommand.Execute(null);

                var read = new RuleService(site.Perimeter, new ArchiveSettings()).MotionDetectionRules.OrderBy(r => r.Id)
                    .Select(r => r.Status + ":" + (r.Schedule == null ? 0 : r.Schedule.Id));
                Assert.Equal(new[] { "Сonditionally:2", "Сonditionally:2", "Disabled:0" }, read);
                using (var db = new JalteVikEntities())
                    Assert.Equal(2, db.system_log.Count(l => l.event_concrete_type_id == (long)SystemLogEventTypes.ChangeMdRuleToEnabled));

                // A conditional rule with no schedule yet, copied onto one with a schedule, clears it there.
                rulesVm.Rules[2].Status = RuleStatus.Сonditionally;
                var clearVm = new AlarmRulesCopyVm(rulesVm, rulesVm.Rules[2], false);
                clearVm.SelectedRules.Add(rulesVm.Rules[1]);
                clearVm.SaveCommand.Execute(null);
                rulesVm.SaveCommand.Execute(null);
                Assert.Null(rulesVm.Rules[1].Rule.Schedule);
            }
        }

        // A motion of a stand-in channel goes on as an alarm of the rule service only under a rule
        // that is on now (enabled, or by a schedule that holds this moment), and its row follows it.
        // Where the alarm window then routes it, into the live-view cells, is read from the code:
        // ISurveillanceViewModel names WPF's WindowState and does not load under Mono.
        [SqliteFact]
        public void AMotionUnderARuleThatIsOnBecomesAnAlarmAndTheRuleRowFollowsIt()
        {
            using (var site = new DeviceTests.Site())
            {
                RegisterLog(site.Log);
                var recorder = site.AddByHand(site.Recorder, "54321");
                var archive = new ArchiveSettings();
                var service = new RuleService(site.Perimeter, archive);
                var statuses = new[] { RuleStatus.Enabled, RuleStatus.Disabled, RuleStatus.Сonditionally };
                var channels = recorder.Channels.Take(3).ToList();
                for (var i = 0; i < 3; i++)
                    service.SaveRule(new MotionDetectionRule("Движение " + i, true, channels[i], null)
                        { Status = statuses[i], Schedule = i == 2 ? archive.ScheduleSettings.Schedules.Single(s => s.Id == 2) : null });
                var rulesVm = new AlarmRulesVm(service, archive);
                var alarms = new List<AlarmEventArgs>();
                service.AlarmEvent += (sender, e) => { lock (alarms) alarms.Add(e); };
                var announced = new List<string>();
                ((System.ComponentModel.INotifyPropertyChanged)rulesVm.Rules[0]).PropertyChanged += (sender, e) => { lock (announced) announced.Add(e.PropertyName); };

                for (var number = 1; number <= 3; number++)
                    site.Recorder.RaiseMotion(number, true);
                DeviceTests.Site.WaitFor(() => { lock (announced) return rulesVm.Rules[0].AlarmRuleIsActive && announced.Contains("AlarmRuleIsActiveText"); });
                site.Recorder.RaiseMotion(1, false);
                DeviceTests.Site.WaitFor(() => alarms.Count == 2);

                Assert.Equal(new[] { channels[0], channels[0] }, alarms.Cast<ChannelAlarmEventArgs>().Select(e => e.Channel));
                Assert.Equal(new[] { true, false }, alarms.Select(e => e.IsActive));
                Assert.False(rulesVm.Rules[0].AlarmRuleIsActive);
                Assert.Equal(alarms[0].DateTime, rulesVm.Rules[0].LastStartTime);
                Assert.Equal(default(System.DateTime), rulesVm.Rules[2].LastStartTime);
            }
        }
    

        // An alarm's end goes on only where its start went on: a motion under a disabled rule that
        // records the same channel must not end the recording of an alarm input that still lasts.
        [SqliteFact]
        public void TheEndOfAnAlarmThatWasNotPassedOnLeavesAnotherAlarmsRecording()
        {
            using (var archive = new RecordFolderTests.Archive())
            {
                var channel = archive.Site.Perimeter.DeviceCollection.Single().Channels.Single();
                var recorder = archive.Site.AddByHand(archive.Site.Recorder, "54321");
                var service = new RuleService(archive.Site.Perimeter, archive.Settings, archive.Recorder);
                service.SaveRule(new AlarmInputRule("Вход", false, recorder, 1, Reaction(channel, 0)) { Status = RuleStatus.Enabled });
                service.SaveRule(new MotionDetectionRule("Движение", false, recorder.Channels.First(), Reaction(channel, 0)));

                archive.Site.Recorder.RaiseAlarmInput(1, true);
                DeviceTests.Site.WaitFor(() => archive.Recorder.IsRecording(channel.Id));
                archive.Site.Recorder.RaiseMotion(1, true);
                archive.Site.Recorder.RaiseMotion(1, false);
                Thread.Sleep(1000);

                Assert.True(archive.Recorder.IsRecording(channel.Id));
            }
        }

        // Отмена leaves the running rule as stored: the editor's reaction grid works on copies.
        // AlarmRuleEditVm names WPF's Visibility and does not load under Mono; its EditRule hands
        // the grid the service's rule as here, and its Отмена only hides the editor.
        [SqliteFact]
        public void AReactionEditedInTheEditorLeavesTheRunningRuleUntilSaved()
        {
            using (var site = new DeviceTests.Site())
            {
                RegisterLog(site.Log);
                var recorder = site.AddByHand(site.Recorder, "54321");
                var service = new RuleService(site.Perimeter, new ArchiveSettings());
                var rule = new AlarmInputRule("Вход", false, recorder, 1, Reaction(recorder.Channels.First()));
                service.SaveRule(rule);
                var events = new AlarmRuleEventsVm(site.Tree);
                events.Initialization(new AlarmRuleVm(service.GetRule(RuleType.AlarmInput, rule.Id)));

                events.Source.Single().Duration = 32;

                Assert.Equal(15, service.GetRule(RuleType.AlarmInput, rule.Id).ReactionWithRecord.ChannelRecordSettings.Single().Duration);

                // Of two rows on the placeholder channel, Удалить реакцию removes the selected one (its
                // method is called directly: the command needs SelectedItem, whose setter names WPF's CommandManager).
                events.Source.Add(new ChannelRecordSettings { Channel = events.Channels[0].Channel });
                var picked = new ChannelRecordSettings { Channel = events.Channels[0].Channel };
                events.Source.Add(picked);
                events.SelectedItems.Add(picked);
                typeof(AlarmRuleEventsVm).GetMethod("DeleteEventChannel", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(events, null);
                Assert.Equal(2, events.Source.Count);
                Assert.DoesNotContain(picked, events.Source);
            }
        }
    }
}
