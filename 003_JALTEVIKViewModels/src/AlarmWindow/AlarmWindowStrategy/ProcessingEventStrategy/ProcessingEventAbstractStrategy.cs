using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Entities.DeviceOriented;
using GalaSoft.MvvmLight.Threading;
using JALTEVIK.BusinessLogic;
using JALTEVIK.ViewModels.Surveillance;

namespace JALTEVIK.ViewModels.AlarmWindow.AlarmWindowStrategy.ProcessingEventStrategy
{
    /// <summary>
    /// Стратегия обработки списка событий тревог
    /// </summary>
    public abstract class ProcessingEventAbstractStrategy : IProcessingEventStrategy
    {
        /// <summary>
        /// Время задержки для DispatcherHelper.CheckBeginInvokeOnUI
        /// </summary>
        public const int DispatcherHelperTimeout = 20;

        /// <summary>
        /// The same collection instance is shared with the derived strategy, which keeps its own
        /// reference to it; adding and removing here is what the subclass queries later see.
        /// </summary>
        private readonly ICollection<AlarmEvent> _alarmEvents;
        private readonly ISurveillanceViewModel _surveillanceViewModel;

        /// <summary>
        /// Конструктор стратегии обработки событий
        /// </summary>
        /// <param name="alarmEvents">Коллекция событий тревоги</param>
        /// <param name="surveillanceViewModel">Вью-модель слежения</param>
        protected ProcessingEventAbstractStrategy(ICollection<AlarmEvent> alarmEvents, ISurveillanceViewModel surveillanceViewModel)
        {
            _alarmEvents = alarmEvents;
            _surveillanceViewModel = surveillanceViewModel;
        }

        /// <summary>
        /// Обработка события тревоги (активного или неактивного)
        /// </summary>
        /// <param name="alarmEventArgs">Параметры события тревоги</param>
        public void ProcessAlarmEvent(AlarmEventArgs alarmEventArgs)
        {
            // A null argument raises ArgumentException rather than ArgumentNullException, so
            // callers catching by type must catch the base type.
            if (alarmEventArgs == null)
                throw new ArgumentException("alarmEventArgs");

            if (alarmEventArgs.IsActive)
                ProcessActiveEvent(alarmEventArgs);
            else
                ProcessNoActiveEvent(alarmEventArgs);
        }

        /// <summary>
        /// Обработка активного события тревоги
        /// </summary>
        /// <param name="alarmEventArgs">Параметры события тревоги</param>
        private void ProcessActiveEvent(AlarmEventArgs alarmEventArgs)
        {
            // Earlier events from the same source are cleared from the cells and the list first,
            // so each source keeps at most one recorded event after a new active one.
            RemoveSameSourceEvents(alarmEventArgs);

            var alarmEvent = new AlarmEvent
                {
                    Id = alarmEventArgs.Id,
                    Device = GetDeviceFromEventArgs(alarmEventArgs),
                    Channel = GetChannelFromEventArgs(alarmEventArgs),
                    AlarmInputNumber = GetAlarmInputNumberFromEventArgs(alarmEventArgs),
                    AlarmEventType = alarmEventArgs.AlarmEventType,
                    StartTime = alarmEventArgs.DateTime,
                    IsActive = true,
                    AdditionalInfo = GetAdditionalInfo(alarmEventArgs)
                };

            _alarmEvents.Add(alarmEvent);

            // Target channels are taken once into a list so the rule query runs a single time for
            // this event.
            List<IChannel> targetChannels = GetTargetChannelsFromRules(alarmEventArgs).ToList();
            foreach (IChannel channel in targetChannels)
            {
                ISurveillanceCellViewModel scvm =
                    _surveillanceViewModel.SurveillanceCellViewModelCollection.FirstOrDefault(
                        c => c.SurveillanceCellModel.Channel == channel);

                //Если подходящая ячейка не найдена, создать новую
                if (scvm == null)
                    scvm = AddNewSurvCell(channel, _surveillanceViewModel);

                //Добавить событие в видеоячейку
                DispatcherHelper.CheckBeginInvokeOnUI(() => scvm.RelatedEventsCollection.Add(alarmEvent));
                
                //Ожидать, чтобы DispatcherHelper выполнил действия
                int times = 200;
                // Each wait polls every 100 ms up to 200 times, about 20 seconds per cell, and
                // blocks the calling thread; it must not run on the UI thread, or the queued add
                // can never run and the wait ends in a timeout.
                while (!scvm.RelatedEventsCollection.Contains(alarmEvent) && times > 0)
                {
                    Thread.Sleep(100);
                    times--;
                    // Reaching zero without the add throws, so events already added to earlier
                    // cells stay there and the event stays in the list.
                    if (times == 0 && !scvm.RelatedEventsCollection.Contains(alarmEvent))
                        throw new TimeoutException("DispatcherHelper не добавил alarmEvent в SurveillanceCellViewModel за отведенное время");
                }
            }
        }

