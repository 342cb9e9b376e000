namespace EvneRex.PortSip
{
	/// <summary>
	/// One call line: the library's session id and what the app knows of the call; Reset makes it
	/// idle again for the next call.
	/// </summary>
	public class Session
	{
		public long SessionID { get; set; } = -1;
		public CALL_STATE_FLAG State { get; set; } = CALL_STATE_FLAG.CLOSED;
		public bool HasVideo { get; set; }
		public string Remote { get; set; }
		public string DisplayName { get; set; }

		public bool IsIdle => State == CALL_STATE_FLAG.FAILED || State == CALL_STATE_FLAG.CLOSED;

		public void Reset()
		{
			SessionID = -1;
			State = CALL_STATE_FLAG.CLOSED;
			HasVideo = false;
			Remote = null;
			DisplayName = null;
		}

		public static string ToString(Session s)
		{
			if (s == null)
				return null;

			return $"[{nameof(SessionID)} = {s.SessionID}, {nameof(State)} = {s.State}, {nameof(HasVideo)} = {s.HasVideo}, {nameof(Remote)} = {s.Remote}, {nameof(DisplayName)} = {s.DisplayName}]";
		}
	}
}
