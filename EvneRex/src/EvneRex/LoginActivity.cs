/*
 * Shows the sign-in form, gets an app token from the server the user enters, and then hands over
 * to project selection. OnCreate binds the views, wires the handlers, fills the server drop-down
 * and restores the last server and site, then applies text sizes and theme colours. A login click
 * builds a web client with bundled certificates, derives a device id, requests a token and passes
 * it to GetProjects. OnAfterProjectSelected runs afterwards to store the entered values and open
 * the next screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Google.Android.Material.TextField;
using Veltelio;
using ApiException = Veltelio.UnityWebService.Client.ApiException;

namespace EvneRex
{/// <summary>
 /// Login activity.
 /// </summary>
	[Activity(ConfigurationChanges = ConfigChanges.Locale, ScreenOrientation = ScreenOrientation.Behind)]
	public class LoginActivity : BaseActivity
	{
		[Bind(Resource.Id.usernameLayout)]
		TextInputLayout UsernameLayout { get; set; }
		[Bind(Resource.Id.usernameEditText)]
		EditText Username { get; set; }
		[Bind(Resource.Id.passwordLayout)]
		TextInputLayout PasswordLayout { get; set; }
		[Bind(Resource.Id.passwordEditText)]
		EditText Password { get; set; }
		[Bind(Resource.Id.hostNameLayout)]
		TextInputLayout HostnameLayout { get; set; }
		[Bind(Resource.Id.hostnameEditText)]
		AutoCompleteTextView Hostname { get; set; }
		[Bind(Resource.Id.siteLayout)]
		TextInputLayout SiteLayout { get; set; }
		[Bind(Resource.Id.siteEditText)]
		EditText Site { get; set; }
		[Bind(Resource.Id.btnLogin)]
		Button LogInButton { get; set; }
		[Bind(Resource.Id.link)]
		internal TextView Link { get; set; }
		[Bind(Resource.Id.showPasswordImageView)]
		ImageView PasswordToggleImage { get; set; }
		[Bind(Resource.Id.textViewForgotPassword)]
		internal TextView ForgotPassword { get; set; }
		[Bind(Resource.Id.container)]
		internal View Container { get; set; }
		[Bind(Resource.Id.HouseImage)]
		internal ImageView HouseImage { get; set; }
		[Bind(Resource.Id.logoImageView)]
		internal ImageView LogoImage { get; set; }
		[Bind(Resource.Id.line)]
		internal View HouseLine { get; set; }
		/// <summary>
		/// Tracks whether the password is shown in plain text; starts false to match the masked
		/// input type.
		/// </summary>
		private bool passwordVisible = false;
		/// <summary>
		/// Set when a login starts, so further clicks are ignored; cleared after a failed token
		/// request or once GetProjects finishes.
		/// </summary>
		bool IsBusy { get; set; } = false;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			Logger.Debug("LoginActivity OnCreate", DebugOptions.App);
			// AdjustPan shifts the window instead of resizing it when the keyboard opens, so the
			// form layout is kept.
			Window.SetSoftInputMode(SoftInput.AdjustPan);
			SetContentView(Resource.Layout.activity_login);

			// The Bind-attributed properties are used from here on, so this comes right after
			// SetContentView.
			InitializeBindings();

			//Set password eye icon color.
			PasswordToggleImage.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.grey_500)));

			// Switches between masked and visible input by swapping the InputType password
			// variation, and swaps the eye icon to match.
			PasswordToggleImage.Click += (sender, e) =>
			{
				if (passwordVisible)
				{
					//If password was visible then hide it.
					Password.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;

					PasswordToggleImage.SetImageResource(Resource.Drawable.ic_eye_icon);
				}
				else
				{
					Password.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationVisiblePassword;
					PasswordToggleImage.SetImageResource(Resource.Drawable.ic_crossed_eye_icon);
				}

				// Both the field and its layout are redrawn so the new input type and icon show at
				// once.
				Password.PostInvalidate();
				PasswordLayout.Invalidate();

				passwordVisible = !passwordVisible; //If password was changed from shown <-> not shown.
			};

			LogInButton.LongClick += OnLogInButtonLongClick;
			LogInButton.Click += OnLogInButtonClick;
			Link.Click += OnLinkClick;
			ForgotPassword.Click += OnForgotPasswordClick;



			// The default server always heads the drop-down; history entries follow in stored
			// order, skipping any already listed. A history of A, default, B gives default, A, B.
			var defaultServerBrand = "panel-server.example";
			var serverHistory = new List<string>() { defaultServerBrand };
			foreach (var host in ApplicationPreferences.GetServerHistory())
			{
				if (!serverHistory.Contains(host))
				{
					serverHistory.Add(host);
				}
			}
			var serverAdapter = new ArrayAdapter<string>(this, Resource.Layout.server_dropdown_item, serverHistory);
			Hostname.Adapter = serverAdapter;

			// With no saved server the field falls back to the default, so on first launch it
			// shows the default server.
			var savedLastServer = prefs.RetrieveString(prefs.LastServer);
			if (string.IsNullOrEmpty(savedLastServer)) // If last server was not set, set standard.
			{
				savedLastServer = defaultServerBrand;
			}

			Hostname.Text = savedLastServer;
			Site.Text = prefs.RetrieveString(prefs.LastSite);

			// Input fields get the body text size and the two links the smaller footnote size,
			// both in sp so they follow the user's font scaling.
			var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(this);

			Username.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.Body);
			Password.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.Body);
			Hostname.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.Body);
			Site.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.Body);

			Link.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.Footnote);
			ForgotPassword.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.Footnote);

			SetTheme();
		}

		/// <summary>
		/// Colours the screen from ThemeHelper: text colour on inputs, links and logo, line colour
		/// on the house image and divider, background colour on the container. The button
		/// background is multiplied by MainColor, which tints it while keeping its shading.
		/// </summary>
		private void SetTheme()
		{
			var textColor = new Android.Graphics.Color(ThemeHelper.GetTextColor());
			var lineColor = new Android.Graphics.Color(ThemeHelper.GetLineColor());
			var backgroundColor = new Android.Graphics.Color(ThemeHelper.GetBackgroundColor());

			Container.SetBackgroundColor(backgroundColor);
			HouseImage.SetColorFilter(lineColor);
			HouseLine.SetBackgroundColor(lineColor);
			HouseImage.SetBackgroundColor(backgroundColor);
			LogoImage.SetColorFilter(textColor);

			Hostname.SetTextColor(textColor);
			Username.SetTextColor(textColor);
			Password.SetTextColor(textColor);
			Site.SetTextColor(textColor);

			ForgotPassword.SetTextColor(textColor);
			Link.SetTextColor(textColor);

			LogInButton.Background.SetColorFilter(new PorterDuffColorFilter(ThemeHelper.MainColor, PorterDuff.Mode.Multiply));
		}

		/// <summary>
		/// The hostname and site fields stay hidden until a long press on the login button. A long
		/// press shows both, fading in from transparent, and the next one hides them at once.
		/// </summary>
		private void OnLogInButtonLongClick(object sender, View.LongClickEventArgs e)
		{
			if (HostnameLayout.Visibility == ViewStates.Gone)
			{
				HostnameLayout.Alpha = SiteLayout.Alpha = 0;
				HostnameLayout.Visibility = SiteLayout.Visibility = ViewStates.Visible;

				HostnameLayout.Animate().Alpha(1);
				SiteLayout.Animate().Alpha(1);
			}
			else
			{
				HostnameLayout.Visibility = SiteLayout.Visibility = ViewStates.Gone;
			}
		}

		private void OnLinkClick(object sender, EventArgs e)
		{
			// The link text becomes the site address after a fixed scheme and prefix, so the
			// visible text must be a bare domain.
			var browserIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://www." + Link.Text));
			StartActivity(browserIntent);
		}

		private void OnForgotPasswordClick(object sender, EventArgs e)
		{
			// The forgot-password page opens on whatever server the hostname field holds.
			var browserIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://" + Hostname.Text + "/welfareadmin/Account/ForgotPassword"));
			StartActivity(browserIntent);
		}

		/// <summary>
		/// Declared async void so it can serve as the Click handler; the IsBusy check drops clicks
		/// while a login is running.
		/// </summary>
		private async void OnLogInButtonClick(object sender, EventArgs e)
		{
			if (IsBusy)
			{
				return;
			}

			IsBusy = true;
			HideKeyboard();

			OnProgress(this.GetString(Resource.String.LoginProgressDialogText));
			Token token;
			try //LOGIN
			{
				var certificates = new List<X509Certificate2>
				{
					ServicePointConfiguration.GetAndroidCert("century.crt"),
					ServicePointConfiguration.GetAndroidCert("veltelio_ca.crt"),
					ServicePointConfiguration.GetAndroidCert("unity_ca.crt")
				};
				_webClient = new WebClient(Hostname.Text.Trim(), null, true, certificates, null);

				// The hardware serial is used if it is non-blank, not "unknown" in any case, and
				// longer than three characters. Otherwise the MAC of the first active Ethernet
				// interface is used as uppercase hex, so bytes 0A 1B 2C give "0A1B2C". If neither
				// gives a value, null is sent.
				string deviceId = null;
				var serial = Android.OS.Build.Serial;
				if (!string.IsNullOrWhiteSpace(serial))
				{
					if (string.Compare(serial, "unknown", StringComparison.OrdinalIgnoreCase) != 0 && serial.Length > 3)
					{
						deviceId = serial;
					}
				}

				if (string.IsNullOrWhiteSpace(deviceId))
				{
					var networkInterface = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
						.OrderBy(intf => intf.NetworkInterfaceType)
						.FirstOrDefault(intf =>
							intf.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up &&
							intf.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet);
					var physicalAddress = networkInterface?.GetPhysicalAddress();
					if (physicalAddress != null)
					{
						deviceId = string.Join(string.Empty, physicalAddress.GetAddressBytes().Select(b => b.ToString("X2")).ToArray());
					}
				}

				var appVersion = PackageManager.GetPackageInfo(PackageName, 0).VersionName;
				Logger.Debug($"LoginActivity OnLogInButtonClick: appVersion = {appVersion}, deviceId = {deviceId}, clientType = VeltelioHaPanelApp", DebugOptions.App);

				// Every text input is trimmed before sending; the remaining optional arguments go
				// as null.
				token = await _webClient.AppTokensClient.GetToken(Hostname.Text.Trim(), Username.Text.Trim(), Password.Text.Trim(), Site.Text.Trim(), appVersion, null, deviceId, null, null, Utils.ClientType, null, null);
			}
			catch (Exception ex)
			{
				// A 401 means the credentials were rejected and shows the localized login-failure
				// text; any other error shows its own message.
				if (ex is ApiException && ((ApiException)ex).StatusCode == 401)
				{
					OnError(this.GetString(Resource.String.LoginActivityLoginFail));
				}
				else
				{
					OnError(ex.Message);
				}
				// Cleared here because the method returns early, so the user can try again.
				IsBusy = false;
				return;
			}

			// A successful token clears any error left on the password field from an earlier
			// attempt.
			PasswordLayout.ErrorEnabled = false;
			PasswordLayout.Error = "";
			
			// Project selection continues with the new token, and IsBusy stays set until it
			// completes.
			await GetProjects(token);
			IsBusy = false;
		}

		/// <summary>
		/// Runs once a project has been chosen. It stores the password, site and trimmed hostname,
		/// and adds the server to the drop-down history. It then opens the automation screen if
		/// GetIntroduction returns true, otherwise the introduction screen, and finishes this
		/// activity so Back does not return to the form.
		/// </summary>
		internal override void OnAfterProjectSelected()
		{
			Logger.Debug("LoginActivity OnAfterProjectSelected", DebugOptions.App);
			var hostName = this.Hostname.Text.Trim();

			prefs.SaveString(prefs.passwordKey, Password.Text);
			// Emptied after saving so the password does not stay in the field.
			Password.Text = "";
			prefs.SaveString(prefs.LastSite, Site.Text);
			prefs.SaveString(prefs.LastServer, hostName);
			ApplicationPreferences.AddToServerHistory(hostName);

			var intent = ApplicationPreferences.GetIntroduction() ? new Intent(this, typeof(AutomationActivity)) : new Intent(this, typeof(IntroductionActivity));
			StartActivity(intent);
			this.Finish();
		}
	}
}
