/*
 * Hosts a profile editing screen with two lists of text fields backed by separate adapters: one
 * for name, email, phone and address, and a two-column grid for zip, city and country. It also
 * holds a panel for entering an SMS code. SetParams must run after construction to theme the view,
 * attach the adapters and fill them from cached preferences. Saving sends the values to the web
 * service; if the phone changed, it requests an SMS code and switches to the code panel, and
 * confirming the code saves the phone. Cached preferences are updated only after the server calls
 * succeed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.TextField;
using Newtonsoft.Json.Linq;
using Veltelio;
using Veltelio.UnityWebService.Client;

namespace EvneRex
{
	[Register("com.veltelio.ProfileView")]
	public class ProfileView : RelativeLayout
	{
		AutomationActivity _context;
		Token _token;
		ProfilePreferences prefs;
		ProfileAdapter _profileAdapter;
		ProfileAdapter _profileAdapter2;
		/// <summary>
		/// Titles of the first list; OnSaveButtonClick reads the values back by index as 0 name, 1
		/// email, 2 phone, 3 address.
		/// </summary>
		List<string> _profileNames { get; set; }
		/// <summary>
		/// Titles of the grid list, read back by index as zip, city and country.
		/// </summary>
		List<string> _profileDetails { get; set; }
		ThemeHelper _themeHelper;

		[Bind(Resource.Id.recycler_view)]
		public RecyclerView ProfileList { get; private set; }

		[Bind(Resource.Id.recycler_view2)]
		public RecyclerView ProfileList2 { get; private set; }

		[Bind(Resource.Id.backarrow)]
		public ImageView BackArrow { get; private set; }

		[Bind(Resource.Id.logo)]
		public ImageView Logo { get; private set; }

		[Bind(Resource.Id.my_profile_text)]
		public TextView MyProfileText { get; private set; }

		[Bind(Resource.Id.profile_header)]
		public TextView ProfileHeader { get; private set; }

		[Bind(Resource.Id.container)]
		public View Container { get; private set; }

		[Bind(Resource.Id.change_password_text)]
		public TextView ChangePasswordView { get; private set; }

		[Bind(Resource.Id.profile_container)]
		public LinearLayout ProfileContainer { get; private set; }

		[Bind(Resource.Id.save)]
		public ImageView SaveButton { get; private set; }

		[Bind(Resource.Id.sms_code_container)]
		public LinearLayout SmsCodeContainer { get; private set; }

		[Bind(Resource.Id.sms_code_text)]
		public TextView SmsCodeText { get; private set; }

		[Bind(Resource.Id.sms_code_edittext)]
		public EditText SmsCodeTextInput { get; private set; }

		[Bind(Resource.Id.sms_code_save)]
		public ImageView SmsCodeSaveButton { get; private set; }

		/// <summary>
		/// Receives the change-password tap; when it is null, the tap does nothing.
		/// </summary>
		internal IProfileView parentDelegate;

		public ProfileView(Context context) : base(context)
		{
			Initialize(context);
		}

		public ProfileView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize(context);
		}

		public ProfileView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize(context);
		}

		void Initialize(Context context)
		{
			Inflate(context, Resource.Layout.profile_view, this);
			Utils.InitializeBindings(this);

			// Later calls such as RunOnUiThread, OnProgress and HideKeyboard need the hosting
			// context to be an AutomationActivity.
			_context = context as AutomationActivity;
			var layoutManager = new LinearLayoutManager(context);
			ProfileList.SetLayoutManager(layoutManager);

			var layoutManager2 = new GridLayoutManager(context, 2);
			ProfileList2.SetLayoutManager(layoutManager2);

			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				ProfileList.NestedScrollingEnabled = false;
				ProfileList2.NestedScrollingEnabled = false;
			}

			_profileNames = new List<string>() { context.GetString(Resource.String.profile_username),
												 context.GetString(Resource.String.profile_email),
												 context.GetString(Resource.String.profile_phone),
												 context.GetString(Resource.String.profile_address) };

			_profileDetails = new List<string>() { context.GetString(Resource.String.profile_zip),
												   context.GetString(Resource.String.profile_city),
												   context.GetString(Resource.String.profile_country) };

			prefs = new ProfilePreferences();
			// Back first leaves the SMS code panel if it is showing; otherwise it passes back to
			// the activity.
			BackArrow.Click += delegate
			{
				if (SmsCodeContainer.Visibility == ViewStates.Visible)
				{
					_context.HideKeyboard();
					ShowProfileView();
				}
				else
				{
					(context as Activity).OnBackPressed();
				}
			};
			ChangePasswordView.Click += delegate
			{
				parentDelegate?.OnChangePasswordClicked();
			};
			ChangePasswordView.TransformationMethod = null;

			ScreenSizingConfig config = ScreenHelper.PopulateScreenSizingConfig(_context);
			ChangePasswordView.SetTextSize(ComplexUnitType.Sp, (float)config.Body);
			MyProfileText.SetTextSize(ComplexUnitType.Sp, (float)config.Title);
			ProfileHeader.SetTextSize(ComplexUnitType.Sp, (float)config.SubTitle);
			SmsCodeSaveButton.Click += OnSmsCodeSaveButtonClick;

			SaveButton.Click += OnSaveButtonClick;
		}

		/// <summary>
		/// Must be called before the save handlers or SetSaveButtonEnabled run, since they use
		/// _token and _themeHelper. Adapters are created only once and reused on later calls, so
		/// their ItemChanged handlers are attached a single time.
		/// </summary>
		public void SetParams(Token token, ThemeHelper ThemeHelper)
		{
			_token = token;
			_themeHelper = ThemeHelper;
			SetTheme(ThemeHelper);
			SetSaveButtonEnabled(false);

			if (_profileAdapter == null)
			{
				_profileAdapter = new ProfileAdapter(_context, _profileNames, ThemeHelper);
				_profileAdapter.ItemChanged += OnProfileItemChanged;
			}
			ProfileList.SetAdapter(_profileAdapter);

			if (_profileAdapter2 == null)
			{
				_profileAdapter2 = new ProfileAdapter(_context, _profileDetails, ThemeHelper);
				_profileAdapter2.ItemChanged += OnProfileItemChanged;
			}
			ProfileList2.SetAdapter(_profileAdapter2);

			ShowProfileView();
			SetSaveButtonEnabled(false);
			LoadUserInfoFromCache();
			// Queued on the view's message queue, so flags set while the cached values are being
			// applied are cleared afterwards and Save stays disabled until the user edits.
			Post(() =>
			{
				_profileAdapter.changesAreMade = false;
				_profileAdapter2.changesAreMade = false;
			});

		}

		void SetTheme(ThemeHelper ThemeHelper)
		{
			Color defaultLogoImageFilterColor = new Color(ThemeHelper.GetDefaultLogoImageFilterColor());
			Color TextColor = new Color(ThemeHelper.GetTextColor());
			Color ThemeColor = new Color(ThemeHelper.GetThemeColor());
			Color backgroundColor = new Color(ThemeHelper.GetModalBackgroundColor());

			ProfileHeader.SetTextColor(TextColor);
			MyProfileText.SetTextColor(TextColor);
			Logo.SetColorFilter(defaultLogoImageFilterColor);
			BackArrow.SetColorFilter(defaultLogoImageFilterColor);
			Container.SetBackgroundColor(backgroundColor);
			ChangePasswordView.SetTextColor(ThemeColor);
			SaveButton.SetColorFilter(ThemeHelper.MainColor);
			SmsCodeText.SetTextColor(ThemeHelper.TextColor);
			SmsCodeSaveButton.SetColorFilter(ThemeHelper.MainColor);
		}

		/// <summary>
		/// Writes each key/value pair to preferences; reloadValues then refreshes both adapters
		/// from the cache.
		/// </summary>
		public void SaveUserInfoToCache(Dictionary<string, string> dict, bool reloadValues = true)
		{
			for (int i = 0; i < dict.Count(); i++)
			{
				prefs.SaveString(dict.Keys.ToList()[i], dict.Values.ToList()[i]);
			}

			if (reloadValues)
			{
				LoadUserInfoFromCache();
			}
		}

		/// <summary>
		/// Reads nine cached slots by index: 0 to 7 feed the lists and 8 is a user name. Returns
		/// false when slot 0, slot 1 or the user name is empty.
		/// </summary>
		public bool LoadUserInfoFromCache()
		{
			List<string> _profileValues = new List<string>();
			for (int pos = 0; pos < 8; pos++)
				_profileValues.Add(prefs.RetrieveString(pos));

			string userName = prefs.RetrieveString(8);

			_context.RunOnUiThread(() =>
			{
				_profileAdapter.SetValues(_profileValues.Take(4).ToList());
				// Of the eight slots, SkipLast(1) keeps 0 to 6 and TakeLast(3) keeps 4, 5 and 6.
				// The grid therefore gets slots 4 to 6, the first list gets 0 to 3, and slot 7 is
				// not shown.
				_profileAdapter2.SetValues(_profileValues.SkipLast(1).TakeLast(3).ToList());
			});

			if (string.IsNullOrEmpty(_profileValues[0]) ||
				string.IsNullOrEmpty(_profileValues[1]) ||
				string.IsNullOrEmpty(userName))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns true when an error was reported to the user. A 400 response carrying a JSON
		/// message shows that message. A 403 response whose reason equals 1 only dismisses progress
		/// and returns false. Parse failures and every other case fall through to the generic error
		/// display.
		/// </summary>
		bool ShowError(Exception ex)
		{
			if (ex is ApiException exception)
			{
				if (exception.StatusCode == 400)
				{
					try
					{
						var message = JObject.Parse(exception.Response)["message"];
						if (message != null)
						{
							_context.OnError(message.ToString());
							return true;
						}
					}
					catch { }
				}
				else if (exception.StatusCode == 403)
				{
					try
					{
						var reasonValue = JObject.Parse(exception.Response)["reason"];
						if (reasonValue != null && Convert.ToInt32(reasonValue, CultureInfo.InvariantCulture) == 1)
						{
							_context.DismissProgress();
							return false;
						}
					}
					catch { }
				}
			}
			_context.OnError(ex);
			return true;
		}

		void ShowProfileView()
		{
			ProfileContainer.Visibility = ViewStates.Visible;
			ChangePasswordView.Visibility = ViewStates.Visible;
			SaveButton.Visibility = ViewStates.Visible;
			SmsCodeContainer.Visibility = ViewStates.Gone;
		}

		void ShowSmsCodeView()
		{
			ProfileContainer.Visibility = ViewStates.Gone;
			ChangePasswordView.Visibility = ViewStates.Gone;
			SaveButton.Visibility = ViewStates.Gone;
			SmsCodeContainer.Visibility = ViewStates.Visible;
			SmsCodeTextInput.Text = null;
		}

		/// <summary>
		/// Disabled with a grey tint when false, enabled with the main color when true.
		/// </summary>
		void SetSaveButtonEnabled(bool enabled)
		{
			SaveButton.SetColorFilter(enabled ? _themeHelper.MainColor : _themeHelper.VeltelioCoolHeatGrey2);
			SaveButton.Enabled = enabled;
		}

		void OnProfileItemChanged(object sender, EventArgs e)
		{
			SetSaveButtonEnabled(true);
		}

		/// <summary>
		/// Does nothing without a token, or when neither adapter has recorded an edit.
		/// </summary>
		async void OnSaveButtonClick(object sender, EventArgs e)
		{
			if (_token == null)
			{
				return;
			}

			if (!_profileAdapter.changesAreMade && !_profileAdapter2.changesAreMade)
			{
				return;
			}

			List<string> _profileValues = _profileAdapter.GetValues();
			var name = _profileValues[0];
			var email = _profileValues[1];
			var phone = _profileValues[2];
			var address = _profileValues[3];

			List<string> _profileValues2 = _profileAdapter2.GetValues();
			var zip = _profileValues2[0];
			var city = _profileValues2[1];
			var country = _profileValues2[2];

			// Email and phone are compared case-insensitively with the cached values to decide
			// whether the extra email and phone calls are needed.
			bool isEmailChanged = string.Compare(prefs.EmailAddress, email, StringComparison.OrdinalIgnoreCase) != 0;
			bool isPhoneNumberChanged = string.Compare(prefs.PhoneNumber, phone, StringComparison.OrdinalIgnoreCase) != 0;

			_context.OnProgress(_context.GetString(Resource.String.progress_wait));

			WebClient webClient = new WebClient(_token.Hostname, null, false, null, ProjectData.Logger);
			try
			{
				// The address, name and email updates run in sequence. The first failure shows an
				// error and stops, leaving the cache unchanged.
				await webClient.UpdateBillingAddressAsync(address, address, zip, city, country, _token);
				await webClient.UpdateNameAsync(name, _token);
				if (isEmailChanged)
				{
					await webClient.UpdateEmailAsync(email, _token);
				}
			}
			catch (Exception ex)
			{
				_context.OnError(ex);
				return;
			}

			// A phone change requests a verification code. If ShowError returns false, as in the
			// 403 reason 1 case, the flow still moves on to the code panel.
			if (isPhoneNumberChanged)
			{
				bool isError = false;
				try
				{
					await _token.UpdatePhoneNumberAsync(phone, null, null);
				}
				catch (Exception ex)
				{
					isError = ShowError(ex);
				}
				if (isError)
				{
					return;
				}

				ShowSmsCodeView();
			}

			// The phone is left out here; it is cached only after the SMS code is confirmed.
			Dictionary<string, string> dict = new Dictionary<string, string>()
			{
				{ "NameKey", name },
				{ "EmailAddressKey", email },
				{ "AddressLine1Key", address },
				{ "PostalCodeKey", zip },
				{ "PostalAreaKey", city },
				{ "CountryKey", country },
			};
			SaveUserInfoToCache(dict, false);

			_profileAdapter2.changesAreMade = false;
			// While a phone change is pending, the first adapter keeps its flag and Save stays
			// enabled until the code is confirmed.
			if (!isPhoneNumberChanged)
			{
				_profileAdapter.changesAreMade = false;
				SetSaveButtonEnabled(false);
			}
			_context.DismissProgress();
		}

		/// <summary>
		/// Sends the entered code together with the phone currently in the first list. On success
		/// it caches the phone, clears the first adapter's flag and returns to the profile panel.
		/// Blank input is ignored.
		/// </summary>
		async void OnSmsCodeSaveButtonClick(object sender, EventArgs e)
		{
			if (_token == null)
			{
				return;
			}

			if (string.IsNullOrWhiteSpace(SmsCodeTextInput.Text))
			{
				return;
			}

			List<string> _profileValues = _profileAdapter.GetValues();
			var phone = _profileValues[2];

			_context.OnProgress(_context.GetString(Resource.String.progress_wait));

			try
			{
				await _token.UpdatePhoneNumberAsync(phone, null, SmsCodeTextInput.Text);
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict.Add("PhoneNumberKey", phone);
				SaveUserInfoToCache(dict, false);
				_profileAdapter.changesAreMade = false;
				ShowProfileView();
				SetSaveButtonEnabled(false);
				_context.DismissProgress();
			}
			catch (Exception ex)
			{
				// On failure the code panel stays open, so the code can be entered again.
				ShowError(ex);
				return;
			}
		}
	}
}