        private void ProcessNoActiveEvent(AlarmEventArgs alarmEventArgs)
        {
            // The event is marked inactive either way, but it is kept in the list while any cell
            // still shows it.
            AlarmEvent targetEvent = GetActiveEvent(alarmEventArgs);
            //Удалять Active-событие только если больше нет событий в видеоячейках
            if (targetEvent != null)
            {
                targetEvent.IsActive = false;
                // This reads cell collections off the UI thread while removals queued from other
                // calls may still be pending.
                if (!_surveillanceViewModel.SurveillanceCellViewModelCollection.Any(scvm => scvm.RelatedEventsCollection.Contains(targetEvent)))
                    _alarmEvents.Remove(targetEvent);
            }
        }

        /// <summary>
        /// Удаление событий, тип события и источника, которые совпадает с входным
        /// </summary>
        /// <param name="alarmEventArgs">Входное событие тревоги</param>
        private void RemoveSameSourceEvents(AlarmEventArgs alarmEventArgs)
        {
            // When nothing matches, no rule lookup or cell search is done.
            List<AlarmEvent> sameSourceEvents = GetSameSourceEvents(alarmEventArgs).ToList();
            if (!sameSourceEvents.Any())
                return;

            List<IChannel> targetChannels = GetTargetChannelsFromRules(alarmEventArgs).ToList();

            foreach (AlarmEvent ev in sameSourceEvents)
            {
                foreach (IChannel channel in targetChannels)
                {
                    ISurveillanceCellViewModel scvm =
                        _surveillanceViewModel.SurveillanceCellViewModelCollection.FirstOrDefault(
                            c => c.SurveillanceCellModel.Channel == channel);

                    if (scvm != null)
                    {
                        // A per-iteration copy is taken so the queued lambda removes this event
                        // and not whatever the loop variable holds when the dispatcher runs it.
                        AlarmEvent ev1 = ev;
                        // Removal is queued without waiting, so it may still be pending when the
                        // new event is added to the same cell.
                        DispatcherHelper.CheckBeginInvokeOnUI(() => scvm.RelatedEventsCollection.Remove(ev1));
                    }
                }
                // The event leaves the list now even if the queued cell removals have not run yet.
                _alarmEvents.Remove(ev);
            }
        }

        private ISurveillanceCellViewModel AddNewSurvCell(IChannel channel, ISurveillanceViewModel surveillanceViewModel)
        {
            // The position is read again below, once a cell has been freed.
            int pos = -1;
            //Если в вью-module нет пустой ячейки, сдвинуть слежение
            if (!surveillanceViewModel.HasEmptyCell())
            {
                pos = surveillanceViewModel.GetFirstFreePosition();
                // The position is copied into a local so the queued lambda captures a value that
                // cannot change.
                int position = pos;
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        try
                        {
                            surveillanceViewModel.CheckChangeNextSheme(false, position);
                        }
                        catch (OverflowException) //если нельзя более сдвигать слежение, то удаляем первую попавшуюся ячейку
                        {
                            // On overflow the first cell in the collection is removed, whichever
                            // channel it shows, to make room.
                            var scvm = surveillanceViewModel.SurveillanceCellViewModelCollection.FirstOrDefault();
                            if (scvm != null)
                                surveillanceViewModel.RemoveSurveillanceCell(scvm, true);
                        }
                    });
                //Ожидать, чтобы DispatcherHelper выполнил операцию сдвига слежения
                int times = 200;
                // Success is judged only by HasEmptyCell; about 20 seconds at 100 ms steps, then a
                // timeout.
                while (!surveillanceViewModel.HasEmptyCell() && times > 0)
                {
                    Thread.Sleep(100);
                    times--;
                    if (times == 0 && !surveillanceViewModel.HasEmptyCell())
                        throw new TimeoutException("DispatcherHelper не выполнил операцию по предоставлению пустой ячейки за отведенное время");
                }
            }

