/*
 * A navigation button view that XML layouts can use through its registered Java name. The
 * constructor inflates the item layout into the view itself, and the image, title and container
 * bindings are filled once inflation finishes.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace EvneRex
{
    [Register("com.veltelio.ZoneNavigationView")]
    public class ZoneNavigationView : RelativeLayout
    {
        #region Bindings

        [BindAttribute(Resource.Id.ZoneNavigation_Button_Image)]
        public ImageView ButtonImage { get; private set; }

        [BindAttribute(Resource.Id.ZoneNavigation_Button_Title)]
        public TextView ButtonTitle { get; private set; }

        [BindAttribute(Resource.Id.ZoneNavigation_Button_Container)]
        public RelativeLayout Container { get; private set; }

        #endregion

        public ZoneNavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Inflate(context, Resource.Layout.view_zone_navigation_item, this);
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            // Bindings are resolved only here, so they are unset until inflation finishes.
            Utils.InitializeBindings(this);
        }
    }
}
