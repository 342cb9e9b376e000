/*
 * Loads image resources as bitmaps or drawables, encodes bitmaps to PNG bytes, and renders a
 * single icon-font glyph into a drawable. The resource loaders use ImageDecoder on Android P and
 * later and fall back to ContextCompat on older versions. The byte overload chains GetBitmap into
 * the PNG encoder, and GetTintedDrawable can recolour the BitmapDrawable that GetIconDrawable
 * returns.
 */
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;

namespace EvneRex
{
    public static class BitmapHelper
    {
        public static byte[] GetBitmapBytes(Bitmap bitmap)
        {
            byte[] bitmapBytes;
            using (var stream = new MemoryStream())
            {
                // PNG is lossless, so the quality argument of 0 is ignored and the bytes keep full
                // fidelity.
                bitmap.Compress(Bitmap.CompressFormat.Png, 0, stream);
                bitmapBytes = stream.ToArray();
            }

            return bitmapBytes;
        }

        public static byte[] GetBitmapBytes(Context context, int bitmapResource)
        {
            return GetBitmapBytes(GetBitmap(context, bitmapResource));
        }

        public static Bitmap GetBitmap(Context context, int bitmapResource)
        {
            Bitmap bitmap;
            // Before P the cast requires the resource to resolve to a BitmapDrawable, and any
            // other drawable type makes the cast throw.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
                bitmap = ImageDecoder.DecodeBitmap(ImageDecoder.CreateSource(context.Resources, bitmapResource));
            else
                bitmap = ((BitmapDrawable)ContextCompat.GetDrawable(context, bitmapResource)).Bitmap;

            return bitmap;
        }

        public static Drawable GetDrawable(Context context, int drawableResource)
        {
            Drawable drawable;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
                drawable = ImageDecoder.DecodeDrawable(ImageDecoder.CreateSource(context.Resources, drawableResource));
            else
                drawable = ContextCompat.GetDrawable(context, drawableResource);

            return drawable;
        }

        public static BitmapDrawable GetIconDrawable(Context context, string iconCode)
        {
            var textPaint = new TextPaint();
            textPaint.AntiAlias = true;
            textPaint.SetTypeface(Utils.FontAwesomeLight);
            textPaint.TextSize = 128f;

            // The layout width of 128 matches the bitmap width, so AlignCenter centres the glyph
            // horizontally. Spacing multiplier 1 with 0 extra keeps the font's own line height.
            var layout = new StaticLayout(iconCode, textPaint, 128, Layout.Alignment.AlignCenter, 1f, 0f, false);

            var bitmap = Bitmap.CreateBitmap(128, 128, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);

            layout.Draw(canvas);

            return new BitmapDrawable(context.Resources, bitmap);
        }

        public static Drawable GetTintedDrawable(BitmapDrawable bitmapDrawable, Color tintColor)
        {
            var d = DrawableCompat.Wrap(bitmapDrawable);
            DrawableCompat.SetTint(d, (int)tintColor);
            // SrcIn keeps the glyph's alpha and replaces its colour with the tint, so the
            // transparent background stays transparent.
            DrawableCompat.SetTintMode(d, PorterDuff.Mode.SrcIn);

            return d;
        }
    }
}
