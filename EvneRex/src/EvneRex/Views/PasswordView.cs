/*
 * A password-change screen: it shows three input rows (current, new and confirm) in a
 * RecyclerView, checks them against the password stored in ProfilePreferences, and asks the server
 * through the Token to change it. Initialize inflates and sizes the layout, but SetParams must run
 * before any save, because OkButtonClicked reads the adapter that SetParams creates. Both the save
 * icon and the back arrow go through OkButtonClicked. Errors are shown through the host cast to
 * AutomationActivity. After a successful change the new password is saved locally and the fields
 * are cleared.
 */
namespace EvneRex.Views
{
    using Android.App;
    using Android.Content;
    using Android.Content.Res;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using AndroidX.RecyclerView.Widget;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using Veltelio;
    using Veltelio.UnityWebService.Client;
    using System;
    using System.Collections.Generic;

    [Register("com.veltelio.PasswordView")]
    public class PasswordView : RelativeLayout
    {
        #region properties
        /// <summary>
        /// The constructor's context cast to Activity; it is later cast to AutomationActivity to
        /// report errors.
        /// </summary>
        Activity _context;
        [Bind(Resource.Id.password_list)]
        public RecyclerView PasswordList { get; private set; }
        [Bind(Resource.Id.back_arrow)]
        public ImageView BackArrow { get; private set; }
        [Bind(Resource.Id.profile_save)]
        public ImageView SaveButton { get; private set; }
        [Bind(Resource.Id.logo)]
        public ImageView Logo { get; private set; }
        [Bind(Resource.Id.my_profile_text)]
        public TextView MyProfileText { get; private set; }
        [Bind(Resource.Id.password_header)]
        public TextView PasswordHeader { get; private set; }
        [Bind(Resource.Id.container)]
        public View Container { get; private set; }

        #region private variables
        Token _token;
        private ProfilePreferences prefs;
        ProfileAdapter _passwordAdapter;
        /// <summary>
        /// Row labels in a fixed order (current, new, confirm), which matches indices 0, 1 and 2 of
        /// GetValues in OkButtonClicked.
        /// </summary>
        private List<string> _passwordNames { get; set; }
        #endregion

        #endregion

        #region construction
        public PasswordView(Context context) : base(context)
        {
            Initialize(context);
        }