            // The free position is taken after the shift: a grown scheme gives the same one, a
            // removed cell gives its place.
            pos = surveillanceViewModel.GetFirstFreePosition();
            //Добавить новую видеоячейку слежения
            var sc = new SurveillanceCell(pos, channel);
            ISurveillanceCellViewModel survcvm = null;
            DispatcherHelper.CheckBeginInvokeOnUI(() => survcvm = surveillanceViewModel.AddSurveillanceCell(sc));

            //Ожидать, чтобы DispatcherHelper выполнил операцию по добавлению видеоячейки
            int itimes = 200;
            // A null result from AddSurveillanceCell cannot be told apart from an add that has not
            // run, so both wait the full time.
            while (survcvm == null && itimes > 0)
            {
                Thread.Sleep(100);
                itimes--;
            }
            // Only an add that gave no cell by the last poll raises the timeout.
            if (survcvm == null)
                throw new TimeoutException("DispatcherHelper не выполнил операцию по добавлению видеоячейки за отведенное время");

            return survcvm;
        }

        /// <summary>
        /// Получить доп. информацию из входного события тревоги
        /// </summary>
        /// <param name="alarmEventArgs">Входное событие тревоги</param>
        /// <returns>Доп. информация из входного события тревоги</returns>
        protected virtual string GetAdditionalInfo(AlarmEventArgs alarmEventArgs)
        {
            // By default no extra text is stored; only the external-client strategy overrides
            // this.
            return null;
        }

        /// <summary>
        /// Получить номер тревожного входа из входного события тревоги
        /// </summary>
        /// <param name="alarmEventArgs">Входное событие тревоги</param>
        /// <returns>Номер тревожного входа</returns>
        protected abstract int? GetAlarmInputNumberFromEventArgs(AlarmEventArgs alarmEventArgs);

        /// <summary>
        /// Получить источник из входного события тревоги
        /// </summary>
        /// <param name="alarmEventArgs">Входное событие тревоги</param>
        /// <returns>Источник (канал) события тревоги или null если событие тревоги появляется при изменении состояния устройства</returns>
        protected abstract IChannel GetChannelFromEventArgs(AlarmEventArgs alarmEventArgs);

        /// <summary>
        /// Получить источник из входного события тревоги
        /// </summary>
        /// <param name="alarmEventArgs">Входного события тревоги</param>
        /// <returns>Источник (устройство) события тревоги или null если событие тревоги для устройства не появляется</returns>
        protected abstract IDevice GetDeviceFromEventArgs(AlarmEventArgs alarmEventArgs);
        /// <summary>
        /// Получить список событий, тип события и источник, которых совпадает с входным
        /// </summary>
        /// <param name="alarmEventArgs">Входное событие</param>
        /// <returns>Список с событиями, тип события и источник, которых совпадает с входным</returns>
        protected abstract IEnumerable<AlarmEvent> GetSameSourceEvents(AlarmEventArgs alarmEventArgs);

        /// <summary>
        /// Получить активное событие по входному событию (в случае входного неактивного события)
        /// </summary>
        /// <param name="alarmEventArgs">Входное событие тревоги</param>
        /// <returns>Активное событие по входному событию</returns>
        protected abstract AlarmEvent GetActiveEvent(AlarmEventArgs alarmEventArgs);

        /// <summary>
        /// Получить список целевых каналов по правилам
        /// </summary>
        /// <param name="alarmEventArgs">Описание события тревоги для извлечения параметров для поиска</param>
        /// <returns>Целевые каналы</returns>
        protected abstract IEnumerable<IChannel> GetTargetChannelsFromRules(AlarmEventArgs alarmEventArgs);
    }
}
