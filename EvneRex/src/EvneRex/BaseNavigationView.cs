/*
 * Navigation panel built on BaseRelativeLayout. The base constructor fills the bound header views
 * and calls the SetTheme override here, which colors the container, icons and title. The exit
 * button and OnBackPressed both end in the hosting activity's back handling, posted to the UI
 * thread.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Interop;
using static Android.Views.ViewGroup;

namespace EvneRex
{
	public class BaseNavigationView : BaseRelativeLayout
	{
		[Bind(Resource.Id.Container)]
		public View Container { get; protected set; }

		[Bind(Resource.Id.HeaderContainer)]
		public RelativeLayout HeaderContainer { get; protected set; }

		[Bind(Resource.Id.ExitButton)]
		public ImageView ExitButton { get; protected set; }

		[Bind(Resource.Id.Title)]
		public TextView Title { get; protected set; }

		[Bind(Resource.Id.Logo)]
		public ImageView Logo { get; protected set; }

		public AutomationActivity Activity { get; private set; }

		public BaseNavigationView(AutomationActivity activity, int layoutResourceId) : base(activity, layoutResourceId, activity.ThemeHelper)
		{
			Activity = activity;

			ExitButton.Click += (s, e) =>
			{
				OnBackPressed();
			};
		}

		/// <summary>
		/// This runs from the base constructor, before Activity is assigned, so it may use only
		/// Theme, ScreenSizing and the bound views.
		/// </summary>
		protected override void SetTheme()
		{
			Container.SetBackgroundColor(Theme.ModalBackgroundColor);
			ExitButton.SetColorFilter(Theme.TextColor);
			Logo.SetColorFilter(Theme.TextColor);
			Title.SetTextColor(Theme.TextColor);
			Title.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)ScreenSizing.Title);
		}

		protected virtual void OnBackPressed()
		{
			Activity.RunOnUiThread(() => Activity.OnBackPressed());
		}
	}
}
