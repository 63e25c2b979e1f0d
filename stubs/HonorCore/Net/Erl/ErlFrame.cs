// Replacement of the HonorCore connection framing (outside framework): one message a frame, for both ends of the connection.
using System;
using System.Collections.Generic;
using System.IO;
using HonorCore.IO;

namespace HonorCore.Net.Erl
{
    /// <summary>
    /// The connection's framing. A frame is a 4-byte big-endian length, then one Erlang term in
    /// the external term format (version byte 131): the tuple
    /// {Kind, Id, Cmd, [{Key, Value}, ...]} where Kind is the atom request, ok, error or push;
    /// Id is the request's number (an integer; its reply carries the same number, a push 0);
    /// Cmd and the keys are strings. The client sends requests; the server answers each with ok
    /// or error, and may send pushes.
    /// </summary>
    public static partial class ErlFrame
    {
        public const string Request = "request";
        public const string Ok = "ok";
        public const string Error = "error";
        public const string Push = "push";

        /// <summary>Largest frame body read (16 MB).</summary>
        public const int MaxLength = 16 * 1024 * 1024;

        /// <summary>The frame of a message: length prefix and term.</summary>
        public static byte[] Encode(string kind, int id, ErlKVMessage message)
        {
            List<KeyValuePair<string, ErlType>> values = message.Values;
            ErlType[] pairs = new ErlType[values.Count];
            for (int i = 0; i < values.Count; i++)
            {
                pairs[i] = new ErlArray(new ErlType[] { new ErlString(values[i].Key), values[i].Value ?? new ErlAtom("undefined") });
            }
            ErlArray term = new ErlArray(new ErlType[] { new ErlAtom(kind), new ErlInt(id), new ErlString(message.Cmd), new ErlList(pairs) });
            byte[] body = term.ToBytes();
            byte[] frame = new byte[body.Length + 4];
            ByteUtil.WriteInt(body.Length, frame, 0);
            Array.Copy(body, 0, frame, 4, body.Length);
            return frame;
        }

        /// <summary>Writes one message as a frame.</summary>
        public static void Write(Stream stream, string kind, int id, ErlKVMessage message)
        {
            byte[] frame = Encode(kind, id, message);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        /// <summary>
        /// Reads one frame (blocking). Returns false when the stream ends before a frame starts;
        /// a frame cut short or not of this form throws.
        /// </summary>
        public static bool Read(Stream stream, out string kind, out int id, out ErlKVMessage message)
        {
            kind = null;
            id = 0;
            message = null;
            byte[] head = new byte[4];
            if (!ReadFully(stream, head, true))
            {
                return false;
            }
            int length = ByteUtil.ReadInt(head, 0);
            if (length <= 0 || length > MaxLength)
            {
                throw new InvalidDataException("Connection frame of bad length " + length);
            }
            byte[] body = new byte[length];
            ReadFully(stream, body, false);
            Decode(body, out kind, out id, out message);
            return true;
        }

        /// <summary>Reads the term of a frame body.</summary>
        public static void Decode(byte[] body, out string kind, out int id, out ErlKVMessage message)
        {
            ErlArray term = ErlType.FromBytes(body) as ErlArray;
            if (term == null || term.Value.Length != 4 || !(term.Value[0] is ErlAtom))
            {
                throw new InvalidDataException("Connection frame is not {Kind, Id, Cmd, Values}");
            }
            kind = ((ErlAtom)term.Value[0]).Value;
            id = term.Value.GetInt(1);
            message = new ErlKVMessage(term.Value[2].GetValueString());
            ErlList pairs = term.Value.GetErlList(3);
            if (pairs == null)
            {
                throw new InvalidDataException("Connection frame values are not a list");
            }
            for (int i = 0; i < pairs.Value.Length; i++)
            {
                ErlArray pair = pairs.Value[i] as ErlArray;
                if (pair == null || pair.Value.Length != 2)
                {
                    throw new InvalidDataException("Connection frame value " + i + " is not {Key, Value}");
                }
                message.AddValue(pair.Value[0].GetValueString(), pair.Value[1]);
            }
        }

        private static bool ReadFully(Stream stream, byte[] buffer, bool endAllowed)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                {
                    if (read == 0 && endAllowed)
                    {
                        return false;
                    }
                    throw new EndOfStreamException("Connection closed inside a frame");
                }
                read += n;
            }
            return true;
        }
    }
}
