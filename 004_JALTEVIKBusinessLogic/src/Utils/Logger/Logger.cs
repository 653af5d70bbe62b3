using System;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace JALTEVIK.Utils.Logger
{
    /// <summary>
    /// The program's file log (logs\yyyy-MM-dd.log beside the program unless NLog is configured otherwise).
    /// </summary>
    public class Logger
    {
        private readonly NLog.Logger _logger;

        static Logger()
        {
            if (LogManager.Configuration != null)
                return;
            var configuration = new LoggingConfiguration();
            var file = new FileTarget("file") { FileName = "${basedir}/logs/${shortdate}.log" };
            configuration.AddRule(LogLevel.Info, LogLevel.Fatal, file);
            LogManager.Configuration = configuration;
        }

        public Logger()
        {
            _logger = LogManager.GetLogger("JALTEVIK");
        }

        public void WriteLog(string format, params object[] args)
        {
            _logger.Info(format, args);
        }

        public void Error(string message)
        {
            _logger.Error(message);
        }
    }
}