        public PasswordView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public PasswordView(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        void Initialize(Context context)
        {
            // Inflation and InitializeBindings come first because every bound property used below
            // is read only after they run.
            Inflate(context, Resource.Layout.password_view, this);
            Utils.InitializeBindings(this);
            _context = context as Activity;
            LinearLayoutManager layoutManager = new LinearLayoutManager(context);
            PasswordList.SetLayoutManager(layoutManager);
            // The NestedScrollingEnabled setter is only called on API 21 and above.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop) //api 21/lollipop
                PasswordList.NestedScrollingEnabled = false;
            _passwordNames = new List<string>() { context.GetString(Resource.String.current_password), context.GetString(Resource.String.new_password), context.GetString(Resource.String.confirm_password) };
            prefs = new ProfilePreferences();
            SaveButton.Click += OkButtonClicked;
            // Leaving the screen saves first. OkButtonClicked is async void, so OnBackPressed runs
            // as soon as it returns or reaches its first await, and a server change may finish
            // after navigation.
            BackArrow.Click += delegate
            {
                OkButtonClicked(); //store password changes if any
                (context as Android.App.Activity).OnBackPressed();
            };
            // Title and subtitle sizes come from the screen-size config and are applied in sp.
            ScreenSizingConfig ssc = ScreenHelper.PopulateScreenSizingConfig(_context);
            MyProfileText.SetTextSize(ComplexUnitType.Sp, ssc.Title);
            PasswordHeader.SetTextSize(ComplexUnitType.Sp, ssc.SubTitle);
        }

        /// <summary>
        /// Must be called after construction; until then _token and _passwordAdapter are null.
        /// </summary>
        public void SetParams(Token token, ThemeHelper ThemeHelper)
        {
            _token = token;
            SetTheme(ThemeHelper);
            _passwordAdapter = new ProfileAdapter(_context, _passwordNames, ThemeHelper, true); //bool parameter refers to whether or not this adapter is a password or profile adapter
            PasswordList.SetAdapter(_passwordAdapter);
            // Posted rather than set directly, so the reset runs after work already queued on the
            // UI thread and changesAreMade starts false once the list is shown.
            Post(() => _passwordAdapter.changesAreMade = false);

        }
        #endregion

        #region ui
        /// <summary>
        /// Logo and back arrow share one filter colour, the save icon uses the theme colour, and
        /// both text views share the text colour.
        /// </summary>
        void SetTheme(ThemeHelper ThemeHelper)
        {
            Color mainColor = new Color(ThemeHelper.GetDefaultLogoImageFilterColor());
            Color textColor = new Color(ThemeHelper.GetTextColor());
            Color containerColor = new Color(ThemeHelper.GetModalBackgroundColor());
            PasswordHeader.SetTextColor(textColor);
            MyProfileText.SetTextColor(textColor);
            Logo.SetColorFilter(mainColor);
            BackArrow.SetColorFilter(mainColor);
            Container.SetBackgroundColor(containerColor);
            SaveButton.SetColorFilter(new Color(ThemeHelper.GetThemeColor()));
        }
        #endregion

        #region input
        /// <summary>
        /// Adapter from the Click event signature to the parameterless save.
        /// </summary>
        public void OkButtonClicked(object sender, EventArgs e)
        {
            OkButtonClicked();
        }

        //checks if modified values are different from current values. if so, change the password accordingly.
        public async void OkButtonClicked()
        {
            // Only set when both current and new are filled and pass the checks; if either is
            // empty, nothing is sent and no error is shown.
            bool wantsToChangeValue = false;
            List<string> values = _passwordAdapter.GetValues();
            string current_input = values[0];
            string new_input = values[1];
            string confirm_input = values[2];
            // The stored password is both the value to match and the old password sent to the
            // server.
            var current_password = prefs.RetrieveString(prefs.passwordKey);
            if (!string.IsNullOrEmpty(current_input) && !string.IsNullOrEmpty(new_input))
            {
                // Example: stored "a", inputs "a", "b", "c": the current check passes, then new
                // "b" differs from confirm "c", so the confirm error shows and the method returns.
                if (current_password != current_input)
                {
                    (_context as AutomationActivity).OnError(_context.GetString(Resource.String.current_password_error), _context.GetString(Resource.String.caregiver_string)); //current password mismatch error
                    return;
                }
                else if (string.IsNullOrEmpty(confirm_input) || new_input != confirm_input)
                {
                    (_context as AutomationActivity).OnError(_context.GetString(Resource.String.confirm_password_error), _context.GetString(Resource.String.caregiver_string)); //passwords dont match error
                    return;
                }
                wantsToChangeValue = true;
            }

            //change password if new.
            if (_token != null)
            {
                try
                {
                    // Both conditions are needed, so a valid entry made before the posted reset in
                    // SetParams is not sent.
                    if ((wantsToChangeValue && _passwordAdapter.changesAreMade))
                    {
                        try
                        {
                            await _token.ChangePasswordAsync(current_password, new_input, null);
                        }
                        catch (Exception e)
                        {
                            // A 400 reply shows the existing-value error, puts the stored password
                            // back in the current row and clears the other two. Any other failure
                            // is rethrown to the outer catch, which passes it to OnError.
                            if (e is ApiException && ((ApiException)e).StatusCode == 400)
                            {
                                (_context as AutomationActivity).OnError(_context.GetString(Resource.String.existing_value), _context.GetString(Resource.String.password_change_error));
                                _passwordAdapter.SetValues(new List<string>() { current_password, "", "" });
                                return;
                            }
                            else
                            {
                                throw;
                            }
                        }
                        //store locally whenever we change the password
                        prefs.SaveString(prefs.passwordKey, new_input);
                        //we must also update the prefs here so that we can compare the values in the future // we must reset the text view boxes
                        _passwordAdapter.SetValues(new List<string>() { "", "", "" });
                        // Resetting the flag stops another save or back press from sending the
                        // same change again.
                        _passwordAdapter.changesAreMade = false;
                        Utils.ShowToast(_context, Resource.String.password_updated);

                    }
                }
                catch (System.Exception e)
                {
                    (_context as AutomationActivity).OnError(e);
                }
            }
        }
        #endregion
    }
}
