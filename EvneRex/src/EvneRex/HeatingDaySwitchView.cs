/*
 * A labelled on/off row for one weekday: construction inflates a tablet or phone layout and binds
 * its title and switch, then the owning dialog labels it with SetParams and later sets or reads
 * the switch.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.Fragment.App;
using static EvneRex.Utils;

namespace EvneRex
{
    [Register("com.veltelio.HeatingDaySwitchView")]
    public class HeatingDaySwitchView : LinearLayout
    {
        [Bind(Resource.Id.SwitchTitle)]
        public TextView SwitchTitle { get; private set; }

        [Bind(Resource.Id.DaySwitch)]
        public AndroidX.AppCompat.Widget.SwitchCompat DaySwitch { get; private set; }

        public HeatingDaySwitchView(Context context) : base(context)
        {
            Initialize(context);
        }

        public HeatingDaySwitchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public HeatingDaySwitchView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            // Tablets and phones inflate different layouts, and both must define SwitchTitle and
            // DaySwitch for the bindings.
            int layoutId = ScreenHelper.IsTablet ? Resource.Layout.heating_day_switch_view : Resource.Layout.heating_day_switch_view_mobile;

            Inflate(context, layoutId, this);
            // This must come after Inflate, because the bound views exist only once the layout has
            // been added to this view, and SwitchTitle is used just below.
            Utils.InitializeBindings(this);

            ScreenSizingConfig screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            // Sp units scale with the user's font size setting on top of the screen config's Body
            // size.
            SwitchTitle.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
        }

        /// <summary>
        /// Sets the label, the text colour from the theme and the initial state, which is off
        /// unless value is given.
        /// </summary>
        public void SetParams(string name, ThemeHelper ThemeHelper, bool value = false)
        {
            SwitchTitle.SetTextColor(new Color(ThemeHelper.GetTextColor()));
            SwitchTitle.Text = name;
            DaySwitch.Checked = value;
        }

        public void SetValue(bool value)
        {
            // Unlike SetParams, this leaves the label and colour alone, so the dialog can turn
            // days on after SetParams has reset them to off.
            DaySwitch.Checked = value;
        }

        public bool GetSwitchValue()
        {
            // The save path turns this into either the chosen time or an empty entry for the day.
            return DaySwitch.Checked;
        }
    }
}
