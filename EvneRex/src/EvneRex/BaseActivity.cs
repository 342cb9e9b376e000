/*
 * Provides the shared base for the app's activities: it builds the logger, screen mode, web client
 * and theme on creation, then hands off to a two-argument OnCreate hook with arguments from the
 * launching intent or from saved state. InitializeBindings uses reflection to fill [Bind]
 * properties with views and to attach [Bind] handler methods to view events. GetProjects loads the
 * projects for the current token and site and either picks one automatically or asks the user.
 * ContinueWithProject then stores the login and global project data and calls
 * OnAfterProjectSelected on the UI thread. The progress, selection and error dialogs share the
 * _progressDialog and _selectProjectDialog fields, which their dismiss events reset to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using Realms.Sync.Exceptions;
using Veltelio;
using Veltelio.UnityWebService.Client;
using EvneRex.Managers;
using Xamarin.Essentials;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace EvneRex
{

    public abstract class BaseActivity : AppCompatActivity
    {
       
        internal Veltelio.WebClient _webClient;
        internal ProfilePreferences prefs;
        internal LoginManager _loginManager;       
        internal ThemeHelper ThemeHelper;
        internal bool _isTablet;
        protected Logger _logger;
        ProgressDialog _progressDialog;
        AlertDialog _selectProjectDialog;
        public bool IsPaused { get; private set; }

        /// <summary>
        /// Must run after the layout is set, because every lookup goes through FindViewById. An id
        /// missing from the layout leaves a bound property null, and makes handler wiring throw
        /// when it subscribes to the null view.
        /// </summary>
        protected void InitializeBindings()
        {

            Type type = GetType();
            var flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            foreach (var prop in type.GetProperties(flags))
            {
                // The inherit flag is true, so attributes declared on base-class members are also
                // found.
                var bind = prop.GetCustomAttribute<BindAttribute>(true);
                if (bind != null)
                    prop.SetValue(this, this.FindViewById(bind.ViewId));
            }

            foreach (var item in type.GetMethods(flags))
            {
                // Only methods whose names start with "On" are considered, and the name's ending
                // picks the event. For example, OnSaveLongClick ends in both "LongClick" and
                // "Click", so LongClick is tested first to keep it off the plain Click event.
                if (item.Name.StartsWith("On", StringComparison.Ordinal))
                {
                    var bind = item.GetCustomAttribute<BindAttribute>(true);
                    if (bind != null)
                    {
                        if (item.Name.EndsWith("LongClick", StringComparison.Ordinal))
                            LongClick(this.FindViewById(bind.ViewId), item);
                        else if (item.Name.EndsWith("Click", StringComparison.Ordinal))
                            Click(this.FindViewById(bind.ViewId), item);
                        else if (item.Name.EndsWith("ProgressChanged", StringComparison.Ordinal))
                            ProgressChanged(base.FindViewById<SeekBar>(bind.ViewId), item);
                        else if (item.Name.EndsWith("StartTrackingTouch", StringComparison.Ordinal))
                            StartTrackingTouch(base.FindViewById<SeekBar>(bind.ViewId), item);
                        else if (item.Name.EndsWith("StopTrackingTouch", StringComparison.Ordinal))
                            StopTrackingTouch(base.FindViewById<SeekBar>(bind.ViewId), item);
                    }
                }
            }

        }
        void Click(View view, MethodInfo m)
        {
            // The handler is invoked by reflection with (sender, args). A method whose parameter
            // list does not accept these fails when the event fires, not at binding time.
            view.Click += (sender, e) => m.Invoke(this, new[] { sender, (object)e });
        }

        void LongClick(View view, MethodInfo m)
        {
            view.LongClick += (sender, e) => m.Invoke(this, new[] { sender, (object)e });
        }

        void ProgressChanged(SeekBar view, MethodInfo methodInfo)
        {
            view.ProgressChanged += (sender, e) => methodInfo.Invoke(this, new[] { sender, e });
        }

        void StartTrackingTouch(SeekBar view, MethodInfo methodInfo)
        {
            view.StartTrackingTouch += (sender, e) => methodInfo.Invoke(this, new[] { sender, e });
        }

        void StopTrackingTouch(SeekBar view, MethodInfo methodInfo)
        {
            view.StopTrackingTouch += (sender, e) => methodInfo.Invoke(this, new[] { sender, e });
        }

        protected override void OnPause()
        {
            // Set before the base call, so code reached from base.OnPause already sees the paused
            // state.
            IsPaused = true;
            base.OnPause();
        }
        protected override void OnResume()
        {
            IsPaused = false;
            base.OnResume();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            _logger = Logger.Instance;
            ProjectData.Logger = _logger;

            _isTablet = ScreenHelper.IsTablet;
            // Orientation lock and immersive mode apply to phones only; tablets keep free rotation
            // and normal system bars.
            if (!_isTablet)
            {
                ScreenHelper.LockScreenOrientation(this);
                ScreenHelper.SetImmersiveMode(Window);
            }

            base.OnCreate(savedInstanceState);

            AppCompatDelegate.CompatVectorFromResourcesEnabled = true;
            _loginManager = new LoginManager();
            prefs = new ProfilePreferences();
            // The host is taken from the global token when one exists; otherwise the last server
            // saved in preferences is used.
            _webClient = new Veltelio.WebClient(ProjectData.Global.Token?.Hostname ?? prefs.RetrieveString(prefs.LastServer), null, false,  null, ProjectData.Logger);
            _webClient.InvalidToken += OnInvalidToken;
            ThemeHelper = new ThemeHelper(this, prefs.RetrieveTheme());
            SetTheme(ThemeHelper.GetTheme());

            // On a fresh start the intent's arguments go straight to the hook. On re-creation
            // OnRestore receives the saved values first, and the hook then gets null args, so
            // subclasses read state from one of the two paths.
            if (savedInstanceState == null)
                OnCreate(null, Utils.TryGetArguments(Intent, out var args) ? args : null);
            else
            {
                if (Utils.TryGetArguments(savedInstanceState, out var retArgs))
                    OnRestore(retArgs);

                OnCreate(savedInstanceState, null);
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState, object[] args) { }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            // Immersive mode is applied again each time a phone window regains focus.
            if (hasFocus)
                if (!_isTablet)
                    ScreenHelper.SetImmersiveMode(Window);
        }

        public virtual void OnInvalidToken() { }

        /// <summary>
        /// The counterpart of OnRestore: values stored here come back through Utils.TryGetArguments
        /// when the activity is re-created.
        /// </summary>
        protected void Save(Bundle outState, params object[] args)
        {
            Utils.SetArguments(outState, args);
        }

        protected virtual void OnRestore(object[] args)
        {

        }

        public void StartActivity<TActivity>(params object[] args) where TActivity : Activity
        {
            Utils.StartActivityWithArguments<TActivity>(false, this, args);
        }







        /// <summary>
        /// A 401 from either client exception type clears stored logins and reports a timed-out
        /// session. Any other failure shows its message and stops before project handling.
        /// </summary>
        internal async Task GetProjects(Veltelio.Token token)
        {
            
            OnProgress(Resource.String.LoadingProjects);
            IEnumerable<Project> projects;
            try
            {
                projects = await _webClient.GetProjectsAsync(token, ProjectData.Global.SiteId);

                projects = await ZonesHelper.CorrelateWithSiteAsync(projects, token);

            }
            catch (Exception ex)
            {
                if ((ex is ApiException && (ex as ApiException).StatusCode == 401 ||
                    ex is HttpResponseException && (ex as HttpResponseException).Response.StatusCode == System.Net.HttpStatusCode.Unauthorized))
                {
                    _loginManager.DeleteAll();

                    if(!Utils.IsFinishingOrDestroyed(this))
                        _progressDialog?.Dismiss();
                    OnError(GetString(Resource.String.SessionTimedOut));
                    return;
                }
                OnError(ex.Message);
                return;
            }


            if (projects is null)
            {
                OnError(GetString(Resource.String.ErrorOccurred));
                return;
            }

            // With no projects, the token is still stored by calling ContinueWithProject with a
            // null project. With exactly one, that project is chosen without asking.
            if (projects.ToList().Count() == 0)
            {
                await ContinueWithProject(token, null);
            }
            else if (projects.ToList().Count() == 1)
            {
                await ContinueWithProject(token, projects.First());
            }
            else
            {
                if (!Utils.IsFinishingOrDestroyed(this))
                    _progressDialog?.Dismiss();
                var builder = new AlertDialog.Builder(this);
                // The title reads "select zone" instead of "select project" when the profile is in
                // zone mode.
                Android.Text.SpannableString title = Utils.SetTypeFaceForText(this, prefs.IsZoneMode ? GetString(Resource.String.SelectZone) : GetString(Resource.String.SelectProject));

                builder.SetTitle(title);

                // Most recently modified projects come first, and ties are sorted by name. For
                // example, projects modified at times 5, 9 and 9 named C, B and A list as A, B, C.
                var orderedProjects = projects
                    .OrderByDescending(p => p.ProjectModifiedTimestamp)
                    .ThenBy(p => p.Name)
                    .ToList();

                // e.Which indexes orderedProjects, the same list that produced the displayed
                // names, so each tapped row maps to its project.
                builder.SetItems(orderedProjects.Select(p => p.Name).ToArray(), async (sender, e) =>
                {
                    await ContinueWithProject(token, orderedProjects[e.Which]);
                });

                if (!Utils.IsFinishingOrDestroyed(this))
                {
                    _selectProjectDialog = builder.Create();
                    // Clearing the field on dismiss keeps OnProgress and DismissProgress from
                    // acting on a dialog that is already closed.
                    _selectProjectDialog.DismissEvent += (sender, e) => _selectProjectDialog = null;
                    Utils.ShowDialog(this, _selectProjectDialog);
                }

            }
        }

        internal async Task ContinueWithProject(Veltelio.Token token, Veltelio.Project project)
        {
            // A null token ends the call with no message. A null project skips the detail fetch
            // but is still stored.
            if (token == null)
                return;

            try
            {
                if (project != null)
                    await _webClient.GetProjectDetailsAsync(token, project);
            }
            catch (Exception ex)
            {
                // If the detail fetch fails, nothing is stored and OnAfterProjectSelected is not
                // called.
                if (ex is NoAccessToProjectException)
                    OnError(GetString(Resource.String.NoAccessToProjectError));
                else
                    OnError(ex?.Message ?? "");
                return;
            }

            if (_loginManager == null)
                _loginManager = new LoginManager();
            // Deleting all entries before adding keeps exactly one stored login, the token and
            // project just chosen.
            _loginManager.DeleteAll();
            _loginManager.Add(token, project);

            RunOnUiThread(() =>
            {
                if (!Utils.IsFinishingOrDestroyed(this))
                    _progressDialog?.Dismiss();
            });

            ProjectData.Global.Project = project;
            ProjectData.Global.Token = token;

            AppData.Global.Client = null;

            if (project != null)
            {
                var trialManager = new TrialManager();
                // The trial call is not awaited, so selection continues without waiting for it.
                trialManager.SendStartTrialTimeIfNeeded(project.Id, _webClient, token);
            }
            RunOnUiThread(() =>
            {
                OnAfterProjectSelected();
            });
        }

        internal virtual void OnAfterProjectSelected() { }

        /// <summary>
        /// Closes both the progress dialog and the project selection dialog on the UI thread, and
        /// does nothing if the activity is finishing or destroyed.
        /// </summary>
        internal void DismissProgress()
        {
            if (Utils.IsFinishingOrDestroyed(this))
                return;
            
            RunOnUiThread(() =>
            {
                _progressDialog?.Dismiss();
                _selectProjectDialog?.Dismiss();
            });
        }

        internal void OnProgress(int textResId)
        {
            OnProgress(GetString(textResId));
        }

        /// <summary>
        /// A single progress dialog is reused and only its message changes. A new one is created
        /// only after the previous one was dismissed, which reset the field to null. Any open
        /// selection dialog is closed first.
        /// </summary>
        internal void OnProgress(string text)
        {
            if (Utils.IsFinishingOrDestroyed(this))
                return;

            _selectProjectDialog?.Dismiss();

            if (_progressDialog == null)
            {
                _progressDialog = new ProgressDialog(this) { Indeterminate = true };

                _progressDialog.DismissEvent += (sender, e) => _progressDialog = null;
            }

            _progressDialog.SetMessage(text);
            Utils.ShowDialog(this, _progressDialog);
        }


        internal void OnError(string message)
        {
            // Uses the fixed title "Error", unlike OnError(Exception), which takes its title from
            // a string resource.
            OnError("Error", message);
        }

        internal void OnError(string title, string message)
        {
            if (Utils.IsFinishingOrDestroyed(this))
                return;
            // The progress dialog is closed first so it does not stay on screen over the alert.
            DismissProgress();
            Utils.ShowOkAlert(this, title, message, true, null);
        }

        internal void OnError(Exception ex)
        {
            // A 403 response is ignored with no alert; every other exception is shown with its
            // message.
            if (ex is HttpResponseException && (ex as HttpResponseException).Response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                return;
            else
                OnError(GetString(Resource.String.Error), ex.Message);
        }

        internal void HideKeyboard()
        {
            // Hiding the keyboard needs a focused view's window token; with no focused view,
            // nothing happens.
            var view = CurrentFocus;
            if (view != null)
            {
                InputMethodManager imm = (InputMethodManager)GetSystemService(InputMethodService);
                imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.NotAlways);
            }
        }
    }

    /// <summary>
    /// Marks a property or handler method with the layout id that InitializeBindings resolves
    /// through FindViewById.
    /// </summary>
    class BindAttribute : Attribute
    {
        public int ViewId;
        public BindAttribute(int viewId)
        {
            ViewId = viewId;
        }
    }
}
