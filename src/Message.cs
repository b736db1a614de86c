using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

/// <summary>
/// One frame on a socket. Data is the whole frame as it goes on the wire: a 4-byte little-endian
/// header, then the payload. The header's low 30 bits hold the payload length, bit 31 marks a
/// ping and bit 30 a deflate-compressed payload.
/// </summary>
public class Message
{
    private const int HeaderSize = 4;
    private const uint PingFlag = 0x80000000;
    private const uint CompressedFlag = 0x40000000;
    private const uint LengthMask = 0x3FFFFFFF;

    public byte[] Data { get; private set; }

    public bool IsPing => (Header & PingFlag) != 0;

    private uint Header => BitConverter.ToUInt32(Data, 0);

    public Message(byte[] payload, bool isPing = false)
    {
        Data = Frame(payload, isPing ? PingFlag : 0);
    }

    private Message()
    {
    }

    /// <summary>
    /// Deflates the payload of a data frame when that makes it smaller; pings stay as they are.
    /// </summary>
    public void CompressData()
    {
        if ((Header & (PingFlag | CompressedFlag)) != 0)
            return;
        byte[] payload = Payload();
        byte[] compressed;
        using (var output = new MemoryStream())
        {
            using (var deflate = new DeflateStream(output, CompressionLevel.Fastest))
            {
                deflate.Write(payload, 0, payload.Length);
            }
            compressed = output.ToArray();
        }
        if (compressed.Length < payload.Length)
        {
            Data = Frame(compressed, CompressedFlag);
        }
    }

    /// <summary>
    /// Takes every whole frame from the start of the stream, decompressing compressed ones. The
    /// stream is replaced by a new one that holds only the partial frame left at its end, if any.
    /// </summary>
    public static IEnumerable<Message> GetMultiplayerPackets(ref MemoryStream stream)
    {
        byte[] buffer = stream.ToArray();
        var messages = new List<Message>();
        int offset = 0;
        while (buffer.Length - offset >= HeaderSize)
        {
            uint header = BitConverter.ToUInt32(buffer, offset);
            int length = (int)(header & LengthMask);
            if (buffer.Length - offset - HeaderSize < length)
                break;
            var frame = new byte[HeaderSize + length];
            Buffer.BlockCopy(buffer, offset, frame, 0, frame.Length);
            var message = new Message { Data = frame };
            if ((header & CompressedFlag) != 0)
            {
                message.Data = Frame(Inflate(message.Payload()), header & PingFlag);
            }
            messages.Add(message);
            offset += frame.Length;
        }
        var rest = new MemoryStream();
        rest.Write(buffer, offset, buffer.Length - offset);
        stream = rest;
        return messages;
    }

    private byte[] Payload()
    {
        var payload = new byte[Data.Length - HeaderSize];
        Buffer.BlockCopy(Data, HeaderSize, payload, 0, payload.Length);
        return payload;
    }

    private static byte[] Frame(byte[] payload, uint flags)
    {
        var frame = new byte[HeaderSize + payload.Length];
        BitConverter.GetBytes((uint)payload.Length | flags).CopyTo(frame, 0);
        Buffer.BlockCopy(payload, 0, frame, HeaderSize, payload.Length);
        return frame;
    }

    private static byte[] Inflate(byte[] payload)
    {
        using (var input = new MemoryStream(payload))
        using (var deflate = new DeflateStream(input, CompressionMode.Decompress))
        using (var output = new MemoryStream())
        {
            deflate.CopyTo(output);
            return output.ToArray();
        }
    }
}
