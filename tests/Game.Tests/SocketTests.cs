using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

public class SocketTests
{
    static byte[] Frame(string text)
    {
        return new Message(Encoding.UTF8.GetBytes(text)).Data;
    }

    // Reads from the server's side until the client's frames come to count, then gives their wire form.
    static List<byte[]> ReadFrames(NetworkStream stream, int count)
    {
        var received = new List<byte[]>();
        var pending = new MemoryStream();
        var buffer = new byte[4096];
        stream.ReadTimeout = 10000;
        while (received.Count < count)
        {
            int read = stream.Read(buffer, 0, buffer.Length);
            Assert.True(read > 0, "the client closed early");
            pending.Position = pending.Length;
            pending.Write(buffer, 0, read);
            received.AddRange(Message.GetMultiplayerPackets(ref pending).Select(m => m.Data));
        }
        return received;
    }

    [Fact]
    public void TcpConnectionConnectsSendsFramesReceivesWholeFramesKeepsPingAndReportsTheServerClosing()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        var connected = new List<SocketConnection>();
        var received = new List<Message>();
        var disconnects = new List<DisconnectReason>();
        Action<SocketConnection> onConnected = c => connected.Add(c);
        Action<SocketConnection, Message> onData = (c, m) => received.Add(m);
        Action<SocketConnection, DisconnectReason> onDisconnected = (c, r) => disconnects.Add(r);
        SocketConnection.OnConnected += onConnected;
        SocketConnection.OnDataReceived += onData;
        SocketConnection.OnDisconnected += onDisconnected;
        try
        {
            TestWorld.Begin();
            SocketConnection conn = SocketHelper.Instance.CreateConnection("localhost", port, ProtocolType.Tcp);
            // A message sent before the stream connects waits for it.
            conn.Send(new Message(Encoding.UTF8.GetBytes("zero")));
            conn.LateUpdate();
            TestWorld.RunUntil(() => connected.Count == 1);
            Assert.Same(conn, connected[0]);
            Assert.True(conn.IsConnected);
            Assert.Equal("127.0.0.1", conn.Host);
            using var server = listener.AcceptTcpClient();
            var stream = server.GetStream();

            // Two messages in one frame go out in one batch; the ones of the next frames follow,
            // a long one deflated on the way when batched.
            string longText = new string('a', 2000);
            conn.Send(new Message(Encoding.UTF8.GetBytes("one")));
            conn.Send(new Message(Encoding.UTF8.GetBytes("two")));
            PlayerLoop.Step();
            conn.Send(new Message(Encoding.UTF8.GetBytes(longText)));
            PlayerLoop.Step();
            conn.Send(new Message(Encoding.UTF8.GetBytes("four")));
            PlayerLoop.Step();
            var frames = ReadFrames(stream, 5);
            Assert.Equal(new[] { Frame("zero"), Frame("one"), Frame("two"), Frame(longText), Frame("four") }, frames);

            // A frame that comes in two pieces is raised once whole.
            byte[] first = Frame("hello"), second = Frame("world");
            stream.Write(first.Concat(second.Take(5)).ToArray());
            TestWorld.RunUntil(() => received.Count == 1);
            for (int i = 0; i < 10; i++) PlayerLoop.Step();
            Assert.Single(received);
            stream.Write(second.Skip(5).ToArray());
            TestWorld.RunUntil(() => received.Count == 2);
            Assert.Equal(first, received[0].Data);
            Assert.Equal(second, received[1].Data);

            // A ping reply carries the client's send time and the server's clock.
            double sentAt = NetUtils.TimestampSeconds() - 0.2;
            byte[] ping = BitConverter.GetBytes(sentAt).Concat(BitConverter.GetBytes(5000.0)).ToArray();
            stream.Write(new Message(ping, true).Data);
            TestWorld.RunUntil(() => received.Count == 3);
            Assert.True(received[2].IsPing);
            Assert.InRange(conn.Ping.Latency, 0.1, 1.0);
            Assert.Equal(5000.0 + conn.Ping.Latency, conn.Ping.ServerTime, 6);

            server.Close();
            TestWorld.RunUntil(() => disconnects.Count == 1);
            Assert.Equal(DisconnectReason.SERVER_CLOSED, disconnects[0]);
            Assert.False(conn.IsConnected);
            Assert.DoesNotContain(conn, SocketHelper.Instance.AllConnections);
        }
        finally
        {
            SocketConnection.OnConnected -= onConnected;
            SocketConnection.OnDataReceived -= onData;
            SocketConnection.OnDisconnected -= onDisconnected;
            listener.Stop();
        }
    }

    [Fact]
    public void ConnectionToAPortWhereNothingListensFailsAndDisconnects()
    {
        int failed = 0;
        var disconnects = new List<DisconnectReason>();
        Action<SocketConnection> onFailed = c => failed++;
        Action<SocketConnection, DisconnectReason> onDisconnected = (c, r) => disconnects.Add(r);
        SocketConnection.OnConnectionFailed += onFailed;
        SocketConnection.OnDisconnected += onDisconnected;
        try
        {
            TestWorld.Begin();
            SocketConnection conn = SocketHelper.Instance.CreateConnection("127.0.0.1", TestWorld.FreePort(), ProtocolType.Tcp);
            TestWorld.RunUntil(() => failed == 1);
            Assert.Equal(new[] { DisconnectReason.CONNECTION_FAILED }, disconnects);
            Assert.False(conn.IsConnected || conn.IsConnecting);
            Assert.Empty(SocketHelper.Instance.AllConnections);
        }
        finally
        {
            SocketConnection.OnConnectionFailed -= onFailed;
            SocketConnection.OnDisconnected -= onDisconnected;
        }
    }
}
