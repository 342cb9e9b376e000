/*
 * Shows a three-segment progress indicator. SetTheme gives the left, middle and right segments
 * their own background resources from the theme. SetStep marks segments as selected, from the
 * first up to and including the given zero-based step.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EvneRex.Views
{
    [Register("com.veltelio.ProgressStepView")]
    public class ProgressStepView : RelativeLayout
    {
        private Context _context;

        [Bind(Resource.Id.stepOne)]
        public View StepOne { get; private set; }
        [Bind(Resource.Id.stepTwo)]
        public View StepTwo { get; private set; }
        [Bind(Resource.Id.stepThree)]
        public View StepThree { get; private set; }

        public ProgressStepView(Context context) : base(context)
        {
            Initialize(context);
        }
        public ProgressStepView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }
        public ProgressStepView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.progress_step_view, this);
            _context = context;

            Utils.InitializeBindings(this);
        }

        /// <summary>
        /// Each segment gets the background for its position: left, middle or right.
        /// </summary>
        public void SetTheme(ThemeHelper ThemeHelper)
        {
            StepOne.SetBackgroundResource(ThemeHelper.GetProgresStepLeftBackground());
            StepTwo.SetBackgroundResource(ThemeHelper.GetProgresStepMidBackground());
            StepThree.SetBackgroundResource(ThemeHelper.GetProgresStepRightBackground());
        } 

        /// <summary>
        /// All three are cleared first, so moving back to an earlier step works, and then step 1
        /// selects the first two segments. Values outside 0..2, such as -1 or 3, leave every
        /// segment unselected.
        /// </summary>
        public void SetStep(int step)
        {
            StepOne.Selected = false;
            StepTwo.Selected = false;
            StepThree.Selected = false;

            switch (step)
            {
                case 0:
                    StepOne.Selected = true;
                    break;
                case 1:
                    StepOne.Selected = true;
                    StepTwo.Selected = true;
                    break;
                case 2:
                    StepOne.Selected = true;
                    StepTwo.Selected = true;
                    StepThree.Selected = true;
                    break;
            }
        }
    }
}
