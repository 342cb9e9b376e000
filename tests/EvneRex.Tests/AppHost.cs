using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using StandIn.Server;
using Veltelio;
using Xunit;

namespace EvneRex.Tests
{
    // What the tests do as the Android host: start the app with a data folder of its own, log in
    // through the login screen, open the main screen for a kept login, and walk a screen's views.
    static class AppHost
    {
        public static void StartApp(string name)
        {
            HostEnvironment.Reset();
            HostEnvironment.DataDirectory = Path.Combine(Path.GetTempPath(), "evnerex-" + name + "-" + Guid.NewGuid());
            HostEnvironment.StartApplication(new EvneRexlication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
        }

        /// <summary>Ends the app's run as Android ends its process: the activities, the SIP manager and the controller link.</summary>
        public static void StopApp()
        {
            HostEnvironment.Reset();
            EvneRex.PortSip.SipManager.Instance?.Destroy();
            AppData.Global.Client?.Unsubscribe();
            AppData.Global.Client = null;
        }

        public static IEnumerable<View> Tree(View view) =>
            new[] { view }.Concat(view is ViewGroup group ? Enumerable.Range(0, group.ChildCount).SelectMany(i => Tree(group.GetChildAt(i))) : new View[0]);

        /// <summary>As MainActivity does for a kept login: the token and project, then the main screen with its zone grid.</summary>
        public static AutomationActivity OpenMainScreen(Token token, Project project)
        {
            ProjectData.Global.Token = token;
            ProjectData.Global.Project = project;
            HostEnvironment.StartActivity(typeof(AutomationActivity));
            Assert.True(HostEnvironment.RunUntil(() => (HostEnvironment.CurrentActivity as AutomationActivity)?.FindViewById<GridLayout>(Resource.Id.zone_grid)?.ChildCount > 0, 20000),
                HostEnvironment.CurrentActivity + ": " + string.Join("; ", HostEnvironment.Dialogs.OfType<AlertDialog>().Select(d => d.Message)));
            return (AutomationActivity)HostEnvironment.CurrentActivity;
        }

        /// <summary>Logs in as a person does, with the stand-in's certificate as the app's bundled authorities.</summary>
        public static void LogIn()
        {
            var assets = Path.Combine(HostEnvironment.ResourceDirectory, "..", "Assets");
            Directory.CreateDirectory(assets);
            _ = StandInServer.Host; // started, so its certificate exists
            foreach (var name in new[] { "century.crt", "veltelio_ca.crt", "unity_ca.crt" })
                File.Copy(Environment.GetEnvironmentVariable("SSL_CERT_FILE"), Path.Combine(assets, name), true);
            var login = HostEnvironment.StartActivity(typeof(LoginActivity));
            login.FindViewById<AutoCompleteTextView>(Resource.Id.hostnameEditText).Text = StandInServer.Host;
            login.FindViewById<EditText>(Resource.Id.usernameEditText).Text = StandInServer.Username;
            login.FindViewById<EditText>(Resource.Id.passwordEditText).Text = StandInServer.Password;
            login.FindViewById(Resource.Id.btnLogin).PerformClick();
        }
    }
}
