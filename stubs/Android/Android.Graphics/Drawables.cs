// Stand-in for Android.Graphics.Drawables (+Shapes) (Mono.Android): drawables keep their colour,
// shape, states and bounds; nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; set; } = new Rect();
        public int Alpha { get; set; } = 255;
        public ColorFilter ColorFilter { get; private set; }
        public ColorStateList TintList { get; private set; }
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;
        public int[] GetState() => State;
        public int[] State { get; private set; } = new int[0];
        public bool SetState(int[] state) { State = state; return true; }
        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);
        public void SetColorFilter(ColorFilter cf) => ColorFilter = cf;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
        public void ClearColorFilter() => ColorFilter = null;
        public void SetTint(int tint) => TintList = ColorStateList.ValueOf(new Color(tint));
        public void SetTintList(ColorStateList tint) => TintList = tint;
        public void SetTintMode(PorterDuff.Mode mode) { }
        public Drawable Mutate() => this;
        public virtual void Draw(Canvas canvas) { }
        public void InvalidateSelf() { }
        /// <summary>
        /// NewDrawable gives back this same instance here. Android makes a new drawable that shares
        /// this state.
        /// </summary>
        public ConstantState GetConstantState() => new ConstantState(this);
        public class ConstantState : Java.Lang.Object
        {
            readonly Drawable _d;
            internal ConstantState(Drawable d) { _d = d; }
            public Drawable NewDrawable() => _d;
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable() { }
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
        public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
        internal int ResourceId { get; set; }
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
        public Shader.TileMode TileModeX { get; set; }
        public Shader.TileMode TileModeY { get; set; }
        public void SetTileModeXY(Shader.TileMode x, Shader.TileMode y) { TileModeX = x; TileModeY = y; }
    }

    public enum ShapeType { Rectangle = 0, Oval = 1, Line = 2, Ring = 3 }

    public class GradientDrawable : Drawable
    {
        public GradientDrawable() { }
        public GradientDrawable(Orientation orientation, int[] colors) { GradientOrientation = orientation; Colors = colors; }
        public Orientation GradientOrientation { get; set; }
        public int[] Colors { get; set; }
        public ColorStateList Color { get; private set; }
        public ShapeType Shape { get; private set; }
        public float CornerRadius { get; set; }
        public float[] CornerRadii { get; private set; }
        public int StrokeWidth { get; private set; }
        public Color StrokeColor { get; private set; }
        public void SetColor(int argb) => Color = ColorStateList.ValueOf(new Color(argb));
        public void SetColor(ColorStateList colors) => Color = colors;
        public void SetColors(int[] colors) => Colors = colors;
        public void SetShape(ShapeType shape) => Shape = shape;
        public void SetCornerRadius(float radius) => CornerRadius = radius;
        public void SetCornerRadii(float[] radii) => CornerRadii = radii;
        public void SetStroke(int width, Color color) { StrokeWidth = width; StrokeColor = color; }
        public void SetStroke(int width, Color color, float dashWidth, float dashGap) => SetStroke(width, color);
        public void SetSize(int width, int height) { }
        public void SetGradientType(int type) { }
        public void SetOrientation(Orientation orientation) => GradientOrientation = orientation;
        public enum Orientation { TopBottom, TrBl, RightLeft, BrTl, BottomTop, BlTr, LeftRight, TlBr }
    }

    public class StateListDrawable : Drawable
    {
        readonly List<(int[] states, Drawable drawable)> _states = new List<(int[], Drawable)>();
        public void AddState(int[] stateSet, Drawable drawable) => _states.Add((stateSet, drawable));
        public int StateCount => _states.Count;
        public Drawable GetStateDrawable(int index) => _states[index].drawable;
    }

    public class LayerDrawable : Drawable
    {
        readonly Drawable[] _layers;
        public LayerDrawable(Drawable[] layers) { _layers = layers; }
        public int NumberOfLayers => _layers.Length;
        public Drawable GetDrawable(int index) => _layers[index];
        public void SetLayerInset(int index, int l, int t, int r, int b) { }
    }

    public class ShapeDrawable : Drawable
    {
        public ShapeDrawable() { }
        public ShapeDrawable(Shapes.Shape shape) { Shape = shape; }
        public Shapes.Shape Shape { get; set; }
        public Paint Paint { get; } = new Paint();
    }

    public class RippleDrawable : LayerDrawable
    {
        /// <summary>
        /// The colour and mask are dropped, so the only layer is content, even when it is null.
        /// Android adds the mask as a layer and skips a null content.
        /// </summary>
        public RippleDrawable(ColorStateList color, Drawable content, Drawable mask) : base(new[] { content }) { }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public abstract class Shape : Java.Lang.Object { }
    public class RectShape : Shape { }
    public class OvalShape : RectShape { }
    public class RoundRectShape : RectShape
    {
        public RoundRectShape(float[] outerRadii, RectF inset, float[] innerRadii) { OuterRadii = outerRadii; }
        public float[] OuterRadii { get; }
    }
}
