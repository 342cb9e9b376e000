/*
 * Holds a fixed pool of four call lines, created up front and shared through a single instance.
 * Lookups scan the pool in order and return the first match or null. A line counts as free when
 * its state is failed or closed.
 */
using System.Linq;
using Com.Portsip;
using PortSIP;

namespace EvneRex.PortSip
{
	/// <summary>
	/// Keeps the call lines (sessions) and whether the SIP account is registered.
	/// </summary>
	public class CallManager
	{
		const int MaxLines = 4;

		readonly Session[] _sessions = Enumerable.Range(0, MaxLines).Select(i => new Session()).ToArray();

		public static CallManager Instance { get; } = new CallManager();

		public bool regist;

		CallManager()
		{
		}

		public Session FindSessionBySessionID(long sessionId) =>
			_sessions.FirstOrDefault(s => !s.IsIdle && s.SessionID == sessionId);

		public Session FindIncomingCall() =>
			_sessions.FirstOrDefault(s => s.State == CALL_STATE_FLAG.INCOMING && s.SessionID > -1);

		/// <summary>
		/// A connected line wins; otherwise the first line in any other non-idle state is returned.
		/// </summary>
		public Session GetCurrentSession() =>
			_sessions.FirstOrDefault(s => s.State == CALL_STATE_FLAG.CONNECTED) ?? _sessions.FirstOrDefault(s => !s.IsIdle);

		public Session FindIdleSession() =>
			_sessions.FirstOrDefault(s => s.IsIdle);

		public void setRemoteVideoWindow(PortSipLib portSipLib, long sessionId, PortSIPVideoRenderer renderer)
		{
			portSipLib.setRemoteVideoWindow(sessionId, renderer);
		}
	}
}
