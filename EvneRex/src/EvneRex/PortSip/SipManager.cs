/*
 * Wraps the PortSIP library as one shared SIP endpoint. Initialize creates the single Instance,
 * Register configures the library and starts server registration, and library callbacks then drive
 * RegistrationState and the call events. Call sessions live in CallManager: this code looks them
 * up by session id, fills them for new outgoing and accepted incoming calls, and resets them on
 * reject or hang-up. A static semaphore serializes Initialize, Destroy, Register and the public
 * Unregister, while the private Unregister and the callbacks take no lock, so Register can report
 * failures through onRegisterFailure while holding it. Destroy detaches the callback and drops the
 * library, so later Register calls return early.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Com.Portsip;
using PortSIP;
using Veltelio;
using Veltelio.UnityWebService.Client;
using Debug = Android.Util.Log;

namespace EvneRex.PortSip
{
	public class SipManager : Java.Lang.Object, IPortSIPEvents
	{
		#region Fields
		/// <summary>
		/// Static, so one lock is shared by every instance; SemaphoreSlim is not reentrant, which
		/// is why code already holding it calls the private Unregister rather than the public one.
		/// </summary>
		static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Passed to initialize as the user agent string.
		/// </summary>
		const string SipAgent = "PortSIP SDK for Android (Veltelio Smarthus)";
		/// <summary>
		/// Both constants are passed to registerServer; the retry count is also passed to
		/// setVideoFrameRate.
		/// </summary>
		const int RegistrationRefreshInterval = 90;
		const int RegistrationRefreshRetryTimes = 10;

		/// <summary>
		/// Null after Destroy; Register and Destroy check it before doing anything.
		/// </summary>
		PortSipLib _portSipLib;
		/// <summary>
		/// Server host resolved through NetworkHelper during Register and cleared when the library
		/// is torn down; onInviteIncoming accepts a caller whose host matches either this value or
		/// the configured host name.
		/// </summary>
		string _sipServerAddress;
		#endregion

		#region Properties
		/// <summary>
		/// Tells Unregister whether the library is initialized and must be shut down; it is not the
		/// same as being Connected.
		/// </summary>
		bool IsRegistered { get; set; }
		public static SipManager Instance { get; private set; }
		/// <summary>
		/// Changes only through ChangeRegistrationState, so each real change raises
		/// RegistrationStateChanged once.
		/// </summary>
		public SipRegistrationState RegistrationState { get; private set; }
		public SipDevice SipDevice { get; private set; }
		public bool ReconnectIsEnabled { get; set; } = true;
		public bool HasIncomingCall { get; set; }
		#endregion

		#region Events
		/// <summary>
		/// Carries the status code of the change, not the new state; handlers read
		/// RegistrationState for that.
		/// </summary>
		public event EventHandler<int> RegistrationStateChanged;
		/// <summary>
		/// Carries the display name of an accepted incoming caller.
		/// </summary>
		public event EventHandler<string> InviteIncoming;
		public event EventHandler InviteClosed;
		public event EventHandler<long> InviteAnswered;
		#endregion
		
		#region Constructors
		/// <summary>
		/// Private, so instances come only from Initialize; the manager registers itself with the
		/// new library to receive the PortSIP callbacks.
		/// </summary>
		SipManager()
		{
			if (_portSipLib == null)
				_portSipLib = new PortSipLib(Application.Context);
			
			_portSipLib.SetPortSIPEventsCallback(this);
		}
		#endregion
		
		#region Methods (private)
		/// <summary>
		/// Only for internal use
		/// </summary>
		/// <param name="statusCode"></param>
		void Unregister(int statusCode)
		{
			// Takes no lock, so its callers either hold the semaphore or run as callbacks. The
			// library is shut down only after a successful initialize, but the state always ends
			// as Disconnected, and RegistrationStateChanged carries statusCode only if the state
			// was something else.
			Logger.Debug($"{nameof(SipManager)} {nameof(Unregister)}: statusCode = {statusCode}, {nameof(IsRegistered)} = {IsRegistered}, {nameof(RegistrationState)} = {RegistrationState}", Veltelio.DebugOptions.Sip);

			if (IsRegistered)
			{
				_portSipLib.unRegisterServer();
				_portSipLib.unInitialize();
				
				CallManager.Instance.regist = false;

				IsRegistered = false;
				SipDevice = null;
				_sipServerAddress = null;
				
				LogGui("DISCONNECTED", "OK", null);
			}
			
			ChangeRegistrationState(SipRegistrationState.Disconnected, statusCode);
		}

		void ChangeRegistrationState(SipRegistrationState registrationState, int statusCode = 0)
		{
			// Raises nothing when the state is unchanged, so repeated Unregister calls on a
			// disconnected manager stay silent.
			if (RegistrationState != registrationState)
			{
				RegistrationState = registrationState;
				this.RegistrationStateChanged?.Invoke(this, statusCode);
			}
		}
		
		void CloseCall(long sessionId, string reason = null)
		{
			// A real id with no matching session means the call is already gone, so nothing is
			// rejected; -1 skips this test and lets RejectCall fall back to the incoming or
			// current session.
			if (sessionId > -1 && CallManager.Instance.FindSessionBySessionID(sessionId) == null)
				return;

			// InviteClosed is raised only when RejectCall found a session and returned its id.
			if (this.RejectCall(sessionId, reason) > -1)
				this.InviteClosed?.Invoke(this, EventArgs.Empty);
		}
		#endregion
		
		#region Methods (package protected, static)
		/// <summary>
		/// Builds a log string for a device with its secret masked; a null device gives null.
		/// </summary>
		static internal string SipDeviceToString(SipDevice s)
		{
			if (s == null)
				return null;

			return $"[{nameof(s.DeviceName)} = {s.DeviceName}, {nameof(s.DeviceSecret)} = {SipDeviceSecretToString(s.DeviceSecret)}, {nameof(s.SipServerHost)} = {s.SipServerHost}, {nameof(s.SipServerPort)} = {s.SipServerPort}]";
		}
		
		static internal string SipDeviceSecretToString(string s)
		{
			var secret = s;
			// Keeps the first five characters and stars the rest: "abcdefgh" has length 8, so 3
			// characters are replaced and "abcde***" comes back; null, blank or strings of up to
			// six characters are returned unchanged.
			if (!string.IsNullOrWhiteSpace(secret) && secret.Length > 6)
			{
				var length = secret.Length - 5;
				secret = secret.Remove(5, length).Insert(5, new string('*', length));
			}

			return secret;
		}
		#endregion
		
		#region Methods (public)
		/// <summary>
		/// Disables reconnect, clears the shared Instance if it is this object, tears down any
		/// registration and detaches the callback before dropping the library.
		/// </summary>
		public void Destroy()
		{
			Logger.Debug($"{nameof(SipManager)} {nameof(Destroy)}: this = {this}, {nameof(Instance)} = {Instance}", Veltelio.DebugOptions.Sip);
			
			if (_portSipLib == null)
				return;

			_semaphore.Wait();
			try
			{
				// Re-checked under the lock because another Destroy may have finished while this
				// one waited.
				if (_portSipLib == null)
					return;

				ReconnectIsEnabled = false;

				if (Instance == this)
					Instance = null;

				Unregister(0);

				// Detached before the reference is dropped, so the library stops calling back into
				// this object.
				_portSipLib.SetPortSIPEventsCallback(null);
				_portSipLib = null;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		public static void Initialize()
		{
			Logger.Debug($"{nameof(SipManager)} {nameof(Initialize)}: {nameof(Instance)} = {Instance}", Veltelio.DebugOptions.Sip);

			// Double-checked: the unlocked test avoids the wait once Instance exists, and the
			// locked test stops two threads from both creating a manager.
			if (Instance != null)
				return;

			_semaphore.Wait();
			try
			{
				if (Instance != null)
					return;
				
				Instance ??= new SipManager();
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Locked entry point for callers outside the class; it reports status 0.
		/// </summary>
		public void Unregister()
		{
			_semaphore.Wait();
			try
			{
				Unregister(0);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Returns at once unless the state is Disconnected, a device is given and the library is
		/// alive, checked both before and after taking the lock. Success here only starts
		/// registration; the result arrives later through onRegisterSuccess or onRegisterFailure.
		/// </summary>
		public void Register(SipDevice sipDevice)
		{
			Logger.Debug($"{nameof(SipManager)} {nameof(Register)}: {nameof(IsRegistered)} = {IsRegistered}, {nameof(RegistrationState)} = {RegistrationState}, _sipDevice = {SipDeviceToString(sipDevice)}", Veltelio.DebugOptions.Sip);

			if (RegistrationState != SipRegistrationState.Disconnected || sipDevice == null || _portSipLib == null)
				return;

			_semaphore.Wait();
			try
			{
				if (RegistrationState != SipRegistrationState.Disconnected || sipDevice == null || _portSipLib == null)
					return;

				// Shuts down any library still initialized; if none is, this only confirms
				// Disconnected without raising an event.
				Unregister(0);

				LogGui("CONNECTING", null, null);
				// Raises RegistrationStateChanged with status 0 before any configuration step.
				ChangeRegistrationState(SipRegistrationState.Connecting);

				SipDevice = sipDevice;
				// Stored before validation; a failure before initialize succeeds leaves the device
				// in place, because Unregister clears it only when IsRegistered is true.
				_sipServerAddress = NetworkHelper.GetIPAddress(sipDevice.SipServerHost);
				
				var localPort = 10004;
				var initializeStatusCode = -1;

				// Each failure path calls the onRegisterFailure callback directly, which runs the
				// private Unregister under this lock and ends in Disconnected with the given code;
				// here that code is -1.
				if (string.IsNullOrEmpty(SipDevice.DeviceName) || string.IsNullOrEmpty(SipDevice.DeviceSecret) || string.IsNullOrEmpty(SipDevice.SipServerHost) || string.IsNullOrEmpty(SipDevice.SipServerPort))
				{
					onRegisterFailure("Invalid user info", initializeStatusCode, null);
					return;
				}

				// Falls back to UDP for any Transport value not listed.
				var transportType = TRANSPORT_TYPE.UDP;
				switch (SipDevice.Transport)
				{
					case SipTransport.Udp:
						transportType = TRANSPORT_TYPE.UDP;
						break;
					case SipTransport.Tcp:
						transportType = TRANSPORT_TYPE.TCP;
						break;
					case SipTransport.Tls:
						transportType = TRANSPORT_TYPE.TLS;
						break;
				}

				var filesDir = Application.Context.GetExternalFilesDir(null).AbsolutePath;
				// Binds on all local interfaces at port 10004 with library logging off and the
				// app's external files directory as its folder; 0 means success.
				initializeStatusCode = _portSipLib.initialize(transportType, "0.0.0.0", localPort, PORTSIP_LOG_LEVEL.NONE, filesDir, 8, SipAgent, 0, 1, "", "", false);
				if (initializeStatusCode != 0)
				{
					onRegisterFailure("initialize failed", initializeStatusCode, null);
					return;
				}

				// Set once initialize succeeded, so a failing later step still shuts the library
				// down; Connected itself comes later from onRegisterSuccess.
				IsRegistered = true;

				// -60087 lets registration go on after a trial note in the log, while -60086 and
				// any other non-zero code abort.
				initializeStatusCode = _portSipLib.setLicenseKey("<PORTSIP_LICENSE_KEY>");
				if (initializeStatusCode == -60087)
				{
					Logger.Debug("SipManager Register: This trial version SDK just allows short conversation, you can't heairng anyting after 2-3 minutes.", Veltelio.DebugOptions.Sip);
				}
				else if (initializeStatusCode == -60086)
				{
					onRegisterFailure("setLicenseKey failed: Wrong License Key", initializeStatusCode, null);
					return;
				}
				else if (initializeStatusCode != 0)
				{
					onRegisterFailure("setLicenseKey failed", initializeStatusCode, null);
					return;
				}

				_portSipLib.addAudioCodec(AUDIOCODEC_TYPE.AUDIOCODEC_PCMA);
				_portSipLib.addAudioCodec(AUDIOCODEC_TYPE.AUDIOCODEC_PCMU);
				_portSipLib.addAudioCodec(AUDIOCODEC_TYPE.AUDIOCODEC_OPUS);
				_portSipLib.addAudioCodec(AUDIOCODEC_TYPE.AUDIOCODEC_G729);
				_portSipLib.addAudioCodec(AUDIOCODEC_TYPE.AUDIOCODEC_G722);

				_portSipLib.addVideoCodec(VIDEOCODEC_TYPE.VIDEOCODEC_H264);
				_portSipLib.setVideoBitrate(-1, 300);
				_portSipLib.setVideoFrameRate(-1, RegistrationRefreshRetryTimes);
				_portSipLib.setVideoResolution(352, 288);
				
				_portSipLib.setAudioSamples(20, 60);
				_portSipLib.setVideoNackStatus(true);
				_portSipLib.setVideoDeviceId(1);
				_portSipLib.enable3GppTags(false);
				_portSipLib.enableRport(true);
				_portSipLib.enableAEC(true);
				
				int.TryParse(SipDevice.SipServerPort, out var sipServerPort);
				initializeStatusCode = _portSipLib.setUser(SipDevice.DeviceName, SipDevice.DeviceName, string.Empty, SipDevice.DeviceSecret, string.Empty, SipDevice.SipServerHost, sipServerPort, string.Empty, 0, string.Empty, 0);
				if (initializeStatusCode != 0)
				{
					onRegisterFailure("setUser failed", initializeStatusCode, null);
					return;
				}

				_portSipLib.setInstanceId(Veltelio.DeviceInfo.Id);
				
				// A 0 here only means the request was sent; the state stays Connecting until a
				// registration callback arrives.
				initializeStatusCode = _portSipLib.registerServer(RegistrationRefreshInterval, RegistrationRefreshRetryTimes);
				if (initializeStatusCode != 0)
				{
					onRegisterFailure("registerServer failed", initializeStatusCode, null);
					return;
				}
			}
			finally
			{
				// Released on every return path, including the early failure returns.
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Only an INCOMING session is answered through the library, with video if the session
		/// carries it; any other known session is just marked CONNECTED. An unknown id logs an
		/// error and changes nothing.
		/// </summary>
		public void AnswerCall(long sessionId)
		{
			Session session = CallManager.Instance.FindSessionBySessionID(sessionId);
			Logger.Debug($"{nameof(SipManager)} {nameof(AnswerCall)}: {nameof(sessionId)} = {sessionId}, session = {Session.ToString(session)}", Veltelio.DebugOptions.Sip);
			if (session != null)
			{
				if (session.State == CALL_STATE_FLAG.INCOMING)
				{
					session.State = CALL_STATE_FLAG.CONNECTED;
					var status = _portSipLib.answerCall(session.SessionID, session.HasVideo);
					if (status != 0) //answer call failed
					{
						LogGui("ANSWERED", "Error", $"{nameof(sessionId)} = {sessionId}, status = {status}, session = {Session.ToString(session)}");
						return;
					}
				}
				else
					session.State = CALL_STATE_FLAG.CONNECTED;

				LogGui("ANSWERED", "OK", $"{nameof(sessionId)} = {sessionId}, session = {Session.ToString(session)}");
			}
			else
			{
				LogGui("ANSWERED", "Error", $"{nameof(sessionId)} = {sessionId}, session = {Session.ToString(session)}");
			}
		}
		

		/// <summary>
		/// Does nothing when the id matches no session.
		/// </summary>
		public void Mute(long sessionId, bool muteIncomingAudio, bool muteOutgoingAudio, bool muteIncomingVideo, bool muteOutgoingVideo)
		{
			Session session = CallManager.Instance.FindSessionBySessionID(sessionId);
			Logger.Debug($"{nameof(SipManager)} {nameof(Mute)}: {nameof(sessionId)} = {sessionId}, {nameof(muteIncomingAudio)} = {muteIncomingAudio}, {nameof(muteOutgoingAudio)} = {muteOutgoingAudio}, {nameof(muteIncomingVideo)} = {muteIncomingVideo}, {nameof(muteOutgoingVideo)} = {muteOutgoingVideo}, session = {Session.ToString(session)}", Veltelio.DebugOptions.Sip);

			if (session != null)
				_portSipLib.muteSession(session.SessionID, muteIncomingAudio, muteOutgoingAudio, muteIncomingVideo, muteOutgoingVideo);
		}

		/// <summary>
		/// Chooses the session by id, else the pending incoming call, else the current session, so
		/// -1 still ends whatever call is active. Incoming calls are rejected with SIP 486 Busy
		/// Here, others are hung up, and the session is reset. HasIncomingCall and
		/// ReconnectIsEnabled are set even when no session was found. Returns the handled session
		/// id, or -1.
		/// </summary>
		public long RejectCall(long sessionId, string reason = null)
		{
			Session session = CallManager.Instance.FindSessionBySessionID(sessionId);

			// Default use incoming call
			if (session == null)
				session = CallManager.Instance.FindIncomingCall();

			// Default use current session
			if (session == null)
				session = CallManager.Instance.GetCurrentSession();

			if (string.IsNullOrEmpty(reason))
				reason = "User action";
			
			Logger.Debug($"{nameof(SipManager)} {nameof(RejectCall)}: {nameof(sessionId)} = {sessionId}, {nameof(reason)} = {reason}, session = {Session.ToString(session)}", Veltelio.DebugOptions.Sip);

			var result = -1L;
			if (session != null && session.SessionID > -1)
			{
				result = session.SessionID;

				if (session.State == CALL_STATE_FLAG.INCOMING)
				{
					_portSipLib.rejectCall(session.SessionID, 486);
					LogGui("REJECTED", "OK", $"{nameof(sessionId)} = {sessionId}, {nameof(reason)} = {reason}, session = {Session.ToString(session)}");
				}
				else
				{
					_portSipLib.hangUp(session.SessionID);
					LogGui("HANGUP", "OK", $"{nameof(sessionId)} = {sessionId}, session = {Session.ToString(session)}");
				}

				session.Reset();
			}

			HasIncomingCall = false;
			ReconnectIsEnabled = true;
			
			return result;
		}

		/// <summary>
		/// The library returns a positive session id on success and an error status otherwise,
		/// which is returned unchanged. On success an idle CallManager session is filled in the
		/// TRYING state, which onInviteFailure uses to recognise outgoing calls.
		/// </summary>
		public long Call(string callee, bool videoCall)
		{
			var sessionId = _portSipLib.call(callee, true, videoCall);
			if (sessionId > 0)
			{
				var session = CallManager.Instance.FindIdleSession();
				session.SessionID = sessionId;
				session.State = CALL_STATE_FLAG.TRYING;
				session.Remote = callee;
				session.DisplayName = callee;

				LogGui("INITIATE", "OK", $"{nameof(callee)} = {callee}, session = {Session.ToString(session)}");
			}
			else
				LogGui("INITIATE", "Error", $"{nameof(callee)} = {callee}, status = {sessionId}");

			return sessionId;
		}

		/// <summary>
		/// Hands the renderer to CallManager, then turns on sending video for the session.
		/// </summary>
		public void SetRemoteVideoWindow(long sessionId, PortSIPVideoRenderer remoteVideoRenderer)
		{
			CallManager.Instance.setRemoteVideoWindow(_portSipLib, sessionId, remoteVideoRenderer);
			_portSipLib.sendVideo(sessionId, true); // Open video
		}

		/// <summary>
		/// Runs on the thread pool without being awaited, so callers never wait for the remote
		/// write. Extra info gets a ", " prefix: ("ANSWERED", "OK", "sessionId = 5") gives "log_gui
		/// sip ANSWERED OK, sessionId = 5".
		/// </summary>
		public static void LogGui(string operation, string status, string debugInfo)
		{
			Task.Run(() =>
			{
				if (!string.IsNullOrWhiteSpace(debugInfo))
					debugInfo = $", {debugInfo}";
				var str = $"log_gui sip {operation} {status}{debugInfo}";
				Logger.Debug(str, Veltelio.DebugOptions.Sip);
				AppData.Global?.Client?.WriteMessageTSAsync(str).ConfigureAwait(false);
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Asks the SIP server's HTTPS API about this device and returns true only for HTTP 200;
		/// with no device, or on any exception, the status stays 0 and the result is false.
		/// </summary>
		public async Task<bool> CheckRegistrationAsync()
		{
			var statusCode = 0;
			try
			{
				if (SipDevice != null)
				{
					using var httpClient = new HttpClient();
					httpClient.DefaultRequestHeaders.Add("SIP-auth", "<SIP_AUTH_TOKEN>");
					var responseMessage = await httpClient.GetAsync($"https://{SipDevice.SipServerHost}/api/v1/devices/{SipDevice.DeviceName}/check").ConfigureAwait(false);
					statusCode = (int)responseMessage.StatusCode;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
			}
			finally
			{
				Logger.Debug($"{nameof(SipManager)} {nameof(CheckRegistrationAsync)}: {nameof(statusCode)} = {statusCode}, _sipDevice = {SipDeviceToString(SipDevice)}", Veltelio.DebugOptions.Sip);
			}

			return statusCode == (int)HttpStatusCode.OK;
		}
		#endregion

		#region Methods PortSIP event
		/// <summary>
		/// Handlers with empty bodies complete IPortSIPEvents and leave their events unhandled.
		/// </summary>
		public void onACTVTransferFailure(long sessionId, string reason, int code) { }

		public void onACTVTransferSuccess(long sessionId) { }

		public void onAudioRawCallback(long sessionId, int callbackType, byte[] data, int dataLength, int samplingFreqHz) { }

		public void onDialogStateUpdated(string BLFMonitoredUri, string BLFDialogState, string BLFDialogId, string BLFDialogDirection) { }

		public void onInviteAnswered(long sessionId, string callerDisplayName, string caller, string calleeDisplayName, string callee, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo, string sipMessage)
		{
			// Callback: an ongoing call was answered
			Logger.Debug($"{nameof(SipManager)} {nameof(onInviteAnswered)}: {nameof(sessionId)} = {sessionId}", Veltelio.DebugOptions.Sip);
			// Passes the session id to listeners; session state is not changed here.
			InviteAnswered?.Invoke(this, sessionId);
		}

		public void onInviteBeginingForward(string forwardTo) =>
			Logger.Debug($"{nameof(SipManager)} {nameof(onInviteBeginingForward)}: {nameof(forwardTo)} = {forwardTo}", Veltelio.DebugOptions.Sip);

		public void onInviteClosed(long sessionId)
		{
			// Callback: a call was ended
			Logger.Debug($"{nameof(SipManager)} {nameof(onInviteClosed)}: {nameof(sessionId)} = {sessionId}", Veltelio.DebugOptions.Sip);
			// Goes through CloseCall, so a session no longer known to CallManager raises no
			// InviteClosed.
			CloseCall(sessionId, "Invite closed");
		}

		public void onInviteConnected(long sessionId) =>
			Logger.Debug($"{nameof(SipManager)} {nameof(onInviteConnected)}: {nameof(sessionId)} = {sessionId}", Veltelio.DebugOptions.Sip);

		public void onInviteFailure(long sessionId, string reason, int code, string sipMessage)
		{
			// Callback: call was failed
			Logger.Debug($"{nameof(SipManager)} {nameof(onInviteFailure)}: {nameof(sessionId)} = {sessionId}, status = {code} {reason}", Veltelio.DebugOptions.Sip);

			var session = CallManager.Instance.FindSessionBySessionID(sessionId);
			// A session still TRYING is an outgoing call from Call, so its failure is logged as
			// INITIATE; anything else counts as a ringing failure.
			if (session != null && session.State == CALL_STATE_FLAG.TRYING) // User rejected call
				LogGui("INITIATE", "Error", $"{nameof(sessionId)} = {sessionId}, status = {code} {reason}");
			else
				LogGui("RINGING", "Error", $"{nameof(sessionId)} = {sessionId}, status = {code} {reason}");

			CloseCall(sessionId, "Invite failed");
		}

		public void onInviteIncoming(long sessionId, string callerDisplayName, string caller, string calleeDisplayName, string callee, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo, string sipMessage)
		{
			// Callback: received an INVITE message, there is an incoming call
			var displayName = callerDisplayName;
			// A caller is accepted only when all three checks pass: a non-empty GUID user id, a
			// host equal to the resolved server address or the configured host, and a port equal
			// to the configured one or absent.
			var hashedSipIdIsValid = false;
			var sipServerAddressIsValid = false;
			var sipServerPortIsValid = false;
			if (!string.IsNullOrEmpty(caller)) // eg "<id>@<host>:<port>"
			{
				// For "sip:<id>@<host>" the parts are "sip:<id>" and "<host>", and with no port
				// the port check passes; a caller without '@' leaves one part, so the host check
				// never runs and the call is refused.
				var parts = caller.Split('@');
				if (parts.Length > 0)
				{
					var userParts = parts[0].Split(':'); // eg "sip:12a3b4c5def67abc890d1e2f3a45b678"
					if (userParts.Length > 1)
					{
						// Without a caller display name the user id stands in, and that name is
						// what InviteIncoming receives.
						if (string.IsNullOrEmpty(displayName))
							displayName = userParts[1];

						if (Guid.TryParse(userParts[1], out var id) && id != Guid.Empty)
							hashedSipIdIsValid = true;
					}

					if (parts.Length > 1)
					{
						var serverParts = parts[1].Split(':');
						if (serverParts.Length > 0)
						{
							var serverHost = serverParts[0];
							if (string.Compare(serverHost, _sipServerAddress, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(serverHost, SipDevice.SipServerHost, StringComparison.OrdinalIgnoreCase) == 0)
								sipServerAddressIsValid = true;

							if (serverParts.Length > 1)
							{
								if (string.Compare(serverParts[1], SipDevice?.SipServerPort, StringComparison.OrdinalIgnoreCase) == 0)
									sipServerPortIsValid = true;
							}
							else
								sipServerPortIsValid = true;
						}
					}
				}
			}

			var isValid = hashedSipIdIsValid && sipServerAddressIsValid && sipServerPortIsValid;
			
			Logger.Debug($"{nameof(SipManager)} {nameof(onInviteIncoming)}: {nameof(sessionId)} = {sessionId}, {nameof(callerDisplayName)} = {callerDisplayName}, {nameof(caller)} = {caller}, {nameof(calleeDisplayName)} = {calleeDisplayName}, {nameof(callee)} = {callee}, {nameof(audioCodecNames)} = {audioCodecNames}, {nameof(videoCodecNames)} = {videoCodecNames}, {nameof(existsAudio)} = {existsAudio}, {nameof(existsVideo)} = {existsVideo}, {nameof(isValid)} = {isValid}", Veltelio.DebugOptions.Sip);

			// A refused caller is hung up at once and gets no CallManager session.
			if (!isValid)
			{
				_portSipLib.hangUp(sessionId);
				LogGui("RINGING", "Error", $"{nameof(sessionId)} = {sessionId}, status = Invalid Caller, caller = {caller}");
				return;
			}

			// Stored as INCOMING, so AnswerCall answers it through the library and RejectCall
			// rejects it with 486.
			var session = CallManager.Instance.FindIdleSession();
			session.SessionID = sessionId;
			session.State = CALL_STATE_FLAG.INCOMING;
			session.HasVideo = existsVideo;
			session.Remote = caller;
			session.DisplayName = displayName;

			LogGui("RINGING", "OK", $"{nameof(sessionId)} = {sessionId}, session = {Session.ToString(session)}");
			InviteIncoming?.Invoke(this, displayName);
		}

		public void onInviteRinging(long sessionId, string statusText, int statusCode, string sipMessage) =>
			Logger.Debug($"{nameof(SipManager)} {nameof(onInviteRinging)}: {nameof(sessionId)} = {sessionId}, status = {statusCode}", Veltelio.DebugOptions.Sip);

		public void onInviteSessionProgress(long sessionId, string audioCodecNames, string videoCodecNames, bool existsEarlyMedia, bool existsAudio, bool existsVideo, string sipMessage) =>
			Logger.Debug($"{nameof(SipManager)} {nameof(onInviteSessionProgress)}: {nameof(sessionId)} = {sessionId}", Veltelio.DebugOptions.Sip);

		public void onInviteTrying(long sessionId) =>
			Logger.Debug($"{nameof(SipManager)} {nameof(onInviteTrying)}: {nameof(sessionId)} = {sessionId}", Veltelio.DebugOptions.Sip);

		public void onInviteUpdated(long sessionId, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo, string sipMessage) =>
			Logger.Debug($"{nameof(SipManager)} {nameof(onInviteUpdated)}: {nameof(sessionId)} = {sessionId}", Veltelio.DebugOptions.Sip);

		public void onPlayAudioFileFinished(long sessionId, string fileName) { }

		public void onPlayVideoFileFinished(long sessionId) { }

		public void onPresenceOffline(string fromDisplayName, string from) { }

		public void onPresenceOnline(string fromDisplayName, string from, string stateText) { }

		public void onPresenceRecvSubscribe(long subscribeId, string fromDisplayName, string from, string subject) { }

		public void onReceivedRefer(long sessionId, long referId, string to, string referFrom, string referSipMessage) { }

		public void onReceivedRTPPacket(long sessionId, bool isAudio, byte[] RTPPacket, int packetSize) { }

		public void onReceivedSignaling(long sessionId, string signaling) { }

		public void onRecvDtmfTone(long sessionId, int tone) { }

		public void onRecvInfo(string infoMessage) { }

		public void onRecvMessage(long sessionId, string mimeType, string subMimeType, byte[] messageData, int messageDataLength) { }

		public void onRecvNotifyOfSubscription(long sessionId, string notifyMessage, byte[] messageData, int messageDataLength) { }

		public void onRecvOptions(string optionsMessage) { }

		public void onRecvOutOfDialogMessage(string fromDisplayName, string from, string toDisplayName, string to, string mimeType, string subMimeType, byte[] messageData, int messageDataLength, string sipMessage) { }

		public void onReferAccepted(long sessionId) { }

		public void onReferRejected(long sessionId, string reason, int code) { }

		public void onRegisterFailure(string statusText, int statusCode, string sipMessage)
		{
			// Callback: registered failed
			Logger.Debug($"{nameof(SipManager)} {nameof(onRegisterFailure)}: status = {statusCode} {statusText}", Veltelio.DebugOptions.Sip);
			LogGui("CONNECTING", "Error", $"status = {statusCode} {statusText}");
			// Ends whichever call is incoming or current, then disconnects with the failure code,
			// which reaches RegistrationStateChanged.
			CloseCall(sessionId: -1, reason: $"Registration failed");
			Unregister(statusCode);
		}

		public void onRegisterSuccess(string statusText, int statusCode, string sipMessage)
		{
			// Callback: registered successful
			Logger.Debug($"{nameof(SipManager)} {nameof(onRegisterSuccess)}: status = {statusCode} {statusText}", Veltelio.DebugOptions.Sip);
			LogGui("CONNECTED", "OK", null);

			// This is the only place Connected is set, after the server has confirmed
			// registration.
			CallManager.Instance.regist = true;
			ChangeRegistrationState(SipRegistrationState.Connected, statusCode);
		}

		public void onRemoteHold(long sessionId) { }

		public void onRemoteUnHold(long sessionId, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo) { }

		public void onSendingRtpPacket(long sessionId, bool isAudio, byte[] RTPPacket, int packetSize) { }

		public void onSendingSignaling(long sessionId, string signaling) { }

		public void onSendMessageFailure(long sessionId, long messageId, string reason, int code) { }

		public void onSendMessageSuccess(long sessionId, long messageId) { }

		public void onSendOutOfDialogMessageFailure(long messageId, string fromDisplayName, string from, string toDisplayName, string to, string reason, int code) { }

		public void onSendOutOfDialogMessageSuccess(long messageId, string fromDisplayName, string from, string toDisplayName, string to) { }

		public void onSubscriptionFailure(long subscribeId, int statusCode) { }

		public void onSubscriptionTerminated(long subscribeId) { }

		public void onTransferRinging(long sessionId) { }

		public void onTransferTrying(long sessionId) { }

		public int onVideoRawCallback(long sessionId, int callbackType, int width, int height, byte[] data, int dataLength)
		{
			return 0;
		}

		public void onWaitingFaxMessage(string messageAccount, int urgentNewMessageCount, int urgentOldMessageCount, int newMessageCount, int oldMessageCount) { }

		public void onWaitingVoiceMessage(string messageAccount, int urgentNewMessageCount, int urgentOldMessageCount, int newMessageCount, int oldMessageCount) { }
		#endregion
	}
}
