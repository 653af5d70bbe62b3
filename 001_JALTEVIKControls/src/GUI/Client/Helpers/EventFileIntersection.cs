using System;
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.Data;

namespace GUI.Client.Helpers
{
    /// <summary>
    /// Дни локального архива: пересечение файлов записи (record_file) каналов с периодом
    /// </summary>
    public static class EventFileIntersection
    {
        /// <summary>
        /// Дни периода from..to, на которые приходится запись хотя бы одного из каналов
        /// </summary>
        public static List<DateTime> GetEventsByDay(List<long> channelIds, DateTime from, DateTime to)
        {
            var days = new SortedSet<DateTime>();
            foreach (var file in GetRecordFiles(channelIds, from, to))
            {
                // Незакрытый файл еще пишется
                var stop = file.stop_record ?? DateTime.Now;
                for (var day = (file.start_record > from ? file.start_record : from).Date; day <= (stop < to ? stop : to); day = day.AddDays(1))
                    days.Add(day);
            }
            return days.ToList();
        }

        /// <summary>
        /// Файлы записи каналов, пересекающиеся с периодом from..to, по времени начала
        /// </summary>
        public static List<record_file> GetRecordFiles(List<long> channelIds, DateTime from, DateTime to)
        {
            using (var db = new JalteVikEntities())
            {
                return db.record_file
                    .Where(f => channelIds.Contains(f.channel_id) && f.start_record <= to && (f.stop_record == null || f.stop_record >= from))
                    .OrderBy(f => f.start_record)
                    .ToList();
            }
        }
    }
}
