// Stand-in for Google Play services tasks (Android.Gms.Tasks): the result of an asynchronous call
// (here: Firebase's token), whose complete-listeners run on the main thread as on Android.
using System;
using Android.App;

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    public class Task : Java.Lang.Object
    {
        private readonly Exception _exception;

        internal Task(Java.Lang.Object result, Exception exception = null)
        {
            Result = result;
            _exception = exception;
        }

        public bool IsSuccessful => _exception == null;

        public Java.Lang.Object Result { get; }

        /// <summary>The task is complete when it is made, so the listener is queued at once.</summary>
        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            HostEnvironment.Post(() => listener.OnComplete(this));
            return this;
        }
    }
}
