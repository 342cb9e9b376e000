/*
 * Status banner for a project rehash that steps through states such as updating, downloading
 * changes, success, failure and no rebuild. Each state shows a different set of texts and the
 * progress area, on a gray or pink background. ShowState is the entry point: it drops redundant
 * transitions, then on the UI thread records the state, cancels any pending timed transition and
 * applies the matching layout. The two download states also start a delayed follow-up through
 * ShowNextState, which calls ShowState again when its delay ends, unless a newer state has
 * cancelled it first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EvneRex.Views {
    public class RehashingView: BaseRelativeLayout {
        /// <summary>
        /// Cancels the delay of the latest timed transition; each ShowNextState call replaces it,
        /// and DisposeCancellationToken cancels, disposes and clears it.
        /// </summary>
        CancellationTokenSource _cancellationToken;
        /// <summary>
        /// Pink backs the failure and no-rebuild results, and gray is used for every other state.
        /// </summary>
        readonly Color PinkColor = Color.Rgb(243, 170, 168);
        readonly Color GrayColor = Color.Rgb(123, 123, 123);

        Activity _activity;

        [Bind(Resource.Id.containerUpdateStatus)]
        public RelativeLayout Container { get; private set; }

        [Bind(Resource.Id.project_update_status_top_container)]
        public LinearLayout TopContainer { get; private set; }

        [Bind(Resource.Id.updatedText)]
        public TextView UpdatedText { get; private set; }

        [Bind(Resource.Id.updatingText)]
        public TextView UpdatingText { get; private set; }

        [Bind(Resource.Id.waitingText)]
        public TextView WaitingText { get; private set; }

        [Bind(Resource.Id.project_update_status_progress_container)]
        public RelativeLayout CenterContainer { get; private set; }

        [Bind(Resource.Id.project_update_status_progress)]
        public ProgressBar Progress { get; private set; }

        [Bind(Resource.Id.donwloadWaitingText)]
        public TextView DownloadWaitingText { get; private set; }

        [Bind(Resource.Id.updateResultText)]
        public TextView UpdateResultText { get; private set; }

        public RehashingViewState CurrentState { get; private set; }

        public RehashingView(Context context, ThemeHelper theme) : base(context, Resource.Layout.rehashing_view, theme) {
            _activity = (Activity) Context;
            // Applies the updating layout directly rather than through ShowState, so CurrentState
            // keeps its default value until the first ShowState call.
            ShowProjectUpdating();
        }
        void DisposeCancellationToken() {
            if (_cancellationToken != null) {
                // Cancelling before disposing makes a pending Task.Delay in ShowNextState throw,
                // so its queued state is dropped.
                _cancellationToken.Cancel();
                _cancellationToken.Dispose();
                _cancellationToken = null;
            }
        }

        void ShowResult() {
            UpdateResultText.Visibility = ViewStates.Visible;
            // Result states keep only the result text visible and collapse the other texts and the
            // progress area.
            WaitingText.Visibility = CenterContainer.Visibility = UpdatingText.Visibility = UpdatedText.Visibility
                = ViewStates.Gone;
        }

        void ShowProjectUpdating() {
            UpdatingText.Visibility = Progress.Visibility = CenterContainer.Visibility = WaitingText.Visibility =
                ViewStates.Visible;
            UpdatedText.Visibility = DownloadWaitingText.Visibility = UpdateResultText.Visibility = ViewStates.Gone;
            UpdatingText.Text = Context.Resources.GetString(Resource.String.re_hashing_refresh_message);
            Container.SetBackgroundColor(GrayColor);
        }

        void ShowDownloadingChanges() {
            Progress.Visibility = CenterContainer.Visibility = WaitingText.Visibility =
                UpdatingText.Visibility = UpdatedText.Visibility = ViewStates.Visible;
            UpdateResultText.Visibility = DownloadWaitingText.Visibility = ViewStates.Gone;
            UpdatingText.Text = Context.Resources.GetString(Resource.String.re_hashing_download_message);
            Container.SetBackgroundColor(GrayColor);
        }

        void ShowStillDownloadingChanges() {
            DownloadWaitingText.Visibility = ViewStates.Visible;
        }

        void ShowProjectUpdateSuccess() {
            ShowResult();
            UpdateResultText.Text = Context.Resources.GetString(Resource.String.re_hashing_refresh_success);
            Container.SetBackgroundColor(GrayColor);
        }

        void ShowProjectUpdateFail() {
            ShowResult();
            UpdateResultText.Text = Context.Resources.GetString(Resource.String.re_hashing_refresh_fail);
            Container.SetBackgroundColor(PinkColor);
        }

        void ShowProjectNoRebuild() {
            ShowResult();
            UpdateResultText.Text = Context.Resources.GetString(Resource.String.re_hashing_no_rebuild);
            Container.SetBackgroundColor(PinkColor);
        }

        void ShowProjectLoading() {
            Progress.Visibility = CenterContainer.Visibility = WaitingText.Visibility = ViewStates.Visible;
            // Invisible rather than Gone keeps the space these texts occupy, so the layout does
            // not shift while loading.
            UpdatingText.Visibility = UpdatedText.Visibility = ViewStates.Invisible;
            UpdateResultText.Visibility = DownloadWaitingText.Visibility = ViewStates.Gone;
            Container.SetBackgroundColor(GrayColor);
        }
        /// <summary>
        /// ShowState calls this without await, so its switch finishes at once, and the next state
        /// arrives later through ShowState again after millisecondsDelay milliseconds.
        /// </summary>
        async Task ShowNextState(RehashingViewState state, int millisecondsDelay) {
            // Assigned on the UI thread, where ShowState also clears it.
            _cancellationToken = new CancellationTokenSource();
            try {
                await Task.Delay(millisecondsDelay, _cancellationToken.Token);
            }
            catch (Exception e) {
                // Cancellation means a newer state or Dispose has taken over, so the queued state
                // must not be shown; any other exception falls through and the state is still
                // shown.
                if (e is OperationCanceledException) return;
            }

            ShowState(state);
        }

        protected override void Dispose(bool disposing) {
            // Stops a pending timed transition so it cannot update this view after disposal.
            DisposeCancellationToken();
            base.Dispose(disposing);
        }

        protected override void SetTheme() {
            base.SetTheme();

            UpdatedText.SetTextColor(Theme.TextColor);
            UpdatingText.SetTextColor(Theme.TextColor);
            WaitingText.SetTextColor(Theme.TextColor);
            DownloadWaitingText.SetTextColor(Theme.TextColor);
            UpdateResultText.SetTextColor(Theme.TextColor);

            UpdatedText.SetTextSize(ComplexUnitType.Sp, ScreenSizing.Body);
            WaitingText.SetTextSize(ComplexUnitType.Sp, ScreenSizing.Body);
            DownloadWaitingText.SetTextSize(ComplexUnitType.Sp, ScreenSizing.Body);
        }

        public void ShowState(RehashingViewState state) {
            // Skips a repeat of the current state, except ProjectUpdating, which is always
            // redrawn. It also ignores DownloadingChanges while StillDownloadingChanges is shown,
            // so a repeated download report neither restarts the 10-second timer nor hides the
            // extra waiting text.
            if (CurrentState == state && state != RehashingViewState.ProjectUpdating ||
                CurrentState == RehashingViewState.StillDownloadingChanges &&
                state == RehashingViewState.DownloadingChanges) return;
            _activity.RunOnUiThread(() => {
                CurrentState = state;
                DisposeCancellationToken();
                switch (state) {
                case RehashingViewState.ProjectUpdating:
                    ShowProjectUpdating();
                    break;
                case RehashingViewState.DownloadingChanges:
                    ShowDownloadingChanges();
                    // Example: DownloadingChanges at 0 s moves to StillDownloadingChanges at 10 s
                    // and then, through the next timer, to ProjectUpdateFail at 310 s, unless
                    // another state arrives in between.
                    ShowNextState(RehashingViewState.StillDownloadingChanges, 10000);
                    break;
                case RehashingViewState.StillDownloadingChanges:
                    ShowStillDownloadingChanges();
                    // 300000 ms gives five minutes of extra waiting before the update is reported
                    // as failed.
                    ShowNextState(RehashingViewState.ProjectUpdateFail, 300000);
                    break;
                case RehashingViewState.ProjectUpdateSuccess:
                    ShowProjectUpdateSuccess();
                    break;
                case RehashingViewState.ProjectUpdateFail:
                    ShowProjectUpdateFail();
                    break;
                case RehashingViewState.ProjectNoRebuild:
                    ShowProjectNoRebuild();
                    break;
                case RehashingViewState.Loading:
                    ShowProjectLoading();
                    break;
                default:
                    break;
                }
            });
        }
    }
}
