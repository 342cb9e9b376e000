// The start: does the Android host's part and no more. It creates the Application and calls its
// OnCreate, starts the launcher activity (MainActivity) on the Android stand-in, runs the
// main-thread queue, and reads typed lines that act as on the touch screen:
//   screen                  print the current activity's (or open dialog's) views
//   tap VIEW [N]            tap the view (the touch goes on up to the first view that takes it)
//   hold VIEW [N]           press it for a second (a long click where nothing else takes the touch)
//   type VIEW [N] TEXT      type TEXT (the rest of the line) into a field
//   check VIEW [N] on|off   set a switch or check box
//   seek VIEW [N] VALUE     drag a slider to VALUE
//   pick VIEW [N] ITEM      choose a spinner's item by its number
//   time VIEW [N] HH:MM     set a time picker
//   touch VIEW [N] down|move|up [X [Y]]   one touch event (moves and up go where the down went)
//   scroll VIEW [N] ITEM    swipe a list or pager to its item of that number
//   menu ID                 choose a drawer or menu item by its id name
//   dialog BUTTON|ITEM      answer the open dialog: ok, cancel, neutral, or an item's number
//   back                    the back key
//   wait [SECONDS]          let the app work (network replies, timers)
//   push KEY=VALUE ...      a push message with that data, handed to the app's messaging service
//   notification ID [ACTION]  open a posted notification, or press its action of that title
//   quit
// VIEW is a layout id name, or the text the view shows in quotes ("Week"); N picks the N-th where
// several match (a number before an argument, or at the end). The screen print lists the toasts,
// the posted notifications and the addresses opened in another app (links).
// Arguments: the stand-in server's host name (default localhost), whose certificate the app gets
// as its bundled certificate authorities, as a device gets them in its package.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Firebase.Messaging;
using Google.Android.Material.Navigation;

