/*
 * Wraps ArrayAdapter<string> so that the closed spinner item and each drop-down row both get one
 * font. The font is loaded once in the constructor and applied after the base adapter has built or
 * recycled the row.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content.Resources;

namespace EvneRex
{
    /// <summary>
    /// A string spinner adapter whose item and drop-down texts use the app's regular font.
    /// </summary>
    public class CustomFontArrayAdapter : ArrayAdapter<string>
    {
        private readonly Android.Graphics.Typeface _typeface;

        public CustomFontArrayAdapter(Context context, int textViewResourceId, List<string> objects) : base(context, textViewResourceId, objects)
        {
            // Every row shares this single loaded font.
            _typeface = ResourcesCompat.GetFont(context, Resource.Font.open_sans_regular);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return SetFont(base.GetView(position, convertView, parent));
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return SetFont(base.GetDropDownView(position, convertView, parent));
        }

        private View SetFont(View view)
        {
            // A row whose layout root is not a TextView is returned unchanged and keeps its own
            // font.
            if (view is TextView textView)
            {
                textView.Typeface = _typeface;
            }
            return view;
        }
    }
}
