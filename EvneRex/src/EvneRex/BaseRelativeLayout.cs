/*
 * Relative layout base that stores a theme and screen sizing, inflates the layout into itself,
 * binds views, then calls SetTheme; overrides run before their own class's constructor body.
 */
using Android.Content;
using Android.Widget;
using Android.Views;

namespace EvneRex
{
	public class BaseRelativeLayout : RelativeLayout
	{
		public ThemeHelper Theme { get; private set; }

		public ScreenSizingConfig ScreenSizing { get; private set; }

		public BaseRelativeLayout(Context context, int layoutResourceId, ThemeHelper theme) : base(context)
		{
			Theme = theme;
			ScreenSizing = ScreenHelper.PopulateScreenSizingConfig(context);

			View.Inflate(context, layoutResourceId, this);
			Utils.InitializeBindings(this);

			SetTheme();
		}

		protected virtual void SetTheme()
		{

		}
	}
}