namespace EvneRex.Start
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            HostEnvironment.ResourceClass = typeof(EvneRex.Resource);
            HostEnvironment.DataDirectory = Path.Combine(AppContext.BaseDirectory, "data");
            var certificate = Path.Combine(Environment.GetEnvironmentVariable("STANDIN_CERT_DIR") ?? "/tmp/evnerex-standin", (args.Length > 0 ? args[0] : "localhost") + ".pem");
            var assets = Path.Combine(HostEnvironment.ResourceDirectory, "..", "Assets");
            Directory.CreateDirectory(assets);
            foreach (var name in new[] { "century.crt", "veltelio_ca.crt", "unity_ca.crt" })
                File.Copy(certificate, Path.Combine(assets, name), true);
            HostEnvironment.StartApplication(new EvneRexlication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer));
            HostEnvironment.StartActivity(typeof(MainActivity));
            Settle(2);
            Print();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                try { Do(words[0], words.Length > 1 ? words[1].Trim() : ""); }
                catch (Exception ex) { Console.WriteLine("! " + ex.Message); if (Environment.GetEnvironmentVariable("EVNEREX_TRACE") != null) Console.WriteLine(ex); }
            }
            // Android ends the process (the app's own threads, e.g. a camera tile's, with it).
            Environment.Exit(0);
        }

        static void Do(string command, string rest)
        {
            switch (command)
            {
                case "screen": Print(); return;
                case "back": HostEnvironment.Back(); break;
                case "wait": Settle(rest != "" ? double.Parse(rest) : 2); Print(); return;
                case "dialog": AnswerDialog(rest); break;
                case "tap": On(rest, false, (v, a) => Press(v, 100)); break;
                case "hold": On(rest, false, (v, a) => Press(v, 1000)); break;
                case "check": On(rest, true, (v, a) => ((CompoundButton)v).Checked = a == "on"); break;
                case "type": On(rest, true, (v, a) => ((EditText)v).Text = a); break;
                case "seek": On(rest, true, (v, a) => ((SeekBar)v).PerformSeek(int.Parse(a))); break;
                case "pick": On(rest, true, (v, a) => ((Spinner)v).PerformItemClick(int.Parse(a) - 1)); break;
                case "time": On(rest, true, (v, a) => { var t = TimeSpan.Parse(a); ((TimePicker)v).Hour = t.Hours; ((TimePicker)v).Minute = t.Minutes; }); break;
                case "touch": On(rest, true, Touch); break;
                case "scroll": On(rest, true, (v, a) => { if (v is ViewPager pager) pager.CurrentItem = int.Parse(a) - 1; else ((RecyclerView)v).PerformScrollTo(int.Parse(a) - 1); }); break;
                case "menu": Views(Root()).OfType<NavigationView>().First(n => n.Menu.FindItem(IdOf(rest)) != null).PerformItemSelected(IdOf(rest)); break;
                case "push": Push(rest); break;
                case "notification": OpenNotification(rest); break;
                default: Console.WriteLine("? screen | tap VIEW [N] | hold VIEW [N] | type VIEW [N] TEXT | check VIEW [N] on|off | seek VIEW [N] VALUE | pick VIEW [N] ITEM | time VIEW [N] HH:MM | touch VIEW [N] down|move|up [X [Y]] | scroll VIEW [N] ITEM | menu ID | dialog ok|cancel|neutral|N | back | wait [S] | push KEY=VALUE ... | notification ID [ACTION] | quit"); return;
            }
            Settle(1);
            Print();
        }

        // Runs the main-thread queue while work from other threads (network, timers) comes back.
        static void Settle(double seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end) { HostEnvironment.RunPending(); System.Threading.Thread.Sleep(50); }
            HostEnvironment.RunPending();
        }

        // VIEW [N] [ARGUMENT]: VIEW is an id name or "a text the view shows"; a number is N only where
        // no argument is wanted or more follows it, so the argument is the whole rest of the line.
        static void On(string rest, bool argument, Action<View, string> act)
        {
            string name = null, text = null;
            if (rest.StartsWith("\""))
            {
                var end = rest.IndexOf('"', 1);
                text = rest.Substring(1, end - 1);
                rest = rest.Substring(end + 1).Trim();
            }
            else
            {
                var parts = rest.Split(' ', 2);
                name = parts[0];
                rest = parts.Length > 1 ? parts[1].Trim() : "";
            }
            var index = 0;
            var first = rest.Split(' ', 2);
            if (int.TryParse(first[0], out var n) && (!argument || first.Length > 1)) { index = n - 1; rest = first.Length > 1 ? first[1].Trim() : ""; }
            var id = name != null ? IdOf(name) : 0;
            var matches = Views(Root()).Where(v => v.IsShown && (name != null ? v.Id == id : (v as TextView)?.Text == text)).ToList();
            if (index >= matches.Count) throw new InvalidOperationException($"no view {name ?? "\"" + text + "\""} {index + 1} on the screen");
            act(matches[index], rest);
        }

        // A finger held on the view for the given time.
        static void Press(View v, int millis)
        {
            Touch(v, "down");
            Settle(millis / 1000.0);
            Touch(v, "up");
        }

        static View _touched;
        static long _down;

        // One touch event. A down goes to the view and on up to the first view that takes it (a touch
        // listener, or a view that takes clicks); the moves and the up after it go to that view.
        static void Touch(View v, string argument)
        {
            var a = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var action = Enum.Parse<MotionEventActions>(a[0], true);
            if (action == MotionEventActions.Down) _down = Environment.TickCount64;
            MotionEvent Event() => MotionEvent.Obtain(_down, Environment.TickCount64, action, a.Length > 1 ? float.Parse(a[1]) : 0, a.Length > 2 ? float.Parse(a[2]) : 0, 0);
            if (action != MotionEventActions.Down) { (_touched ?? v).PerformTouch(Event()); return; }
            while (v != null && !v.PerformTouch(Event())) v = v.Parent as View;
            _touched = v ?? throw new InvalidOperationException("nothing there takes the touch");
        }

        // As Firebase delivers a push: a RemoteMessage with its data, handed to the app's messaging
        // service. KEY=VALUE pairs; a word without '=' goes on the value before it.
        static void Push(string rest)
        {
            var data = new Dictionary<string, string>();
            string key = null;
            foreach (var word in rest.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                if (word.Contains('=')) { var pair = word.Split('=', 2); data[key = pair[0]] = pair[1]; }
                else if (key != null) data[key] += " " + word;
            var service = typeof(EvneRexlication).Assembly.GetTypes().First(t => t.IsSubclassOf(typeof(FirebaseMessagingService)));
            ((FirebaseMessagingService)Activator.CreateInstance(service)).OnMessageReceived(new RemoteMessage(data));
        }

        // As the notification shade: opens a notification's content intent (and takes it away where it
        // cancels itself), or sends the intent of its action with that title.
        static void OpenNotification(string rest)
        {
            var parts = rest.Split(' ', 2);
            var id = int.Parse(parts[0]);
            Notification notification;
            lock (NotificationManager.Posted)
                if (!NotificationManager.Posted.TryGetValue(id, out notification)) throw new InvalidOperationException("no notification " + id);
            if (parts.Length > 1)
            {
                notification.Actions.First(a => string.Equals(a.title, parts[1].Trim(), StringComparison.OrdinalIgnoreCase)).intent.Send();
                return;
            }
            if (notification.AutoCancel) lock (NotificationManager.Posted) NotificationManager.Posted.Remove(id);
            notification.ContentIntent.Send();
        }

        static void AnswerDialog(string answer)
        {
            var dialog = HostEnvironment.Dialogs.LastOrDefault(d => d.IsShowing) as AlertDialog ?? throw new InvalidOperationException("no dialog is open");
            if (int.TryParse(answer, out var item)) dialog.ClickItem(item - 1);
            else dialog.ClickButton(answer == "ok" ? DialogButtonType.Positive : answer == "cancel" ? DialogButtonType.Negative : DialogButtonType.Neutral);
        }

        static View Root()
        {
            var dialog = HostEnvironment.Dialogs.LastOrDefault(d => d.IsShowing);
            return dialog != null ? dialog.Window.DecorView : HostEnvironment.CurrentActivity?.Window.DecorView;
        }

        static IEnumerable<View> Views(View v)
        {
            if (v == null) yield break;
            yield return v;
            if (v is ViewGroup g)
                for (var i = 0; i < g.ChildCount; i++)
                    foreach (var c in Views(g.GetChildAt(i))) yield return c;
        }

        static Dictionary<int, string> _names;

        static int IdOf(string name) => Names().FirstOrDefault(p => p.Value == name).Key is var id && id != 0 ? id : throw new InvalidOperationException("no id " + name);

        static Dictionary<int, string> Names() => _names ??= typeof(EvneRex.Resource).GetNestedType("Id")
            .GetFields(BindingFlags.Public | BindingFlags.Static).GroupBy(f => (int)f.GetValue(null)).ToDictionary(g => g.Key, g => g.First().Name);

        static void Print()
        {
            var activity = HostEnvironment.CurrentActivity;
            var dialog = HostEnvironment.Dialogs.LastOrDefault(d => d.IsShowing);
            Console.WriteLine($"== {activity?.GetType().Name}" + (dialog != null ? $" / dialog: {(dialog as AlertDialog)?.Title}" : ""));
            if (dialog is AlertDialog alert)
            {
                if (alert.Message != null) Console.WriteLine("  " + alert.Message);
                var items = alert.Items ?? new string[0];
                for (var i = 0; i < items.Length; i++) Console.WriteLine($"  [{i + 1}] {items[i]}");
                foreach (var b in new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral })
                    if (alert.ButtonText(b) != null) Console.WriteLine($"  ({(b == DialogButtonType.Positive ? "ok" : b == DialogButtonType.Negative ? "cancel" : "neutral")}) {alert.ButtonText(b)}");
            }
            Print(Root(), 1);
            foreach (var toast in HostEnvironment.Toasts) Console.WriteLine("  toast: " + toast);
            HostEnvironment.Toasts.Clear();
            lock (NotificationManager.Posted)
                foreach (var p in NotificationManager.Posted)
                    Console.WriteLine($"  notification {p.Key}: {p.Value.Title}: {p.Value.Text}" + string.Concat(p.Value.Actions.Select(a => $" [{a.title}]")));
            lock (HostEnvironment.Opened)
            {
                foreach (var intent in HostEnvironment.Opened) Console.WriteLine("  opened: " + (intent.Data?.ToString() ?? intent.Action));
                HostEnvironment.Opened.Clear();
            }
        }

        static void Print(View v, int depth)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            var name = Names().TryGetValue(v.Id, out var n) ? n : null;
            var text = v is EditText e ? $"[{e.Text}]" : v is TextView t && !string.IsNullOrEmpty(t.Text) ? $"\"{t.Text}\"" : "";
            var state = (v is CompoundButton c ? (c.Checked ? " on" : " off") : "") + (v is SeekBar s ? $" {s.Progress}/{s.Max}" : "")
                + (v is Spinner sp ? $" item {sp.SelectedItemPosition + 1}" : "") + (v is TimePicker tp ? $" {tp.Hour:00}:{tp.Minute:00}" : "") + (v.Enabled ? "" : " disabled");
            if (name != null || text != "")
                Console.WriteLine($"{new string(' ', depth * 2)}{v.GetType().Name}{(name != null ? " #" + name : "")} {text}{state}");
            if (v is ViewGroup g)
                for (var i = 0; i < g.ChildCount; i++) Print(g.GetChildAt(i), name != null || text != "" ? depth + 1 : depth);
        }
    }
}
