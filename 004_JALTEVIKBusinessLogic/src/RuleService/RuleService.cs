/*
 * Keeps the alarm rules in memory after a first lazy read from common_alarm_rule, resolving
 * devices and channels from the perimeter and schedules from the archive settings. SaveRule and
 * DeleteRule write the database first and then update the same cached list, so GetRule and the
 * typed rule lists keep returning the same instances. Each perimeter alarm is offered to every
 * cached rule; for rules that pass, recording reactions start or stop alarm recording, and
 * AlarmEvent is raised once. Access to the cached list goes through one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.RuleService
{
    /// <summary>
    /// Rules are read once, with the devices and channels of the perimeter and the schedules of the
    /// archive settings, and then kept; each alarm of the perimeter goes to the rules of its source.
    /// </summary>
    public class RuleService : IRuleService
    {
        // A rule with no schedule keeps the permanent schedule 1 in its row (schedule_id is required).
        private const long NoScheduleId = 1;

        /// <summary>
        /// Any of the three dependencies may be null: without a perimeter no alarms arrive and
        /// rules load with no devices or channels, and without a record service no recording
        /// starts.
        /// </summary>
        private readonly ISystemPerimeter _systemPerimeter;
        private readonly IArchiveSettings _archiveSettings;
        private readonly IRecordService _recordService;
        private readonly object _lock = new object();
        /// <summary>
        /// Null until the first read of Rules, which fills it through Load; after that it changes
        /// only through SaveRule and DeleteRule.
        /// </summary>
        private List<RecordeableRule> _rules;

        public RuleService(ISystemPerimeter systemPerimeter = null, IArchiveSettings archiveSettings = null, IRecordService recordService = null)
        {
            _systemPerimeter = systemPerimeter;
            _archiveSettings = archiveSettings;
            _recordService = recordService;
            // The subscription makes this service receive every alarm of the perimeter through
            // OnPerimeterAlarm.
            if (_systemPerimeter != null)
                _systemPerimeter.AlarmEvent += OnPerimeterAlarm;
        }

        public event EventHandler<AlarmEventArgs> AlarmEvent;

        public bool IsScheduleUsedInRules(long scheduleId)
        {
            using (var db = new JalteVikEntities())
            {
                return db.common_alarm_rule.Any(r => r.schedule_id == scheduleId);
            }
        }

        public IEnumerable<rule_reaction_with_record> RuleReactions
        {
            get
            {
                using (var db = new JalteVikEntities())
                {
                    // The rows are read without change tracking and turned into a list before the
                    // context is disposed, so they are plain copies detached from the database.
                    return db.rule_reaction_with_record.AsNoTracking().ToList();
                }
            }
        }

        public IEnumerable<AlarmInputRule> AlarmInputRules
        {
            // Each typed property returns a new list built from the cache, so callers can
            // enumerate it while rules are being added or removed.
            get { return Rules.OfType<AlarmInputRule>().ToList(); }
        }

        public IEnumerable<MotionDetectionRule> MotionDetectionRules
        {
            get { return Rules.OfType<MotionDetectionRule>().ToList(); }
        }

        public IEnumerable<AlarmExternalRule> AlarmExternalRules
        {
            get { return Rules.OfType<AlarmExternalRule>().ToList(); }
        }

        public RecordeableRule GetRule(RuleType ruleType, long id)
        {
            // Any type other than AlarmInput or MotionDetection is looked up among the external
            // rules.
            IEnumerable<RecordeableRule> rules = ruleType == RuleType.AlarmInput ? AlarmInputRules
                : ruleType == RuleType.MotionDetection ? (IEnumerable<RecordeableRule>)MotionDetectionRules : AlarmExternalRules;
            return rules.FirstOrDefault(r => r.Id == id);
        }

        public void SaveRule(RecordeableRule rule)
        {
            // The cache is loaded before the row is written; if it were loaded after SaveChanges,
            // Load would read the new row as a separate instance and this rule would then be added
            // a second time.
            var rules = Rules;
            using (var db = new JalteVikEntities())
            {
                var row = rule.Id == 0 ? null : db.common_alarm_rule.Find(rule.Id);
                if (row == null)
                {
                    // The source row, an alarm input, a motion detector or an external alarm, is
                    // written only when the rule is first stored, so a saved rule keeps its source
                    // kind and device or channel.
                    row = db.common_alarm_rule.Add(new common_alarm_rule());
                    var inputRule = rule as AlarmInputRule;
                    var motionRule = rule as MotionDetectionRule;
                    var externalRule = rule as AlarmExternalRule;
                    if (inputRule != null)
                        row.alarm_input_rule.Add(new alarm_input_rule { device_id = inputRule.Device.Id });
                    else if (motionRule != null)
                        row.motion_detection_rule.Add(new motion_detection_rule { channel_id = motionRule.Channel.Id });
                    else
                        row.alarm_external.Add(new alarm_external { guid = externalRule.Guid.ToString(), user_id = externalRule.UserGuid.ToString() });
                }
                row.name = rule.Name;
                // The register flag is stored as 1 or 0, and the status as its numeric enum value.
                row.is_register_event = rule.IsRegisterEvent ? 1 : 0;
                row.common_alarm_rule_status_id = (long)rule.Status;
                // A rule without a schedule is stored with NoScheduleId, because the row needs a
                // schedule id.
                row.schedule_id = rule.Schedule != null ? rule.Schedule.Id : NoScheduleId;
                if (rule is AlarmInputRule)
                    row.alarm_input_rule.First().alarm_input_no = ((AlarmInputRule)rule).AlarmInputNumber;

                var settings = rule.ReactionWithRecord.ChannelRecordSettings.ToList();
                // Stored reactions whose id is no longer in the rule's settings are deleted;
                // settings with id 0 never match a stored row and become new rows below.
                foreach (var reaction in row.rule_reaction_with_record.ToList().Where(r => settings.All(s => s.Id != r.id)))
                    db.rule_reaction_with_record.Remove(reaction);
                // The reactions list is built in the same order as the settings, which the id copy
                // after SaveChanges relies on.
                var reactions = settings.Select(s =>
                {
                    var reaction = s.Id == 0 ? null : row.rule_reaction_with_record.FirstOrDefault(r => r.id == s.Id);
                    if (reaction == null)
                        row.rule_reaction_with_record.Add(reaction = new rule_reaction_with_record());
                    reaction.channel_id = s.Channel.Id;
                    reaction.duration = s.Duration;
                    reaction.is_recording = s.IsRecording ? 1 : 0;
                    reaction.show_in_alarm_window = s.IsShowWindow ? 1 : 0;
                    return reaction;
                }).ToList();
                db.SaveChanges();

                rule.Id = row.id;
                // Generated ids are copied back by position: settings with ids 5 and 0 give
                // reactions for row 5 and a new row, and if that new row gets id 12, the second
                // setting's Id becomes 12.
                for (var i = 0; i < settings.Count; i++)
                    settings[i].Id = reactions[i].id;
            }
            // The rule is added only if it is not already cached, so saving an existing rule again
            // leaves the list unchanged.
            lock (_lock)
            {
                if (!rules.Contains(rule))
                    rules.Add(rule);
            }
        }

        /// <summary>Удаляет правило с его источником и реакциями.</summary>
        public void DeleteRule(RecordeableRule rule)
        {
            using (var db = new JalteVikEntities())
            {
                var row = db.common_alarm_rule.Find(rule.Id);
                // The source and reaction rows are removed together with the rule row so that a
                // single SaveChanges deletes all of them.
                db.alarm_input_rule.RemoveRange(row.alarm_input_rule.ToList());
                db.motion_detection_rule.RemoveRange(row.motion_detection_rule.ToList());
                db.alarm_external.RemoveRange(row.alarm_external.ToList());
                db.rule_reaction_with_record.RemoveRange(row.rule_reaction_with_record.ToList());
                db.common_alarm_rule.Remove(row);
                db.SaveChanges();
            }
            lock (_lock)
            {
                Rules.Remove(rule);
            }
        }

        private List<RecordeableRule> Rules
        {
            get
            {
                lock (_lock)
                {
                    // The first caller loads the rules under the lock, so concurrent first reads
                    // run Load only once; the lock can be re-entered by a thread that already
                    // holds it, as in DeleteRule.
                    return _rules ?? (_rules = Load());
                }
            }
        }

        private List<RecordeableRule> Load()
        {
            // Removed devices are included, so rules whose device or channel was removed still
            // find it; a source that is not found at all stays null.
            var devices = _systemPerimeter == null ? new List<IDevice>()
                : _systemPerimeter.DeviceCollection.Concat(_systemPerimeter.RemovedDeviceCollection).ToList();
            var channels = devices.SelectMany(d => d.Channels).ToList();
            var schedules = _archiveSettings == null ? new List<ISchedule>() : _archiveSettings.ScheduleSettings.Schedules.ToList();
            var rules = new List<RecordeableRule>();
            using (var db = new JalteVikEntities())
            {
                foreach (var row in db.common_alarm_rule.ToList())
                {
                    var reaction = new ReactionWithRecord();
                    foreach (var r in row.rule_reaction_with_record)
                    {
                        reaction.AddRecordedChannel(new ChannelRecordSettings
                        {
                            Id = r.id,
                            Channel = channels.FirstOrDefault(c => c.Id == r.channel_id),
                            Duration = r.duration,
                            IsRecording = r.is_recording != 0,
                            IsShowWindow = r.show_in_alarm_window.GetValueOrDefault() != 0
                        });
                    }
                    var isRegisterEvent = row.is_register_event != 0;
                    RecordeableRule rule;
                    var input = row.alarm_input_rule.FirstOrDefault();
                    var motion = row.motion_detection_rule.FirstOrDefault();
                    var external = row.alarm_external.FirstOrDefault();
                    // A row with more than one source is built from the first of input, motion and
                    // external, in that order; a row with no source is skipped.
                    if (input != null)
                        rule = new AlarmInputRule(row.name, isRegisterEvent, devices.FirstOrDefault(d => d.Id == input.device_id), input.alarm_input_no, reaction);
                    else if (motion != null)
                        rule = new MotionDetectionRule(row.name, isRegisterEvent, channels.FirstOrDefault(c => c.Id == motion.channel_id), reaction);
                    else if (external != null)
                        rule = new AlarmExternalRule(row.name, isRegisterEvent, Guid.Parse(external.guid), Guid.Parse(external.user_id), reaction);
                    else
                        continue;
                    rule.Id = row.id;
                    rule.Status = (RuleStatus)row.common_alarm_rule_status_id;
                    // The schedule is kept only for the RuleStatus.Сonditionally status; for every
                    // other status the rule has no schedule, whatever schedule_id holds.
                    rule.Schedule = rule.Status == RuleStatus.Сonditionally ? schedules.FirstOrDefault(s => s.Id == row.schedule_id) : null;
                    rules.Add(rule);
                }
            }
            return rules;
        }

        // Реакция с записью пишет канал, пока идёт тревога, и ещё duration секунд после неё.
        private void Record(long channelId, bool isActive, int duration)
        {
            // Recording starts when the alarm begins; when it ends, the stop is delayed by the
            // reaction's duration without blocking the caller, so a duration of 15 stops recording
            // 15 seconds after the end event.
            if (isActive)
                _recordService.StartAlarmRecord(channelId);
            else
                Task.Delay(TimeSpan.FromSeconds(duration)).ContinueWith(t => _recordService.StopAlarmRecord(channelId));
        }

        private void OnPerimeterAlarm(object sender, AlarmEventArgs e)
        {
            var passed = false;
            // The cache is copied first, so rules saved or deleted while an alarm is handled do
            // not disturb the loop, and every rule is checked even after one passes.
            foreach (var rule in Rules.ToList().Where(r => r.Raise(e)))
            {
                passed = true;
                // Reactions with no resolved channel are skipped, and nothing is recorded when no
                // record service was given.
                if (_recordService != null)
                    foreach (var reaction in rule.ReactionWithRecord.ChannelRecordSettings.Where(s => s.IsRecording && s.Channel != null))
                        Record(reaction.Channel.Id, e.IsActive, reaction.Duration);
            }
            // The handler is copied to a local before the null check, and the event is raised once
            // for the alarm however many rules passed it, and not at all if none did.
            var handler = AlarmEvent;
            if (passed && handler != null)
                handler(this, e);
        }
    }
}
