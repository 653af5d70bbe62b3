using System;
using System.Linq;
using System.Threading;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.SystemLog
{
    /// <summary>
    /// Removes system log records older than the retention period: at once, then every hour.
    /// </summary>
    public class SystemLogCleaner : IDisposable
    {
        private static readonly TimeSpan Period = TimeSpan.FromHours(1);
        private readonly object _lock = new object();
        private Timer _timer;
        private int _keepingDays;

        public void Start(int keepingDays)
        {
            // Calling Start again changes the days and cleans at once. The timer is made only
            // once.
            _keepingDays = keepingDays;
            Clean();
            // The first timer run comes one period after Start, since Clean has just run.
            if (_timer == null)
                _timer = new Timer(state => Clean(), null, Period, Period);
        }

        private void Clean()
        {
            // The lock keeps a timer run and a Start call from cleaning at the same time.
            lock (_lock)
            {
                // The cut falls at midnight. With 7 days, at any hour of the 10th, records before
                // 00:00 on the 3rd are removed.
                var oldest = DateTime.Now.Date.AddDays(-_keepingDays);
                using (var db = new JalteVikEntities())
                {
                    db.system_log.RemoveRange(db.system_log.Where(record => record.datetime < oldest));
                    db.SaveChanges();
                }
            }
        }

        public void Dispose()
        {
            if (_timer != null)
                _timer.Dispose();
        }
    }
}
