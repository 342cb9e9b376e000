/*
 * Runs a sync or async delegate and discards any exception it throws. A null delegate does
 * nothing.
 */
using System;
using System.Threading.Tasks;


namespace Veltelio.Util
{
    public static class NoExceptions
    {
        public static async Task Run(Func<Task> func)
        {
            if (func == null)
            {
                return;
            }

            try
            {
                // Awaiting inside the try also catches faults and cancellation of the returned
                // task, not only synchronous throws.
                await func();
            }
            catch
            {
                //eat exception
            }
        }

        public static void Run(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch
            {
                //eat exception
            }
        }
    }
}
