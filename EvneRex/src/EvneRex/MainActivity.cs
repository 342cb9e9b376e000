/*
 * Start-up screen that chooses between the login form and the automation screen. After a short
 * delay it reads the first stored login; with none it opens LoginActivity, otherwise it rebuilds a
 * token and copies the stored JSON snapshots. CheckForExistingLoginAsync then rebuilds the project
 * from those snapshots off the UI thread and tries a brief online refresh. Back on the UI thread
 * it publishes project and token to Global before finishing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Veltelio;
using static Veltelio.ProjectData;
using WebClient = Veltelio.WebClient;
using Veltelio.UnityWebService.Client;

namespace EvneRex
{
	/// <summary>
	/// Registered both as the launcher and as a Home category activity, so the app can act as the
	/// device's home screen.
	/// </summary>
	[Activity(MainLauncher = true, ScreenOrientation = ScreenOrientation.Behind)]
	[IntentFilter(new[] { Intent.ActionMain }, Categories = new[] { Intent.CategoryHome, Intent.CategoryDefault })]
	public class MainActivity : Activity
	{
		private LoginManager _loginManager;
		private Token _token;
		private Project _project;
		private View Container { get; set; }
		private Login _login;
		private string _projectSerialization;
		private string _zonesSerialization;
		private string _functionsSerialization;
		private string _devicesSerialization;
		private string _weatherSerialization;
		private bool _isTablet;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Phones are locked in orientation and kept immersive; tablets skip both.
			_isTablet = ScreenHelper.IsTablet;

			if (!_isTablet)
			{
				ScreenHelper.LockScreenOrientation(this);
				ScreenHelper.SetImmersiveMode(Window);
			}

			SetContentView(Resource.Layout.activity_welcome);
			Container = FindViewById<View>(Resource.Id.container);

			_loginManager = new LoginManager();
			// The 200 ms wait runs on a background thread, then the login lookup moves back to the
			// UI thread because it starts activities and finishes this one.
			Task.Run(async () =>
			{
				await Task.Delay(200).ConfigureAwait(false);

				RunOnUiThread(() =>
				{
					_login = _loginManager.GetFirst();
					Logger.Debug($"MainActivity OnCreate: _login = {_login?.Id}", DebugOptions.App);
					if (_login == null)
					{
						OpenLoginActivity();
						Finish();
						return;
					}

					_token = new Token(_login.Hostname, _login.Username, new Guid(_login.Id), _login.Secret, _login.Location, Utils.ClientType);

					_projectSerialization = _login.Serialization;
					_zonesSerialization = _login.ZonesSerialization;
					_functionsSerialization = _login.FunctionsSerialization;
					_devicesSerialization = _login.DevicesSerialization;
					_weatherSerialization = _login.YrWeatherUrl;
					// Restoring parses several JSON documents, so it runs off the UI thread.
					Task.Run(CheckForExistingLoginAsync);
				});
			});
		}

		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);
			// Immersive mode is reapplied each time a phone window regains focus.
			if (hasFocus && !_isTablet)
			{
				ScreenHelper.SetImmersiveMode(Window);
			}
		}

		private void SetTheme()
		{
			var prefs = new ProfilePreferences();
			var themeHelper = new ThemeHelper(this, prefs.RetrieveTheme());
			SetTheme(themeHelper.GetTheme());

			var backgroundColor = new Android.Graphics.Color(themeHelper.GetBackgroundColor());
			Container.SetBackgroundColor(backgroundColor);
		}

		private void OpenLoginActivity()
		{
			var intent = new Intent(this, typeof(LoginActivity));
			StartActivity(intent);
		}

		private async Task CheckForExistingLoginAsync()
		{
			// With no stored project JSON, restoring is skipped and _project stays null. Any parse
			// or initialise failure clears both project and token, which later routes to the login
			// screen.
			if (!string.IsNullOrEmpty(_projectSerialization))
			{
				try
				{
					_project = Project.CreateFromApiProject(UserProjectsProject.FromJson(_projectSerialization));
					Project.InitializeZones(_project, GetProjectDetailsResponse.FromJson(_zonesSerialization).Zones);
					Project.InitializeFunctions(_project, GetProjectFunctionsResponse.FromJson(_functionsSerialization).Functions);
					Project.InitializeDevices(_project, GetDevicesResponse.FromJson(_devicesSerialization).Devices, _token);
					Project.InitializeTiles(_project, GetProjectDetailsResponse.FromJson(_zonesSerialization).CustomTiles);
					Project.InitializeControllers(_project, GetProjectDetailsResponse.FromJson(_zonesSerialization).Controllers);
					WebClient.GetProjectDetailsJson(_project, _token, _zonesSerialization, _functionsSerialization, _devicesSerialization);
					_project.YrWeatherUrl = _weatherSerialization;
				}
				catch (Exception e)
				{
					Console.WriteLine(e.ToString());
					_project = null;
					_token = null;
				}
			}

			if (_project != null)
			{
				var prefs = new ProfilePreferences();
				var client = new WebClient(Global.Token?.Hostname ?? prefs.RetrieveString(prefs.LastServer), null, false, null, null);
				try
				{
					// The refresh is cancelled after 3000 ms, and any failure is only logged, so
					// the restored project is kept either way.
					await client.UpdateProjectDetailsAsync(_token, _project, new CancellationTokenSource(3000).Token).ConfigureAwait(true);
				}
				catch (Exception e)
				{
					Console.WriteLine(e.ToString());
				}
			}

			RunOnUiThread(() =>
			{
				Logger.Debug($"MainActivity CheckForExistingLogin: _project = {_project}, _token = {_token}", DebugOptions.App);
				// Only a cleared token counts as a failed restore: stored logins are deleted and
				// the login form opens. Otherwise token and project become global and the
				// automation screen opens. Finish runs in both cases.
				if (_token == null)
				{
					_loginManager.DeleteAll();
					OpenLoginActivity();
				}
				else
				{
					Global.Project = _project;
					Global.Token = _token;

					var intent = new Intent(this, typeof(AutomationActivity));
					StartActivity(intent);
				}
				Finish();
			});
		}
	}
}
