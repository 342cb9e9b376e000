/*
 * Collects static helpers shared by the app's screens. It passes in-memory argument arrays to a
 * new activity, or through a Bundle, by storing them under a numeric id. It also wires view
 * properties and handler methods from Bind attributes by reflection, restores the token and
 * project from the saved login, and shows alert dialogs and toasts on the UI thread. Smaller
 * helpers cover temperature rounding and long/Guid conversion. Arguments round-trip only within
 * one process: a Start/Set call stores the array and writes its id, and the matching
 * TryGetArguments removes it, so each array can be read once.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Core.Content.Resources;
using Veltelio;
using static Veltelio.ProjectData;
using Veltelio.UnityWebService.Client;
using Activity = Android.App.Activity;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Application = Android.App.Application;
using Context = Android.Content.Context;
using View = Android.Views.View;

namespace EvneRex
{
    internal static class Utils
    {
        /// <summary>
        /// Used as the client type when RetrieveTokenIfNeeded rebuilds a token from the saved
        /// login.
        /// </summary>
        public const string ClientType = "VeltelioHaPanelApp";

        /// <summary>
        /// Loaded from resources once, when the class is first used.
        /// </summary>
        public static readonly Typeface FontAwesomeLight = ResourcesCompat.GetFont(Application.Context, Resource.Font.fa_light_300);

        /// <summary>
        /// Holds the argument arrays waiting to be picked up, keyed by the id written into the
        /// Intent or Bundle. It is concurrent so that writers and readers on different threads do
        /// not corrupt it.
        /// </summary>
        private static ConcurrentDictionary<int, object[]> _args = new ConcurrentDictionary<int, object[]>();

        /// <summary>
        /// Last issued argument id. It is only changed through Interlocked.Increment.
        /// </summary>
        private static int _argsId;

        /// <summary>
        /// Returns text such as "1.4 (27)". LongVersionCode is read only on Android P and later,
        /// because older devices have only VersionCode.
        /// </summary>
        public static string GetClientVersion(Context context)
        {
            var info = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            var code = Build.VERSION.SdkInt >= BuildVersionCodes.P ? info.LongVersionCode.ToString() : info.VersionCode.ToString();

            return $"{info.VersionName} ({code})";
        }

        #region Activities

        /// <summary>
        /// Intent extras cannot carry arbitrary objects. So the array stays in _args and only its
        /// int id travels with the Intent under "_args". The new activity must call
        /// TryGetArguments(Intent) to collect it.
        /// </summary>
        public static void StartActivityWithArguments<TActivity>(bool startInNewTask, Context context, params object[] args)
            where TActivity : Android.App.Activity
        {
            int argsId;

            // int.MaxValue is reserved to mean "no arguments" in TryGetArguments, so that id is
            // skipped. Past it, Interlocked.Increment wraps to int.MinValue and keeps counting.
            do
            {
                argsId = Interlocked.Increment(ref _argsId);
            } while (argsId == int.MaxValue);

            _args[argsId] = args;

            var intent = new Intent(context, typeof(TActivity));

            if (startInNewTask)
                intent.AddFlags(ActivityFlags.NewTask);

            intent.PutExtra("_args", argsId);

            context.StartActivity(intent);
        }

        /// <summary>
        /// A missing extra reads as int.MaxValue and returns false. Otherwise the entry is removed,
        /// so a second call for the same intent returns false. It also returns false when the
        /// dictionary no longer holds the id, as after a process restart.
        /// </summary>
        public static bool TryGetArguments(Intent intent, out object[] args)
        {
            var argsId = intent.GetIntExtra("_args", int.MaxValue);
            if (argsId == int.MaxValue)
            {
                args = null;
                return false;
            }

            return _args.TryRemove(argsId, out args);
        }
        
        /// <summary>
        /// Works the same way as StartActivityWithArguments, but writes the id into a Bundle
        /// instead of starting an activity.
        /// </summary>
        public static void SetArguments(Bundle bundle, params object[] args)
        {
            int argsId;

            do
            {
                argsId = Interlocked.Increment(ref _argsId);
            } while (argsId == int.MaxValue);

            _args[argsId] = args;

            bundle.PutInt("_args", argsId);
        }

        /// <summary>
        /// Removes the entry as it reads it, so the arguments can be taken out only once for a
        /// given id.
        /// </summary>
        public static bool TryGetArguments(Bundle bundle, out object[] args)
        {
            var argsId = bundle.GetInt("_args", int.MaxValue);
            if (argsId == int.MaxValue)
            {
                args = null;
                return false;
            }

            return _args.TryRemove(argsId, out args);
        }

        #endregion

        #region Views

        /// <summary>
        /// Properties of any visibility that carry Bind are set to the view found by its ViewId. A
        /// method is wired only if its name starts with "On", it has Bind, and its name ends with
        /// one of the handled event suffixes; other methods are ignored. Each handler is invoked by
        /// reflection with (sender, e), so bound methods must take exactly those two parameters.
        /// </summary>
        public static void InitializeBindings(this View view)
        {
            var type = view.GetType();
            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

            foreach (var property in type.GetProperties(flags))
            {
                var bind = property.GetCustomAttribute<BindAttribute>(true);
                if (bind != null)
                    property.SetValue(view, view.FindViewById(bind.ViewId));
            }

            foreach (var method in type.GetMethods(flags))
            {
                if (!method.Name.StartsWith("On", StringComparison.Ordinal))
                    continue;

                var bind = method.GetCustomAttribute<BindAttribute>(true);
                if (bind != null)
                {
                    // LongClick must be tested before Click, because a name like "OnItemLongClick"
                    // also ends with "Click" and would otherwise get a plain click handler.
                    if (method.Name.EndsWith("LongClick", StringComparison.Ordinal))
                        LongClick(view.FindViewById(bind.ViewId), view, method);
                    else if (method.Name.EndsWith("Click", StringComparison.Ordinal))
                        Click(view.FindViewById(bind.ViewId), view, method);
                    else if (method.Name.EndsWith("ProgressChanged", StringComparison.Ordinal))
                        ProgressChanged(view.FindViewById<SeekBar>(bind.ViewId), view, method);
                    else if (method.Name.EndsWith("StartTrackingTouch", StringComparison.Ordinal))
                        StartTrackingTouch(view.FindViewById<SeekBar>(bind.ViewId), view, method);
                    else if (method.Name.EndsWith("StopTrackingTouch", StringComparison.Ordinal))
                        StopTrackingTouch(view.FindViewById<SeekBar>(bind.ViewId), view, method);
                }
            }
        }

        #endregion

        #region Project

        /// <summary>
        /// Lookup order is the passed token, then Global.Token, then the first saved Login.
        /// Whichever is found is cached in Global.Token. The result is null only when none of these
        /// exists.
        /// </summary>
        public static Token RetrieveTokenIfNeeded(Token localToken)
        {
            if (localToken != null)
            {
                Global.Token = localToken;
                return localToken;
            }

            if (Global.Token != null)
                return Global.Token;

            var login = new LoginManager().GetFirst();

            if (login == null)
                return null;

            // Guid.Parse throws if the stored Id is not a valid Guid.
            var token = new Token(login.Hostname, login.Username, Guid.Parse(login.Id), login.Secret, login.Location, ClientType);
            Global.Token = token;

            return token;
        }

        /// <summary>
        /// Uses the same order as RetrieveTokenIfNeeded, but a token is required to rebuild from
        /// storage because the devices need it. Any parse or initialization failure returns null
        /// and leaves Global.Project unset.
        /// </summary>
        public static Project RetrieveProjectIfNeeded(Project localProject, Token token)
        {
            if (localProject != null)
            {
                Global.Project = localProject;
                return localProject;
            }

            if (Global.Project != null)
                return Global.Project;

            var login = new LoginManager().GetFirst();

            if (login == null || token == null)
                return null;

            try
            {
                // The project is rebuilt in the order zones, functions, devices, tiles,
                // controllers. ZonesSerialization is parsed three times, once each for zones,
                // custom tiles and controllers.
                var project = Project.CreateFromApiProject(UserProjectsProject.FromJson(login.Serialization));
                Project.InitializeZones(project, GetProjectDetailsResponse.FromJson(login.ZonesSerialization).Zones);
                Project.InitializeFunctions(project, GetProjectFunctionsResponse.FromJson(login.FunctionsSerialization).Functions);
                Project.InitializeDevices(project, GetDevicesResponse.FromJson(login.DevicesSerialization).Devices, token);
                Project.InitializeTiles(project, GetProjectDetailsResponse.FromJson(login.ZonesSerialization).CustomTiles);
                Project.InitializeControllers(project, GetProjectDetailsResponse.FromJson(login.ZonesSerialization).Controllers);

                project.YrWeatherUrl = login.YrWeatherUrl;
                Global.Project = project;
                return project;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Invokes the bound method on the parent view, not on the clicked child view.
        /// </summary>
        private static void Click(View view, View parentView, MethodInfo methodInfo)
        {
            view.Click += (sender, e) => methodInfo.Invoke(parentView, new object[] {sender, e});
        }

        private static void LongClick(View view, View parentView, MethodInfo methodInfo)
        {
            view.LongClick += (sender, e) => methodInfo.Invoke(parentView, new object[] {sender, e});
        }

        private static void ProgressChanged(SeekBar view, View parentView, MethodInfo methodInfo)
        {
            view.ProgressChanged += (sender, e) => methodInfo.Invoke(parentView, new object[] {sender, e});
        }

        private static void StartTrackingTouch(SeekBar view, View parentView, MethodInfo methodInfo)
        {
            view.StartTrackingTouch += (sender, e) => methodInfo.Invoke(parentView, new object[] {sender, e});
        }

        private static void StopTrackingTouch(SeekBar view, View parentView, MethodInfo methodInfo)
        {
            view.StopTrackingTouch += (sender, e) => methodInfo.Invoke(parentView, new object[] {sender, e});
        }

        #endregion

        #region AlertDialogs and Toast

        public static void ChangeFontType(Context context, AlertDialog alert) { }

        /// <summary>
        /// A null title becomes an empty SpannableString instead of being passed on as null.
        /// </summary>
        public static SpannableString SetTypeFaceForText(Context context, string title)
        {
            return new SpannableString(title ?? string.Empty);
        }

        private static AlertDialog.Builder CreateAlertDialogBuilder(Context context, string title, string message, bool cancelable)
        {
            var alertDialogBuilder = new AlertDialog.Builder(context);
            alertDialogBuilder.SetTitle(SetTypeFaceForText(context, title));
            alertDialogBuilder.SetMessage(message);
            alertDialogBuilder.SetCancelable(cancelable);
            return alertDialogBuilder;
        }

        /// <summary>
        /// RunOnUiThread runs the action at once when called on the UI thread and posts it
        /// otherwise. So the returned dialog is set only for UI-thread callers; others get null.
        /// The activity is checked again inside the action because it may have finished before a
        /// posted action runs.
        /// </summary>
        private static AlertDialog CreateAlertDialog(AlertDialog.Builder alertDialogBuilder, Activity activity)
        {
            AlertDialog alert = null;

            activity.RunOnUiThread
            (
                () =>
                {
                    if (IsFinishingOrDestroyed(activity))
                        return;

                    alert = alertDialogBuilder.Create();
                    ShowDialog(activity, alert);
                }
            );

            return alert;
        }

        public static AlertDialog ShowOkAlert(Context context, int titleResId, int messageResId, bool cancelable = true, Action neutralButtonAction = null, string neutralButtonText = null)
        {
            return ShowOkAlert(context, context.GetString(titleResId), context.GetString(messageResId), cancelable, neutralButtonAction, neutralButtonText);
        }

        /// <summary>
        /// The context must be an Activity, or the cast throws. The dialog has only a neutral
        /// button, labelled with the ok_button string unless neutralButtonText is given. Clicking
        /// it calls neutralButtonAction, if one was set.
        /// </summary>
        public static AlertDialog ShowOkAlert(Context context, string title, string message, bool cancelable = true, Action neutralButtonAction = null, string neutralButtonText = null)
        {
            var activity = (Activity) context;

            if (IsFinishingOrDestroyed(activity))
                return null;

            var alertDialogBuilder = CreateAlertDialogBuilder(context, title, message, cancelable);
            alertDialogBuilder.SetNeutralButton(neutralButtonText ?? activity.GetString(Resource.String.ok_button), (sender_, e_) => { neutralButtonAction?.Invoke(); });

            return CreateAlertDialog(alertDialogBuilder, activity);
        }

        public static AlertDialog ShowAlert(Context context, int? titleResId, int messageResId, int negativeTitleResId, IDialogInterfaceOnClickListener negativeListener, int positiveTitleResId, IDialogInterfaceOnClickListener positiveHandler, bool cancelable = true)
        {
            return ShowAlert(context, titleResId.HasValue ? context.GetString(titleResId.Value) : null, context.GetString(messageResId), context.GetString(negativeTitleResId), negativeListener, context.GetString(positiveTitleResId), positiveHandler, cancelable);
        }

        public static AlertDialog ShowAlert(Context context, string title, string message, string negativeTitle, IDialogInterfaceOnClickListener negativeListener, string positiveTitle, IDialogInterfaceOnClickListener positiveListener, bool cancelable = true)
        {
            var activity = (Activity) context;

            if (IsFinishingOrDestroyed(activity))
                return null;

            // A dialog with neither button is always made cancelable, since the user would
            // otherwise have no way to close it. A null button title leaves that button out.
            var alertDialogBuilder = CreateAlertDialogBuilder(context, title, message, (negativeTitle == null && positiveTitle == null) || cancelable);
            if (negativeTitle != null)
                alertDialogBuilder.SetNegativeButton(negativeTitle, negativeListener);

            if (positiveTitle != null)
                alertDialogBuilder.SetPositiveButton(positiveTitle, positiveListener);

            return CreateAlertDialog(alertDialogBuilder, activity);
        }

        public static AlertDialog ShowAlert(Context context, int? titleResId, int messageResId, int negativeTitleResId, EventHandler<DialogClickEventArgs> negativeHandler, int positiveTitleResId, EventHandler<DialogClickEventArgs> positiveHandler, bool cancelable = true)
        {
            return ShowAlert(context, titleResId.HasValue ? context.GetString(titleResId.Value) : null, context.GetString(messageResId), context.GetString(negativeTitleResId), negativeHandler, context.GetString(positiveTitleResId), positiveHandler, cancelable);
        }

        /// <summary>
        /// Same as the listener overload above, but takes click event handlers instead of listener
        /// objects.
        /// </summary>
        public static AlertDialog ShowAlert(Context context, string title, string message, string negativeTitle, EventHandler<DialogClickEventArgs> negativeHandler, string positiveTitle, EventHandler<DialogClickEventArgs> positiveHandler, bool cancelable = true)
        {
            var activity = (Activity) context;

            if (IsFinishingOrDestroyed(activity))
                return null;

            var alertDialogBuilder = CreateAlertDialogBuilder(context, title, message, (negativeTitle == null && positiveTitle == null) || cancelable);
            if (negativeTitle != null)
                alertDialogBuilder.SetNegativeButton(negativeTitle, negativeHandler);

            if (positiveTitle != null)
                alertDialogBuilder.SetPositiveButton(positiveTitle, positiveHandler);

            return CreateAlertDialog(alertDialogBuilder, activity);
        }

        /// <summary>
        /// Shows the dialog through the Dialog overload, then calls ChangeFontType.
        /// </summary>
        public static void ShowDialog(Context context, AlertDialog dialog)
        {
            ShowDialog(context, (Dialog) dialog);
            ChangeFontType(context, dialog);
        }

        public static void ShowDialog(Context context, Dialog dialog)
        {
            // The window stays non-focusable while it is shown and SetImmersiveMode is applied to
            // it. Only after that is the flag cleared, so the dialog can take input again.
            dialog.Window.SetFlags(WindowManagerFlags.NotFocusable, WindowManagerFlags.NotFocusable);
            dialog.Show();
            ScreenHelper.SetImmersiveMode(dialog.Window);
            dialog.Window.ClearFlags(WindowManagerFlags.NotFocusable);
        }

        public static void ShowToast(Context context, int messageResId)
        {
            ShowToast(context, context.GetString(messageResId));
        }

        /// <summary>
        /// Does nothing for a finishing or destroyed activity. Otherwise it shows a short toast
        /// centred on screen, always from the UI thread.
        /// </summary>
        public static void ShowToast(Context context, string message)
        {
            var activity = (Activity) context;

            if (IsFinishingOrDestroyed(activity))
                return;

            activity.RunOnUiThread
            (
                () =>
                {
                    var toast = Toast.MakeText(activity, message, ToastLength.Short);
                    toast.SetGravity(GravityFlags.Center, 0, 0);
                    toast.Show();
                }
            );
        }

        #endregion

        // General Helper methods

        #region Temperature

        public static double GetRoundedBy05(double? inTemp)
        {
            // Null counts as 0. Math.Round defaults to banker's rounding. For 21.5, the
            // whole-number rounding gives 22 and the gap to 21.5 is 0.5, so 21.5 is returned. For
            // 21.3 the whole-number rounding is 21, which is at or below 21.3, so 21 is returned.
            // For 21.7 it is 22, which is above, so 22 - 0.5 = 21.5 is returned. Values therefore
            // go down to the nearest half degree.
            var inTempUp = Math.Round(inTemp.GetValueOrDefault(), 0);
            var inTempDown = Math.Round(inTemp.GetValueOrDefault(), 1);
            if (Math.Abs(inTempDown - inTempUp) == 0.5)
            {
                return inTempDown;
            }

            if (inTempUp <= inTempDown)
            {
                inTempDown = inTempUp;
            }
            else
            {
                inTempDown = inTempUp - 0.5;
            }

            return inTempDown;
        }

        /// <summary>
        /// Null counts as 0. Otherwise the value is rounded to one decimal using banker's rounding.
        /// </summary>
        public static double GetRoundedBy01(double? inTemp)
        {
            return Math.Round(inTemp.GetValueOrDefault(), 1);
        }

        #endregion

        #region Activity

        /// <summary>
        /// A null activity counts as gone. IsDestroyed is read only on API 17 and later, where it
        /// exists.
        /// </summary>
        public static bool IsFinishingOrDestroyed(Activity activity)
        {
            if (activity == null)
                return true;

            if (activity.IsFinishing)
                return true;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1 && activity.IsDestroyed)
                return true;

            return false;
        }

        #endregion


        #region Globalization

        public static void IncludeThaiLocale(ThaiBuddhistCalendar include)
        {
            include = new ThaiBuddhistCalendar();
        }

        #endregion
        
        #region Guid

        /// <summary>
        /// The long's 8 bytes fill both halves of the Guid. For example, on a little-endian device
        /// 1 becomes bytes 01 00 00 00 00 00 00 00 repeated twice. ConvertGuidToLong reads the
        /// first half back, so converting there and back returns the original value.
        /// </summary>
        public static Guid ConvertLongToGuid(long value)
        {
            var b = new byte[16];
            var valueBytes = BitConverter.GetBytes(value);
            Array.Copy(valueBytes, b, 8);
            Array.Copy(valueBytes, 0, b, 8, 8);
            return new Guid(b);
        }

        /// <summary>
        /// Reads only the first 8 bytes of the Guid; the second half is ignored.
        /// </summary>
        public static long ConvertGuidToLong(Guid value)
        {
            return BitConverter.ToInt64(value.ToByteArray(), 0);
        }

        #endregion    
    }
}
