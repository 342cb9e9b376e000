// Stand-in for Android.Text (+Method, Style) (Mono.Android): spannable text keeps its string and
// the spans set on it; text layout and painting do nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Runtime;
using Android.Views;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4,
        TextVariationEmailAddress = 32, TextVariationPassword = 128, TextVariationVisiblePassword = 144,
        TextFlagNoSuggestions = 524288, TextFlagMultiLine = 131072, NumberFlagDecimal = 8192, NumberFlagSigned = 4096,
        TextFlagCapSentences = 16384, TextVariationPersonName = 96, TextVariationUri = 16, NumberVariationPassword = 16,
    }

    [Flags]
    public enum SpanTypes { ExclusiveExclusive = 33, ExclusiveInclusive = 34, InclusiveExclusive = 17, InclusiveInclusive = 18 }

    public interface ISpanned : Java.Lang.ICharSequence { }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }

    public interface IEditable : ISpannable { }

    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string _text;
        internal readonly List<(Java.Lang.Object span, int start, int end)> Spans = new List<(Java.Lang.Object, int, int)>();
        public SpannableString(string text) { _text = text ?? ""; }
        public SpannableString(Java.Lang.ICharSequence text) { _text = text?.ToString() ?? ""; }
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > _text.Length || start > end) throw new IndexOutOfRangeException($"setSpan ({start} ... {end}) ends beyond length {_text.Length}");
            Spans.Add((what, start, end));
        }
        public void RemoveSpan(Java.Lang.Object what) => Spans.RemoveAll(s => s.span == what);
        public int Length() => _text.Length;
        public char CharAt(int index) => _text[index];
        public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => _text;
    }

    public class SpannableStringBuilder : SpannableString, IEditable
    {
        public SpannableStringBuilder(string text) : base(text) { }
        public SpannableStringBuilder() : base("") { }
    }

    // The cursor of a spannable text: the position is kept; there is no cursor to draw.
    public static class Selection
    {
        public static void SetSelection(ISpannable text, int index) => SelectionStart = index;
        internal static int SelectionStart { get; private set; }
    }

    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
        public enum TruncateAt { Start = 0, Middle = 1, End = 2, Marquee = 3 }
    }

    public interface ITextWatcher : IJavaObject
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    public class TextPaint : Paint
    {
        public TextPaint() { }
        public TextPaint(PaintFlags flags) : base(flags) { }
        public int LinkColor { get; set; }
        public Color BgColor { get; set; }
    }

    public class Layout : Java.Lang.Object
    {
        protected Layout(string text) { Text = text; }
        public string Text { get; }
        public int Height => 0;
        public int Width { get; protected set; }
        public int LineCount => Text.Split('\n').Length;
        public void Draw(Canvas canvas) { }
        public enum Alignment { AlignNormal = 0, AlignOpposite = 1, AlignCenter = 2 }
    }

    public class StaticLayout : Layout
    {
        public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad) : base(source) { Width = width; }
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
        public virtual void UpdateDrawState(Android.Text.TextPaint tp) { }
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color) { ForegroundColor = color; }
        public ForegroundColorSpan(int color) { ForegroundColor = new Color(color); }
        public Color ForegroundColor { get; }
    }

    public class BackgroundColorSpan : CharacterStyle
    {
        public BackgroundColorSpan(Color color) { BackgroundColor = color; }
        public Color BackgroundColor { get; }
    }

    public class StyleSpan : CharacterStyle
    {
        public StyleSpan(TypefaceStyle style) { Style = style; }
        public TypefaceStyle Style { get; }
    }

    public class UnderlineSpan : CharacterStyle { }

    public class AbsoluteSizeSpan : CharacterStyle
    {
        public AbsoluteSizeSpan(int size) { Size = size; }
        public AbsoluteSizeSpan(int size, bool dip) { Size = size; Dip = dip; }
        public int Size { get; }
        public bool Dip { get; }
    }

    public class RelativeSizeSpan : CharacterStyle
    {
        public RelativeSizeSpan(float proportion) { SizeChange = proportion; }
        public float SizeChange { get; }
    }

    public abstract class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(View widget);
    }

    public class URLSpan : ClickableSpan
    {
        public URLSpan(string url) { URL = url; }
        public string URL { get; }
        public override void OnClick(View widget) { }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : IJavaObject { }
    public interface ITransformationMethod : IJavaObject { }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        static readonly LinkMovementMethod _instance = new LinkMovementMethod();
        public static IMovementMethod Instance => _instance;
        public LinkMovementMethod() { }
    }

    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public ScrollingMovementMethod() { }
    }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }

    public class HideReturnsTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static HideReturnsTransformationMethod Instance { get; } = new HideReturnsTransformationMethod();
    }
}
