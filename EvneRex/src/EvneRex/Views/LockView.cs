/*
 * Custom layout showing a door lock's state: an icon plus a question that offers the opposite
 * action, with colors taken from the theme. Every constructor routes through Initialize, which
 * inflates the lock layout into this view and binds the marked child views. After that, SetTheme
 * and InitView can be called in either order, because they set different properties of the bound
 * views.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Bumptech.Glide;
using Java.Lang;
using AndroidX.Core.Content;

namespace EvneRex.Views
{
    /// <summary>
    /// The Java name lets XML layouts reference this view, and inflation from XML uses the
    /// constructors that take an attribute set.
    /// </summary>
    [Register("com.veltelio.LockView")]
    public class LockView : RelativeLayout
    {
        Context _context;

        [Bind(Resource.Id.actionName)]
        public TextView ActionName { get; private set; }

        [Bind(Resource.Id.lockImage)]
        public ImageView LockImage { get; private set; }

        [Bind(Resource.Id.container)]
        public Android.Views.View Container { get; private set; }

        [Bind(Resource.Id.conversationEndText)]
        public TextView ConversationEndText { get; private set; }

        public LockView(Context context) : base(context)
        {
            Initialize(context);
        }

        public LockView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public LockView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.lock_view, this);
            // Kept for InitView, which needs a context for Glide and for resolving color
            // resources.
            _context = context;
            Utils.InitializeBindings(this);
        }

        public void SetTheme(ThemeHelper ThemeHelper) {
            var textColor = new Android.Graphics.Color(ThemeHelper.GetTextColor());
            var textHintColor = new Android.Graphics.Color(ThemeHelper.GetTextHintColor());
            var bgColor = new Android.Graphics.Color(ThemeHelper.GetBackgroundColor());

            ConversationEndText.SetTextColor(textHintColor);
            Container.SetBackgroundColor(bgColor);
            LockImage.SetColorFilter(textColor);
        }

        public void InitView(LockViewType type)
        {
            // Locked shows the closed icon and offers opening in blue, while Unlocked shows the
            // open icon and offers closing in yellow. Any other value leaves the icon and text as
            // they were.
            switch (type)
            {
                case LockViewType.Locked:
                    Glide.With(_context)
                        .Load(Resource.Drawable.oval_icon)
                        .Into(LockImage);
                    ActionName.SetText(Resource.String.door_lock_open_question);
                    ActionName.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.action_button_blue)));
                    break;

                case LockViewType.Unlocked:
                    Glide.With(_context)
                        .Load(Resource.Drawable.oval_icon_open)
                        .Into(LockImage);
                    ActionName.SetText(Resource.String.door_lock_close_question);
                    ActionName.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.action_button_yellow)));
                    break;
            }
        }
    }
}
