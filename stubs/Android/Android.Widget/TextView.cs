// Stand-in for Android.Widget (Mono.Android): the text views, buttons, images, compound buttons
// and progress bars. They keep what is set on them; setting Text raises the text events, setting
// Checked raises CheckedChange, setting Progress raises ProgressChanged.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class TextView : View
    {
        string _text = "";
        Java.Lang.ICharSequence _formatted;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributeSet a)
            {
                _text = a.Text("text") ?? "";
                Hint = a.Text("hint");
            }
        }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual string Text
        {
            get => _text;
            set => Android.App.HostEnvironment.OnMain(() => SetText_(value));
        }

        void SetText_(string value)
        {
            {
                value ??= "";
                var before = _text;
                BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(before, 0, before.Length, value.Length));
                _text = value;
                _formatted = null;
                TextChanged?.Invoke(this, new TextChangedEventArgs(value, 0, before.Length, value.Length));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new SpannableStringBuilder(value)));
                foreach (var w in _watchers.ToArray())
                {
                    w.OnTextChanged(new Java.Lang.JavaString(value), 0, before.Length, value.Length);
                    w.AfterTextChanged(new SpannableStringBuilder(value));
                }
            }
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => _formatted ?? new Java.Lang.JavaString(_text);
            set { Text = value?.ToString(); _formatted = value; }
        }

        readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();
        public void AddTextChangedListener(ITextWatcher watcher) => _watchers.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) => _watchers.Remove(watcher);

        public void SetText(int resId) => Text = Resources.GetString(resId);
        public void SetText(string text, BufferType type) => Text = text;
        public void SetText(Java.Lang.ICharSequence text, BufferType type) => TextFormatted = text;
        public void Append(string text) => Text = _text + text;
        public int Length() => _text.Length;

        public string Hint { get; set; }
        public void SetHint(int resId) => Hint = Resources.GetString(resId);
        public Color CurrentTextColor { get; private set; } = Color.Black;
        public ColorStateList TextColors => ColorStateList.ValueOf(CurrentTextColor);
        public void SetTextColor(Color color) => CurrentTextColor = color;
        public void SetTextColor(ColorStateList colors) => CurrentTextColor = new Color(colors.DefaultColor);
        /// <summary>
        /// Hint colors are dropped in this stub, unlike Android, which keeps them and applies them
        /// to the hint text.
        /// </summary>
        public void SetHintTextColor(Color color) { }
        public void SetHintTextColor(ColorStateList colors) { }
        /// <summary>
        /// The link color is dropped here, unlike Android, which stores it for links in the text.
        /// </summary>
        public void SetLinkTextColor(Color color) { }
        public float TextSize { get; set; } = 14;
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
        public Typeface Typeface { get; set; }
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
        public GravityFlags Gravity { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        public int MaxLines { get; set; } = int.MaxValue;
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        /// <summary>
        /// Only the maximum is set here, while Android's setLines fixes both the minimum and the
        /// maximum line count.
        /// </summary>
        public void SetLines(int lines) => MaxLines = lines;
        public void SetMinLines(int lines) { }
        /// <summary>
        /// Passing false leaves MaxLines as it was in this stub, unlike Android, which turns
        /// multi-line display back on.
        /// </summary>
        public void SetSingleLine(bool singleLine) { if (singleLine) MaxLines = 1; }
        public void SetSingleLine() => MaxLines = 1;
        public void SetMaxEms(int maxEms) { }
        public void SetEms(int ems) { }
        public int MaxWidth { get; set; }
        public void SetAllCaps(bool allCaps) => AllCaps = allCaps;
        public bool AllCaps { get; private set; }
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public InputTypes InputType { get; set; }
        public IMovementMethod MovementMethod { get; set; }
        public ITransformationMethod TransformationMethod { get; set; }
        public PaintFlags PaintFlags { get; set; }
        public TextPaint Paint { get; } = new TextPaint();
        /// <summary>
        /// Counts newline-separated pieces, so empty text gives 1 and long lines never wrap, unlike
        /// Android, which counts laid-out lines and gives 0 before layout.
        /// </summary>
        public int LineCount => _text.Split('\n').Length;
        public bool LinksClickable { get; set; }
        public Android.Views.InputMethods.ImeAction ImeOptions { get; set; }
        public Drawable[] GetCompoundDrawables() => _compound;
        Drawable[] _compound = new Drawable[4];
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) => _compound = new[] { left, top, right, bottom };
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
            Drawable D(int id) => id == 0 ? null : Resources.GetDrawable(id);
            _compound = new[] { D(left), D(top), D(right), D(bottom) };
        }
        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) => _compound = new[] { left, top, right, bottom };
        public int CompoundDrawablePadding { get; set; }
        /// <summary>
        /// These setters do nothing in this stub, while Android applies each one to the text layout
        /// or appearance.
        /// </summary>
        public void SetIncludeFontPadding(bool include) { }
        public void SetLineSpacing(float add, float mult) { }
        public void SetShadowLayer(float radius, float dx, float dy, Color color) { }
        public void SetTextAppearance(int resId) { }
        public void SetAutoSizeTextTypeUniformWithConfiguration(int min, int max, int step, int unit) { }
        public float LetterSpacing { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>Host: the keyboard's action key (Done, Go, ...) on this field.</summary>
        public bool PerformEditorAction(Android.Views.InputMethods.ImeAction action)
        {
            if (EditorAction == null) return false;
            var args = new EditorActionEventArgs(false, action, null);
            EditorAction(this, args);
            return args.Handled;
        }

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Background = new GradientDrawable(); }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Background = new GradientDrawable(); }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        public void SetSelection(int index) { SelectionStart = SelectionEnd = index; }
        public void SetSelection(int start, int stop) { SelectionStart = start; SelectionEnd = stop; }
        public void SelectAll() => SetSelection(0, Text.Length);
        /// <summary>
        /// Each read builds a new copy of Text, so edits to it never reach the view, unlike
        /// Android, which returns the live editable buffer.
        /// </summary>
        public IEditable EditableText => new SpannableStringBuilder(Text);
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public IListAdapter Adapter { get; set; }
        public void SetAdapter<T>(T adapter) where T : IListAdapter => Adapter = adapter;
        public int Threshold { get; set; }
        /// <summary>
        /// The drop-down is never shown or hidden in this stub, and ItemClick is not raised
        /// anywhere in this class.
        /// </summary>
        public void ShowDropDown() { }
        public void DismissDropDown() { }
        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;
    }

    public class Button : TextView
    {
        // A button has its theme's background drawable and takes clicks, as on a device.
        public Button(Context context) : base(context) { Background = new GradientDrawable(); Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Background = new GradientDrawable(); Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { Clickable = true; }
        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public abstract class CompoundButton : Button, ICheckable
    {
        bool _checked;
        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributeSet a) _checked = a.Get("checked") == "true";
        }

        public virtual bool Checked
        {
            get => _checked;
            set => Android.App.HostEnvironment.OnMain(() => SetChecked_(value));
        }

        void SetChecked_(bool value)
        {
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                _listener?.OnCheckedChanged(this, value);
            }
        }

        public virtual void Toggle() => Checked = !Checked;
        internal override void OnPerformClick() => Toggle();
        public Drawable ButtonDrawable { get; set; }
        /// <summary>
        /// The resource id is ignored here and ButtonDrawable stays unchanged, unlike Android,
        /// which loads and sets that drawable.
        /// </summary>
        public void SetButtonDrawable(int resId) { }
        public void SetButtonDrawable(Drawable drawable) => ButtonDrawable = drawable;
        public ColorStateList ButtonTintList { get; set; }
        IOnCheckedChangeListener _listener;
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => _listener = listener;

        public override bool PerformClick()
        {
            // A disabled button neither toggles nor clicks here, and the call returns true even
            // when no click listener runs, unlike Android, whose performClick toggles regardless
            // and returns whether a listener handled the click.
            if (!Enabled) return false;
            base.PerformClick();
            return true;
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }

        public interface IOnCheckedChangeListener : IJavaObject
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }
    }

    public interface ICheckable : IJavaObject
    {
        bool Checked { get; set; }
        void Toggle();
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Switch(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public Drawable ThumbDrawable { get; set; }
        public Drawable TrackDrawable { get; set; }
        public ColorStateList ThumbTintList { get; set; }
        public ColorStateList TrackTintList { get; set; }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
        public bool ShowText { get; set; }
        /// <summary>
        /// Thumb and track resources are ignored in this stub, while Android loads and sets those
        /// drawables.
        /// </summary>
        public void SetThumbResource(int resId) { }
        public void SetTrackResource(int resId) { }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }
        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributeSet a) { TextOn = a.Text("textOn"); TextOff = a.Text("textOff"); }
        }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Drawable Drawable { get; private set; }
        public int ImageResource { get; private set; }
        public ColorFilter ColorFilter { get; private set; }
        public ColorStateList ImageTintList { get; set; }
        public PorterDuff.Mode ImageTintMode { get; set; }
        public int ImageAlpha { get; set; } = 255;
        public bool AdjustViewBounds { get; set; }
        public int MaxHeight { get; set; }
        public int MaxWidth { get; set; }
        public void SetImageResource(int resId) { ImageResource = resId; Drawable = resId == 0 ? null : Resources.GetDrawable(resId); }
        public void SetImageDrawable(Drawable drawable) { ImageResource = 0; Drawable = drawable; }
        public void SetImageBitmap(Bitmap bm) { ImageResource = 0; Drawable = bm == null ? null : new BitmapDrawable(Resources, bm); }
        /// <summary>
        /// The URI is ignored and the current image stays in place, unlike Android, which loads the
        /// image from it.
        /// </summary>
        public void SetImageURI(Android.Net.Uri uri) { }
        public void SetColorFilter(Color color) => ColorFilter = new PorterDuffColorFilter(color, PorterDuff.Mode.SrcAtop);
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
        public void SetColorFilter(ColorFilter cf) => ColorFilter = cf;
        public void ClearColorFilter() => ColorFilter = null;
        public void SetScaleType(ScaleType scaleType) => ScaleTypeValue = scaleType;
        public ScaleType ScaleTypeValue { get; private set; }
        public void SetImageAlpha(int alpha) => ImageAlpha = alpha;
        public void SetMaxHeight(int h) => MaxHeight = h;
        public void SetMaxWidth(int w) => MaxWidth = w;
        public Matrix ImageMatrix { get; set; } = new Matrix();

        public sealed class ScaleType : Java.Lang.Object
        {
            ScaleType(string name) { Name = name; }
            public string Name { get; }
            public static readonly ScaleType Center = new ScaleType("CENTER"), CenterCrop = new ScaleType("CENTER_CROP"),
                CenterInside = new ScaleType("CENTER_INSIDE"), FitCenter = new ScaleType("FIT_CENTER"),
                FitEnd = new ScaleType("FIT_END"), FitStart = new ScaleType("FIT_START"), FitXy = new ScaleType("FIT_XY"),
                Matrix = new ScaleType("MATRIX");
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    public class ProgressBar : View
    {
        int _progress, _max = 100, _min;
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributeSet a)
            {
                if (int.TryParse(a.Text("max"), out var max)) _max = max;
                if (int.TryParse(a.Text("progress"), out var p)) _progress = p;
                Indeterminate = a.Get("indeterminate") == "true";
            }
        }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public virtual int Progress { get => _progress; set => SetProgress(value, false); }
        public virtual int Max { get => _max; set { _max = value; if (_progress > value) SetProgress(value, false); } }
        public virtual int Min { get => _min; set { _min = value; if (_progress < value) SetProgress(value, false); } }
        public bool Indeterminate { get; set; }
        public int SecondaryProgress { get; set; }
        public Drawable ProgressDrawable { get; set; }
        public Drawable IndeterminateDrawable { get; set; }
        public ColorStateList ProgressTintList { get; set; }
        public ColorStateList ProgressBackgroundTintList { get; set; }
        public ColorStateList IndeterminateTintList { get; set; }

        public void SetProgress(int progress, bool animate) => ChangeProgress(progress, false);

        internal void ChangeProgress(int progress, bool fromUser)
        {
            progress = Math.Clamp(progress, _min, Math.Max(_min, _max));
            if (progress == _progress) return;
            _progress = progress;
            OnProgressChanged(fromUser);
        }

        internal virtual void OnProgressChanged(bool fromUser) { }
        public void IncrementProgressBy(int diff) => Progress += diff;
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context) { }
        protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Drawable Thumb { get; private set; }
        public void SetThumb(Drawable thumb) => Thumb = thumb;
        public int ThumbOffset { get; set; }
        public ColorStateList ThumbTintList { get; set; }
        public int KeyProgressIncrement { get; set; } = 1;
    }

    public class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public SeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        IOnSeekBarChangeListener _listener;
        bool _fromUser;
        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => _listener = l;

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        internal override void OnProgressChanged(bool fromUser)
        {
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser || _fromUser));
            _listener?.OnProgressChanged(this, Progress, fromUser || _fromUser);
        }

        /// <summary>Host: a person drags the thumb to the given progress (start, change, stop tracking).</summary>
        public void PerformSeek(int progress) => Android.App.HostEnvironment.OnMain(() => Seek_(progress));

        void Seek_(int progress)
        {
            if (!Enabled) return;
            StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
            _listener?.OnStartTrackingTouch(this);
            _fromUser = true;
            try { ChangeProgress(progress, true); } finally { _fromUser = false; }
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
            _listener?.OnStopTrackingTouch(this);
        }

        public interface IOnSeekBarChangeListener : IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }

        public class StartTrackingTouchEventArgs : EventArgs
        {
            public StartTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }
            public SeekBar SeekBar { get; }
        }

        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }
            public SeekBar SeekBar { get; }
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string _text;
        Toast(string text) { _text = text; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId));
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => new Toast(text?.ToString());
        /// <summary>
        /// Gravity and Cancel have no effect in this stub, and Show records the text in the host's
        /// shared Toasts list under a lock instead of putting anything on screen.
        /// </summary>
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
        public void Show() { lock (Android.App.HostEnvironment.Toasts) Android.App.HostEnvironment.Toasts.Add(_text); }
        public void Cancel() { }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context) { }
        public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        int _hour, _minute;
        public int Hour { get => _hour; set { _hour = value; TimeChanged?.Invoke(this, new TimeChangedEventArgs(_hour, _minute)); } }
        public int Minute { get => _minute; set { _minute = value; TimeChanged?.Invoke(this, new TimeChangedEventArgs(_hour, _minute)); } }
        public Java.Lang.Integer CurrentHour { get => new Java.Lang.Integer(Hour); set => Hour = value.Value; }
        public Java.Lang.Integer CurrentMinute { get => new Java.Lang.Integer(Minute); set => Minute = value.Value; }
        public bool Is24HourView { get; private set; }
        public void SetIs24HourView(Java.Lang.Boolean is24) => Is24HourView = is24.Value;
        public event EventHandler<TimeChangedEventArgs> TimeChanged;
        public class TimeChangedEventArgs : EventArgs
        {
            public TimeChangedEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }
}
