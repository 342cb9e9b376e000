/*
 * Call-state flags with explicit values one through five, and a three-member registration state
 * that starts at Disconnected.
 */
namespace EvneRex.PortSip
{
    public enum CALL_STATE_FLAG
    {
        INCOMING = 0x00000001,
        TRYING = 0x00000002,
        CONNECTED = 0x00000003,
        FAILED = 0x00000004,
        CLOSED = 0x00000005
    }

    public enum SipRegistrationState
    {
        Disconnected,

        Connecting,

        Connected
    }
}
