/*
 * Carries the type of a system-log record to LogEvent handlers; the type is fixed when the
 * arguments are made.
 */
using System;

namespace JALTEVIK.BusinessLogic.SystemLog
{
    public class LogIssueEventArgs : EventArgs
    {
        public LogIssueEventArgs(SystemLogEventTypes systemLogEventType)
        {
            SystemLogEventType = systemLogEventType;
        }

        public SystemLogEventTypes SystemLogEventType { get; private set; }
    }
}
