using System;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace Tools
{
    /// <summary>
    /// 程序日志：按天滚动的文本文件，写在 InstanceLogger/ChangeLogFile 指定的目录里。
    /// 未指定目录前写到本地应用数据目录下的 log 目录。
    /// </summary>
    public static class Log4Net
    {
        private static ILog log;
        private static bool debug;

        /// <summary>设置日志目录；debug 为 true 时也记录 Debug 级别</summary>
        public static void InstanceLogger(string dir, bool debug)
        {
            Log4Net.debug = debug;
            ChangeLogFile(dir);
        }

        /// <summary>把日志改写到目录 dir</summary>
        public static void ChangeLogFile(string dir)
        {
            Directory.CreateDirectory(dir);
            var layout = new PatternLayout("%date [%thread] %-5level %message%newline%exception");
            layout.ActivateOptions();
            var appender = new RollingFileAppender
            {
                File = Path.Combine(dir, "log"),
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Date,
                DatePattern = "yyyyMMdd'.txt'",
                StaticLogFileName = false,
                LockingModel = new FileAppender.MinimalLock(),
                Layout = layout
            };
            appender.ActivateOptions();
            var hierarchy = (Hierarchy)LogManager.GetRepository(typeof(Log4Net).Assembly);
            hierarchy.Root.RemoveAllAppenders();
            hierarchy.Root.AddAppender(appender);
            hierarchy.Root.Level = debug ? Level.Debug : Level.Info;
            hierarchy.Configured = true;
            log = LogManager.GetLogger(typeof(Log4Net));
        }

        private static ILog Log
        {
            get
            {
                if (log == null)
                {
                    try
                    {
                        ChangeLogFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                            Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName), "log"));
                    }
                    catch (Exception)
                    {
                        log = LogManager.GetLogger(typeof(Log4Net));
                    }
                }
                return log;
            }
        }

        public static void Debug(string message, Exception ex = null) => Log.Debug(message, ex);
        public static void Info(string message) => Log.Info(message);
        public static void Warn(string message, Exception ex = null) => Log.Warn(message, ex);
        public static void Error(string message, Exception ex = null) => Log.Error(message, ex);
        public static void Fatal(string message, Exception ex) => Log.Fatal(message, ex);
    }
}
