/*
 * Lists controllers taking part in a firmware update, with each row showing a title, a status line
 * and a progress bar sized from a 0–100 percentage. When the last entry is marked as a project
 * update, it is drawn as a project-file row, and three public flags set by the caller control its
 * look. Controller rows are styled by their UpdateStatus, and most status branches return early
 * once their styling is done. Every bind first resets visibility and colours, so a recycled holder
 * keeps nothing from the row it showed before. SetUpdateInfos swaps the list and rebinds every
 * row.
 */
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Android.Views;
using Android.Widget;
using EvneRex.Adapters;
using Android.OS;
using Android.Content.Res;
using Android.Graphics;
using AndroidX.Core.Content;
using Android.App;
using System.Linq;
using Android.Content;
using EvneRex.Helpers;
using EvneRex.Models;
using Veltelio;
using Veltelio.UnityWebService.Client;
using EvneRex.Interfaces;

namespace EvneRex.Adapters
{
    public class UpdatesAdapter : RecyclerView.Adapter
    {
        private Context _context;
        private List<UpdateControllerInfo> _updateInfos;
        private ThemeHelper _themeHelper;
        private int _totalProgressWidth;
        public IUpdatesAdapter parentDelegate;

        /// <summary>
        /// These flags are read only while binding. A change shows only after rows are rebound, for
        /// example through SetUpdateInfos. _updatesStarted also keeps the progress bar on
        /// FirmwareUpToDate rows.
        /// </summary>
        public bool _updateProject = false;
        public bool _updatesStarted = false;
        public bool _projectUpdated = false;

        public UpdatesAdapter(Context context, ThemeHelper ThemeHelper, List<UpdateControllerInfo> updateInfos, int progressWidth)
        {
            _context = context;
            _updateInfos = updateInfos;
            _themeHelper = ThemeHelper;
            _totalProgressWidth = progressWidth;
        }

