/*
 * Sends log messages, tagged with a source type, to up to three destinations: a callback supplied
 * by the host, log4net loggers, and the Windows event log. Each public log method tries the
 * enabled destinations in the same order: callback, then log4net, then event log. log4net loggers
 * and event log handles are created on first use for a source type name and cached in the static
 * dictionaries. InitializeLog4Net loads an XML configuration and can register named loggers ahead
 * of time. LogInfo, LogError and LogFatal report a failing destination through LogException, which
 * discards its own failures, so reporting an error never recurses.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace TORDABEX.UtilsMoxa.Log
{
    /// <summary>
    /// Static-only logging facade: every call can go to up to three sinks (the host callback,
    /// log4net, the Windows event log), each in its own try block so one failing sink never stops
    /// the others. The dictionaries are plain Dictionary instances, locked where a log call fills them.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Passed as the second argument of every callback invocation.
        /// </summary>
        public const string WHERE = "MoxaIODevices";
        /// <summary>
        /// Target log for every event source created by GetEventLog.
        /// </summary>
        public const string EVENT_LOG_NAME = "MoxaIODevices";
        /// <summary>
        /// Chunk length used only by LogInfo, which splits long messages across several event log
        /// entries; LogError, LogException and LogFatal write the message whole.
        /// </summary>
        private const int MAX_CHARACTERS_ALLOWED_IN_EVENTLOG = 32765;

        /// <summary>
        /// Keyed by Type.Name, so two types with the same simple name in different namespaces share
        /// one EventLog and one event source.
        /// </summary>
        private static readonly Dictionary<string, EventLog> _eventLogs = new Dictionary<string, EventLog>();
        /// <summary>
        /// Keys are either Type.Name values or the plain names given to InitializeLog4Net, so a
        /// registered name that equals a type's simple name is returned for that type.
        /// </summary>
        private static readonly Dictionary<string, ILog> _log4netLogs = new Dictionary<string, ILog>();
        /// <summary>
        /// Arguments are an error flag (true for error, fatal and exception calls, false for info),
        /// WHERE, and the text "source - message".
        /// </summary>
        private static Action<bool, string, string> _milestoneLogMethod;

        /// <summary>
        /// On by default, so until LogInMilestone sets a callback, each info, error and fatal call
        /// also logs a "not initialized" exception.
        /// </summary>
        private static bool _logInMilestone = true;

        /// <summary>
        /// Off by default; it is read at every log call, so a change applies to the next message.
        /// </summary>
        private static bool _logInEventViewer = false;

        /// <summary>
        /// Sets the flag and the callback together; enabling with a null callback keeps the "not
        /// initialized" reports coming.
        /// </summary>
        public static void LogInMilestone(bool enableLog, Action<bool, string, string> milestoneLogMethod)
        {
            _logInMilestone = enableLog;
            _milestoneLogMethod = milestoneLogMethod;
        }

        public static bool LogInEventViewer
        {
            get
            {
                return Logger._logInEventViewer;
            }
            set
            {
                Logger._logInEventViewer = value;
            }
        }


        public static bool DoLogInMilestone
        {
            get { return _logInMilestone; }
        }

        /// <summary>
        /// The private constructor prevents instances; every member is static.
        /// </summary>
        private Logger()
        {
        }

        /// <summary>
        /// Passes an empty name list, so it only configures the repository and registers no logger.
        /// </summary>
        public static void InitializeLog4Net(Assembly assembly, FileInfo configFile)
        {
            InitializeLog4Net(assembly, configFile, new string[] { });
        }

        /// <summary>
        /// ConfigureAndWatch applies the XML file to the assembly's repository and reapplies it
        /// when the file changes. Each type's logger is then cached under its simple name.
        /// </summary>
        public static void InitializeLog4Net(Assembly assembly, FileInfo configFile, Type[] types)
        {
            log4net.Repository.ILoggerRepository logRepository = LogManager.GetRepository(assembly);

            log4net.Config.XmlConfigurator.ConfigureAndWatch(logRepository, configFile);

            foreach (var type in types)
            {
                ILog log = LogManager.GetLogger(type);

                // When a key is already present, the logger registered first stays in place.
                if (!_log4netLogs.ContainsKey(type.Name))
                {
                    _log4netLogs.Add(type.Name, log);
                }
            }
        }

        /// <summary>
        /// Loggers are requested by repository name plus logger name, so they belong to the
        /// repository just configured and are cached under the given name.
        /// </summary>
        public static void InitializeLog4Net(Assembly assembly, FileInfo configFile, string[] names)
        {
            log4net.Repository.ILoggerRepository logRepository = LogManager.GetRepository(assembly);

            log4net.Config.XmlConfigurator.ConfigureAndWatch(logRepository, configFile);

            foreach (var name in names)
            {
                ILog log = LogManager.GetLogger(logRepository.Name, name);

                if (!_log4netLogs.ContainsKey(name))
                {
                    _log4netLogs.Add(name, log);
                }
            }
        }


        /// <summary>
        /// Returns the cached EventLog for the type's simple name, or registers an event source
        /// under EVENT_LOG_NAME when none exists yet and caches a new EventLog bound to it. The
        /// lock covers the lookup, the source creation and the insert.
        /// </summary>
        private static EventLog GetEventLog(Type source)
        {
            lock (_eventLogs)
            {
                if (_eventLogs.ContainsKey(source.Name))
                {
                    return _eventLogs[source.Name];
                }
                else
                {
                    if (!EventLog.SourceExists(source.Name))
                    {
                        EventLog.CreateEventSource(source.Name, EVENT_LOG_NAME);
                    }

                    var eventLog = new EventLog();
                    eventLog.Source = source.Name;
                    eventLog.Log = EVENT_LOG_NAME;

                    _eventLogs.Add(source.Name, eventLog);

                    return eventLog;
                }
            }
        }

        /// <summary>
        /// Creates and caches a log4net logger for the type on first use. Later calls with any type
        /// of the same simple name get that first logger.
        /// </summary>
        private static ILog GetLog4netLogger(Type type)
        {
            lock (_log4netLogs)
            {
                if (!_log4netLogs.ContainsKey(type.Name))
                {
                    var log = LogManager.GetLogger(type);
                    _log4netLogs.Add(type.Name, log);
                }

                return _log4netLogs[type.Name];
            }
        }

        /// <summary>
        /// Walks the InnerException chain by recursion and appends one block per level; the null
        /// check at the end of the chain returns an empty string, which stops the recursion.
        /// Example: an outer exception "A" wrapping "B" gives "Exception: A", its trace, then
        /// "Exception: B" and its trace.
        /// </summary>
        private static string GetExceptionsMessages(Exception ex, bool withStackTrace = true)
        {
            if (ex == null)
            {
                return "";
            }

            var message = "Exception: " + ex.Message + "\n";

            if (withStackTrace)
            {
                // An exception object that was created but never thrown, such as the "not
                // initialized" one built in this class, has no stack trace.
                if (ex.StackTrace == null)
                {
                    message += "Stacktrace is null\n";
                }
                else
                {
                    message += "Stacktrace: \n<<\n" + ex.StackTrace + "\n>>\n";
                }
            }

            message += GetExceptionsMessages(ex.InnerException, withStackTrace);

            return message;
        }

        /// <summary>
        /// Debug goes only to log4net, never to the callback or the event log.
        /// </summary>
        public static void LogDebug(Type source, string message)
        {
            try
            {
                var log = GetLog4netLogger(source);
                log.Debug(message);
            }
            catch (Exception exception)
            {
                // Failures are reported under the Logger type rather than the caller's type.
                LogException(typeof(Logger), string.Format("Error in LogDebug(source={0},message{1})", source, message), exception);
            }
        }

        /// <summary>
        /// Info level: the callback gets a false error flag, then log4net Info, then the event log
        /// in chunks.
        /// </summary>
        public static void LogInfo(Type source, string message)
        {
            if (_logInMilestone)
            {
                try
                {
                    if (_milestoneLogMethod == null)
                    {
                        // The missing callback is itself logged through LogException, which skips
                        // a null callback, so this report reaches only log4net and the event log.
                        LogException(typeof(Logger), new Exception("Can't log into Milestone, it isn't initialized"));
                    }
                    else
                        _milestoneLogMethod(false, WHERE, source.ToString() + " - " + message);
                }
                catch (Exception exception)
                {
                    LogException(typeof(Logger), string.Format("Error in LogInfo(source={0},message{1})", source, message), exception);
                }
            }

            try
            {
                var log = GetLog4netLogger(source);
                log.Info(message);
            }
            catch (Exception exception)
            {
                LogException(typeof(Logger), string.Format("Error in LogInfo(source={0},message{1})", source, message), exception);
            }

            // Each chunk is written as a separate Information entry.
            if (_logInEventViewer)
            {
                try
                {
                    int cursorEventViewer = 0;
                    string messageEventViewer;
                    do
                    {
                        // Example: a 70000-character message gives chunks at offsets 0, 32765 and
                        // 65530 with lengths 32765, 32765 and 4470. The loop stops when 3 × 32765
                        // = 98295 is not below 70000. An empty message still writes one empty
                        // entry, because the do-while body runs once.
                        messageEventViewer = message.Substring(cursorEventViewer * MAX_CHARACTERS_ALLOWED_IN_EVENTLOG,
                                                        Math.Min(MAX_CHARACTERS_ALLOWED_IN_EVENTLOG, message.Length - cursorEventViewer * MAX_CHARACTERS_ALLOWED_IN_EVENTLOG));

                        // After the first chunk this returns the cached instance, so creating the
                        // source happens at most once.
                        EventLog eventlog = GetEventLog(source);
                        eventlog.WriteEntry(messageEventViewer, EventLogEntryType.Information);
                        cursorEventViewer++;
                    }
                    while (cursorEventViewer * MAX_CHARACTERS_ALLOWED_IN_EVENTLOG < message.Length);
                }
                catch (Exception exception)
                {
                    LogException(typeof(Logger), string.Format("Error in LogInfo(source={0},message{1})", source, message), exception);
                }
            }
        }

        /// <summary>
        /// Same flow as LogInfo at error level: the callback error flag is true, and the event log
        /// entry is written whole with no chunking.
        /// </summary>
        public static void LogError(Type source, string message)
        {
            if (_logInMilestone)
            {
                try
                {
                    if (_milestoneLogMethod == null)
                    {
                        LogException(typeof(Logger), new Exception("Can't log into Milestone, it isn't initialized"));
                    }
                    else
                        _milestoneLogMethod(true, WHERE, source.ToString() + " - " + message);
                }
                catch (Exception exception)
                {
                    LogException(typeof(Logger), string.Format("Error in LogError(source={0},message{1})", source, message), exception);
                }
            }

            try
            {
                var log = GetLog4netLogger(source);
                log.Error(message);
            }
            catch (Exception exception)
            {
                LogException(typeof(Logger), string.Format("Error in LogError(source={0},message{1})", source, message), exception);
            }

            if (_logInEventViewer)
            {
                try
                {
                    EventLog eventlog = GetEventLog(source);
                    eventlog.WriteEntry(message, EventLogEntryType.Error);
                }
                catch (Exception exception)
                {
                    LogException(typeof(Logger), string.Format("Error in LogError(source={0},message{1})", source, message), exception);
                }
            }
        }

        /// <summary>
        /// Builds the text from the full exception chain, then also passes the exception itself so
        /// log4net can attach it.
        /// </summary>
        public static void LogException(Type source, Exception ex, bool withStackTrace = true)
        {
            string message = GetExceptionsMessages(ex, withStackTrace);
            LogException(source, message, ex);
        }

        /// <summary>
        /// Every failure inside this method is discarded, because this is where the other methods
        /// send their own failures. A null callback is skipped without a report.
        /// </summary>
        public static void LogException(Type source, string message, Exception ex)
        {
            if (_logInMilestone)
            {
                try
                {
                    if (_milestoneLogMethod != null)
                    {
                        _milestoneLogMethod(true, WHERE, source.ToString() + " - " + message);
                    }
                }
                catch (Exception)
                {
                }
            }

            try
            {
                var log = GetLog4netLogger(source);
                // Logged at Fatal level together with the exception object, whatever the caller's
                // intent.
                log.Fatal(message, ex);
            }
            catch (Exception)
            {
            }

            if (_logInEventViewer)
            {
                try
                {
                    EventLog eventlog = GetEventLog(source);
                    eventlog.WriteEntry(message, EventLogEntryType.Error);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Adds a "FATAL - " prefix to the callback and event log text. The log4net message has no
        /// prefix, because the level already marks it as fatal.
        /// </summary>
        public static void LogFatal(Type source, string message)
        {
            if (_logInMilestone)
            {
                try
                {
                    if (_milestoneLogMethod == null)
                    {
                        LogException(typeof(Logger), new Exception("Can't log into Milestone, it isn't initialized"));
                    }
                    else
                        _milestoneLogMethod(true, WHERE, source.ToString() + " - FATAL - " + message);
                }
                catch (Exception exception)
                {
                    LogException(typeof(Logger), string.Format("Error in LogFatal(source={0},message{1})", source, message), exception);
                }
            }

            try
            {
                var log = GetLog4netLogger(source);
                log.Fatal(message);
            }
            catch (Exception exception)
            {
                LogException(typeof(Logger), string.Format("Error in LogFatal(source={0},message{1})", source, message), exception);
            }

            if (_logInEventViewer)
            {
                try
                {
                    EventLog eventlog = GetEventLog(source);
                    eventlog.WriteEntry("FATAL - " + message, EventLogEntryType.Error);
                }
                catch (Exception exception)
                {
                    LogException(typeof(Logger), string.Format("Error in LogFatal(source={0},message{1})", source, message), exception);
                }
            }
        }

    }
}
