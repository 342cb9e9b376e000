// Stand-in for Android.App's dialogs (Mono.Android): Dialog, AlertDialog (+Builder) and
// ProgressDialog. A shown dialog goes to HostEnvironment.Dialogs, where the host reads its title,
// message, items and buttons and answers it (ClickButton, ClickItem, Cancel).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        View _content;
        Window _window;

        public Dialog(Context context) { Context = context; }
        /// <summary>
        /// The theme id is dropped in this stub, while in Android it selects the dialog's theme.
        /// </summary>
        public Dialog(Context context, int themeResId) : this(context) { }

        public Context Context { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public virtual Window Window => _window ??= new Window(Context);
        public View ContentView => _content;
        public virtual string Title { get; set; }

        public void SetCancelable(bool flag) => Cancelable = flag;
        /// <summary>
        /// Ignored in this stub, while in Android a touch outside the dialog then cancels it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public virtual void SetTitle(int titleId) => Title = Context.GetString(titleId);
        public virtual void SetTitle(string title) => Title = title;
        public virtual void SetTitle(Java.Lang.ICharSequence title) => Title = title?.ToString();
        public void SetContentView(int layoutResId) => SetContentView(LayoutInflater.From(Context).Inflate(layoutResId, null));
        public virtual void SetContentView(View view)
        {
            _content = view;
            Window.DecorViewGroup.RemoveAllViews();
            if (view != null) Window.DecorViewGroup.AddView(view);
        }
        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public event EventHandler ShowEvent;
        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        IDialogInterfaceOnDismissListener _dismissListener;
        IDialogInterfaceOnCancelListener _cancelListener;
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => _dismissListener = listener;
        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => _cancelListener = listener;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        bool _created;

        public virtual void Show()
        {
            if (IsShowing) return;
            if (!_created) { _created = true; OnCreate(null); }
            IsShowing = true;
            lock (HostEnvironment.Dialogs)
            {
                HostEnvironment.Dialogs.Remove(this);
                HostEnvironment.Dialogs.Add(this);
            }
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            DismissEvent?.Invoke(this, EventArgs.Empty);
            _dismissListener?.OnDismiss(this);
        }

        public void Hide() => IsShowing = false;

        /// <summary>Host: the back key or a tap outside on a cancelable dialog.</summary>
        public virtual void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            _cancelListener?.OnCancel(this);
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        internal readonly Dictionary<int, (string text, Action<int> handler)> Buttons = new Dictionary<int, (string, Action<int>)>();
        readonly Dictionary<int, Button> _buttonViews = new Dictionary<int, Button>();
        Action<int> _itemHandler;

        protected AlertDialog(Context context) : base(context) { }

        public string Message { get; private set; }
        public string[] Items { get; private set; }
        public int CheckedItem { get; private set; } = -1;
        public View View { get; private set; }

        public void SetMessage(string message) => Message = message;
        public void SetMessage(Java.Lang.ICharSequence message) => Message = message?.ToString();
        public void SetView(View view) => View = view;
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
            => Buttons[whichButton] = (text, w => handler?.Invoke(this, new DialogClickEventArgs(w)));

        /// <summary>The button view for DialogButtonType Positive/Negative/Neutral (null when not set).</summary>
        public Button GetButton(int whichButton)
        {
            if (!Buttons.TryGetValue(whichButton, out var b)) return null;
            // Unlike Android, where GetButton gives null until the dialog has been shown, this
            // stub builds and caches a Button for a set button whenever it is asked for, and a
            // click on it runs the handler and then dismisses the dialog.
            if (!_buttonViews.TryGetValue(whichButton, out var view))
            {
                _buttonViews[whichButton] = view = new Button(Context) { Text = b.text };
                view.Click += (s, e) =>
                {
                    Buttons[whichButton].handler?.Invoke(whichButton);
                    Dismiss();
                };
            }
            return view;
        }

        /// <summary>Host: taps a button (DialogButtonType.Positive, Negative or Neutral).</summary>
        public void ClickButton(DialogButtonType which)
        {
            var button = GetButton((int)which) ?? throw new InvalidOperationException($"The dialog has no {which} button");
            HostEnvironment.OnMain(() => button.PerformClick());
        }

        /// <summary>Host: taps the item at the index of the dialog's list.</summary>
        public void ClickItem(int index)
        {
            if (Items == null || index < 0 || index >= Items.Length) throw new ArgumentOutOfRangeException(nameof(index));
            HostEnvironment.OnMain(() =>
            {
                CheckedItem = index;
                _itemHandler?.Invoke(index);
                if (!_singleChoice) Dismiss();
            });
        }

        bool _singleChoice;

        /// <summary>The text of a button, or null.</summary>
        public string ButtonText(DialogButtonType which) => Buttons.TryGetValue((int)which, out var b) ? b.text : null;

        public class Builder : Java.Lang.Object
        {
            protected readonly Context _context;
            string _title, _message;
            string[] _items;
            int _checked = -1;
            bool _singleChoice, _cancelable = true;
            View _view;
            Action<IDialogInterface, int> _itemHandler;
            readonly Dictionary<int, (string, Action<IDialogInterface, int>)> _buttons = new Dictionary<int, (string, Action<IDialogInterface, int>)>();
            EventHandler _dismiss;
            IDialogInterfaceOnDismissListener _dismissListener;

            public Builder(Context context) { _context = context; }
            public Builder(Context context, int themeResId) : this(context) { }
            public Context Context => _context;

            public Builder SetTitle(string title) { _title = title; return this; }
            public Builder SetTitle(int titleId) { _title = _context.GetString(titleId); return this; }
            public Builder SetTitle(Java.Lang.ICharSequence title) { _title = title?.ToString(); return this; }
            public Builder SetMessage(string message) { _message = message; return this; }
            public Builder SetMessage(int messageId) { _message = _context.GetString(messageId); return this; }
            public Builder SetMessage(Java.Lang.ICharSequence message) { _message = message?.ToString(); return this; }
            /// <summary>
            /// Both SetIcon overloads ignore the icon in this stub, while in Android it is drawn
            /// beside the title.
            /// </summary>
            public Builder SetIcon(int iconId) => this;
            public Builder SetIcon(Android.Graphics.Drawables.Drawable icon) => this;
            public Builder SetCancelable(bool cancelable) { _cancelable = cancelable; return this; }
            public Builder SetView(View view) { _view = view; return this; }
            public Builder SetView(int layoutResId) { _view = LayoutInflater.From(_context).Inflate(layoutResId, null); return this; }
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { _dismissListener = listener; return this; }

            Builder Button(DialogButtonType which, string text, Action<IDialogInterface, int> handler) { _buttons[(int)which] = (text, handler); return this; }
            static Action<IDialogInterface, int> From(EventHandler<DialogClickEventArgs> h) => h == null ? null : (d, w) => h(d, new DialogClickEventArgs(w));
            static Action<IDialogInterface, int> From(IDialogInterfaceOnClickListener l) => l == null ? null : l.OnClick;

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, text, From(handler));
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, _context.GetString(textId), From(handler));
            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Positive, text, From(listener));
            public Builder SetPositiveButton(int textId, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Positive, _context.GetString(textId), From(listener));
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Negative, text, From(handler));
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Negative, _context.GetString(textId), From(handler));
            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Negative, text, From(listener));
            public Builder SetNegativeButton(int textId, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Negative, _context.GetString(textId), From(listener));
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Neutral, text, From(handler));
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Neutral, _context.GetString(textId), From(handler));
            public Builder SetNeutralButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Neutral, text, From(listener));

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { _items = items; _itemHandler = From(handler); return this; }
            public Builder SetItems(string[] items, IDialogInterfaceOnClickListener listener) { _items = items; _itemHandler = From(listener); return this; }
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            { _items = items; _checked = checkedItem; _singleChoice = true; _itemHandler = From(handler); return this; }

            protected void Fill(AlertDialog d)
            {
                d.Title = _title;
                d.Message = _message;
                d.Items = _items;
                d.CheckedItem = _checked;
                d._singleChoice = _singleChoice;
                d.View = _view;
                d.SetCancelable(_cancelable);
                if (_itemHandler != null) { var h = _itemHandler; d._itemHandler = w => h(d, w); }
                foreach (var kv in _buttons) { var h = kv.Value.Item2; d.Buttons[kv.Key] = (kv.Value.Item1, w => h?.Invoke(d, w)); }
                if (_dismissListener != null) d.SetOnDismissListener(_dismissListener);
                if (_view != null) d.SetContentView(_view);
            }

            public virtual AlertDialog Create() { var d = new AlertDialog(_context); Fill(d); return d; }
            public virtual AlertDialog Show() { var d = Create(); d.Show(); return d; }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public bool Indeterminate { get; set; }
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
        /// <summary>
        /// The style and progress values are only stored in this stub, while in Android they change
        /// the dialog's progress view.
        /// </summary>
        public ProgressDialogStyle ProgressStyle { get; set; }
        public void SetProgressStyle(ProgressDialogStyle style) => ProgressStyle = style;
        public static ProgressDialog Show(Context context, string title, string message)
        {
            var d = new ProgressDialog(context) { Title = title };
            d.SetMessage(message);
            d.Show();
            return d;
        }
    }

    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }
}
