// Stand-in for the PortSIP VoIP SDK (namespace PortSIP: PortSipLib, its events interface and
// enums). It speaks a small part of SIP over UDP on the local port given to initialize: an INVITE
// that arrives raises onInviteIncoming; a BYE or CANCEL of that call raises onInviteClosed;
// answerCall, rejectCall and hangUp answer the caller with 200 OK, the given refusal code, or a
// BYE. There is no media (audio/video) here. Registering checks that the SIP server's host
// resolves and then reports success: there is no SIP server to register with. The licence check
// accepts no key: setLicenseKey answers the SDK's trial code, and in trial mode an answered call
// is closed after two minutes, as the trial SDK allows only short conversations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Android.Content;

namespace PortSIP
{
    public enum TRANSPORT_TYPE { UDP, TCP, TLS }
    public enum PORTSIP_LOG_LEVEL { NONE }
    public enum AUDIOCODEC_TYPE { AUDIOCODEC_PCMA, AUDIOCODEC_PCMU, AUDIOCODEC_OPUS, AUDIOCODEC_G729, AUDIOCODEC_G722 }
    public enum VIDEOCODEC_TYPE { VIDEOCODEC_H264 }

    /// <summary>The SDK's callbacks that this stand-in raises.</summary>
    public interface IPortSIPEvents
    {
        void onRegisterSuccess(string statusText, int statusCode, string sipMessage);
        void onRegisterFailure(string statusText, int statusCode, string sipMessage);
        void onInviteIncoming(long sessionId, string callerDisplayName, string caller, string calleeDisplayName, string callee, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo, string sipMessage);
        void onInviteClosed(long sessionId);
    }

    public class PortSipLib
    {
        private const int TrialLicenseCode = -60087;
        private const int Failure = -1;
        private static readonly TimeSpan TrialCallLimit = TimeSpan.FromMinutes(2);

        private readonly object _lock = new object();
        private readonly Dictionary<long, SipCall> _calls = new Dictionary<long, SipCall>();
        private IPortSIPEvents _events;
        private UdpClient _socket;
        private string _server;
        private int _serverPort;
        private long _lastSessionId;
        private bool _trial;

        public PortSipLib(Context context)
        {
        }

        public void SetPortSIPEventsCallback(IPortSIPEvents events) => _events = events;

        /// <summary>
        /// Always listens on UDP, whatever transport is asked for, and ignores the log, agent,
        /// device and TLS arguments, whereas the SDK uses TCP or TLS when told to.
        /// </summary>
        public int initialize(TRANSPORT_TYPE transport, string localIp, int localPort, PORTSIP_LOG_LEVEL logLevel, string logPath, int maxLines, string agent, int audioDeviceLayer, int videoDeviceLayer, string tlsCertificatesRootPath, string tlsCipherList, bool verifyTlsCertificate)
        {
            try
            {
                _socket = new UdpClient(new IPEndPoint(IPAddress.Parse(localIp), localPort));
            }
            catch (Exception)
            {
                return Failure;
            }
            Task.Run(ReceiveAsync);
            return 0;
        }

        public void unInitialize()
        {
            lock (_lock)
                _calls.Clear();
            _socket?.Dispose();
            _socket = null;
        }

        /// <summary>No key is valid here: the SDK runs as its trial version.</summary>
        public int setLicenseKey(string key)
        {
            _trial = true;
            return TrialLicenseCode;
        }

