using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Veltelio.Util
{
    /// <summary>
    /// Runs work on the thread pool without the caller awaiting it; a failure is written to the
    /// console instead of going unobserved.
    /// </summary>
    public static class AsyncHelper
    {
        public static void RunBackgroundTask(Func<Task> task, bool longRunning = false)
        {
            Observe(longRunning
                ? Task.Factory.StartNew(task, TaskCreationOptions.LongRunning).Unwrap()
                : Task.Run(task));
        }

        public static void RunBackgroundTask(Action action, bool longRunning = false)
        {
            Observe(Task.Factory.StartNew(action, longRunning ? TaskCreationOptions.LongRunning : TaskCreationOptions.None));
        }

        static void Observe(Task task)
        {
            task.ContinueWith(t => Console.WriteLine("Background task failed: " + t.Exception?.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    /// <summary>
    /// Number parsing and formatting in the invariant culture, as the controller lines need.
    /// </summary>
    public static class Extensions
    {
        public static bool TryParseInvariantInt(this string s, out int value)
        {
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        public static bool TryParseInvariantDouble(this string s, out double value)
        {
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        public static string ToInvariantString(this int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToInvariantString(this double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
