/*
 * Holds one fragment to download from the archive: a number, a date, and start and end times of
 * day. It reports validation through IDataErrorInfo, where the only rule is that Start must come
 * before End.
 */
using System;
using System.ComponentModel;

namespace JALTEVIK.ViewModels.Controls.DownloadArchive
{
    public class DownloadArchiveFragment : IDataErrorInfo
    {
        public int Number { get; set; }

        public DateTime Date { get; set; }

        public TimeSpan Start { get; set; }

        public TimeSpan End { get; set; }

        public bool IsValid
        {
            get { return string.IsNullOrEmpty(Error); }
        }

        /// <summary>
        /// Only the "Start" column is checked. Any other column name returns an empty string, which
        /// counts as valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;

                switch (columnName)
                {
                    case "Start":
                        if (!ValidateStart())
                            return Resources.DownloadArchiveFragment_ValidDate;
                        break;
                }                

                return result;
            }
        }

        public string Error
        {
            // The fragment's error is the error of its one rule.
            get { return this["Start"]; }
        }

        public bool Validate()
        {
            if (!ValidateStart())
                return false;

            return true;
        }

        public bool ValidateStart()
        {
            // The check is strict, so equal times such as 10:00 and 10:00 are invalid, just as
            // 10:00 to 09:00 is.
            return Start < End;
        }
    }
}