        public int setUser(string userName, string displayName, string authName, string password, string userDomain, string sipServer, int sipServerPort, string stunServer, int stunServerPort, string outboundServer, int outboundServerPort)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(sipServer) || sipServerPort <= 0)
                return Failure;
            _server = sipServer;
            _serverPort = sipServerPort;
            return 0;
        }

        /// <summary>
        /// refreshInterval and retryTimes are ignored here: the outcome is reported once, with none
        /// of the periodic re-registration the SDK makes.
        /// </summary>
        public int registerServer(int refreshInterval, int retryTimes)
        {
            if (_socket == null || _server == null)
                return Failure;
            var events = _events;
            Task.Run(async () =>
            {
                try
                {
                    await Dns.GetHostAddressesAsync(_server).ConfigureAwait(false);
                }
                catch (SocketException)
                {
                    events?.onRegisterFailure("Server not found", 404, null);
                    return;
                }
                events?.onRegisterSuccess("OK", 200, null);
            });
            return 0;
        }

        public void unRegisterServer()
        {
            // Only forgets the server. No REGISTER with an expiry of zero goes out here, which is
            // how SIP removes a registration.
            _server = null;
        }

        /// <summary>
        /// Each of these ignores its arguments, so none of the codec, audio or video settings that
        /// the SDK would apply to a call takes effect here.
        /// </summary>
        public void addAudioCodec(AUDIOCODEC_TYPE codec) { }
        public void addVideoCodec(VIDEOCODEC_TYPE codec) { }
        public void setVideoBitrate(long sessionId, int bitrateKbps) { }
        public void setVideoFrameRate(long sessionId, int frameRate) { }
        public void setVideoResolution(int width, int height) { }
        public void setAudioSamples(int ptime, int maxPtime) { }
        public void setVideoNackStatus(bool enable) { }
        public void setVideoDeviceId(int deviceId) { }
        public void enable3GppTags(bool enable) { }
        public void enableRport(bool enable) { }
        public void enableAEC(bool enable) { }
        public void setInstanceId(string instanceId) { }
        public void muteSession(long sessionId, bool muteIncomingAudio, bool muteOutgoingAudio, bool muteIncomingVideo, bool muteOutgoingVideo) { }
        public void sendVideo(long sessionId, bool send) { }
        public void setRemoteVideoWindow(long sessionId, Com.Portsip.PortSIPVideoRenderer renderer) { }

        /// <summary>Calls out are not made by this stand-in: the status is a failure.</summary>
        public long call(string callee, bool sendSdp, bool videoCall) => Failure;

        public int answerCall(long sessionId, bool videoCall)
        {
            var call = Find(sessionId);
            if (call == null || call.Answered)
                return Failure;
            call.Answered = true;
            Send(call.Respond(200, "OK"), call.Remote);
            if (_trial)
                Task.Delay(TrialCallLimit).ContinueWith(_ =>
                {
                    if (hangUp(sessionId) == 0)
                        _events?.onInviteClosed(sessionId);
                });
            return 0;
        }

        public int rejectCall(long sessionId, int code)
        {
            var call = Remove(sessionId);
            if (call == null)
                return Failure;
            Send(call.Respond(code, "Busy Here"), call.Remote);
            return 0;
        }

        public int hangUp(long sessionId)
        {
            var call = Remove(sessionId);
            if (call == null)
                return Failure;
            Send(call.Answered ? call.Bye(((IPEndPoint)_socket.Client.LocalEndPoint).Port) : call.Respond(603, "Decline"), call.Remote);
            return 0;
        }

        private SipCall Find(long sessionId)
        {
            lock (_lock)
                return _calls.TryGetValue(sessionId, out var call) ? call : null;
        }

        private SipCall Remove(long sessionId)
        {
            lock (_lock)
                return _calls.Remove(sessionId, out var call) ? call : null;
        }

        private void Send(string message, IPEndPoint remote)
        {
            var bytes = Encoding.UTF8.GetBytes(message);
            _socket?.Send(bytes, bytes.Length, remote);
        }

        private async Task ReceiveAsync()
        {
            var socket = _socket;
            while (true)
            {
                UdpReceiveResult datagram;
                try
                {
                    datagram = await socket.ReceiveAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return; // closed by unInitialize
                }
                var text = Encoding.UTF8.GetString(datagram.Buffer);
                var request = SipCall.Parse(text, datagram.RemoteEndPoint);
                if (request == null)
                    continue; // a response, or not SIP
                if (request.Method == "INVITE")
                    Incoming(request, text);
                else if (request.Method == "BYE" || request.Method == "CANCEL")
                {
                    Send(request.Respond(200, "OK"), request.Remote);
                    SipCall call;
                    lock (_lock)
                        call = _calls.Values.FirstOrDefault(c => c.CallId == request.CallId);
                    if (call != null && Remove(call.SessionId) != null)
                        _events?.onInviteClosed(call.SessionId);
                }
            }
        }

        private void Incoming(SipCall call, string message)
        {
            lock (_lock)
            {
                if (_calls.Values.Any(c => c.CallId == call.CallId))
                    return; // a resent INVITE
                call.SessionId = ++_lastSessionId;
                _calls[call.SessionId] = call;
            }
            Send(call.Respond(180, "Ringing"), call.Remote);
            var video = message.Contains("m=video");
            // The codec names are fixed here: PCMA for audio, plus H264 when the offer has a video
            // line, whatever the caller offered. The SDK reports the codecs it actually negotiates
            // for the call.
            _events?.onInviteIncoming(call.SessionId, call.FromDisplayName, call.FromUri, call.ToDisplayName, call.ToUri, "PCMA", video ? "H264" : "", true, video, message);
        }
    }

    /// <summary>A call as its SIP request (INVITE, BYE, CANCEL) names it.</summary>
    internal sealed class SipCall
    {
        private readonly Dictionary<string, string> _headers;
        private readonly string _tag = Guid.NewGuid().ToString("N").Substring(0, 10);

        private SipCall(string method, Dictionary<string, string> headers, IPEndPoint remote)
        {
            Method = method;
            _headers = headers;
            Remote = remote;
        }

        internal string Method { get; }
        internal IPEndPoint Remote { get; }
        internal long SessionId { get; set; }
        internal bool Answered { get; set; }
        internal string CallId => Header("Call-ID");
        internal string FromDisplayName => DisplayName(Header("From"));
        internal string FromUri => Uri(Header("From"));
        internal string ToDisplayName => DisplayName(Header("To"));
        internal string ToUri => Uri(Header("To"));

        internal static SipCall Parse(string text, IPEndPoint remote)
        {
            var lines = text.Split("\r\n");
            var start = lines[0].Split(' ');
            if (start.Length != 3 || start[2] != "SIP/2.0")
                return null;
            var compact = new Dictionary<string, string> { ["f"] = "From", ["t"] = "To", ["i"] = "Call-ID", ["v"] = "Via" };
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in lines.Skip(1).TakeWhile(l => l.Length > 0))
            {
                var colon = line.IndexOf(':');
                if (colon <= 0)
                    continue;
                var name = line.Substring(0, colon).Trim();
                name = compact.TryGetValue(name.ToLowerInvariant(), out var full) ? full : name;
                headers.TryAdd(name, line.Substring(colon + 1).Trim());
            }
            return new SipCall(start[0], headers, remote);
        }

        internal string Respond(int code, string reason)
        {
            var to = Header("To");
            if (!to.Contains(";tag="))
                to += ";tag=" + _tag;
            return $"SIP/2.0 {code} {reason}\r\nVia: {Header("Via")}\r\nFrom: {Header("From")}\r\nTo: {to}\r\nCall-ID: {CallId}\r\nCSeq: {Header("CSeq")}\r\nContent-Length: 0\r\n\r\n";
        }

        internal string Bye(int localPort) =>
            $"BYE {FromUri} SIP/2.0\r\nVia: SIP/2.0/UDP {Dns.GetHostName()}:{localPort};branch=z9hG4bK{_tag}\r\n" +
            $"From: {Header("To")};tag={_tag}\r\nTo: {Header("From")}\r\nCall-ID: {CallId}\r\nCSeq: 1 BYE\r\nContent-Length: 0\r\n\r\n";

        private string Header(string name) => _headers.TryGetValue(name, out var value) ? value : "";

        private static string DisplayName(string address)
        {
            var open = address.IndexOf('<');
            return open > 0 ? address.Substring(0, open).Trim().Trim('"') : "";
        }

        private static string Uri(string address)
        {
            var open = address.IndexOf('<');
            var close = address.IndexOf('>');
            return open >= 0 && close > open ? address.Substring(open + 1, close - open - 1) : address.Split(';')[0].Trim();
        }
    }
}

namespace Com.Portsip
{
    /// <summary>The view showing a call's remote video; there is no video here.</summary>
    [Android.Runtime.Register("com/portsip/PortSIPVideoRenderer")]
    public class PortSIPVideoRenderer : Android.Views.View
    {
        public PortSIPVideoRenderer(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public enum ScalingType { ScaleAspectFit }

        public void SetScalingType(ScalingType scalingType) { }

        public void Release() { }
    }
}
