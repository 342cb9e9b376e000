// The start: does the Android host's part and no more. It creates the Application and calls its
// OnCreate, starts the launcher activity (MainActivity) on the Android stand-in, runs the
// main-thread queue, and reads typed lines that act as on the touch screen:
//   screen                  print the current activity's (or open dialog's) views
//   tap ID [N]              tap the view with that id name (the N-th where a list repeats it)
//   hold ID [N]             long-tap it
//   type ID [N] TEXT        type TEXT into a field
//   check ID [N] on|off     set a switch or check box
//   menu ID                 choose a drawer or menu item by its id name
//   dialog BUTTON|ITEM      answer the open dialog: ok, cancel, neutral, or an item's number
//   back                    the back key
//   wait [SECONDS]          let the app work (network replies, timers)
//   quit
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
                var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                try { Do(words); }
                catch (Exception ex) { Console.WriteLine("! " + ex.Message); if (Environment.GetEnvironmentVariable("EVNEREX_TRACE") != null) Console.WriteLine(ex); }
            }
        }

        static void Do(string[] w)
        {
            switch (w[0])
            {
                case "screen": Print(); return;
                case "back": HostEnvironment.Back(); break;
                case "wait": Settle(w.Length > 1 ? double.Parse(w[1]) : 2); Print(); return;
                case "dialog": AnswerDialog(w[1]); break;
                case "tap": On(w, v => v.PerformClick()); break;
                case "hold": On(w, v => v.PerformLongClick()); break;
                case "check": On(w, v => ((CompoundButton)v).Checked = Last(w) == "on"); break;
                case "type": On(w, v => ((EditText)v).Text = Last(w)); break;
                case "menu": Views(Root()).OfType<NavigationView>().First(n => n.Menu.FindItem(IdOf(w[1])) != null).PerformItemSelected(IdOf(w[1])); break;
                default: Console.WriteLine("? screen | tap ID [N] | hold ID [N] | type ID [N] TEXT | check ID [N] on|off | menu ID | dialog ok|cancel|neutral|N | back | wait [S] | quit"); return;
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

        static string Last(string[] w) => w.Length > 2 ? w[2].Split(' ', 2).Last() : "";

        static void On(string[] w, Action<View> act)
        {
            var index = 0;
            if (w.Length > 2 && int.TryParse(w[2].Split(' ')[0], out var n)) index = n - 1;
            var matches = Views(Root()).Where(v => v.Id == IdOf(w[1]) && v.IsShown).ToList();
            if (index >= matches.Count) throw new InvalidOperationException($"no view {w[1]} {index + 1} on the screen");
            act(matches[index]);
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
        }

        static void Print(View v, int depth)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            var name = Names().TryGetValue(v.Id, out var n) ? n : null;
            var text = v is EditText e ? $"[{e.Text}]" : v is TextView t && !string.IsNullOrEmpty(t.Text) ? $"\"{t.Text}\"" : "";
            var state = (v is CompoundButton c ? (c.Checked ? " on" : " off") : "") + (v.Enabled ? "" : " disabled");
            if (name != null || text != "")
                Console.WriteLine($"{new string(' ', depth * 2)}{v.GetType().Name}{(name != null ? " #" + name : "")} {text}{state}");
            if (v is ViewGroup g)
                for (var i = 0; i < g.ChildCount; i++) Print(g.GetChildAt(i), name != null || text != "" ? depth + 1 : depth);
        }
    }
}
