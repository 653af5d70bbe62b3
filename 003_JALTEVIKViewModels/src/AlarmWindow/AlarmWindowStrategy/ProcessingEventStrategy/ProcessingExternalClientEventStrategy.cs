/*
 * Handles alarm events sent by external clients, supplying the lookups that the base strategy
 * calls while it adds, replaces and routes AlarmEvents. These events carry no device, channel or
 * input number; the event's Source string is stored as AdditionalInfo and later used to find older
 * events of the same source to replace. Target cells come from the external rule whose Guid
 * matches the event, limited to channels shown in a window and not reported as deleted. An
 * inactive event of this kind changes nothing, because no active event is ever found for it.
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
    /// Стратегия обработки событий тревоги, возникающих от внешних клиентов (смежных ПП)
    /// </summary>
    internal class ProcessingExternalClientEventStrategy: ProcessingEventAbstractStrategy
    {
        /// <summary>
        /// Same collection reference that is passed to the base class, so filtering it here sees
        /// the events the base class adds and removes.
        /// </summary>
        private readonly ICollection<AlarmEvent> _alarmEvents;
        private readonly IRuleService _ruleService;
        private readonly ISystemPerimeter _systemPerimeter;

        /// <summary>
        /// Конструктор стратегии обработки событий
        /// </summary>
        /// <param name="alarmEvents">Коллекция событий тревоги</param>
        /// <param name="surveillanceViewModel">Вью-модель слежения</param>
        /// <param name="ruleService">Сервис правил</param>
        /// <param name="systemPerimeter">Системное окружение</param>
        public ProcessingExternalClientEventStrategy(ICollection<AlarmEvent> alarmEvents, ISurveillanceViewModel surveillanceViewModel, IRuleService ruleService, ISystemPerimeter systemPerimeter)
            : base(alarmEvents, surveillanceViewModel)
        {
            _alarmEvents = alarmEvents;
            _ruleService = ruleService;
            _systemPerimeter = systemPerimeter;
        }

        /// <summary>
        /// The base class takes these events out of the target cells and the list before it adds
        /// the new event, so one source keeps at most one stored external event of this kind at a
        /// time.
        /// </summary>
        protected override IEnumerable<AlarmEvent> GetSameSourceEvents(AlarmEventArgs alarmEventArgs)
        {
            ExternalClientAlarmEventArgs eventArgs = GetExternalClientAlarmEventArgs(alarmEventArgs);
            // Only external events of the same source (their extra info) are replaced.
            return _alarmEvents.Where(ev => ev.AlarmEventType == AlarmEventTypes.External && ev.AdditionalInfo == eventArgs.Source);
        }

        /// <summary>
        /// With null the base ProcessNoActiveEvent does nothing, so in this strategy an external
        /// event leaves the list only when a new active event of the same source replaces it.
        /// </summary>
        protected override AlarmEvent GetActiveEvent(AlarmEventArgs alarmEventArgs)
        {
            return null;
        }

        /// <summary>
        /// Input number, channel and device are all null, so the stored event is told apart only by
        /// its type and AdditionalInfo.
        /// </summary>
        protected override int? GetAlarmInputNumberFromEventArgs(AlarmEventArgs alarmEventArgs)
        {
            return null;
        }

        protected override IChannel GetChannelFromEventArgs(AlarmEventArgs alarmEventArgs)
        {
            return null;
        }

        protected override IDevice GetDeviceFromEventArgs(AlarmEventArgs alarmEventArgs)
        {
            return null;
        }

        protected override IEnumerable<IChannel> GetTargetChannelsFromRules(AlarmEventArgs alarmEventArgs)
        {
            ExternalClientAlarmEventArgs eventArgs = GetExternalClientAlarmEventArgs(alarmEventArgs);

            // The first rule with the event's rule Guid decides the reaction.
            AlarmExternalRule targetRule = _ruleService.AlarmExternalRules.FirstOrDefault(r => r.Guid == eventArgs.AlarmRuleGuid);
            // Without a rule the base class still stores the event but puts it in no cell;
            // otherwise ToList fixes the filtered channels here, before the base class iterates
            // them.
            if (targetRule == null)
                return new List<IChannel>(); //return empty list

            //Возвращает только каналы, которые есть в конфигурации
            return targetRule.ReactionWithRecord.ChannelRecordSettings.Where(c => c.IsShowWindow).Select(r => r.Channel)
                                                                .Where((channel) => !_systemPerimeter.IsDeletedChannel(channel.Id)).ToList();
        }
        /// <summary>
        /// The value stored here is what GetSameSourceEvents compares against on the next active
        /// event.
        /// </summary>
        protected override string GetAdditionalInfo(AlarmEventArgs alarmEventArgs)
        {
            ExternalClientAlarmEventArgs eventArgs = GetExternalClientAlarmEventArgs(alarmEventArgs);
            return eventArgs.Source;
        }
        /// <summary>
        /// Извлечь параметры входного события в формате ExternalClientAlarmEventArgs
        /// </summary>
        /// <param name="alarmEventArgs">Входное событие тревоги</param>
        /// <returns>Параметры входного события тревоги в формате ExternalClientAlarmEventArgs</returns>
        private static ExternalClientAlarmEventArgs GetExternalClientAlarmEventArgs(AlarmEventArgs alarmEventArgs)
        {
            // The as cast yields null for any other args type, so passing args of another kind
            // ends in ArgumentException.
            var eventArgs = alarmEventArgs as ExternalClientAlarmEventArgs;
            if (eventArgs == null)
                throw new ArgumentException("alarmEventArgs");
            return eventArgs;
        }
    }
}
