/*
 * Each test starts the app with its own profile, logs in and waits for SIP registration. It then
 * plays the door station from a UDP socket that sends hand-built SIP requests to the panel's fixed
 * local port. One test answers on the ringing view and reads the responses back on the same
 * socket; the other cancels and waits for the main screen to return.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Android.App;
using Android.Runtime;
using Android.Widget;
using EvneRex.Activities;
using EvneRex.PortSip;
using EvneRex.Views;
using StandIn.Server;
using Xunit;
using static EvneRex.Tests.AppHost;

namespace EvneRex.Tests
{
    // The door call on the stand-ins: after a login the main screen registers the panel's SIP
    // device from the web service; a door station's INVITE opens the call screen, answering
    // there answers the door station, and the door's CANCEL closes it.
    [Collection("controller link")]
    public sealed class DoorCallTests : IDisposable
    {
        private const int SipLocalPort = 10004; // the port SipManager listens on

        public DoorCallTests()
        {
            StartApp("door-call");
            ApplicationPreferences.SaveIntroduction();
        }

        [Fact]
        public void DoorStationCallOpensTheCallScreenAndAnswerReachesTheDoor()
        {
            LogIn();
            // Registration may take up to 20 seconds; Send reads SipManager.Instance.SipDevice, so
            // it is only called after this succeeds.
            Assert.True(HostEnvironment.RunUntil(() => SipManager.Instance?.RegistrationState == SipRegistrationState.Connected, 20000));

            using var door = new UdpClient(0);
            // Receive below throws after ten seconds instead of hanging if no response comes.
            door.Client.ReceiveTimeout = 10000;
            // A fresh id per call serves as Call-ID, caller user and branch suffix, so a later
            // CANCEL names the same call as its INVITE.
            var doorId = Guid.NewGuid().ToString("N");
            Send(door, "INVITE", doorId);

            Assert.True(HostEnvironment.RunUntil(() => HostEnvironment.CurrentActivity is CallActivity, 10000));
            var ringing = HostEnvironment.CurrentActivity.FindViewById<RingingView>(Resource.Id.ringingView);
            Assert.Equal("Front door", CallActivity.CallerName);

            ringing.AnswerButton.PerformClick();
            HostEnvironment.RunPending();

            var remote = new IPEndPoint(IPAddress.Any, 0);
            // The 180 arrives first, then the 200 sent on answering; both reach this socket
            // because the Via header names its port.
            Assert.StartsWith("SIP/2.0 180", Encoding.UTF8.GetString(door.Receive(ref remote)));
            Assert.StartsWith("SIP/2.0 200", Encoding.UTF8.GetString(door.Receive(ref remote)));
        }

        [Fact]
        public void DoorHangingUpClosesTheCallScreen()
        {
            LogIn();
            Assert.True(HostEnvironment.RunUntil(() => SipManager.Instance?.RegistrationState == SipRegistrationState.Connected, 20000));
            using var door = new UdpClient(0);
            var doorId = Guid.NewGuid().ToString("N");
            Send(door, "INVITE", doorId);
            Assert.True(HostEnvironment.RunUntil(() => HostEnvironment.CurrentActivity is CallActivity, 10000));

            Send(door, "CANCEL", doorId);

            // AutomationActivity being current again shows the call screen has closed.
            Assert.True(HostEnvironment.RunUntil(() => HostEnvironment.CurrentActivity is AutomationActivity, 10000));
        }

        /// <summary>The door station's request (INVITE, CANCEL) of its call doorId to the panel's SIP device.</summary>
        private static void Send(UdpClient door, string method, string doorId)
        {
            var device = SipManager.Instance.SipDevice;
            // Via carries the door socket's own port so replies come back to it, and From carries
            // the display name checked as CallerName.
            var request = $"{method} sip:{device.DeviceName}@localhost SIP/2.0\r\nVia: SIP/2.0/UDP localhost:{((IPEndPoint)door.Client.LocalEndPoint).Port};branch=z9hG4bK{doorId}\r\n" +
                $"From: \"Front door\" <sip:{doorId}@{device.SipServerHost}:{device.SipServerPort}>;tag=1\r\nTo: <sip:{device.DeviceName}@{device.SipServerHost}>\r\n" +
                $"Call-ID: {doorId}\r\nCSeq: 1 {method}\r\nContent-Length: 0\r\n\r\n";
            // Sent to localhost on the port SipManager listens on, with the byte count of the
            // UTF-8 text.
            door.Send(Encoding.UTF8.GetBytes(request), Encoding.UTF8.GetByteCount(request), "localhost", SipLocalPort);
        }

        public void Dispose()
        {
            StopApp();
        }
    }
}
