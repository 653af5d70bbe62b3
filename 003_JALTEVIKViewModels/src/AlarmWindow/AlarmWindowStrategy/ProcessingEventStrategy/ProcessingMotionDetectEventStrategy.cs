/*
 * Handles motion-detection alarms, where the source of each event is a single channel. The channel
 * is stored on the event, its CoupledDevice as the device, and there is no input number. Both the
 * replace lookup and the deactivate lookup match stored events by channel alone, so a new active
 * motion event replaces every stored event with that channel, whatever its type. Target cells come
 * from the first motion rule for that channel, limited to settings that show a window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.ViewModels.Surveillance;

namespace JALTEVIK.ViewModels.AlarmWindow.AlarmWindowStrategy.ProcessingEventStrategy
{
    /// <summary>
    /// Стратегия обработки событий тревоги, возникающих при обнаружении движения в видео-потоке
    /// </summary>
    public class ProcessingMotionDetectEventStrategy : ProcessingEventAbstractStrategy
    {
        private readonly ICollection<AlarmEvent> _alarmEvents;
        private readonly IRuleService _ruleService;

        /// <summary>
        /// Конструктор стратегии обработки событий
        /// </summary>
        /// <param name="alarmEvents">Коллекция событий тревоги</param>
        /// <param name="surveillanceViewModel">Вью-модель слежения</param>
        /// <param name="ruleService">Сервис правил</param>
        public ProcessingMotionDetectEventStrategy(ICollection<AlarmEvent> alarmEvents, ISurveillanceViewModel surveillanceViewModel, IRuleService ruleService)
            : base(alarmEvents, surveillanceViewModel)
        {
            _alarmEvents = alarmEvents;
            _ruleService = ruleService;
        }

        protected override IEnumerable<AlarmEvent> GetSameSourceEvents(AlarmEventArgs alarmEventArgs)
        {
            ChannelAlarmEventArgs eventArgs = GetChannelAlarmEventArgs(alarmEventArgs);
            // Only the channel is compared, so events of any type that hold the same channel are
            // removed by the base class before the new one is added.
            return _alarmEvents.Where(ev => ev.Channel == eventArgs.Channel);
        }

        protected override AlarmEvent GetActiveEvent(AlarmEventArgs alarmEventArgs)
        {
            ChannelAlarmEventArgs eventArgs = GetChannelAlarmEventArgs(alarmEventArgs);
            // The first stored event for the channel is marked inactive, and the base class drops
            // it from the list only when no cell still shows it.
            return _alarmEvents.FirstOrDefault(ev => ev.Channel == eventArgs.Channel);
        }

        protected override int? GetAlarmInputNumberFromEventArgs(AlarmEventArgs alarmEventArgs)
        {
            // Motion events come from a channel, not an alarm input, so the input number stays
            // null.
            return null;
        }

        protected override IChannel GetChannelFromEventArgs(AlarmEventArgs alarmEventArgs)
        {
            ChannelAlarmEventArgs args = GetChannelAlarmEventArgs(alarmEventArgs);
            return args.Channel;
        }

        protected override IDevice GetDeviceFromEventArgs(AlarmEventArgs alarmEventArgs)
        {
            ChannelAlarmEventArgs args = GetChannelAlarmEventArgs(alarmEventArgs);
            // The device is taken from the channel rather than from the event args.
            return args.Channel.CoupledDevice;
        }

        protected override IEnumerable<IChannel> GetTargetChannelsFromRules(AlarmEventArgs alarmEventArgs)
        {
            ChannelAlarmEventArgs eventArgs = GetChannelAlarmEventArgs(alarmEventArgs);

            // Only the first rule whose channel equals the event's channel is used.
            MotionDetectionRule targetRule = _ruleService.MotionDetectionRules.FirstOrDefault(mdr => mdr.Channel == eventArgs.Channel);
            if (targetRule == null)
                return new List<IChannel>(); //return empty list
            // The query is lazy; it runs when the base class calls ToList on it.
            return targetRule.ReactionWithRecord.ChannelRecordSettings.Where(c => c.IsShowWindow).Select(r => r.Channel);
        }

        /// <summary>
        /// Извлечь параметры входного события в формате ChannelAlarmEventArgs
        /// </summary>
        /// <param name="alarmEventArgs">Входное событие тревоги</param>
        /// <returns>Параметры входного события тревоги в формате ChannelAlarmEventArgs</returns>
        private static ChannelAlarmEventArgs GetChannelAlarmEventArgs(AlarmEventArgs alarmEventArgs)
        {
            // A null result from the as cast means the args are not channel args, which ends in
            // ArgumentException.
            var eventArgs = alarmEventArgs as ChannelAlarmEventArgs;
            if (eventArgs == null)
                throw new ArgumentException("alarmEventArgs");
            return eventArgs;
        }
    }
}
