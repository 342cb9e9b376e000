using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Runtime;
using Android.Widget;
using Xunit;

namespace EvneRex.Tests
{
    // The host starts the login screen: its layout comes from Resources/layout through the
    // Resource class that aapt makes, and LoginActivity binds every [Bind] property to a view there.
    public class LoginScreenTests
    {
        [Fact]
        public void LoginActivityBindsEveryViewOfItsLayout()
        {
            HostEnvironment.Reset();
            HostEnvironment.DataDirectory = Path.Combine(Path.GetTempPath(), "evnerex-login-" + Guid.NewGuid());
            HostEnvironment.StartApplication(new EvneRexlication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));

            var login = HostEnvironment.StartActivity(typeof(LoginActivity));
            HostEnvironment.RunPending();

            var bound = typeof(LoginActivity).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(p => p.GetCustomAttributes(true).Any(a => a.GetType().Name == "BindAttribute")).ToList();
            Assert.NotEmpty(bound);
            Assert.All(bound, p => Assert.NotNull(p.GetValue(login)));
            Assert.Equal("panel-server.example", login.FindViewById<AutoCompleteTextView>(Resource.Id.hostnameEditText).Text);
        }
    }
}
