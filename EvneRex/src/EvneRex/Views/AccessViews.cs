/*
 * Provides three modal panels for managing who can access the current project or zone. AccessView
 * lists users and invitations through AccessUsersAdapter, forwards taps to its host, and on long
 * press deletes an entry after confirmation, then re-sorts its list. AccessDetailsView shows one
 * user's access items, saves the edited roles when closed, or clears the roles when the user is to
 * be removed. AccessInviteView validates an email, checks for an existing invitation and sends one
 * with the role chosen in a spinner. AccessView and AccessInviteView call zone endpoints when
 * ProfilePreferences.IsZoneMode is set and project endpoints otherwise. Each panel gets its theme
 * and web client through SetParams after construction, and reads the token and project from
 * ProjectData.Global.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Java.Util;
using Veltelio;
using Veltelio.UnityWebService.Client;
using Xamarin.Essentials;
using Activity = Android.App.Activity;
using ActivityCompat = AndroidX.Core.App.ActivityCompat;
using ContextCompat = AndroidX.Core.Content.ContextCompat;
using Settings = Android.Provider.Settings;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace EvneRex.Views
{
    /// <summary>
    /// Implements the adapter callback interface, so AccessUsersAdapter reports row taps and long
    /// presses back here by position. Those positions index directly into _roles.
    /// </summary>
    public class AccessView : RelativeLayout, IAccessUsersAdapter
    {
        Context context;
        ThemeHelper ThemeHelper;
        /// <summary>
        /// The same list is handed to the adapter in SetParams. RefreshInfo replaces it with a
        /// newly sorted list and pushes that list to the adapter, so positions keep matching the
        /// rows shown.
        /// </summary>
        List<UserAccessControl> _roles;
        Veltelio.WebClient _webClient;
        ProfilePreferences _prefs;

        [Bind(Resource.Id.closeIconPopup)] public ImageView ExitButton { get; private set; }
        [Bind(Resource.Id.addAccess)] public ImageView AddButton { get; private set; }
        [Bind(Resource.Id.buildingsLogo)] public ImageView Logo { get; private set; }
        [Bind(Resource.Id.accessContainer)] public View Container { get; private set; }
        [Bind(Resource.Id.accessusers)] public TextView AccessControlText { get; private set; }
        [Bind(Resource.Id.recyclerViewUserAccess)] public RecyclerView UserList { get; private set; }
        /// <summary>
        /// Set by the host, which opens the details and invite panels. Taps are dropped while it is
        /// null.
        /// </summary>
        internal IAccessView parentDelegate;
        public AccessView(Context context) : base(context) { Initialize(context); }
        public AccessView(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(context); }
        public AccessView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(context); }

        void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.accessOptionsView, this);
            Utils.InitializeBindings(this);
            this.context = context;
            UserList.SetLayoutManager(new LinearLayoutManager(context));

            // Preferences are read when each action happens, so the current zone mode decides
            // which endpoint and behaviour apply.
            _prefs = new ProfilePreferences();

            ExitButton.Click += (sender, e) => { (context as Activity).OnBackPressed(); };
            AddButton.Click += (sender, e) => { parentDelegate?.OnUserInviteClicked(); };

            var sizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            AccessControlText.SetTextSize(ComplexUnitType.Sp, sizingConfig.Title);
        }

        /// <summary>
        /// Must run before any row event, because the handlers and SetTheme use ThemeHelper,
        /// _webClient and _roles, which stay null until now.
        /// </summary>
        public void SetParams(ThemeHelper ThemeHelper, Veltelio.WebClient webClient, List<UserAccessControl> roles)
        {
            _webClient = webClient;
            this._roles = roles;

            this.ThemeHelper = ThemeHelper;

            var adapter = new AccessUsersAdapter(context, ThemeHelper, _roles);
            adapter.parentDelegate = this;
            UserList.SetAdapter(adapter);
            SetTheme();
        }

        void SetTheme()
        {
            var textColor = new Android.Graphics.Color(ThemeHelper.GetTextColor());
            Logo.SetColorFilter(textColor);
            ExitButton.SetColorFilter(textColor);

            AccessControlText.SetTextColor(textColor);

            // Dark themes replace the helper's modal background with a fixed dark colour resource;
            // light themes keep the helper's value.
            var modalBackgroundColor = ThemeHelper.GetModalBackgroundColor();
            if (ThemeHelper.IsDarkTheme())
            {
                modalBackgroundColor = ContextCompat.GetColor(context, Resource.Color.standardDarkModalBackgroundColor);
            }
            Container.SetBackgroundColor(new Android.Graphics.Color(modalBackgroundColor));

            AddButton.SetColorFilter(new Android.Graphics.Color(ThemeHelper.GetThemeColor()));
        }

        public void OnUserSelected(int position)
        {
            // In zone mode a tap does nothing; opening the details editor only happens for
            // projects.
            if (!_prefs.IsZoneMode)
            {
                parentDelegate?.OnUserDetailsClicked(_roles[position]);
            }
        }

        public void OnUserLongClick(int position)
        {
            ShowErasureDeleteAlert(Resource.String.DeleteUserMessageText, Resource.String.CancelText, _roles[position]);
        }

        /// <summary>
        /// Chooses one of four calls along two axes: registered user or pending invitation, and
        /// zone or project. A registered project user is not deleted; instead its roles are sent as
        /// an update. A null user returns without touching the list. Server exceptions propagate to
        /// the caller and skip RefreshInfo, so the list only changes after the call succeeds.
        /// </summary>
        public async Task DeleteUserInvitationAsync(UserAccessControl user)
        {
            if (user == null)
            {
                return;
            }

            var token = ProjectData.Global.Token;
            var project = ProjectData.Global.Project;
            // Pending invitations are addressed by InvitationId and registered users by UserId. A
            // missing UserId is sent as 0 through GetValueOrDefault.
            if (user.Role != UserRole.Pending)
            {
                if (_prefs.IsZoneMode)
                {
                    await _webClient.DeleteResidentUserAsync(token, project.Zone.Id, user.UserId.GetValueOrDefault()).ConfigureAwait(false);
                }
                else
                {
                    await _webClient.UpdateUserProjectRolesAsync(token, project.Id, user.UserId.GetValueOrDefault(), user.ConvertTo(false)).ConfigureAwait(false);
                }
            }
            else
            {
                if (_prefs.IsZoneMode)
                {
                    await _webClient.DeleteUserInvitationZonesAsync(token, project.Zone.Id, user.InvitationId).ConfigureAwait(false);
                }
                else
                {
                    await _webClient.DeleteUserInvitationAsync(token, project.Id, user.InvitationId).ConfigureAwait(false);
                }
            }

            // This may run on a background thread after ConfigureAwait(false); RefreshInfo moves
            // the adapter update onto the UI thread itself.
            RefreshInfo(user);
        }

        private void ShowErasureDeleteAlert(int messageId, int cancelTextId, UserAccessControl user)
        {
            var builder = new AlertDialog.Builder(context);
            builder.SetMessage(messageId);
            builder.SetTitle(Utils.SetTypeFaceForText(context, context.GetString(Resource.String.AlertTitle)));
            builder.SetNegativeButton(context.GetString(cancelTextId), (object sender, DialogClickEventArgs e) => { });
            // Before the request, the roles are cleared on the same object: set to null for a
            // pending invitation and to an empty list for a registered user. RefreshInfo later
            // calls IsErasured on this object to decide whether the row is removed.
            builder.SetPositiveButton(context.GetString(Resource.String.DeleteText), async (object sender, DialogClickEventArgs e) =>
            {
                if (user.Role == UserRole.Pending)
                {
                    user.Roles = null;
                }
                else
                {
                    user.Roles = new List<ProjectUserAccessItem>();
                }

                // A failed delete is only logged. The dialog is already closed and the list stays
                // as it was.
                try
                {
                    await DeleteUserInvitationAsync(user).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            });
            var alertdialog = builder.Create();
            Utils.ShowDialog(context, alertdialog);
        }

        public void RefreshInfo(UserAccessControl userAccess)
        {
            // Matches by UserId when the entry has one, otherwise by a non-zero InvitationId. For
            // example, an entry with a null UserId and InvitationId 42 is found only through the
            // invitation id 42.
            var user = _roles.Find(arg => (arg.UserId != null && arg.UserId == userAccess.UserId) || (arg.InvitationId != 0 && arg.InvitationId == userAccess.InvitationId));

            if (userAccess.IsErasured())
            {
                _roles.Remove(user);
            }
            else
            {
                // When roles remain, they are copied onto the listed entry, which need not be the
                // same object as userAccess.
                user.Roles = userAccess.Roles;
            }

            // Sorts by Role, then puts full-access entries first within a role, because false
            // (full access) orders before true. ToList builds a new list, and the adapter update
            // runs on the UI thread because this can be reached from a background continuation.
            _roles = _roles.OrderBy(arg => arg.Role).ThenBy(arg => !arg.HasFullAccess()).ToList();
            (context as Activity).RunOnUiThread(() =>
            {
                (UserList.GetAdapter() as AccessUsersAdapter).UpdateRoles(_roles);
            });
        }
    }

    /// <summary>
    /// Edits one user's access items. The adapter holds the edits, and closing the panel commits
    /// them or asks for deletion.
    /// </summary>
    public class AccessDetailsView : RelativeLayout
    {
        Context context;
        ThemeHelper ThemeHelper;
        Veltelio.WebClient _webClient;
        /// <summary>
        /// Holds the user passed in, and on exit is replaced by the adapter's changed copy. After a
        /// successful save it is set to null; after a confirmed delete it keeps the cleared roles.
        /// </summary>
        public UserAccessControl _user;

        [Bind(Resource.Id.closeIconPopup)] public ImageView ExitButton { get; private set; }
        [Bind(Resource.Id.deleteButton)] public Button DeleteButton { get; private set; }
        [Bind(Resource.Id.buildingsLogo)] public ImageView Logo { get; private set; }
        [Bind(Resource.Id.accessDetailsContainer)] public View Container { get; private set; }
        [Bind(Resource.Id.userDetailsText)] public TextView UserNameText { get; private set; }
        [Bind(Resource.Id.recyclerViewAccessDetails)] public RecyclerView AccessesList { get; private set; }
        public AccessDetailsView(Context context) : base(context) { Initialize(context); }
        public AccessDetailsView(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(context); }
        public AccessDetailsView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(context); }

        void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.accessDetailsOptionsView, this);
            Utils.InitializeBindings(this);
            this.context = context;
            AccessesList.SetLayoutManager(new LinearLayoutManager(context));

            ExitButton.Click += ExitButtonClicked;
            DeleteButton.Click += DeleteButton_Click;
            var sizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            UserNameText.SetTextSize(ComplexUnitType.Sp, sizingConfig.Title);
            DeleteButton.SetTextSize(ComplexUnitType.Sp, sizingConfig.Body);
            // Clearing the transformation shows the button text as written instead of in the
            // theme's all-caps style.
            DeleteButton.TransformationMethod = null;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // Turns off nested scrolling so the list scrolls together with its enclosing
                // layout. The property is only set from Lollipop on, as the check guards.
                AccessesList.NestedScrollingEnabled = false;
            }
        }

        public void SetParams(ThemeHelper ThemeHelper, UserAccessControl user, Veltelio.WebClient webClient)
        {
            this.ThemeHelper = ThemeHelper;

            _user = user;
            _webClient = webClient;
            var adapter = new AccessDetailsAdapter(context, ThemeHelper, user);
            AccessesList.SetAdapter(adapter);
            UserNameText.Text = user.Name;
            SetTheme();

            // Owners and residence owners cannot be removed from this panel, so the delete button
            // is hidden for them.
            if (user.Role == UserRole.Owner || user.Role == UserRole.ResidenceOwner)
            {
                DeleteButton.Visibility = ViewStates.Gone;
            }
        }

        void SetTheme()
        {
            var textColor = new Android.Graphics.Color(ThemeHelper.GetTextColor());
            var modalBackgroundColor = new Android.Graphics.Color(ThemeHelper.GetModalBackgroundColor());

            Logo.SetColorFilter(textColor);
            ExitButton.SetColorFilter(textColor);
            UserNameText.SetTextColor(textColor);

            Container.SetBackgroundColor(modalBackgroundColor);

            // Multiply mode tints the button's background drawable with the theme's main colour.
            DeleteButton.Background.SetColorFilter(new PorterDuffColorFilter(ThemeHelper.MainColor, PorterDuff.Mode.Multiply));
        }

        /// <summary>
        /// Reads the edited user from the adapter. If no access is left, it asks whether to delete
        /// instead of saving. Otherwise it saves the roles and goes back on the UI thread, because
        /// the continuation after ConfigureAwait(false) may run elsewhere. On failure the panel
        /// stays open and the error is only logged.
        /// </summary>
        public async void ExitButtonClicked(object sender, System.EventArgs e)
        {
            _user = (AccessesList.GetAdapter() as AccessDetailsAdapter).GetChangedUser();

            if (_user.IsErasured())
            {
                ShowErasureDeleteAlert(Resource.String.EmptyAccessMessageText, Resource.String.EmptyAccessCancelText);
            }
            else
            {
                try
                {
                    await _webClient.UpdateUserProjectRolesAsync(ProjectData.Global.Token, ProjectData.Global.Project.Id, _user.UserId.GetValueOrDefault(), _user.ConvertTo(true)).ConfigureAwait(false);
                    _user = null;
                    var activity = (context as Activity);
                    activity.RunOnUiThread(activity.OnBackPressed);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        private void DeleteButton_Click(object sender, System.EventArgs e)
        {
            ShowErasureDeleteAlert(Resource.String.DeleteUserMessageText, Resource.String.CancelText);
        }

        private void ShowErasureDeleteAlert(int messageId, int cancelTextId)
        {
            var builder = new AlertDialog.Builder(context);
            builder.SetMessage(messageId);
            builder.SetTitle(Utils.SetTypeFaceForText(context, context.GetString(Resource.String.AlertTitle)));
            builder.SetNegativeButton(context.GetString(cancelTextId), (object sender, DialogClickEventArgs e) => { });
            // Confirming only clears the roles on _user and closes the panel; this panel makes no
            // server call for deletion.
            builder.SetPositiveButton(context.GetString(Resource.String.DeleteText), (object sender, DialogClickEventArgs e) =>
            {
                if (_user.Role == UserRole.Pending)
                {
                    _user.Roles = null;
                }
                else
                {
                    _user.Roles = new List<ProjectUserAccessItem>();
                }

                (context as Activity).OnBackPressed();
            });
            var alertdialog = builder.Create();
            Utils.ShowDialog(context, alertdialog);
        }
    }

    /// <summary>
    /// Keeps no context field and uses the view's own Context property throughout.
    /// </summary>
    public class AccessInviteView : RelativeLayout
    {
        ThemeHelper ThemeHelper;
        Veltelio.WebClient webClient;
        /// <summary>
        /// Decides both the list of roles offered in the spinner and which invitation endpoints are
        /// called.
        /// </summary>
        ProfilePreferences _prefs;

        [Bind(Resource.Id.closeIconPopup)] public ImageView ExitButton { get; private set; }
        [Bind(Resource.Id.buildingsLogo)] public ImageView Logo { get; private set; }
        [Bind(Resource.Id.inviteContainer)] public View Container { get; private set; }
        [Bind(Resource.Id.accessusers)] public TextView AccessControlText { get; private set; }
        [Bind(Resource.Id.inviteEmail)] public EditText EmailView { get; private set; }
        [Bind(Resource.Id.roleSpinner)] public Spinner RoleSpinner { get; private set; }
        [Bind(Resource.Id.roleSpinnerLine)] public View RoleSpinnerLine { get; private set; }
        [Bind(Resource.Id.sendButton)] public Button SendView { get; private set; }
        public AccessInviteView(Context context) : base(context) { Initialize(context); }
        public AccessInviteView(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(context); }
        public AccessInviteView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(context); }

        void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.accessInviteView, this);
            Utils.InitializeBindings(this);

            _prefs = new ProfilePreferences();

            // Empties the email field before going back, so the field is blank if the view is
            // shown again.
            ExitButton.Click += (sender, e) => {
                EmailView.Text = "";
                (context as Activity).OnBackPressed();
            };

            // Tapping the background hides the keyboard; this requires the context to be a
            // BaseActivity.
            Container.Click += (sender, e) => { (context as BaseActivity).HideKeyboard(); };
            SendView.Click += SendView_Click;
            SendView.TransformationMethod = null;

            RoleSpinnerInitialize();

            var sizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            SendView.SetTextSize(ComplexUnitType.Sp, sizingConfig.Body);
            AccessControlText.SetTextSize(ComplexUnitType.Sp, sizingConfig.Title);
            EmailView.SetTextSize(ComplexUnitType.Sp, sizingConfig.Body);
        }

        void RoleSpinnerInitialize()
        {
            // Letting the spinner take focus in touch mode means a tap raises FocusChange, which
            // drives the underline highlight.
            RoleSpinner.Focusable = true;
            RoleSpinner.FocusableInTouchMode = true;

            RoleSpinner.FocusChange += OnRoleSpinnerFocusChange;
        }

        void RoleSpinnerLoadData()
        {
            // The item order must match the position switches below. In zone mode the positions
            // run 0 guest, 1 tenant, 2 resident, 3 admin, 4 owner; for projects they are 0 user, 1
            // admin, 2 owner.
            var roleLevels = new List<string>();
            if (_prefs.IsZoneMode)
            {
                roleLevels.Add(Context.GetString(Resource.String.UserResidenceRoleGuestText));
                roleLevels.Add(Context.GetString(Resource.String.RoleTenantText));
                roleLevels.Add(Context.GetString(Resource.String.RoleResidentText));
                roleLevels.Add(Context.GetString(Resource.String.RoleAdminText));
                roleLevels.Add(Context.GetString(Resource.String.UserResidenceRoleOwnerText));
            }
            else
            {
                roleLevels.Add(Context.GetString(Resource.String.RoleText));
                roleLevels.Add(Context.GetString(Resource.String.RoleAdminText));
                roleLevels.Add(Context.GetString(Resource.String.UserResidenceRoleOwnerText));
            }

            var dataAdapter = new ArrayAdapter<string>(Context, Resource.Layout.spinner_item, roleLevels);
            RoleSpinner.Adapter = dataAdapter;
        }

        void RoleSpinnerReset()
        {
            RoleSpinnerLine.Background.SetColorFilter(new PorterDuffColorFilter(ThemeHelper.TextColor, PorterDuff.Mode.Multiply));
            // The underline is 1dp at rest, converted to pixels. At density 2.0 that is 2px, and
            // the highlighted 2dp is 4px.
            RoleSpinnerLine.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Context.Resources.DisplayMetrics);
        }

        void RoleSpinnerHiglight()
        {
            RoleSpinnerLine.Background.SetColorFilter(new PorterDuffColorFilter(ThemeHelper.MainColor, PorterDuff.Mode.Multiply));
            RoleSpinnerLine.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 2, Context.Resources.DisplayMetrics);
        }

        void OnRoleSpinnerFocusChange(object sender, FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                RoleSpinnerHiglight();
            }
            else
            {
                RoleSpinnerReset();
            }

            // A changed height in the layout params only takes effect after a new layout pass.
            RoleSpinnerLine.RequestLayout();
        }

        private UserResidenceRole SelectedUserResidenceRole
        {
            get
            {
                // Maps the zone-mode position to a residence role. Any other value, such as -1
                // when nothing is selected, falls back to Guest.
                switch (RoleSpinner.SelectedItemPosition)
                {
                    case 0:
                        return UserResidenceRole.Guest;
                    case 1:
                        return UserResidenceRole.Tenant;
                    case 2:
                        return UserResidenceRole.Resident;
                    case 3:
                        return UserResidenceRole.Admin;
                    case 4:
                        return UserResidenceRole.Owner;
                    default:
                        return UserResidenceRole.Guest;
                }
            }
        }

        /// <summary>
        /// Maps the project-mode position to a project role, with User as the fallback.
        /// </summary>
        private ProjectRole SelectedProjectRole
        {
            get
            {
                switch (RoleSpinner.SelectedItemPosition)
                {
                    case 0:
                        return ProjectRole.User;
                    case 1:
                        return ProjectRole.Admin;
                    case 2:
                        return ProjectRole.Owner;
                    default:
                        return ProjectRole.User;
                }
            }
        }

        /// <summary>
        /// Must be called before the panel is used. The spinner only gets its role items and
        /// underline style inside SetTheme.
        /// </summary>
        public void SetParams(ThemeHelper ThemeHelper, Veltelio.WebClient webClient)
        {
            this.ThemeHelper = ThemeHelper;
            this.webClient = webClient;
            SetTheme();
        }

        void SetTheme()
        {
            var textColor = new Android.Graphics.Color(ThemeHelper.GetTextColor());
            var modalBackgroundColor = new Android.Graphics.Color(ThemeHelper.GetModalBackgroundColor());

            Logo.SetColorFilter(textColor);
            ExitButton.SetColorFilter(textColor);

            AccessControlText.SetTextColor(textColor);

            Container.SetBackgroundColor(modalBackgroundColor);

            SendView.Background.SetColorFilter(new PorterDuffColorFilter(ThemeHelper.MainColor, PorterDuff.Mode.Multiply));

            RoleSpinnerLoadData();
            RoleSpinnerReset();
        }

        async private void SendView_Click(object sender, EventArgs e)
        {
            // Starts as the failure text, which is what the toast shows if sending fails.
            var message = Context.GetString(Resource.String.InviteMessageFailed);

            if (!string.IsNullOrWhiteSpace(EmailView.Text) && EmailView.Text.Contains("@") && EmailView.Text.Length >= 5)
            {
                // Stays false if the lookup throws, in which case the invitation is sent without
                // the duplicate prompt. It becomes true when the server returns null or any
                // invitation has the same email ignoring case.
                var showAlert = false;
                try
                {
                    if (_prefs.IsZoneMode)
                    {
                        var userInvitationsZones = await webClient.GetUserInvitationsZonesAsync(ProjectData.Global.Token, ProjectData.Global.Project.Zone.Id);
                        showAlert = userInvitationsZones == null || userInvitationsZones.Any(arg => arg.EMail.ToLower() == EmailView.Text.ToLower());
                    }
                    else
                    {
                        var userInvitations = await webClient.GetUserInvitationsAsync(ProjectData.Global.Token, ProjectData.Global.Project);
                        showAlert = userInvitations == null || userInvitations.Any(arg => arg.EMail.ToLower() == EmailView.Text.ToLower());
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }

                if (showAlert)
                {
                    ShowAlert();
                }
                else
                {
                    await ProceedWithInvitation(message, true).ConfigureAwait(false);
                }
            }
            else
            {
                // An invalid email still goes through ProceedWithInvitation, with invite set to
                // false, so only the toast appears and nothing is sent.
                message = Context.GetString(Resource.String.InvalidEMailMessageSent);
                await ProceedWithInvitation(message, false).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Sends a zone or project invitation with the role selected in the spinner. On success it
        /// swaps in the sent message and sets success. The toast is shown in every case, and on
        /// success the panel closes through the exit button on the UI thread.
        /// </summary>
        private async Task ProceedWithInvitation(string message, bool invite)
        {
            var success = false;

            if (invite)
            {
                try
                {
                    if (_prefs.IsZoneMode)
                    {
                        var request = new CreateResidenceInvitationRequest()
                        {
                            ToEMail = EmailView.Text,
                            Role = SelectedUserResidenceRole
                        };

                        await webClient.CreateUserInvitationZonesAsync(ProjectData.Global.Token, ProjectData.Global.Project.Zone.Id, request).ConfigureAwait(false);
                    }
                    else
                    {
                        var request = new CreateProjectInvitationRequest
                        {
                            EMail = EmailView.Text,
                            Role = SelectedProjectRole
                        };

                        await webClient.CreateUserInvitationAsync(ProjectData.Global.Token, ProjectData.Global.Project.Id, request).ConfigureAwait(false);
                    }
                    message = Context.GetString(Resource.String.InviteMessageSent);
                    success = true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }

            // Shows the failure, invalid-email or sent text, depending on which path set the
            // message.
            Utils.ShowToast(Context, message);

            (Context as Activity).RunOnUiThread(async () =>
            {
                if (success)
                {
                    // Reuses the exit handler, so the email field is cleared and the panel goes
                    // back.
                    ExitButton.PerformClick();
                }
            });
        }

        /// <summary>
        /// Shown when the email is already invited or the lookup returned null. OK sends the
        /// invitation anyway, and Cancel does nothing.
        /// </summary>
        private void ShowAlert()
        {
            var builder = new AlertDialog.Builder(Context);
            builder.SetMessage(Resource.String.DuplicateInviteMessage);
            builder.SetNegativeButton(Context.GetString(Resource.String.CancelButtonText), (object sender, DialogClickEventArgs e) => { });
            builder.SetPositiveButton(Context.GetString(Resource.String.OkText), async (object sender, DialogClickEventArgs e) =>
            {
                await ProceedWithInvitation(Context.GetString(Resource.String.InviteMessageFailed), true);
            });
            var alertdialog = builder.Create();
            Utils.ShowDialog(Context, alertdialog);
        }
    }
}
