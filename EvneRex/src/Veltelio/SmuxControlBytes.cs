/*
 * Single-byte control codes for message begin/end and error, debug and header section starts.
 */
namespace Veltelio
{
    public static class SmuxControlBytes
    {
        public const byte MessageBegin = 1;
        public const byte MessageEnd = 2;
        public const byte ErrorBegin = 5;
        public const byte DebugBegin = 6;
        public const byte HeaderBegin = 7;
    }
}
