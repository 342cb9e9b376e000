/*
 * A support screen that either sends a help-desk ticket or starts a logging session. Sending stops
 * logging and checks the subject, the message and the profile email. It then fetches and caches
 * the ticket fields and posts the message with an HTML table of app info, the debug log and the
 * field values; a spam reply is retried once. Starting logging asks for confirmation when no
 * source is set. The dialog callback stores the form in the logger, and LoadData later reads it
 * back into the inputs.
 */
using Android.Content;
using Android.Widget;
using Newtonsoft.Json;
using Veltelio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using WebClient = Veltelio.WebClient;
using System.Threading.Tasks;

namespace EvneRex
{
    public class SupportView : BaseNavigationView
    {
        private Logger _logger;
        private ProfilePreferences _profilePreferences;
        /// <summary>
        /// Cached body and status of the ticket-field fetch. It is refetched when null or not OK,
        /// and reset to null after any failure in SendTicket.
        /// </summary>
        private Tuple<string, HttpStatusCode> _freshdeskTicketFields;

        #region Bindings

        [Bind(Resource.Id.SupportView_Description)]
        public TextView SupportTicketDescriptionText { get; private set; }

        [BindAttribute(Resource.Id.SupportView_Subject)]
        public EditText SubjectTextInput { get; private set; }

        [Bind(Resource.Id.SupportView_Message)]
        public EditText MessageTextInput { get; private set; }

        [Bind(Resource.Id.SupportView_Send)]
        public Button SendButton { get; private set; }

        [BindAttribute(Resource.Id.SupportView_Logging_Description)]
        public TextView LoggingDescriptionText { get; private set; }

        [BindAttribute(Resource.Id.SupportView_Logging_Options)]
        public EditText LoggingOptionsTextInput { get; private set; }

        [BindAttribute(Resource.Id.SupportView_Start_Send_Logs)]
        public Button LoggingStartButton { get; private set; }

        #endregion

        public SupportView(AutomationActivity activity) : base(
            activity, 
            Resource.Layout.view_support)
        {
            _logger = Logger.Instance;
            _profilePreferences = new ProfilePreferences();
            SendButton.Click += OnSendClick;
            LoggingStartButton.Click += OnLoggingStartClick;
        }

        private void OnSendClick(object sender, EventArgs e)
        {
            _logger.StopLog();
            Activity.OnLoggingStopped();
            // The task is not awaited, so the click returns at once; SendTicket catches its own
            // errors and reports them through Activity.OnError.
            SendTicket().ConfigureAwait(false);
        }

        private void OnLoggingStartClick(object sender, EventArgs e)
        {
            Activity.HideKeyboard();
            // With no logging source chosen, a confirmation dialog is shown whose callback is the
            // DialogClickEventArgs overload below.
            if (Activity.LoggingSourceId == LoggingType.None) {
                Utils.ShowAlert(
                    Activity,
                    null,
                    Resource.String.support_caption_logging_source,
                    Resource.String.all_text_ok,
                    null,
                    Resource.String.all_text_cancel,
                    OnLoggingStartClick);
                return;
            }

            // Only the Console source activates the debug log here; other sources start nothing
            // before the view backs out twice and closes the navigation menu.
            if (Activity.LoggingSourceId == LoggingType.Console)
            {
                _logger.ActivateLog();
            }

            OnBackPressed();
            OnBackPressed();
            Activity.CloseNavigationMenu();
        }

        /// <summary>
        /// Keeps the current subject, message and options in the logger so LoadData can refill the
        /// form, then starts logging with Support as the source.
        /// </summary>
        private void OnLoggingStartClick(object sender, DialogClickEventArgs e)
        {
            _logger.SupportSubject = SubjectTextInput.Text;
            _logger.SupportMessage = MessageTextInput.Text;
            _logger.SupportOptions = LoggingOptionsTextInput.Text;
            _logger.StartLog();
            Activity.LoggingSourceId = LoggingType.Support;
            Activity.OnLoggingStarted();
        }

