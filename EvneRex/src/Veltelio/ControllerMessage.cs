using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Veltelio
{
    /// <summary>
    /// One frame read from a controller link: its type (the begin byte), its text and its header.
    /// </summary>
    public class ControllerMessage
    {
        public static class RecordType
        {
            public const byte ReceivedValue = SmuxControlBytes.MessageBegin;
        }

        public ControllerMessage(byte type, string value, string header)
        {
            Type = type;
            Value = value;
            Header = new ControllerMessageHeader(header);
        }

        public byte Type { get; protected set; }
        public string Value { get; protected set; }
        public ControllerMessageHeader Header { get; protected set; }

        public override string ToString()
        {
            return Value;
        }

        /// <summary>
        /// A log line for the message: time, client and text, with the header when asked for.
        /// </summary>
        public string ToString(ControllerClient.DebugMessageFromClientEventArgs args, bool withHeader)
        {
            return $"{args.TimeStampUtc:HH:mm:ss.fff} {args.ClientHash} " + (withHeader ? $"[{Header.OperationId}] " : "") + Value;
        }
    }

    /// <summary>
    /// The header of a frame, "oid &lt;operation id&gt;" when the sender sends one.
    /// </summary>
    public class ControllerMessageHeader
    {
        public ControllerMessageHeader(string header)
        {
            Text = header ?? string.Empty;
            if (Text.StartsWith("oid ", StringComparison.Ordinal))
                OperationId = Text.Substring(4).Trim();
        }

        public string Text { get; protected set; }
        public string OperationId { get; protected set; }
    }

    /// <summary>
    /// Reads a stream one byte at a time; the end of the stream is an IOException.
    /// </summary>
    public class SingleByteReader
    {
        readonly Stream _stream;
        readonly byte[] _buffer = new byte[4096];
        int _offset;
        int _count;

        public SingleByteReader(Stream stream)
        {
            _stream = stream;
        }

        public async Task<byte> Read()
        {
            if (_offset == _count)
            {
                _offset = 0;
                _count = await _stream.ReadAsync(_buffer, 0, _buffer.Length).ConfigureAwait(false);
                if (_count <= 0)
                {
                    _count = 0;
                    throw new IOException("End of stream");
                }
            }
            return _buffer[_offset++];
        }
    }

    public class SingleByteBuilder
    {
        readonly List<byte> _bytes = new List<byte>();

        public int Length => _bytes.Count;

        public void AddByte(byte b)
        {
            _bytes.Add(b);
        }

        public byte[] ToArray()
        {
            return _bytes.ToArray();
        }
    }

    public class ByteBuilder
    {
        readonly List<byte[]> _parts = new List<byte[]>();

        public int Length { get; private set; }

        public void AddByte(byte b)
        {
            AddReference(new[] { b });
        }

        /// <summary>
        /// Adds the array as it is, without copying it.
        /// </summary>
        public void AddReference(byte[] bytes)
        {
            _parts.Add(bytes);
            Length += bytes.Length;
        }

        public byte[] ToArray()
        {
            var result = new byte[Length];
            var offset = 0;
            foreach (var part in _parts)
            {
                Buffer.BlockCopy(part, 0, result, offset, part.Length);
                offset += part.Length;
            }
            return result;
        }
    }
}
