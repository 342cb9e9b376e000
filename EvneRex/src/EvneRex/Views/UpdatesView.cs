/*
 * Shows per-controller firmware update entries in a list and drives an "update all" flow.
 * SetParams assigns the managers and callbacks. It then builds or refreshes the UpdatesAdapter
 * from the project update manager or, in modal mode, from stored update info, and registers this
 * view as the project manager's delegate. The methods from IUpdatesAdapter and IPollCompleted
 * refresh the adapter and status text, and they post that work through Activity.RunOnUiThread.
 * ProccessUpdating sets passiveMode, which later decides whether AllControllersUpdated rebuilds
 * the project. SetParams must run before the other methods, because they use the managers and
 * adapter it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using EvneRex.Adapters;
using EvneRex.Interfaces;
using EvneRex.Managers;
using Veltelio;
using Veltelio.UnityWebService.Client;

namespace EvneRex.Views
{
	[Register("com.veltelio.UpdatesView")]
	public class UpdatesView : BaseNavigationView, IUpdatesAdapter, IPollCompleted
	{
		[Bind(Resource.Id.ModalView)] public ModalView Modal { get; private set; }
		[Bind(Resource.Id.UpdatesList)] public RecyclerView UpdatesList { get; private set; }
		[Bind(Resource.Id.UpdatesAllButton)] public VerticalButtonView UpdatesAllButton { get; private set; }
		[Bind(Resource.Id.UpdatesPendingText)] public TextView UpdatesPendingText { get; private set; }
		[Bind(Resource.Id.UpdatesDetailsText)] public TextView UpdatesDetailsText { get; private set; }

		private UpdatesAdapter _adapter;
		private ProjectUpdateManager _projectManager;
		private UpdateInfoManager _updateInfoManager;
		private MultiplexingControllerClientManager _client;
		private EventHandler _onExitClick;
		/// <summary>
		/// This is true only in modal mode when the last stored update entry has Error status.
		/// While it is set, the pending text is not overwritten.
		/// </summary>
		private bool _isErorr;
		private bool _isModal;

		public IUpdatesView parentDelegate;

		/// <summary>
		/// This is true when ProccessUpdating was called with changeUI false. In that case
		/// AllControllersUpdated skips the project rebuild.
		/// </summary>
		private bool passiveMode;

		public UpdatesView(AutomationActivity activity) : base(activity, Resource.Layout.updates_view)
		{
			var updatesListLayoutManager = new LinearLayoutManager(Context);
			UpdatesList.SetLayoutManager(updatesListLayoutManager);
		}

		protected override void SetTheme()
		{
			base.SetTheme();

			UpdatesPendingText.SetTextColor(Theme.TextColor);
			UpdatesPendingText.SetTextSize(ComplexUnitType.Sp, ScreenSizing.Body);
			UpdatesDetailsText.SetTextSize(ComplexUnitType.Sp, ScreenSizing.Body);
		}

		public void SetParams(
			EventHandler onExitClick, 
			MultiplexingControllerClientManager client, 
			ProjectUpdateManager projectManager,
			UpdateInfoManager updateInfoManager,
			bool isModal = false)
		{
			_onExitClick = onExitClick;
			_client = client;
			_projectManager = projectManager;
			// A WeakReference does not keep this view alive on its own, so the manager's reference
			// does not hold the view in memory.
			_projectManager.Delegate = new WeakReference(this);
			_updateInfoManager = updateInfoManager;
			_isModal = isModal;
			_isErorr = false;

			// Visibility is reset to the non-modal layout on each call. The modal branch below
			// overrides it.
			HeaderContainer.Visibility = ViewStates.Visible;
			Modal.Visibility = ViewStates.Gone;
			UpdatesAllButton.Visibility = ViewStates.Visible;
			
			UpdatesAllButton.SetParams(Context.GetString(Resource.String.UpdateAll).ToUpper(), Theme, null);
			UpdatesDetailsText.Text = Context.GetString(Resource.String.UpdatesDetailsText);

			//when new version opened project in modal, so projectManager.ControllersFirmwares is null
			//updateInfoManager contains info that needed
			List<UpdateControllerInfo> updateInfos = null;
			// updateInfos stays null when the manager has no firmware list and the modal branch
			// below does not apply, and it is passed on as null.
			if (projectManager.ControllersFirmwares != null)
			{
				updateInfos = UpdateInfoManager.GetControllersInfos(projectManager);
			}
			// The modal path replaces the list with the stored infos and sets their project
			// percentage to 100.
			if (isModal && _updateInfoManager.ShowUpdatedControllersView())
			{
				updateInfos = _updateInfoManager.GetAll();
				updateInfos = _updateInfoManager.ChangeProjectUpdatePercent(updateInfos, 100);
				var lastUpdate = updateInfos.LastOrDefault();
				// Only the last entry is checked. For example, if stored entries end with one
				// whose UpdateStatus is Error, the "not updated" text is shown and _isErorr is
				// set.
				if (lastUpdate?.UpdateStatus == (int)UpdateStatus.Error)
				{
					//project update error before
					UpdatesPendingText.Text = Context.GetString(Resource.String.UpdateProjectIsNotUpdate);
					_isErorr = true;
				}
			}

			//prevent setting adapter again
			if (_adapter == null)
			{
				// The item width is the screen width minus 50dp in pixels. For example, a 1080 px
				// screen at density 3 gives 1080 - 150 = 930.
				int listItemWidth = ScreenHelper.GetScreenWidth(Context) - (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 50, Context.Resources.DisplayMetrics);
				_adapter = new UpdatesAdapter(Context, Theme, updateInfos, listItemWidth);
				_adapter.parentDelegate = this;
				UpdatesList.SetAdapter(_adapter);
			}
			else
			{
				_adapter.SetUpdateInfos(updateInfos);
			}

			// The pending count text is skipped only when the view is modal and in error, which
			// keeps the "not updated" text set above.
			if (!_isErorr || !isModal)
			{
				//if only project has error, leave text is not updatable
				UpdatesPendingText.Text = Context.GetString(Resource.String.UpdatesPendingText) + string.Format(" ({0})", projectManager.HowManyPendingUpdate());
			}

			// In modal mode ProccessUpdating(false, true) only marks the adapter as
			// project-updated and sets passiveMode. No update is started.
			if (isModal)
			{
				HeaderContainer.Visibility = ViewStates.Gone;
				Modal.Visibility = ViewStates.Visible;
				Modal.SetParams(Theme, Context.GetString(Resource.String.UpdatedControllersLabel), 0, ExitAction);
				Modal.SetDarkBackground();
				Container.SetBackgroundColor(Theme.IsDarkTheme() ? new Color(ContextCompat.GetColor(Context, Resource.Color.veltelio_jet)) : Theme.ModalBackgroundColor);

				//getting here only when project is updated, or update status have to be error
				ProccessUpdating(false, true);
				if (!_isErorr)
				{
					UpdatesPendingText.Text = Context.GetString(Resource.String.UpdateProjectIsUpdated);
				}
				UpdatesDetailsText.Text = string.Empty;
			}

			// If firmware is already updating when the view is shown, the adapter is marked as
			// started, and the parent is told with false, the same value the modal branch passes
			// to ProccessUpdating.
			if (projectManager.IsFirmwareUpdating)
			{
				ProccessUpdating(false, false);
				parentDelegate?.StartFirmwareUpdating(false);
			}
		}

		[Bind(Resource.Id.UpdatesAllButton)]
		public void OnUpdateAllClick(object sender, EventArgs e)
		{
			// When an SC-1 controller is present, a confirmation dialog comes first. Its positive
			// button reaches the same ProccessUpdating(true, false) call through ProceedAction,
			// and the negative button has no handler.
			if (_projectManager.HasSc1Controller())
			{
				var alertDialogBuilder1 = new AlertDialog.Builder(Context);
				alertDialogBuilder1.SetMessage(Context.GetString(Resource.String.UpdateProjectLeaveText));
				var sc1Text = "SC-1 " + Context.GetString(Resource.String.UpdateProjectTemplate);
				alertDialogBuilder1.SetTitle(Utils.SetTypeFaceForText(Context, sc1Text));
				alertDialogBuilder1.SetNegativeButton(Context.GetString(Resource.String.UpdatesDontUpdate), (EventHandler<DialogClickEventArgs>)null);
				alertDialogBuilder1.SetPositiveButton(Context.GetString(Resource.String.UpdatesFWAll), ProceedAction);
				var dlg = alertDialogBuilder1.Create();
				Utils.ShowDialog(Context, dlg);
			}
			else
			{
				ProccessUpdating(true, false);
			}
		}

		public void PollCompleted()
		{
			var count = _projectManager.FriendlyStatus.Count;
			// The last status is left out, and the failure text is set only when every remaining
			// status is a failure. [Error, Error, Done] sets it, while [Error, Done, Done] does
			// not. With one status or none, Take returns nothing and All yields true.
			bool isAnyErrorOnControllers = _projectManager.FriendlyStatus.Take(count - 1).All(
				arg => arg == UpdateStatus.Error || arg == UpdateStatus.UpdatingFirmwareFailure || arg == UpdateStatus.FirmwareGracePeriodElapsed);
			if (isAnyErrorOnControllers)
			{
				Activity.RunOnUiThread(() => { UpdatesPendingText.Text = Context.GetString(Resource.String.UpdatesFailed); });
			}
			// The list is refreshed whether or not the failure text was set.
			UpdateProgress();
		}

		public void UpdateProgress()
		{
			Activity.RunOnUiThread(() =>
			{
				var updateInfos = UpdateInfoManager.GetControllersInfos(_projectManager);
				_adapter.SetUpdateInfos(updateInfos);
			});
		}

		private void ProceedAction(object sender, DialogClickEventArgs e)
		{
			ProccessUpdating(true, false);
		}

		/// <summary>
		/// With changeUI true, this starts an active run: it notifies the parent, marks the adapter
		/// as started and reloads the infos, and it relies on the adapter already existing. With
		/// false, it only sets adapter flags and redraws, and it tolerates a missing adapter.
		/// </summary>
		public void ProccessUpdating(bool changeUI = true, bool setProjectIsDone = false)
		{
			passiveMode = !changeUI;

			UpdatesAllButton.Visibility = ViewStates.Gone;
			if (!_isErorr)
			{
				UpdatesPendingText.Text = Context.GetString(Resource.String.UpdatesUpdatingText);
			}

			if (changeUI)
			{
				parentDelegate?.StartFirmwareUpdating(true);

				_adapter._updatesStarted = true;
				var updateInfos = UpdateInfoManager.GetControllersInfos(_projectManager);
				_adapter.SetUpdateInfos(updateInfos);
			}
			else
			{
				if (_adapter != null)
				{
					if (setProjectIsDone)
					{
						_adapter._projectUpdated = true;
					}
					else
					{
						_adapter._updatesStarted = true;
					}

					_adapter.NotifyDataSetChanged();
				}
			}
		}

		public void AllControllersUpdated()
		{
			// The rebuild happens only when the manager reports that one is needed and no
			// controller has an error.
			if (_projectManager.IsProjectRebuildNeeded && !_projectManager.AnyErrorOnController())
			{
				// The infos are read here, before the UI post, and that same list is stored, shown
				// and later marked as Error.
				var updateInfos = UpdateInfoManager.GetControllersInfos(_projectManager);
				Activity.RunOnUiThread(async () =>
				{
					//after updating all controllers + save project file
					//for save, in modal or not, should save info
					_updateInfoManager.AddAll(updateInfos);
					_adapter._updateProject = true;
					_adapter.SetUpdateInfos(updateInfos);

					try
					{
						// In passive mode the infos are saved and shown, but no rebuild is
						// started.
						if (!passiveMode)
						{
							Veltelio.ProjectData.Global.HasToWaitForNewProfile = true;
							// ConfigureAwait(false) may resume off the UI thread, which is why
							// both error branches post their UI work back through RunOnUiThread.
							await _projectManager.RebuildProject().ConfigureAwait(false);
						}
					}
					catch (Exception e)
					{
						Console.WriteLine($"!!!!! REBUILD EXCP: {e.Message}");
						// For an ApiException with status 400, the project entries are marked
						// Error and a dialog is shown whose Ok button exits the view. The dialog
						// is skipped if the activity is finishing or destroyed.
						if (e is ApiException && (e as ApiException).StatusCode == 400)
						{
							var alertDialogBuilder2 = new AlertDialog.Builder(Context);
							alertDialogBuilder2.SetMessage(Resource.String.NewControllerFirmware);
							alertDialogBuilder2.SetTitle(Utils.SetTypeFaceForText(Context, Context.GetString(Resource.String.UpdateProjectIsNotUpdate)));
							alertDialogBuilder2.SetNegativeButton("Ok", (sender, ev) => ExitAction(this, EventArgs.Empty));
							Activity.RunOnUiThread(() =>
							{
								_updateInfoManager.ChangeProjectUpdateStatus(updateInfos, UpdateStatus.Error);
								if (!Utils.IsFinishingOrDestroyed(Context as AutomationActivity))
								{
									var dlg = alertDialogBuilder2.Create();
									Utils.ShowDialog(Context, dlg);
								}
							});
						}
						else
						{
							// For any other failure, the entries are marked Error and the failure
							// text is shown inline, with no dialog.
							Activity.RunOnUiThread(() =>
							{
								updateInfos = _updateInfoManager.ChangeProjectUpdateStatus(updateInfos, UpdateStatus.Error);
								UpdatesPendingText.Text = Context.GetString(Resource.String.UpdatesFailed);
								_adapter.SetUpdateInfos(updateInfos);
							});
						}
					}
				});
			}
		}

		/// <summary>
		/// This updates the text and list here, then forwards the failed controller to the parent.
		/// </summary>
		public void UpdateFailed(ControllerFirmware FailedController)
		{
			Activity.RunOnUiThread(() => { UpdatesPendingText.Text = Context.GetString(Resource.String.UpdatesFailed); });
			UpdateProgress();
			parentDelegate?.FirmwareUpdateFailed(FailedController);
		}

		/// <summary>
		/// In modal mode the stored update infos are deleted before leaving. The global flag is
		/// cleared, and then the exit callback given to SetParams is invoked, so that callback must
		/// not be null.
		/// </summary>
		private void ExitAction(object sender, EventArgs e)
		{
			Activity.RunOnUiThread(() =>
			{
				if (_isModal)
				{
					_updateInfoManager.DeleteAll();
				}
				AppData.Global.IsShowUpdatedScreen = false;
				_onExitClick(this, e);

			});
		}
	}
}
