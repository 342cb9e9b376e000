using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Runtime;
using Android.Widget;
using Xunit;
using static EvneRex.Tests.AppHost;

namespace EvneRex.Tests
{
    // The host starts the login screen: its layout comes from Resources/layout through the
    // Resource class that aapt makes, and LoginActivity binds every [Bind] property to a view there.
    public class LoginScreenTests
    {
        [Fact]
        public void LoginActivityBindsEveryViewOfItsLayout()
        {
            StartApp("login");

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
