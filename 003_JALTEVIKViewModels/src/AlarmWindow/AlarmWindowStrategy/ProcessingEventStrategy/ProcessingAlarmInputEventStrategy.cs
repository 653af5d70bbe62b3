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
    /// Стратегия обработки событий тревоги, возникающих при изменении состояния тревожных входов устройств
    /// </summary>
    public class ProcessingAlarmInputEventStrategy : ProcessingEventAbstractStrategy
    {
        /// <summary>
        /// This field refers to the same collection the base class fills and empties.
        /// </summary>
        private readonly ICollection<AlarmEvent> _alarmEvents;
        private readonly IRuleService _ruleService;

        /// <summary>
        /// Конструктор стратегии обработки событий
        /// </summary>
        /// <param name="alarmEvents">Коллекция событий тревоги</param>
        /// <param name="surveillanceViewModel">Вью-модель слежения</param>
        /// <param name="ruleService">Сервис правил</param>
        public ProcessingAlarmInputEventStrategy(ICollection<AlarmEvent> alarmEvents, ISurveillanceViewModel surveillanceViewModel, IRuleService ruleService):base(alarmEvents, surveillanceViewModel)
        {
            _alarmEvents = alarmEvents;
            _ruleService = ruleService;
        }

        protected override int? GetAlarmInputNumberFromEventArgs(AlarmEventArgs alarmEventArgs)
        {
            DeviceAlarmInputEventArgs args = GetAlarmInputEventArgs(alarmEventArgs);
            // Every override here casts the arguments and throws ArgumentException for any type
            // other than DeviceAlarmInputEventArgs.
            return args.AlarmInputNumber;
        }

        protected override IChannel GetChannelFromEventArgs(AlarmEventArgs alarmEventArgs)
        {
            // Device-input events are tied to a device, not a channel, so the event stores no
            // channel.
            return null;
        }

        protected override IDevice GetDeviceFromEventArgs(AlarmEventArgs alarmEventArgs)
        {
            DeviceAlarmInputEventArgs args = GetAlarmInputEventArgs(alarmEventArgs);
            return args.Device;
        }
        protected override IEnumerable<IChannel> GetTargetChannelsFromRules(AlarmEventArgs alarmEventArgs)
        {
            DeviceAlarmInputEventArgs eventArgs = GetAlarmInputEventArgs(alarmEventArgs);
            IDevice device = eventArgs.Device;
            
            // The rule of this device's input that raised the event.
            AlarmInputRule targetRule = _ruleService.AlarmInputRules.FirstOrDefault(air => air.Device == device && air.AlarmInputNumber == eventArgs.AlarmInputNumber);
            if (targetRule == null)
                return new List<IChannel>(); //return empty list
            // The result is lazy and is re-read from the rule's settings each time it is
            // enumerated.
            return targetRule.ReactionWithRecord.ChannelRecordSettings.Where(c => c.IsShowWindow).Select(r => r.Channel);
        }

        protected override IEnumerable<AlarmEvent> GetSameSourceEvents(AlarmEventArgs alarmEventArgs)
        {
            DeviceAlarmInputEventArgs eventArgs = GetAlarmInputEventArgs(alarmEventArgs);
            // Matching is by device and input number, so only the event of the same input is
            // replaced (a motion event of the device's channel has no input number).
            return _alarmEvents.Where(ev => ev.Device == eventArgs.Device && ev.AlarmInputNumber == eventArgs.AlarmInputNumber);
        }

        protected override AlarmEvent GetActiveEvent(AlarmEventArgs alarmEventArgs)
        {
            DeviceAlarmInputEventArgs eventArgs = GetAlarmInputEventArgs(alarmEventArgs);
            // The event of the device's input that went inactive is deactivated.
            return
                _alarmEvents.FirstOrDefault(ev => ev.Device == eventArgs.Device && ev.AlarmInputNumber == eventArgs.AlarmInputNumber);
        }
        /// <summary>
        /// Извлечь параметры входного события в формате DeviceAlarmInputEventArgs
        /// </summary>
        /// <param name="alarmEventArgs">Входное событие тревоги</param>
        /// <returns>Параметры входного события тревоги в формате DeviceAlarmInputEventArgs</returns>
        private static DeviceAlarmInputEventArgs GetAlarmInputEventArgs(AlarmEventArgs alarmEventArgs)
        {
            var eventArgs = alarmEventArgs as DeviceAlarmInputEventArgs;
            if (eventArgs == null)
                throw new ArgumentException("alarmEventArgs");
            return eventArgs;
        }
    }
}
