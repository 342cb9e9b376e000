using System.Linq;
using Com.Portsip;
using PortSIP;

namespace EvneRex.PortSip
{
	/// <summary>
	/// One call line of the SIP manager: idle until a call claims it, reset when the call ends.
	/// </summary>
	public class Session
	{
		public long SessionID { get; set; } = -1;
		public CALL_STATE_FLAG State { get; set; } = CALL_STATE_FLAG.CLOSED;
		public bool HasVideo { get; set; }
		public string Remote { get; set; }
		public string DisplayName { get; set; }
		public bool IsIdle => State == CALL_STATE_FLAG.CLOSED || State == CALL_STATE_FLAG.FAILED;

		public void Reset()
		{
			SessionID = -1;
			State = CALL_STATE_FLAG.CLOSED;
			HasVideo = false;
			Remote = DisplayName = null;
		}

		public static string ToString(Session s) =>
			s == null ? null : $"[{nameof(SessionID)} = {s.SessionID}, {nameof(State)} = {s.State}, {nameof(HasVideo)} = {s.HasVideo}, {nameof(Remote)} = {s.Remote}, {nameof(DisplayName)} = {s.DisplayName}]";
	}

	/// <summary>
	/// The call lines of the SIP manager and whether it is registered.
	/// </summary>
	public class CallManager
	{
		const int MaxLines = 4;
		readonly Session[] _sessions = Enumerable.Range(0, MaxLines).Select(i => new Session()).ToArray();

		public static CallManager Instance { get; } = new CallManager();

		public bool regist;

		public Session FindSessionBySessionID(long sessionId) => _sessions.FirstOrDefault(s => !s.IsIdle && s.SessionID == sessionId);

		public Session FindIncomingCall() => _sessions.FirstOrDefault(s => s.State == CALL_STATE_FLAG.INCOMING && s.SessionID > -1);

		public Session GetCurrentSession() => _sessions.FirstOrDefault(s => !s.IsIdle && s.SessionID > -1);

		public Session FindIdleSession() => _sessions.FirstOrDefault(s => s.IsIdle);

		public void setRemoteVideoWindow(PortSipLib portSipLib, long sessionId, PortSIPVideoRenderer renderer) => portSipLib.setRemoteVideoWindow(sessionId, renderer);
	}
}
