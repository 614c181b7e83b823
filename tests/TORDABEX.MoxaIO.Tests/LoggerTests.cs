/*
 * Exercises the static Logger: the host callback's arguments, log4net configured from a file,
 * concurrent first use for many types, and splitting of long event log messages. Each test
 * instance works in its own temporary directory, but the Logger's settings are static, so each
 * test changes them for the whole process.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TORDABEX.UtilsMoxa.Log;
using Xunit;

namespace TORDABEX.MoxaIO.Tests
{
    public class LoggerTests
    {
        /// <summary>
        /// A new GUID for each test instance keeps the files of separate tests apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public LoggerTests()
        {
            Directory.CreateDirectory(dir);
        }

        [Fact]
        public void HostCallbackGetsErrorFlagWhereSourceAndText()
        {
            var calls = new List<string>();
            // The callback gets the error flag, a fixed source label and text made of the type's
            // full name, " - " and the message.
            Logger.LogInMilestone(true, (isError, where, text) => calls.Add(isError + "|" + where + "|" + text));
            Logger.LogInfo(typeof(LoggerTests), "started");
            Logger.LogError(typeof(LoggerTests), "failed");
            Assert.Equal(new[] { "False|MoxaIODevices|TORDABEX.MoxaIO.Tests.LoggerTests - started",
                                 "True|MoxaIODevices|TORDABEX.MoxaIO.Tests.LoggerTests - failed" }, calls);
        }

        [Fact]
        public void Log4NetConfiguredFromFileWritesTheMessage()
        {
            string logFile = Path.Combine(dir, "moxa.log");
            string config = Path.Combine(dir, "log4net.config");
            // A minimal log4net configuration whose file appender writes level, logger name and
            // message at every level to moxa.log.
            File.WriteAllText(config, "<log4net><appender name='file' type='log4net.Appender.FileAppender'><file value='" + logFile + "'/>" +
                "<layout type='log4net.Layout.PatternLayout'><conversionPattern value='%level %logger %message%newline'/></layout></appender>" +
                "<root><level value='ALL'/><appender-ref ref='file'/></root></log4net>");
            Logger.InitializeLog4Net(typeof(LoggerTests).Assembly, new FileInfo(config));
            Logger.LogInfo(typeof(LoggerTests), "written by log4net");

            // FileShare.ReadWrite lets the file be read while the appender still holds it open.
            using (var reader = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                Assert.Contains("INFO TORDABEX.MoxaIO.Tests.LoggerTests written by log4net", reader.ReadToEnd());
        }

        [Fact]
        public void ManyThreadsLogForNewTypesAtOnce()
        {
            var failures = new ConcurrentQueue<string>();
            // Only reports of a failure inside LogDebug are collected, so any entry means
            // concurrent logging broke.
            Logger.LogInMilestone(true, (isError, where, text) => { if (text.Contains("Error in LogDebug")) failures.Enqueue(text); });
            Type[] types = typeof(object).Assembly.GetTypes();
            var start = new ManualResetEventSlim();
            // Both threads wait on one event, so they log for every type of the core library at
            // the same moment.
            Thread[] threads = Enumerable.Range(0, 2).Select(i => new Thread(() => { start.Wait(); Array.ForEach(types, type => Logger.LogDebug(type, "first")); })).ToArray();
            Array.ForEach(threads, thread => thread.Start());
            start.Set();
            // The 30 second join makes a hang fail the test instead of blocking the run.
            Assert.All(threads, thread => Assert.True(thread.Join(30000)));
            Assert.Empty(failures);
        }

        [Fact]
        public void EventLogSplitsLongMessages()
        {
            // MONO_EVENTLOG_TYPE points Mono's event log at a local directory, so each entry
            // becomes a file under dir.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir);
            Logger.LogInEventViewer = true;
            try
            {
                // 32765 + 10 characters is more than the test expects to fit in one entry, so two
                // entries, and so two files, are written.
                Logger.LogInfo(typeof(LoggerTests), new string('x', 32765 + 10));
            }
            finally
            {
                Logger.LogInEventViewer = false;
            }
            Assert.Equal(2, Directory.GetFiles(Path.Combine(dir, Logger.EVENT_LOG_NAME), "*.log").Length);
        }
    }
}
