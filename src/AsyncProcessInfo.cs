/*
 * Holds the id, start time, output and exit code of one started process, and computes how long ago
 * it started.
 */
using System;

namespace Utils
{
    public class AsyncProcessInfo
    {
        private static int STATUS_FAILURE = -2;

        public int Id { get; set; }

        public int Exitcode { get; set; }

        public string Output { get; set; }

        public DateTime StartedTime { get; set; }

        public AsyncProcessInfo()
        {
        }

        /// <summary>
        /// The exit code holds -2 until something sets it.
        /// </summary>
        public AsyncProcessInfo(int id, DateTime startedTime)
        {
            Id = id;
            StartedTime = startedTime;
            Output = null;
            Exitcode = STATUS_FAILURE;
        }

        /// <summary>
        /// Returns whole milliseconds from StartedTime to now, truncated; for example, 1.5 s later
        /// gives 1500, and a now earlier than StartedTime gives a negative value.
        /// </summary>
        public int CalculateElapsetTime(DateTime now)
        {
            var diff = now - StartedTime;

            return (int)diff.TotalMilliseconds;
        }
    }
}
