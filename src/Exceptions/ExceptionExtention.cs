/*
 * Writes an exception and its chain of inner exceptions to two loggers. The log4net debug log gets
 * the message, source and stack trace of each link, and the result logger gets all messages joined
 * one per line. The public overloads call ReportToDebugLog first and then ReportUserLog; the
 * overload with an extra message first wraps the exception with AddMessage, so that message leads
 * both logs.
 */
using System;
using System.Text;
using log4net;
using Utils.ResultsLog;

namespace Utils.Exceptions
{
    public static class ExceptionExtention
    {
        private static void ReportUserLog(Exception exception, IResultLogger reportLogger)
        {

            // A null result logger skips user reporting silently, so callers can pass null to
            // write only to the debug log.
            if (reportLogger == null)
                return;

            StringBuilder exceptionMessageBuilder = new StringBuilder();
            // An action is opened only when the logger is not already waiting on one, so the error
            // result attaches to a step already in progress.
            if (!reportLogger.WaitingAction)
                reportLogger.LogAction("Error has been found while running the Test Step");

            // Walks from the outermost exception inward; a wrapper "Step failed" around "File
            // missing" yields those two lines in that order.
            while (exception != null)
            {
                exceptionMessageBuilder.AppendLine(exception.Message);
                exception = exception.InnerException;
            }
            reportLogger.LogResult(exceptionMessageBuilder.ToString());
        }

        public static void ReportUserAndDebugLog(this Exception exception, ILog debugLogger, IResultLogger reportLogger)
        {
            exception.ReportToDebugLog(debugLogger);
            ReportUserLog(exception, reportLogger);
        }

        // Adding new messages to the exception.

        public static void ReportUserAndDebugLog(this Exception exception, ILog debugLogger, IResultLogger reportLogger, string message)
        {
            var newException = exception.AddMessage(message);
            newException.ReportToDebugLog(debugLogger);
            ReportUserLog(newException, reportLogger);
        }

        public static Exception AddMessage(this Exception exception, string message)
        {
            // Returns a new plain Exception holding the original as InnerException, so the outer
            // type of the result is always Exception.
            return new Exception(message, exception);
        }

        public static void ReportToDebugLog(this Exception exception, ILog debugLogger)
        {
            Exception currentException = exception;
            while (currentException != null)
            {
                // A null debug logger ends the walk at once, so nothing is logged.
                if (debugLogger == null)
                    break;

                if (debugLogger.IsErrorEnabled)
                {
                    debugLogger.ErrorFormat("Exception: {0}", currentException.Message);
                    debugLogger.ErrorFormat("Source: {0}", currentException.Source);
                    debugLogger.ErrorFormat("StackTrace: {0}", currentException.StackTrace);
                }
                currentException = currentException.InnerException;
            }
        }
    }
}
