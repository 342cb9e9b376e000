/*
 * Runs a horizontal range slider whose draggable min thumb (Toggle1Container) maps a pixel offset
 * to a value between possiblyMinValue and possiblyMinValue + possiblyMaxValue. Initialize inflates
 * and binds the layout and wires the thumb's touch events. SetMinMaxValues sets the range and,
 * after a 300 ms delay that lets the container be measured, places the thumb for a given value.
 * Dragging goes through SetXValue, which moves the thumb and resizes the orange and white lines,
 * and through SendValue, which reports the value to parentDelegate and updates the label. The
 * pixel travel maxValue is shared by all of these and stays 0 until the delayed measurement has
 * run.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using EvneRex.Interfaces;

namespace EvneRex.Views
{
    [Register("com.veltelio.DoubleSliderView")]
    public class DoubleSliderView : RelativeLayout
    {
        private Context _context;

        [Bind(Resource.Id.toggle1Container)]
        public View Toggle1Container { get; private set; }
        [Bind(Resource.Id.minTemp)]
        public TextView MinTemp { get; private set; }
        [Bind(Resource.Id.minTempC)]
        public TextView MinTempC { get; private set; }
        [Bind(Resource.Id.minText)]
        public TextView MinText { get; private set; }
        [Bind(Resource.Id.maxTempC)]
        public TextView MaxTempC { get; private set; }
        [Bind(Resource.Id.maxText)]
        public TextView MaxText { get; private set; }
        [Bind(Resource.Id.toggle2Container)]
        public View Toggle2Container { get; private set; }
        [Bind(Resource.Id.maxTemp)]
        public TextView MaxTemp { get; private set; }
        [Bind(Resource.Id.orangeLine)]
        public View OrangeLine { get; private set; }
        [Bind(Resource.Id.orangeDashedLine)]
        public ImageView OrangeDashedLine { get; private set; }
        [Bind(Resource.Id.whiteLine)]
        public View WhiteLine { get; private set; }
        [Bind(Resource.Id.container)]
        public View Container { get; private set; }
        [Bind(Resource.Id.toggle2)]
        public View Toggle2 { get; private set; }
        [Bind(Resource.Id.toggle)]
        public View Toggle { get; private set; }
        [Bind(Resource.Id.sliderMinValue)]
        public TextView SliderMinValue { get; private set; }
        [Bind(Resource.Id.sliderMaxValue)]
        public TextView SliderMaxValue { get; private set; }
        [Bind(Resource.Id.sliderPossibleMaxValue)]
        public TextView SliderPossibleMaxValue { get; private set; }

        /// <summary>
        /// Optional receiver of OnDown, OnSliderSlided and OnUp; each call uses ?., so a null
        /// delegate only means no notifications.
        /// </summary>
        internal IDoubleSliderView parentDelegate;

        /// <summary>
        /// Offset between the finger's raw X and the min thumb's X at touch-down, so later moves
        /// keep the thumb under the same grab point.
        /// </summary>
        private float startClickX = 0;
        private float startClickX2 = 0;
        private int possiblyMinValue = 3;
        /// <summary>
        /// Width of the value range, not its upper end: SetMinMaxValues sets it to (int)max -
        /// possiblyMinValue - 3.
        /// </summary>
        private int possiblyMaxValue = 24;
        /// <summary>
        /// Pixel travel of the thumb; 0 means the container has not been measured yet, and
        /// SetMinMaxValues then schedules the measurement.
        /// </summary>
        private int maxValue = 0;
        /// <summary>
        /// Rightmost X the min thumb may reach, set to the same value as maxValue.
        /// </summary>
        private int maximumMinValueX = 0;
        private float marginSize = 0;
        /// <summary>
        /// 40 dp kept free at the right end of the track when maxValue is computed.
        /// </summary>
        private int dashedSpaceWidth = 0;
        /// <summary>
        /// 50 dp subtracted from the orange line width in SetXValue, so that line stops short of
        /// the right end.
        /// </summary>
        private int dashedSpaceWidthReal = 0;
        private double max = 0;

        public DoubleSliderView(Context context) : base(context)
        {
            Initialize(context);
        }
        public DoubleSliderView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }
        public DoubleSliderView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            // The layout is inflated into this view first, so the ids named by the [Bind]
            // properties exist when bindings are initialized.
            Inflate(context, Resource.Layout.double_slider_view, this);
            _context = context;

            Utils.InitializeBindings(this);

            // dp values are converted to pixels once, so all later X arithmetic is in pixels for
            // this display's density.
            marginSize = TypedValue.ApplyDimension(ComplexUnitType.Dip, 4, Resources.DisplayMetrics);
            dashedSpaceWidth = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, Resources.DisplayMetrics);
            dashedSpaceWidthReal = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 50, Resources.DisplayMetrics);
            Toggle2Container.Visibility = ViewStates.Gone;

            Toggle1Container.Touch += (sender, e) =>
            {
                switch (e.Event.Action)
                {
                    case MotionEventActions.Move:
                        // Candidate X is RawX - startClickX; inside [0, maximumMinValueX] the
                        // thumb follows directly and the value is reported, otherwise
                        // outboundsMotion clamps it to the nearest end.
                        if (e.Event.RawX - startClickX <= maximumMinValueX && (e.Event.RawX - startClickX) >= 0)
                        {
                            SetXValue(e.Event.RawX - startClickX, true);
                            SendValue(Toggle1Container.GetX(), true);
                        }
                        else
                        {
                            outboundsMotion(e.Event, true);
                        }
                        break;
                    // On release the position is clamped once more, and the value shown in
                    // MinTemp, not the raw finger position, is reported as final.
                    case MotionEventActions.Up:
                        outboundsMotion(e.Event, true);
                        OnUp(MinTemp.Text.ToString(), true);
                        break;
                    case MotionEventActions.Down:
                        parentDelegate?.OnDown();
                        // For example, a finger at RawX 250 on a thumb at X 200 stores 50, so a
                        // move to RawX 300 puts the thumb at 250.
                        startClickX = e.Event.RawX - Toggle1Container.GetX();
                        break;
                    // Any other action, such as a cancel, also reports the current label value as
                    // final.
                    default:
                        OnUp(MinTemp.Text.ToString(), true);
                        break;
                }
            };

            var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            MinText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            SliderMinValue.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            SliderMaxValue.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            SliderPossibleMaxValue.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
        }

        public void SetParams(ThemeHelper ThemeHelper)
        {
            var whiteColor = new Color(ThemeHelper.GetTextColor());
            var orangeColor = new Color(ThemeHelper.GetThemeColor());

            WhiteLine.SetBackgroundColor(whiteColor);

            MinTemp.SetTextColor(whiteColor);
            MaxTemp.SetTextColor(whiteColor);
            MaxTempC.SetTextColor(whiteColor);
            MinTempC.SetTextColor(whiteColor);
            MinText.SetTextColor(whiteColor);
            MaxText.SetTextColor(whiteColor);

            SliderMinValue.SetTextColor(whiteColor);
            SliderMaxValue.SetTextColor(whiteColor);
            SliderPossibleMaxValue.SetTextColor(whiteColor);

            Toggle.SetBackgroundResource(ThemeHelper.GetThemeCircle());
            Toggle2.SetBackgroundResource(ThemeHelper.GetThemeCircle());

            OrangeDashedLine.SetColorFilter(orangeColor);
        }

        public void EnableMaxSlider()
        {
        }

        /// <summary>
        /// Works in two phases: the first call, or any call with redraw, only schedules a
        /// measurement 300 ms later, which fills maxValue and maximumMinValueX and calls back with
        /// forceChangeX so the thumb is placed even if the label already matches.
        /// </summary>
        public void SetMinMaxValues(double min, double max, int possiblyMinValue, bool redraw = false, bool forceChangeX = false)
        {
            this.possiblyMinValue = possiblyMinValue;
            this.max = max;
            // For example, max 30 with possiblyMinValue 5 gives 22, so the track covers 5..27, the
            // same 27 that SliderPossibleMaxValue shows as max - 3.
            possiblyMaxValue = (int)max - possiblyMinValue - 3;

            SliderMinValue.Text = possiblyMinValue.ToString();
            SliderMaxValue.Text = max.ToString();
            SliderPossibleMaxValue.Text = (max - 3).ToString();

            if (maxValue == 0 || redraw)
            {
                PostDelayed(() =>
                {
                    // Travel is the container width minus the thumb width minus the 40 dp reserve,
                    // e.g. 600 - 40 - 40 = 520 px at density 1.
                    maxValue = Container.Width - Toggle1Container.Width - dashedSpaceWidth;
                    maximumMinValueX = maxValue;

                    SetMinMaxValues(min, max, possiblyMinValue, false, true);
                }, 300);
            }
            else
            {
                double minTempTextValue = -100;
                // The current label value is compared with min so the thumb only moves when the
                // requested min differs; if the text does not parse, TryParse yields 0.
                Double.TryParse(MinTemp.Text, out minTempTextValue);

                double minX;
                if (min == -1 || max == -1)
                {
                    // Integer arithmetic: possiblyMinValue 5 and maxValue 520 give (10 * 520) / 32
                    // = 162.
                    minX = ((15 - possiblyMinValue) * maxValue) / 32;
                    MinTemp.Text = "15";
                }
                else
                {
                    // Inverse of SendValue: with possiblyMinValue 5, span 22 and maxValue 520, min
                    // 16 gives 11 * 520 / 22 = 260 px.
                    minX = (min - possiblyMinValue) * maxValue / possiblyMaxValue;
                    if (min != minTempTextValue)
                    {
                        MinTemp.Text = min.ToString("0");
                    }
                }

                MinTemp.PostInvalidate();

                // Repeated calls with an unchanged value leave the thumb where it is, unless the
                // call comes from the post-measurement step.
                if (min != minTempTextValue || forceChangeX)
                {
                    SetXValue((float)minX, true);
                }
            }
        }

        /// <summary>
        /// Clamps the finger position to [0, maxValue]; the min thumb is also capped at
        /// maximumMinValueX, and the max thumb may not go left of the min thumb's centre. The
        /// clamped X is then placed and reported.
        /// </summary>
        void outboundsMotion(MotionEvent motionEvent, bool isItMin)
        {
            float x = motionEvent.RawX - (isItMin ? startClickX : startClickX2);

            if (x <= 0)
            {
                x = 0;
            }
            else if (x >= maxValue)
            {
                x = maxValue;
            }

            if (isItMin)
            {
                if (x >= maximumMinValueX)
                {
                    x = maximumMinValueX;
                }

                SetXValue(x, true);
            }
            else
            {
                // For example, a min thumb at X 100 with width 40 gives the max thumb a floor of
                // 120.
                if (x <= Toggle1Container.GetX() + Toggle1Container.Width / 2)
                {
                    x = Toggle1Container.GetX() + Toggle1Container.Width / 2;
                }

                SetXValue(x, false);
            }

            SendValue(x, isItMin);
        }

        /// <summary>
        /// Moves one thumb; the lines always follow the min thumb, whichever thumb moved.
        /// </summary>
        private void SetXValue(float x, bool isItMin, bool changeOrangeLine = true)
        {
            if (isItMin)    
            {
                Toggle1Container.SetX(x);
            }
            else
            {
                Toggle2Container.SetX(x);
            }

            if (changeOrangeLine)
            {
                OrangeLine.SetX(Toggle1Container.GetX() + Toggle1Container.Width / 2);

                // With thumb X 100, width 40 and density 1, this gives 600 - 100 - 4 - 20 - 50 =
                // 426; negative results become 0.
                var orangeLineWidth = (int)(Container.Width - Toggle1Container.GetX() - marginSize - Toggle1Container.Width / 2 - dashedSpaceWidthReal);
                if (orangeLineWidth <= 0)
                {
                    orangeLineWidth = 0;
                }

                OrangeLine.LayoutParameters.Width = orangeLineWidth;
                OrangeLine.RequestLayout();

                // Simplifies to thumb X plus half the thumb width, e.g. 100 + 20 = 120.
                var whiteLineWidth = (int)(Container.Width - (Container.Width - Toggle1Container.GetX() - Toggle1Container.Width / 2));
                if (whiteLineWidth <= 0)
                {
                    whiteLineWidth = 0;
                }

                WhiteLine.LayoutParameters.Width = whiteLineWidth;
                WhiteLine.RequestLayout();
            }
        }

        void SendValue(float x, bool isItMin)
        {
            // Pixel to value, e.g. 260 * 22 / 520 + 5 = 16; float math keeps fractions between
            // whole steps, and only the label rounds them.
            float calculatedValue = x * possiblyMaxValue / maxValue + possiblyMinValue;

            parentDelegate?.OnSliderSlided(isItMin, calculatedValue);

            var textValue = calculatedValue.ToString("0");

            // The label is replaced and invalidated only when its rounded text changes, while the
            // delegate above gets every unrounded value.
            if (isItMin && MinTemp.Text != textValue)
            {
                MinTemp.Text = textValue;

                MinTemp.PostInvalidate();
            }
            else if (!isItMin && MaxTemp.Text != textValue)
            {
                MaxTemp.Text = textValue;

                MaxTemp.PostInvalidate();
            }
        }

        /// <summary>
        /// Forwards the label text as the final value; Double.Parse throws a FormatException on
        /// text that is not numeric.
        /// </summary>
        void OnUp(string temp, bool isItMin)
        {
            double tempDouble = Double.Parse(temp);

            parentDelegate?.OnUp(isItMin, tempDouble);
        }
    }
}
