/*
 * Groups the pieces of one alarm countdown into a single record: the alarm, the dialog shown for
 * it, a cancellation source and the countdown task. It holds no logic of its own.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Java.Lang;
using Veltelio;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Exception = System.Exception;
using TaskCanceledException = System.Threading.Tasks.TaskCanceledException;

namespace EvneRex
{
    internal class AlarmCountdown
    {
        public Alarm Alarm;
        public AlertDialog AlertDialog;
        public CancellationTokenSource CancellationTokenSource;
        public Task CountdownTask;
    }
}