        public void SetUpdateInfos(List<UpdateControllerInfo> updateInfos)
        {
            _updateInfos = updateInfos;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// A null list is reported as zero rows rather than throwing.
        /// </summary>
        public override int ItemCount => _updateInfos?.Count ?? 0;

        private class UpdatesHolder : RecyclerView.ViewHolder
        {
            public TextView Title { get; private set; }

            public TextView Details { get; private set; }

            public View Container { get; private set; }

            // How much progress has been made
            public ImageView ProgressBar { get; private set; }

            //Holds the background of the progress bar
            public View ProgressBarBackground { get; private set; }

            // small icon
            public ImageView ScImage { get; private set; }

            //Second Details opened up for switch closed
            public TextView ScSecondDetails { get; private set; }

            public UpdatesHolder(View view) : base(view)
            {
                Title = view.FindViewById<TextView>(Resource.Id.textTitle);
                Details = view.FindViewById<TextView>(Resource.Id.textDetails);
                Container = view.FindViewById(Resource.Id.containerZone);
                ProgressBar = view.FindViewById<ImageView>(Resource.Id.progressView);
                ProgressBarBackground = view.FindViewById(Resource.Id.progressViewHolder);
                ScImage = view.FindViewById<ImageView>(Resource.Id.switchIcon);
                ScSecondDetails = view.FindViewById<TextView>(Resource.Id.secondDetails);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var updateHolder = holder as UpdatesHolder;
            var update = _updateInfos[position];
            UpdateStatus updateStatus = (UpdateStatus)update.UpdateStatus;
            var progress = update.Progress;

            // The multiplication comes before the division so small percentages still give a
            // width. With a total of 400 and progress 5, the result is 400*5/100 = 20, where 5/100
            // would first round down to 0.
            var progressWidth = 0;
            if (progress != 0)
            {
                progressWidth = _totalProgressWidth * progress / 100;
            }

            // Progress above 100 is capped at the full width. With a total of 400 and progress
            // 150, the raw 600 becomes 400.
            if (_totalProgressWidth < progressWidth)
            {
                progressWidth = _totalProgressWidth;
            }

            // Holders are recycled, so each of these properties is reset to its default before the
            // status branches change it.
            updateHolder.ProgressBar.Visibility = ViewStates.Visible;
            updateHolder.ProgressBarBackground.Visibility = ViewStates.Visible;
            updateHolder.Details.Visibility = ViewStates.Visible;
            updateHolder.Details.SetTextColor(_themeHelper.TextColor);
            updateHolder.Title.SetTextColor(_themeHelper.TextColor);
            updateHolder.ScImage.Visibility = ViewStates.Gone;
            updateHolder.ScSecondDetails.Visibility = ViewStates.Gone;

            // The project-file row is used only when the project entry is in the last position. An
            // IsProjectUpdate entry anywhere else is drawn as a normal controller row.
            if ((ItemCount - 1) == position && update.IsProjectUpdate)
            {
                updateHolder.Title.Text = _context.GetString(Resource.String.ProjectFile);
                // Invisible rather than Gone keeps the status line's space in the layout while it
                // is hidden.
                updateHolder.Details.Visibility = ViewStates.Invisible;
                updateHolder.Details.Text = _context.GetString(Resource.String.WaitingToBeUploaded);
                updateHolder.ProgressBarBackground.Visibility = ViewStates.Gone;

                if (_updatesStarted)
                {
                    updateHolder.Title.SetTextColor(_themeHelper.MainColor);
                    updateHolder.Details.Visibility = ViewStates.Visible;
                    updateHolder.ProgressBarBackground.Visibility = ViewStates.Visible;
                }

                // The bar width is set only in this branch, so before the project update starts
                // the project row's bar keeps whatever width its layout gives it.
                if (_updateProject || _projectUpdated)
                {
                    updateHolder.ProgressBarBackground.Visibility = ViewStates.Visible;

                    if (!_projectUpdated)
                    {
                        updateHolder.Details.Visibility = ViewStates.Visible;
                        updateHolder.Details.Text = _context.GetString(Resource.String.UpdatingFirmware);
                    }
                    else
                    {
                        updateHolder.Title.SetTextColor(_themeHelper.TextColor);
                        updateHolder.Details.Visibility = ViewStates.Gone;
                        updateHolder.ProgressBar.Background = _themeHelper.CreateSquareShape(ContextCompat.GetColor(_context, Resource.Color.progressBar), RoundCornerType.All, 25);

                    }

                    if (updateStatus == UpdateStatus.Error)
                    {
                        updateHolder.Title.SetTextColor(_themeHelper.TextColor);
                        updateHolder.Details.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.x_red)));
                        updateHolder.Details.Text = _context.GetString(Resource.String.Error);
                        updateHolder.ProgressBar.Background = _themeHelper.CreateSquareShape(ContextCompat.GetColor(_context, Resource.Color.x_red), RoundCornerType.All, 25);
                        // An error fills the whole bar in red, whatever the reported progress was.
                        progressWidth = _totalProgressWidth;
                    }

                    updateHolder.ProgressBar.LayoutParameters.Width = progressWidth;
                    updateHolder.ProgressBar.RequestLayout();
                }

                // The project row never reaches the controller styling below.
                return;
            }
            updateHolder.ProgressBar.LayoutParameters.Width = progressWidth;
            updateHolder.ProgressBar.RequestLayout();
            updateHolder.Title.Text = $"{update.Name} {_context.GetString(Resource.String.ControllerNameDivider)} ({update.Mac})";

            if (update.ControllerType == (int)ControllerModel.SC1)
            {
                updateHolder.ScSecondDetails.Visibility = ViewStates.Visible;
                updateHolder.ScSecondDetails.SetTextColor(_themeHelper.TextColor);
                updateHolder.ScImage.Visibility = ViewStates.Visible;
            }
            updateHolder.Details.SetTextColor(_themeHelper.TextColor);
            // This clears any colour filter left from an earlier bind of this holder.
            updateHolder.ProgressBar.SetColorFilter(null);

