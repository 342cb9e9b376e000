/*
 * Linear layout base that stores a theme, inflates the given layout into itself, fills bound
 * views, and then calls the overridable SetTheme.
 */
using Android.Content;
using Android.Widget;
using Android.Views;

namespace EvneRex
{
	public class BaseLinearLayout : LinearLayout
	{
		public ThemeHelper Theme { get; private set; }

		public BaseLinearLayout(Context context, int layoutResourceId, ThemeHelper theme) : base(context)
		{
			Theme = theme;

			View.Inflate(context, layoutResourceId, this);
			Utils.InitializeBindings(this);

			SetTheme();
		}

		protected virtual void SetTheme()
		{

		}
	}
}
