/*
 * ClickableSpan that forwards clicks to the Click delegate and, when painting, applies base
 * styling, then its own UnderlineText (true by default), then OnUpdateDrawState, so that callback
 * can override both.
 */
using System;

using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;

namespace EvneRex
{
    public class SmartHouseClickableSpan : ClickableSpan
    {
        public new bool UnderlineText { get; set; } = true;

        public Action<View> Click;
        public Action<TextPaint> OnUpdateDrawState;

        public override void OnClick(View widget)
        {
            Click?.Invoke(widget);
        }

        public override void UpdateDrawState(TextPaint ds)
        {
            base.UpdateDrawState(ds);

            ds.UnderlineText = UnderlineText;

            OnUpdateDrawState?.Invoke(ds);
        }
    }
}
