using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Threading;

namespace JALTEVIK.ViewModels.AlarmWindow
{
    /// <summary>
    /// Класс-таймер, выполняющий действие по истечении заданного времени
    /// </summary>
    public class TimerDelayedAction
    {
        /// <summary>
        /// Replaced on each Start; the previous task is only cancelled, never awaited.
        /// </summary>
        private Task _taskAction;

        private CancellationTokenSource _tokenAction;
        
        /// <summary>
        /// Истечение период задержек между событием и реакцией
        /// </summary>
        public event AlarmWindowTimeBeforeActionEventHandler TimeBeforeAction;

        /// <summary>
        /// Действие, выполняемое по истечении таймера
        /// </summary>
        public Action Action { get; private set; }

        /// <summary>
        /// Задержка перед выполнением в секундах
        /// </summary>
        public float Delay { get; private set; }

        /// <summary>
        /// Создает объект таймера с заданным действием
        /// </summary>
        /// <param name="action">Действие, выполняемое по истечении таймера</param>
        /// <param name="delay">Задержка перед выполнением в секундах</param>
        public TimerDelayedAction(Action action, float delay = 10.0f)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            Action = action;
            Delay = delay;
        }

        /// <summary>
        /// Создать поток таймера с заданной задержкой, сохраняет в _task
        /// </summary>
        /// <param name="delay"></param>
        private void CreateTimer(float delay)
        {
            _tokenAction = new CancellationTokenSource();
            // The task keeps its own token, so a quick second Start cancels it instead of handing
            // it the newer one.
            var token = _tokenAction.Token;
            _taskAction = new Task(() => Execute(delay, token), token);
        }
        
        /// <summary>
        /// Выполняет таймер асинхронно, по его истечение выполняет действие Action.
        /// В случае отмены вызывает событие TimeBeforeAction с нулевым временем 
        /// и завершает поток
        /// </summary>
        /// <param name="delay">Время задержки, секунды</param>
        /// <param name="cancellationToken">Токен, указывающий на необходимость досрочной остановки</param>
        private void Execute(float delay, CancellationToken cancellationToken)
        {
            //Сохраняем время остановки таймера
            DateTime timeToStop = DateTime.Now.AddSeconds(delay);
            // The loop never sleeps, so it spins and raises TimeBeforeAction as fast as it can
            // until the delay ends or it is cancelled.
            while (true)
            {
                //Досрочная остановка.
                if (cancellationToken.IsCancellationRequested)
                {
                    // Subscribers get a zero remaining time on cancel as well as on expiry, so
                    // zero alone does not say the action ran.
                    if(TimeBeforeAction != null)
                        TimeBeforeAction(this, new AlarmWindowTimeBeforeActionEventArgs(TimeSpan.Zero));
                    return;
                }
                //На сколько нам осталось ждать
                TimeSpan timeBeforeAction = timeToStop - DateTime.Now;
                // With zero or negative delay the action runs on the first pass.
                if (timeBeforeAction <= TimeSpan.Zero)
                {
                    //Обработать отмену по токену
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        Trace.TraceInformation("Событие стратегии. Время: {0},  DispatcherHelper.CheckBeginInvokeOnUI(this.Action",
                                               DateTime.Now);
                        if (TimeBeforeAction != null)
                            TimeBeforeAction(this, new AlarmWindowTimeBeforeActionEventArgs(TimeSpan.Zero));
                        // The action is queued to the UI thread; TimeBeforeAction is raised on the
                        // task's own thread.
                        DispatcherHelper.CheckBeginInvokeOnUI(Action);
                    }
                    return;
                }
                //оповестить подписчика о том, сколько осталось
                if (TimeBeforeAction != null)
                    TimeBeforeAction(this, new AlarmWindowTimeBeforeActionEventArgs(timeBeforeAction));
            }
        }
        
        /// <summary>
        /// Выполнить таймер асинхронно
        /// </summary>
        public void Start()
        {
            // Any running timer is cancelled first, so only the newest start runs the action.
            Stop();
            CreateTimer(Delay);
            _taskAction.Start();
        }

        /// <summary>
        /// Прерывает выполнения таймера, выставляя токен отмены
        /// </summary>
        public void Stop()
        {
            if (_tokenAction != null)
                _tokenAction.Cancel();
        }
    }
}
