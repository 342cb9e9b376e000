/*
 * Runs a four-step subscription purchase flow inside one Android view. The user picks a one- or
 * three-year product, confirms the account password, reviews an invoice built from stored profile
 * data, then sees a confirmation. The host calls SetParams after construction to supply the token,
 * project, theme and web client, and that call resets the flow to the start step. Button handlers
 * move the shared currentStep field and call PopulateViewByStep, which shows or hides containers
 * and relabels the two step buttons for each step. ProlongProduct stores the chosen product id and
 * year count in fields that the invoice, the purchase call and the confirmation text read later.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.TextField;
using Newtonsoft.Json;
using Veltelio;
using EvneRex.Views;

namespace EvneRex
{
    /// <summary>
    /// The Register attribute gives the view a Java class name, so XML layouts can declare it and
    /// inflate it through the three standard view constructors below.
    /// </summary>
    [Register("com.veltelio.SubscriptionView")]
    public class SubscriptionView : RelativeLayout
    {
        /// <summary>
        /// The numeric order matters: PopulateViewByStep passes (int)currentStep - 1 to the
        /// progress indicator, so First, Second and Finish map to indicator steps 0, 1 and 2, and
        /// Start hides the indicator.
        /// </summary>
        enum SubscriptionStep { Start, First, Second, Finish };

        [Bind(Resource.Id.back_arrow)]
        public ImageView BackArrow { get; private set; }
        [Bind(Resource.Id.subscription_text)]
        public TextView SubscriptionText { get; private set; }
        [Bind(Resource.Id.subscription_step_title)]
        public TextView SubscriptionTitleText { get; private set; }
        [Bind(Resource.Id.progress_view_container)]
        public ProgressStepView ProgressViewContainer { get; private set; }
        [Bind(Resource.Id.password_entry)]
        public TextInputEditText PasswordEntry { get; private set; }
        [Bind(Resource.Id.password_entry_container)]
        public TextInputLayout PasswordEntryContainer { get; private set; }
        [Bind(Resource.Id.subscription_first_next_btn)]
        public ButtonView FirstStepButton { get; private set; }
        [Bind(Resource.Id.subscription_next_btn)]
        public ButtonView SecondStepButton { get; private set; }
        [Bind(Resource.Id.subscription_step_btn_container)]
        public View StepButtonContainer { get; private set; }
        [Bind(Resource.Id.subscription_finish_btn_container)]
        public View FinishButtonContainer { get; private set; }
        [Bind(Resource.Id.finish_close_btn)]
        public ButtonView FinishButton { get; private set; }

        [Bind(Resource.Id.logo)]
        public ImageView Logo { get; private set; }
        [Bind(Resource.Id.my_subsc_container)]
        public View Container { get; private set; }

        [Bind(Resource.Id.my_subsc_title)]
        public TextView MySubscText { get; private set; }

        [Bind(Resource.Id.subscription_error)]
        public TextView SubscriptionErrorText { get; private set; }

        /// <summary>
        /// Set by each click handler for the length of its handler and cleared in finally, so a
        /// second tap that arrives while a handler is running is ignored.
        /// </summary>
        private bool IsBusy { get; set; }

        private Token _token;
        private Project _selectedProject = null;
        /// <summary>
        /// Filled by ProlongProduct from the stored product list. It stays empty, or keeps an
        /// earlier choice, when no product matches the requested duration.
        /// </summary>
        private string _selectedProfuctId = "";
        /// <summary>
        /// Whole years as text, for example "1" for 12 months or "3" for 36. It replaces the
        /// %years% placeholder in both the invoice and the success message.
        /// </summary>
        private string _subscriptionYears = "";
        private ProfilePreferences prefs;
        private AutomationActivity _context;
        private SubscriptionStep currentStep;
        private ThemeHelper ThemeHelper;
        private WebClient _webClient;
        bool _isTablet;

        public SubscriptionView(Context context) : base(context)
        {
            Initialize(context);
        }

        public SubscriptionView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public SubscriptionView(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        /// <summary>
        /// Shared by all three constructors. The host context must be an AutomationActivity,
        /// because every handler calls into it through _context for back navigation, errors,
        /// progress, keyboard hiding and link clicks.
        /// </summary>
        private void Initialize(Context context)
        {
            _isTablet = ScreenHelper.IsTablet;
            // Tablets and phones inflate different layouts into this view, but both must contain
            // every id bound below. The tablet flag is also passed to each button's SetParams
            // call.
            Inflate(context, _isTablet ? Resource.Layout.subscription_principal_tablet : Resource.Layout.subscription_principal, this);
            _context = context as AutomationActivity;
            // Fills the Bind-attributed properties from the inflated layout, so it has to run
            // after Inflate and before any property is touched.
            Utils.InitializeBindings(this);
            prefs = new ProfilePreferences();

            BackArrow.SetColorFilter(Color.White);

            // The back arrow leaves the whole view through the activity and does not step back
            // through the flow.
            BackArrow.Click += (sender, e) => _context.OnBackPressed();

            // This button moves forward only from Start, where it picks the 12-month product. In
            // the First and Second steps it is relabelled "back" and moves one step toward Start.
            FirstStepButton.Click += (sender, e) =>
            {
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;
                try
                {
                    switch (currentStep)
                    {
                        // ShowSubscriptionWarningIfNeeded runs whether or not ProlongProduct found
                        // a product. It either advances to First at once or opens a confirmation
                        // dialog first.
                        case SubscriptionStep.Start:
                            ProlongProduct(12);
                            ShowSubscriptionWarningIfNeeded(1);
                            break;

                        // Returning to Start calls PopulateViewByStep again, which queries the web
                        // client again and rebuilds the start text.
                        case SubscriptionStep.First:
                            currentStep = SubscriptionStep.Start;
                            PopulateViewByStep();
                            break;

                        case SubscriptionStep.Second:
                            currentStep = SubscriptionStep.First;
                            PopulateViewByStep();
                            break;

                        default:
                            break;
                    }
                }
                finally
                {
                    IsBusy = false;
                }
            };

            // This handler is async only because of the purchase call in the Second step. IsBusy
            // stays set until that await finishes, so repeated taps during the request are
            // dropped.
            SecondStepButton.Click += async (sender, e) =>
            {
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;
                try
                {
                    switch (currentStep)
                    {
                        case SubscriptionStep.Start:
                            ProlongProduct(36);
                            ShowSubscriptionWarningIfNeeded(3);
                            break;

                        case SubscriptionStep.First:
                            // The typed text must match the password stored in the profile
                            // preferences exactly. An empty entry is rejected even before the
                            // comparison.
                            string realPassword = prefs.RetrieveString(prefs.passwordKey);
                            string checkPasswordText = PasswordEntry.Text;

                            // On a mismatch the user stays on the First step. The return still
                            // passes through finally, so IsBusy is cleared.
                            if (string.IsNullOrEmpty(checkPasswordText) || checkPasswordText != realPassword)
                            {
                                _context.OnError("", Resources.GetString(Resource.String.incorrect_password));
                                return;
                            }

                            currentStep = SubscriptionStep.Second;
                            PopulateViewByStep();
                            break;

                        case SubscriptionStep.Second:

                            // Reads every stored profile field by index, from 0 up to the enum's
                            // Count member, then picks four of them by their enum positions. Any
                            // blank address, zip, city or country stops the purchase and asks the
                            // user to complete the profile.
                            List<string> userInfoList = new List<string>();

                            for (int i = 0; i < (int)ProfilePreferences.UserInfoOrder.Count; i++)
                            {
                                userInfoList.Add(prefs.RetrieveString(i));
                            }

                            string address = userInfoList[(int)ProfilePreferences.UserInfoOrder.Address];
                            string zip = userInfoList[(int)ProfilePreferences.UserInfoOrder.Zip];
                            string city = userInfoList[(int)ProfilePreferences.UserInfoOrder.City];
                            string country = userInfoList[(int)ProfilePreferences.UserInfoOrder.Country];

                            if (string.IsNullOrWhiteSpace(address) ||
                                string.IsNullOrWhiteSpace(zip) ||
                                string.IsNullOrWhiteSpace(city) ||
                                string.IsNullOrWhiteSpace(country))
                            {
                                _context.OnError("", Resources.GetString(Resource.String.fixIncompleteProfileFirst));
                                return;
                            }

                            // The progress indicator is dismissed after the await whatever the
                            // outcome. On failure AddSubscriptionProductAsync has already reported
                            // the error, and the view stays on the invoice step.
                            _context.OnProgress(Resource.String.subscription_progress);

                            if (await AddSubscriptionProductAsync())
                            {
                                currentStep = SubscriptionStep.Finish;
                                PopulateViewByStep();
                            }

                            _context.DismissProgress();
                            break;

                        default:
                            break;
                    }
                }
                finally
                {
                    IsBusy = false;
                }
            };

            // Closing the confirmation restarts the flow at Start, which fetches the expiry data
            // again and shows the refreshed day count.
            FinishButton.Click += (sender, e) =>
            {
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;
                try
                {
                    currentStep = SubscriptionStep.Start;
                    PopulateViewByStep();
                }
                finally
                {
                    IsBusy = false;
                }
            };

            // Text sizes come from a per-screen sizing configuration: titles, body and footnote
            // each use their own value in sp units.
            var config = ScreenHelper.PopulateScreenSizingConfig(_context);

            MySubscText.SetTextSize(ComplexUnitType.Sp, config.Title);
            SubscriptionTitleText.SetTextSize(ComplexUnitType.Sp, config.Title);
            SubscriptionText.SetTextSize(ComplexUnitType.Sp, config.Body);
            SubscriptionErrorText.SetTextSize(ComplexUnitType.Sp, config.Footnote);
        }

        /// <summary>
        /// Must be called before any button is used, since the handlers read the token, project,
        /// theme and web client set here.
        /// </summary>
        public void SetParams(Token token, Project project, ThemeHelper ThemeHelper, WebClient webClient)
        {
            FinishButton.SetParams(ThemeHelper, _context.GetString(Resource.String.close).ToUpper(), 0, !_isTablet, true);
            this.ThemeHelper = ThemeHelper;
            _webClient = webClient;
            SetTheme();
            _token = token;
            _selectedProject = project;
            currentStep = SubscriptionStep.Start;
            // PopulateViewByStep is async void and pauses at its web call in the Start case. The
            // three Gone assignments below therefore run first, and the Start layout is filled in
            // only after that call returns.
            PopulateViewByStep();
            ProgressViewContainer.Visibility = ViewStates.Gone;
            PasswordEntryContainer.Visibility = ViewStates.Gone;
            FinishButtonContainer.Visibility = ViewStates.Gone;
        }

        private void SetTheme()
        {
            Color colorFilter = new Color(ThemeHelper.GetDefaultLogoImageFilterColor());
            Color txtColor = new Color(ThemeHelper.GetTextColor());
            Color modalBgColor = new Color(ThemeHelper.GetModalBackgroundColor());
            SubscriptionText.SetTextColor(txtColor);
            SubscriptionTitleText.SetTextColor(txtColor);
            MySubscText.SetTextColor(txtColor);
            Logo.SetColorFilter(colorFilter);
            BackArrow.SetColorFilter(colorFilter);
            Container.SetBackgroundColor(modalBgColor);
            PasswordEntry.SetTextColor(txtColor);
            ProgressViewContainer.SetTheme(ThemeHelper);
        }

        /// <summary>
        /// Each case sets the visibility of all containers and relabels both step buttons, so the
        /// result depends only on currentStep and not on the step that came before. The second
        /// argument to the step buttons' SetParams is false for back and year-choice labels and
        /// true for next and agree.
        /// </summary>
        private async void PopulateViewByStep()
        {
            switch (currentStep)
            {
                case SubscriptionStep.Start:

                    //before check subscription go to webclient for take info
                    try
                    {
                        // The returned value is not used here. Any exception is written to the
                        // console only, and the start screen is still filled afterwards.
                        await _webClient.GetProjectLicenseExpireTimeAsync(_token, _selectedProject);

                    }
                    catch (Exception e)
                    {
                        System.Console.WriteLine(e.Message);
                    }

                    SubscriptionTitleText.SetText(Resource.String.subscription_title);
                    ProgressViewContainer.Visibility = ViewStates.Gone;
                    PasswordEntryContainer.Visibility = ViewStates.Gone;
                    FinishButtonContainer.Visibility = ViewStates.Gone;
                    SubscriptionErrorText.Visibility = ViewStates.Gone;
                    StepButtonContainer.Visibility = ViewStates.Visible;
                    SubscriptionText.Gravity = GravityFlags.Left;

                    // Without a controller on the project the body shows just "-". Otherwise it
                    // shows two messages with the day count to expiry and the localized word for
                    // days between them.
                    SubscriptionText.Text = _selectedProject.Controller != null ? Context.GetString(Resource.String.subscription_message_1) + " " + GetDaysCount().ToString() + " " + Context.GetString(Resource.String.days).ToLower() + "\n\n" + Context.GetString(Resource.String.subscription_message_2) : "-";
                    FirstStepButton.SetParams(ThemeHelper, Context.GetString(Resource.String.subscription_btn_year), 0, !_isTablet, false);
                    SecondStepButton.SetParams(ThemeHelper, Context.GetString(Resource.String.subscription_btn_years), 0, !_isTablet, false);
                    _context.HideKeyboard();

                    // More than 365 days left hides both purchase buttons and shows the error
                    // text, so no further period can be bought. For example, 400 days left hides
                    // the buttons, while 365 leaves them visible.
                    if (GetDaysCount() > 365)
                    {
                        SubscriptionErrorText.Visibility = ViewStates.Visible;
                        StepButtonContainer.Visibility = ViewStates.Gone;
                    }

                    break;

                case SubscriptionStep.First:
                    SubscriptionTitleText.SetText(Resource.String.profile_password_hint);
                    SubscriptionText.SetText(Resource.String.subscription_enter_password);
                    ProgressViewContainer.Visibility = ViewStates.Visible;
                    ProgressViewContainer.SetStep((int)currentStep - 1);
                    PasswordEntryContainer.Visibility = ViewStates.Visible;
                    PasswordEntry.Text = "";
                    FinishButtonContainer.Visibility = ViewStates.Gone;
                    StepButtonContainer.Visibility = ViewStates.Visible;
                    SubscriptionText.Gravity = GravityFlags.CenterHorizontal;
                    FirstStepButton.SetParams(ThemeHelper, Context.GetString(Resource.String.back), 0, !_isTablet, false);
                    SecondStepButton.SetParams(ThemeHelper, Context.GetString(Resource.String.next), 0, !_isTablet, true);
                    break;

                case SubscriptionStep.Second:
                    _context.HideKeyboard();
                    SubscriptionTitleText.SetText(Resource.String.invoice);
                    PopulateInvoiceText();
                    ProgressViewContainer.Visibility = ViewStates.Visible;
                    ProgressViewContainer.SetStep((int)currentStep - 1);
                    PasswordEntryContainer.Visibility = ViewStates.Gone;
                    FinishButtonContainer.Visibility = ViewStates.Gone;
                    StepButtonContainer.Visibility = ViewStates.Visible;
                    SubscriptionText.Gravity = GravityFlags.Left;
                    FirstStepButton.SetParams(ThemeHelper, Context.GetString(Resource.String.back), 0, !_isTablet, false);
                    SecondStepButton.SetParams(ThemeHelper, Context.GetString(Resource.String.agree), 0, !_isTablet, true);
                    break;

                // The %years% placeholder is filled from the year count that ProlongProduct chose
                // at the Start step.
                case SubscriptionStep.Finish:
                    SubscriptionTitleText.SetText(Resource.String.thank_you);

                    string text = Context.GetString(Resource.String.subscription_success);
                    text = text.Replace("%years%", _subscriptionYears);

                    SubscriptionText.Text = text;
                    ProgressViewContainer.Visibility = ViewStates.Visible;
                    ProgressViewContainer.SetStep((int)currentStep - 1);
                    PasswordEntryContainer.Visibility = ViewStates.Gone;
                    FinishButtonContainer.Visibility = ViewStates.Visible;
                    StepButtonContainer.Visibility = ViewStates.Gone;
                    SubscriptionText.Gravity = GravityFlags.CenterHorizontal;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the invoice text from the resource template and the stored profile. It then turns
        /// pairs of start and end markers into styled ranges: bold theme-coloured notes and fee
        /// text, and underlined, coloured, clickable privacy and terms links.
        /// </summary>
        private void PopulateInvoiceText()
        {
            List<string> userInfo = new List<string>();

            // Same index-based read of the profile fields as in the purchase check, from 0 up to
            // the Count member of the enum.
            for (int i = 0; i < (int)ProfilePreferences.UserInfoOrder.Count; i++)
            {
                userInfo.Add(prefs.RetrieveString(i));
            }

            string name = userInfo[(int)ProfilePreferences.UserInfoOrder.Name];
            string email = userInfo[(int)ProfilePreferences.UserInfoOrder.Email];
            string address = userInfo[(int)ProfilePreferences.UserInfoOrder.Address];
            string city = userInfo[(int)ProfilePreferences.UserInfoOrder.City];
            string zip = userInfo[(int)ProfilePreferences.UserInfoOrder.Zip];
            string country = userInfo[(int)ProfilePreferences.UserInfoOrder.Country];

            // The city placeholder takes the zip and city together, for example "0150 Oslo".
            string invoiceString = Context.GetString(Resource.String.subscription_step2_text)
                                  .Replace("%years%", _subscriptionYears)
                                  .Replace("%name%", name)
                                  .Replace("%email%", email)
                                  .Replace("%address%", address)
                                  .Replace("%city%", zip + " " + city)
                                  .Replace("%country%", country);

            // The email range is measured on the string while it still contains the style markers.
            // Later ranges are measured on the string after earlier markers have been removed.
            var emailInd = invoiceString.IndexOf(email);
            var toEmailInd = invoiceString.IndexOf(email) + email.Length;

            var notesStart = invoiceString.IndexOf("%notestart%");
            // Subtracting the start marker's length gives the end position after both markers are
            // removed. For "ab%notestart%XY%noteend%" the start is 2 and the end marker sits at
            // 15, so the end becomes 15 - 11 = 4, and "abXY" gets a span over "XY".
            var notesEnd = invoiceString.IndexOf("%noteend%") - "%notestart%".Length;
            invoiceString = invoiceString.Replace("%notestart%", string.Empty).Replace("%noteend%", string.Empty);

            // Same marker arithmetic as for the notes, applied to the string that already has the
            // note markers removed.
            var nonRefundableStart = invoiceString.IndexOf("%feestart%");
            var nonRefundableEnd = invoiceString.IndexOf("%feeend%") - "%feestart%".Length;
            invoiceString = invoiceString.Replace("%feestart%", string.Empty).Replace("%feeend%", string.Empty);

            var privacyStart = invoiceString.IndexOf("%privacystart%");
            var privacyEnd = invoiceString.IndexOf("%privacyend%") - "%privacystart%".Length;
            invoiceString = invoiceString.Replace("%privacystart%", string.Empty).Replace("%privacyend%", string.Empty);

            var termsStart = invoiceString.IndexOf("%termsstart%");
            var termsEnd = invoiceString.IndexOf("%termsend%") - "%termsstart%".Length;
            invoiceString = invoiceString.Replace("%termsstart%", string.Empty).Replace("%termsend%", string.Empty);

            var color = new Color(ThemeHelper.GetThemeColor());

            var modifiedString = new SpannableString(invoiceString);
            modifiedString.SetSpan(new UnderlineSpan(), emailInd, toEmailInd, SpanTypes.ExclusiveExclusive);
            modifiedString.SetSpan(new ForegroundColorSpan(color), emailInd, toEmailInd, SpanTypes.ExclusiveExclusive);

            // The notes and fee styling is applied only when both computed offsets are
            // non-negative, so a template without these markers still renders.
            if (notesStart > -1 && notesEnd > -1)
            {
                modifiedString.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), notesStart, notesEnd, SpanTypes.ExclusiveExclusive);
                modifiedString.SetSpan(new ForegroundColorSpan(color), notesStart, notesEnd, SpanTypes.ExclusiveExclusive);
            }

            if (nonRefundableStart > -1 && nonRefundableEnd > -1)
            {
                modifiedString.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), nonRefundableStart, nonRefundableEnd, SpanTypes.ExclusiveExclusive);
                modifiedString.SetSpan(new ForegroundColorSpan(color), nonRefundableStart, nonRefundableEnd, SpanTypes.ExclusiveExclusive);
            }

            // Unlike the notes and fee ranges, the privacy and terms ranges are applied without a
            // presence check.
            modifiedString.SetSpan(new UnderlineSpan(), privacyStart, privacyEnd, SpanTypes.ExclusiveExclusive);
            modifiedString.SetSpan(new ForegroundColorSpan(color), privacyStart, privacyEnd, SpanTypes.ExclusiveExclusive);

            modifiedString.SetSpan(new UnderlineSpan(), termsStart, termsEnd, SpanTypes.ExclusiveExclusive);
            modifiedString.SetSpan(new ForegroundColorSpan(color), termsStart, termsEnd, SpanTypes.ExclusiveExclusive);

            var privacyClickableSpan = new SmartHouseClickableSpan();
            var termsClickableSpan = new SmartHouseClickableSpan();

            // Each link range gets its own clickable span, which hands a fixed address to the
            // activity's link handler.
            privacyClickableSpan.Click += v => _context?.LinkClick("company.example/personvernpolicy/");
            termsClickableSpan.Click += v => _context?.LinkClick("company.example/brukervilkar/");

            modifiedString.SetSpan(privacyClickableSpan, privacyStart, privacyEnd, SpanTypes.ExclusiveExclusive);
            modifiedString.SetSpan(termsClickableSpan, termsStart, termsEnd, SpanTypes.ExclusiveExclusive);

            // A LinkMovementMethod is needed for the TextView to send taps to the clickable spans.
            SubscriptionText.TextFormatted = modifiedString;
            SubscriptionText.MovementMethod = new LinkMovementMethod();
        }

        /// <summary>
        /// Picks the first stored subscription product whose duration equals the given number of
        /// months, and records its id and its length in whole years. Integer division means 12
        /// gives "1" and 36 gives "3".
        /// </summary>
        public void ProlongProduct(int months)
        {
            var subscriptionsJson = prefs.GetSubscriptions();
            // An empty preference or the literal text "null" counts as no products. The activity
            // shows an error and the earlier selection is kept.
            if (string.IsNullOrEmpty(subscriptionsJson) || subscriptionsJson == "null")
            {
                _context.OnError(Context.GetString(Resource.String.no_products));
                return;
            }

            try
            {
                // Parse errors are passed to the activity. If no product has a matching duration,
                // the loop finds nothing and leaves both fields unchanged.
                var subscriptions = JsonConvert.DeserializeObject<IEnumerable<SubscriptionProduct>>(subscriptionsJson);
                foreach (SubscriptionProduct subcr in subscriptions)
                {
                    if (subcr.DurationMonths == months)
                    {
                        _selectedProfuctId = subcr.ProductId;
                        _subscriptionYears = (months / 12).ToString();
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                _context.OnError(e);
            }
        }

        /// <summary>
        /// Sends the stored token, the project id and the selected product id to the web client. It
        /// returns true only when the call completes without throwing, and any exception is passed
        /// to the activity.
        /// </summary>
        public async Task<bool> AddSubscriptionProductAsync()
        {
            bool result = false;

            try
            {
                await _webClient.AddSubscriptionAsync(_token, _selectedProject.Id, _selectedProfuctId);
                result = true;
            }
            catch (Exception e)
            {
                _context.OnError(e);
            }
            return result;
        }
 
        /// <summary>
        /// The year count is used only in the dialog text.
        /// </summary>
        private void ShowSubscriptionWarningIfNeeded(int yearCount)
        {
            // With more than 60 days still left, the user must confirm in a dialog before moving
            // on. For example, 90 days shows the dialog, while 45 goes straight to the password
            // step.
            if (GetDaysCount() > 60)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(_context);
                var text = Context.GetString(Resource.String.subscription_warning).Replace("%days%", GetDaysCount().ToString()).Replace("%year%", yearCount.ToString());
                builder.SetMessage(text);
                builder.SetTitle(Utils.SetTypeFaceForText(_context, Context.GetString(Resource.String.subscription_text_continue)));
                builder.SetNegativeButton(Resources.GetString(Resource.String.cancel_dialog_button), (IDialogInterfaceOnClickListener)null);
                // Cancel has no listener and only closes the dialog, leaving the flow on Start.
                // Proceed moves the flow forward.
                builder.SetPositiveButton(Resources.GetString(Resource.String.proceed), ProceedAction);
                AlertDialog alert = builder.Create();
                Utils.ShowDialog(_context, alert);
            }
            else
            {
                currentStep = SubscriptionStep.First;
                PopulateViewByStep();
            }
        }

        /// <summary>
        /// Dialog callback that advances from Start to the password step, the same as the direct
        /// branch in ShowSubscriptionWarningIfNeeded.
        /// </summary>
        private void ProceedAction(object sender, DialogClickEventArgs e)
        {
            currentStep = SubscriptionStep.First;
            PopulateViewByStep();
        }

        /// <summary>
        /// Delegates to the activity's static helper for the selected project, so it needs
        /// SetParams to have run first. Some callers call it more than once in a row.
        /// </summary>
        private int GetDaysCount()
        {
            return AutomationActivity.GetDaysToExpiryForProject(_selectedProject);
        }
    }
}