        private async Task SendTicket()
        {
            try
            {
                Activity.HideKeyboard();
                Activity.OnProgress(Resource.String.support_caption_sending);

                // These early returns still pass through finally, so the progress indicator is
                // dismissed.
                if (string.IsNullOrWhiteSpace(SubjectTextInput.Text) || 
                    string.IsNullOrWhiteSpace(MessageTextInput.Text))
                {
                    Utils.ShowOkAlert(
                        Activity, 
                        Resource.String.support_caption_alert_problem, 
                        Resource.String.support_caption_empty_fields, 
                        true);
                    return;
                }

                var email = _profilePreferences.EmailAddress;
                if (string.IsNullOrWhiteSpace(email))
                {
                    Utils.ShowOkAlert(
                        Activity, 
                        Resource.String.support_caption_alert_problem, 
                        Resource.String.support_caption_invalid_email, 
                        true);
                    return;
                }

                // The fields are fetched once and reused across sends unless the last fetch
                // failed.
                if (_freshdeskTicketFields == null || _freshdeskTicketFields.Item2 != HttpStatusCode.OK)
                {
                    _freshdeskTicketFields = await WebClient.FetchVeltelioFreshdeskTicketFields();
                }

                var existingInfoDict = Activity.GetAppInfoForFreshdeskTicket();
                var dictFromFreshdeskFields = WebClient.GetValuesFromFreshdeskFields(
                    JsonConvert.DeserializeObject<List<FreshdeskField>>(_freshdeskTicketFields.Item1));

                await TryToSendTicket(email, dictFromFreshdeskFields, existingInfoDict, true);
            }
            catch (Exception ex)
            {
                _freshdeskTicketFields = null;
                Activity.OnError(ex.ToString());
            }
            finally
            {
                Activity.DismissProgress();
            }
        }

        private async Task TryToSendTicket(string email, Dictionary<string, string> dictFromFreshdeskFields, Dictionary<string, string> existingInfoDict, bool isAllowResend = false)
        {
            // Builds an HTML table from the app info, sorted by key, skipping empty values and
            // dropping a 'cf_' prefix. Key 'cf_model' with value 'X1' becomes the row
            // <tr><td>model</td><td>X1</td></tr>.
            var allKeys = existingInfoDict.Keys.OrderBy(k => k);

            var cloudInfo = "<br><table>";

            foreach (var key in allKeys)
            {
                var value = existingInfoDict[key];
                if (!string.IsNullOrEmpty(value))
                {
                    cloudInfo = $"{cloudInfo}<tr><td>{(key.StartsWith("cf_") ? key.Substring(3) : key)}</td><td>{value}</td></tr>";
                }
            }
            cloudInfo = $"{cloudInfo}</table>";

            // The table is appended after the user's message, and the debug log items go along
            // with the field values.
            var response = await WebClient.CreateVeltelioFreshdeskTicketWithAttachmentAndCustomFields(
                $"{MessageTextInput.Text}{cloudInfo}",
                SubjectTextInput.Text,
                email,
                _logger.DebugLog.GetAllItems(),
                dictFromFreshdeskFields,
                existingInfoDict);

            // Both 201 and 200 count as accepted, but a body containing "spam":true, in any case,
            // is treated as a rejection.
            if (response.Item2 == HttpStatusCode.Created || response.Item2 == HttpStatusCode.OK)
            {
                if (response.Item1.Contains("\"spam\":true", StringComparison.OrdinalIgnoreCase))
                {
                    // The first spam reply triggers one resend with isAllowResend false, so a
                    // second spam reply shows the spam alert instead of retrying again.
                    if (isAllowResend)
                    {
                        await TryToSendTicket(
                            email,
                            dictFromFreshdeskFields,
                            existingInfoDict,
                            false);
                    }
                    else
                    {
                        Utils.ShowOkAlert(
                            Activity,
                            Resource.String.support_caption_alert_problem,
                            Resource.String.support_caption_spam_fail,
                            true);
                    }
                }
                else
                {
                    // On success the log is cleared and the sent-ticket count goes up; after the
                    // toast the view waits two seconds and then goes back.
                    _logger.Clear();
                    _profilePreferences.SupportTicketsCount++;
                    Activity.DismissProgress();
                    Utils.ShowToast(Activity, Resource.String.support_caption_success);
                    await Task.Delay(2000);
                    OnBackPressed();
                }
            }
            else
            {
                Activity.OnError($"{Context.GetString(Resource.String.support_caption_fail)}\n\n{response.Item1}");
            }
        }

        protected override void SetTheme()
        {
            base.SetTheme();
            SupportTicketDescriptionText.SetTextColor(Theme.TextColor);
            LoggingDescriptionText.SetTextColor(Theme.TextColor);
            SupportTicketDescriptionText.SetTextSize(Android.Util.ComplexUnitType.Sp, ScreenSizing.Footnote);
            LoggingDescriptionText.SetTextSize(Android.Util.ComplexUnitType.Sp, ScreenSizing.Footnote);
            SendButton.SetBackgroundColor(Theme.MainColor);
            LoggingStartButton.SetBackgroundColor(Theme.MainColor);
        }

        public void LoadData()
        {
            SubjectTextInput.Text = _logger.SupportSubject;
            MessageTextInput.Text = _logger.SupportMessage;
            LoggingOptionsTextInput.Text = _logger.SupportOptions;
        }
    }
}