            // Handle special update statuses and return early
            if (updateStatus == UpdateStatus.FirmwareUpToDate)
            {
                // Handle the "Firmware up to date" message, which looks a little different
                updateHolder.Details.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.detailsText)));
                // An up-to-date controller shows its version. Its progress bar is hidden until
                // updates start, and after that it is drawn as complete.
                updateHolder.Details.Text = $"{_context.GetString(Resource.String.FirmVersion)} {update.Version}";
                if (!_updatesStarted)
                {
                    updateHolder.ProgressBar.Visibility = ViewStates.Gone;
                    updateHolder.ProgressBarBackground.Visibility = ViewStates.Gone;
                }
                else
                {
                    updateHolder.Title.SetTextColor(_themeHelper.MainColor);
                    updateHolder.ProgressBar.Background = _themeHelper.CreateSquareShape(ContextCompat.GetColor(_context, Resource.Color.progressBar), RoundCornerType.All, 25);
                }
                // Nothing more to do here, return early
                return;
            }

            // This condition holds only for an SC1 controller whose status is
            // FirmwareGracePeriodElapsed. Such a row shows the switch message and skips the red
            // error styling below.
            if ((updateStatus == UpdateStatus.UpdatingFirmwareFailure || updateStatus == UpdateStatus.FirmwareGracePeriodElapsed)
                && update.ControllerType == (int)ControllerModel.SC1
                && updateStatus == UpdateStatus.FirmwareGracePeriodElapsed)
            {
                updateHolder.Details.Text = _context.GetString(Resource.String.FirmwareMessageSwitch);
                return;
            }

            if (updateStatus == UpdateStatus.UpdatingFirmwareFailure || updateStatus == UpdateStatus.Error || updateStatus == UpdateStatus.FirmwareGracePeriodElapsed)
            {
                // Evaluate all rejection states and handle
                updateHolder.Details.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.x_red)));
                updateHolder.Details.Text = _context.GetString(Resource.String.Error);
                // Failure states get a red bar rounded only on the left, sized to the reported
                // progress.
                updateHolder.ProgressBar.Background = _themeHelper.CreateSquareShape(ContextCompat.GetColor(_context, Resource.Color.x_red), RoundCornerType.Left, 25);
                return;
            }

            // Evaluate all pending positive states
            //Handle ControllerOnline Case
            if (updateStatus == UpdateStatus.ControllerOnline)
            {
                // A ControllerOnline row gets a bar with all corners rounded and no status line.
                updateHolder.ProgressBar.Background = _themeHelper.CreateSquareShape(ContextCompat.GetColor(_context, Resource.Color.progressBar), RoundCornerType.All, 25);
                updateHolder.Details.Visibility = ViewStates.Gone;
                return;
            }
            // Any status not handled above counts as still updating. It gets the theme colour and
            // a bar rounded on the left.
            updateHolder.Title.SetTextColor(_themeHelper.MainColor);
            updateHolder.Details.Visibility = ViewStates.Visible;
            updateHolder.ProgressBar.Background = _themeHelper.CreateSquareShape(_themeHelper.GetThemeColor(), RoundCornerType.Left, 25);
            updateHolder.Details.Text = _context.GetString(Resource.String.UpdatingFirmware);
            // For SC1 controllers that are still updating, the message switches once progress
            // reaches 80 percent.
            if (updateStatus == UpdateStatus.UpdatingFirmware
                && update.ControllerType == (int)ControllerModel.SC1 && progress >= 80)
            {
                updateHolder.Details.Text = _context.GetString(Resource.String.FirmwareMessageSwitchSpecial);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var updateHolder = new UpdatesHolder(LayoutInflater.From(_context).Inflate(Resource.Layout.adapter_update, parent, false));

            //set theme
            updateHolder.Container.SetBackgroundColor(new Android.Graphics.Color(_themeHelper.GetModalBackgroundSecondaryColor()));
            // The background colour, track shape and text sizes are the same for every row, so
            // they are set once per holder here instead of on each bind.
            updateHolder.ProgressBarBackground.Background = _themeHelper.CreateSquareShape(_themeHelper.GetLegacyModalBackgroundColor(), RoundCornerType.All, 25);

            var screenSize = ScreenHelper.PopulateScreenSizingConfig(_context);
            updateHolder.Title.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSize.Body);
            updateHolder.Details.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSize.Body);
            updateHolder.ScSecondDetails.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSize.Footnote);

            return updateHolder;
        }
    }
}
