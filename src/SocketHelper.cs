/*
 * Runs socket connections on background I/O callbacks and hands their results to the Unity main
 * thread. SocketHelper creates connections, ticks each one in FixedUpdate, Update and LateUpdate,
 * and drops a connection from its list when that connection's disconnect event fires. A
 * SocketConnection first waits for its DNS lookup and then connects. Its I/O callbacks only push
 * connects, sent and received messages and disconnects onto queues, which HandleEvents drains on
 * the main thread into static events. Outgoing messages are packed into a 32 KB buffer, flushed
 * once per LateUpdate, and for TCP written one batch at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using ExitGames.Client.Photon;
using LiteNetLib.Utils;
using Quantum;
using System.Linq;

/// <summary>
/// Estimates the server clock from ping replies: ServerTime is the server's time at the local
/// instant Created, so RealServerTime extrapolates it by the local seconds elapsed since then. The
/// -1 starting values mark that no sample has been taken yet.
/// </summary>
public class PingData
{
	public List<double> LatencyHistory = new List<double>();
	public double Latency = -1;
	public double RealLatency = -1;

	public double ServerTime = 0;
	public double UnityServerTime = 0;
	public double Created = 0;
	public double TimeSinceCreated
	{
		get
		{
			return NetUtils.TimestampSeconds() - Created;
		}
	}
	public double RealServerTime
	{
		get
		{
			return ServerTime + TimeSinceCreated;
		}
	}
	public bool updateTime = false;

	private bool resetFixedCount = true;
	public int FixedFrameCount = 0;
	public double fixedTime = 0;
	/// <summary>
	/// Server time advanced in whole fixed steps: the snapped baseline plus one fixedDeltaTime per
	/// FixedUpdate since it was taken, so it moves evenly between rebases.
	/// </summary>
	public double RealServerTimeFixedTime
	{
		get
		{
			return fixedTime + (FixedFrameCount * Time.fixedDeltaTime);
		}
	}
	private float serverTimeUpdateTime = 3f;
	private float serverTimeUpdateTimer = 0f;
	public double lateTime = 0;

	public PingData(double latency, double serverTime)
	{
		Set(latency, serverTime);
	}
	public void Set(double latency, double serverTime)
	{
		LatencyHistory.Add(latency);
		// RealLatency follows the latest sample, while Latency keeps the sample behind the current
		// baseline.
		RealLatency = latency;

		double drift = Math.Abs(RealServerTime - serverTime);
		if(drift > 0.1f)
		{
			Debug.Log("update ping because of high server time difference");
		}
		// A sample becomes the new baseline when it is the first one, when its latency is
		// non-negative and lower than the best so far, or when the clock is off by more than 0.1
		// s. For example, ServerTime 100 taken 5 s ago gives RealServerTime 105, and a reported
		// 105.3 drifts by 0.3, so it rebases even with higher latency.
		if (Latency < 0 || (((latency < Latency && latency >= 0) || drift > 0.1f)))
		{
			Latency = latency;
			ServerTime = serverTime;
			Created = NetUtils.TimestampSeconds();
			updateTime = true;
		}
	}
	public void FixedUpdate()
	{
		double fixedTimeStep = Time.fixedDeltaTime;
		// Snaps the extrapolated time to the fixed-step grid: with fixedDeltaTime 0.02 and
		// RealServerTime 10.013, 10.013 / 0.02 = 500.65 rounds to 501, giving 10.02.
		double newTime = System.Math.Round(RealServerTime / fixedTimeStep) * fixedTimeStep;

		double fixedDrift = Math.Abs(RealServerTimeFixedTime - newTime);

		// Rebases only while armed and more than five steps off (0.1 s at a step of 0.02).
		// Otherwise, including when armed but close, the count just advances. A rebase disarms it
		// until LateUpdate's 3-second timer next rolls over.
		if (resetFixedCount && fixedDrift > Time.fixedDeltaTime * 5f)
		{
			resetFixedCount = false;
			fixedTime = newTime;
			FixedFrameCount = 0;
			Debug.Log("updated RealServerTimeFixedTime as was deviating too much");
		}
		else
		{
			FixedFrameCount++;
		}
	}

	public void LateUpdate()
	{
		serverTimeUpdateTimer += Time.deltaTime;

		if(serverTimeUpdateTimer > serverTimeUpdateTime)
		{
			serverTimeUpdateTimer = 0f;
			resetFixedCount = true;
		}
	}
}

/// <summary>
/// The protected notifiers may run on I/O callback threads, so they only set flags and enqueue; the
/// static events fire solely from HandleEvents.
/// </summary>
public abstract class SocketConnection
{
	public string Host { get; private set; }
	public int Port { get; private set; }
	public PingData Ping { get; private set; }
	public ProtocolType Protocol { get; private set; }
	public bool IsConnected { get; private set; }
	public bool IsConnecting { get; private set; }

	private Task<string> dnsLookupTask;
	private System.DateTime dnsLookupStarted;

	public static event Action<SocketConnection> OnConnected;
	public static event Action<SocketConnection> OnConnectionFailed;
	public static event Action<SocketConnection, DisconnectReason> OnDisconnected;
	public static event Action<SocketConnection, Message> OnDataReceived;
	public static event Action<SocketConnection, Message> OnDataSent;

	/// <summary>
	/// One queue per event kind; HandleEvents drains them in a fixed order by kind, not in the
	/// order events arrived across kinds.
	/// </summary>
	private PlaynomicsPlugin.ConcurrentQueue<bool> Connects = new PlaynomicsPlugin.ConcurrentQueue<bool>();
	private PlaynomicsPlugin.ConcurrentQueue<DisconnectReason> Disconnects = new PlaynomicsPlugin.ConcurrentQueue<DisconnectReason>();
	private PlaynomicsPlugin.ConcurrentQueue<Message> Received = new PlaynomicsPlugin.ConcurrentQueue<Message>();
	private PlaynomicsPlugin.ConcurrentQueue<Message> Sent = new PlaynomicsPlugin.ConcurrentQueue<Message>();

	/// <summary>
	/// Accumulates received bytes across reads before packets are extracted from them.
	/// </summary>
	private MemoryStream memStream = new MemoryStream();

	private bool first = true;

	public virtual void Connect()
	{
		Debug.Log(Protocol + " connecting to " + Host + ":" + Port);
		IsConnecting = true;
	}
	public abstract void Disconnect();
	/// <summary>
	/// The DNS lookup starts at construction; Update later replaces Host with its result and calls
	/// Connect, so no connection is opened here.
	/// </summary>
	public SocketConnection(string host, int port, ProtocolType protocol)
	{
		Protocol = protocol;
		Port = port;
		Host = host;

		dnsLookupStarted = System.DateTime.UtcNow;
		dnsLookupTask = NetUtils.GetIp(host);
		Debug.Log("Start dns lookup: " + host + " (port: " + port + ")");
	}
	~SocketConnection()
	{
		try
		{
			memStream.Close();
			memStream.Dispose();
		} catch (Exception e)
		{
			return;
		}
	}
	protected void Connected()
	{
		Connects.Enqueue(true);
		IsConnected = true;
		IsConnecting = false;

	}
	/// <summary>
	/// Disconnected runs first while IsConnecting is still true, so a CONNECTION_FAILED disconnect
	/// is queued beside the failed-connect entry; a failure after the flags were cleared queues
	/// only the failed connect.
	/// </summary>
	protected void ConnectionFailed()
	{
		Disconnected(DisconnectReason.CONNECTION_FAILED);

		Connects.Enqueue(false);
	}
	/// <summary>
	/// Because the flags are cleared after the check, repeated calls, for example from Disconnect
	/// and then a failing read, queue at most one disconnect per connection attempt.
	/// </summary>
	public virtual void Disconnected(DisconnectReason reason)
	{
		//its possible it got here after normal close
		if (IsConnected || IsConnecting)
		{
			Disconnects.Enqueue(reason);
		}

		IsConnected = false;
		IsConnecting = false;
	}
	protected void DataReceived(byte[] bytes)
	{
		// Writes at the end so bytes still held from earlier reads stay ahead of the new ones.
		memStream.Position = memStream.Length;
		memStream.Write(bytes, 0, bytes.Length);

		foreach (var msg in Message.GetMultiplayerPackets(ref memStream))
		{
			if (Protocol == ProtocolType.Tcp)
			{
				if (msg.IsPing)
				{
					// Payload after the 4-byte header is an echoed local timestamp, then the
					// server time. Half the round trip is taken as one-way latency and added to
					// the server time: sent at 100.00 and read at 100.08 gives 0.04, so server
					// time 200 becomes 200.04.
					int offset = 4;
					double latency = BufferReadDouble(msg.Data, ref offset);
					double serverTime = BufferReadDouble(msg.Data, ref offset);
					latency = (NetUtils.TimestampSeconds() - latency) * 0.5f;
					SetPing(latency, serverTime + latency);
				}
				// Pings are still passed on as received messages after updating the estimate.
				Received.Enqueue(msg);
			}
			else if (Protocol == ProtocolType.Udp)
			{
				if (msg.IsPing)
				{
					int offset = 4; //ignore the first 4 bytes
					double latency = BufferReadDouble(msg.Data, ref offset);
					double serverTime = BufferReadDouble(msg.Data, ref offset);
					latency = (NetUtils.TimestampSeconds() - latency) * 0.5f;
					SetPing(latency, serverTime + latency);
				}
				Received.Enqueue(msg);
			}
		}
	}
	private void SetPing(double latency, double serverTime)
	{
		if (Ping == null)
		{
			Ping = new PingData(latency, serverTime);
		}
		else
		{
			Ping.Set(latency, serverTime);
		}
	}
	/// <summary>
	/// Pings are kept out of OnDataSent; other messages are reported once Send has buffered them,
	/// before any bytes reach the socket.
	/// </summary>
	protected void DataSent(Message message)
	{
		if (!message.IsPing) Sent.Enqueue(message);
	}
	
	/// <summary>
	/// Runs on the main thread from Update. Handlers see connects, then sent messages, then
	/// received messages, then disconnects, so messages that arrived before a disconnect are
	/// delivered first. SocketHelper's handler may remove this connection during the last loop.
	/// </summary>
	public void HandleEvents()
	{
		while (Connects.Count > 0)
		{
			if (Connects.Dequeue())
			{
				UnityThreadDispatcher.Log(Protocol.ToString() + " connected to " + Host + ":" + Port);
				if (OnConnected != null)
					OnConnected(this);
			}
			else
			{
				UnityThreadDispatcher.LogError(Protocol.ToString() + " connection failed to " + Host + ":" + Port);
				if (OnConnectionFailed != null)
					OnConnectionFailed(this);
			}
		}
		while (Sent.Count > 0)
		{
			Message sentMsg = Sent.Dequeue();
			if (OnDataSent != null)
				OnDataSent(this, sentMsg);
		}
		while (Received.Count > 0)
		{
			Message receivedMsg = Received.Dequeue();
			if (OnDataReceived != null)
				OnDataReceived(this, receivedMsg);
		}
		while (Disconnects.Count > 0)
		{
			DisconnectReason reason = Disconnects.Dequeue();
			UnityThreadDispatcher.Log(Protocol.ToString() + " disconnected from " + Host + ":" + Port);
			if (OnDisconnected != null)
				OnDisconnected(this, reason);
		}
	}

	public void FixedUpdate()
	{
		if (Ping != null)
			Ping.FixedUpdate();
	}

	public void Update()
	{
		if(dnsLookupTask != null)
		{
			// The timeout is checked before completion, so a lookup that finishes after 6 seconds
			// still fails. That path raises OnConnectionFailed directly with no queued disconnect,
			// and Connect is never called.
			if ((System.DateTime.UtcNow - dnsLookupStarted).TotalSeconds >= 6)
			{
				Debug.LogError("dns lookup timeout");
				dnsLookupTask = null;
				if (OnConnectionFailed != null)
					OnConnectionFailed(this);
			}
			else if (dnsLookupTask.IsCompleted)
			{
				Host = dnsLookupTask.Result;
				Connect();
				dnsLookupTask = null;
			}
		}

		HandleEvents();
	}
	
	/// <summary>
	/// BitConverter reads the 8 bytes in the machine's byte order; offset is advanced past them for
	/// the next read.
	/// </summary>
	public double BufferReadDouble(byte[] data, ref int offset)
	{
		double result = BitConverter.ToDouble(data, offset);
		offset += 8;
		return result;
	}

	//this gets called after all potential messages are received and processed
	public virtual void LateUpdate()
	{
		if (Ping != null)
			Ping.LateUpdate();

		// Hands everything Send buffered this frame to SendData as one block.
		Flush();
	}
	protected int sendBufferLength = 0;
	protected byte[] sendBuffer = new byte[32 * 1024]; //32KB

	public abstract void SendData(byte[] buffer, int count);
	public void Flush()
	{
		if (sendBufferLength > 0)
		{
			SendData(sendBuffer, sendBufferLength);
			sendBufferLength = 0;
		}
	}
	public void Send(Message msg)
	{
		// A message that would overflow the 32 KB buffer sends what is buffered first.
		if (sendBufferLength + msg.Data.Length > sendBuffer.Length)
			Flush();
		System.Buffer.BlockCopy(msg.Data, 0, sendBuffer, sendBufferLength, msg.Data.Length);
		sendBufferLength += msg.Data.Length;

		// The bytes were copied, so the caller may reuse msg.Data once Send returns.
		DataSent(msg);
	}

	public DisconnectReason GetDisconnectReason(Exception exception)
	{
		return DisconnectReason.ERROR;
	}
}
/// <summary>
/// SendData queues byte arrays, and LateUpdate starts the writes, with IsSending keeping at most
/// one BeginWrite outstanding. Reads loop by reissuing BeginRead from their own callback.
/// </summary>
public class TcpConnection : SocketConnection
{
	private System.Net.Sockets.TcpClient tcpClient;
	private System.Net.Sockets.NetworkStream tcpStream;
	private byte[] buffer = new byte[32 * 1024]; //32 KB

	bool IsSending = false;
	public Queue<byte[]> MessageQueue = new Queue<byte[]>();
	public List<int> SendQueueSizeHistory = new List<int>();

	int sendByteCount = 0;
	
	private System.Diagnostics.Stopwatch sendTimer = new System.Diagnostics.Stopwatch();
	float queueSizeLogTimer = 0f;

	public TcpConnection(string host, int port) : base(host, port, ProtocolType.Tcp)
	{

	}

	private int GetQueueByteSize()
	{
		return MessageQueue.Sum(msg => msg.Length);
	}
	public override void Connect()
	{
		// The per-second queue-size samples restart with each connect.
		SendQueueSizeHistory.Clear();
		base.Connect();

		try
		{
			tcpClient = new System.Net.Sockets.TcpClient();
			// NoDelay turns off Nagle batching so small packets go out at once; batching is done
			// in LateUpdate instead.
			tcpClient.NoDelay = true;
			tcpClient.ReceiveBufferSize = buffer.Length; //32 KB
			tcpClient.SendBufferSize = buffer.Length; //32 KB

			// Completes on a thread-pool thread through ConnectCallback; a synchronous failure is
			// caught below and reported as ConnectionFailed.
			tcpClient.BeginConnect(Host, Port, ConnectCallback, this);
		}
		catch (Exception e)
		{
			UnityThreadDispatcher.LogError(e.Message);
			ConnectionFailed();
		}
	}
	public override void Disconnect()
	{
		try {
			tcpClient.Close();
		} catch (Exception e) {}
		try {
			tcpStream.Close();
		} catch (Exception e) {}

		// The override closes the client and stream again inside its own catches before the base
		// queues the GRACEFUL event.
		Disconnected(DisconnectReason.GRACEFUL);
	}
	public override void Disconnected(DisconnectReason reason)
	{
		try {
			tcpClient.Close();
		} catch (Exception e) {}
		try {
			tcpStream.Close();
		} catch (Exception e) {}
		base.Disconnected(reason);
	}

	private void ConnectCallback(IAsyncResult ar)
	{
		try
		{
			tcpClient.EndConnect(ar);

			tcpStream = tcpClient.GetStream();
			Connected();

			//get async data
			tcpStream.BeginRead(buffer, 0, buffer.Length, ReadCallback, this);
		}
		catch (Exception e)
		{
			UnityThreadDispatcher.LogException(e);
			ConnectionFailed();
		}
	}

	private void ReadCallback(IAsyncResult ar)
	{
		try
		{
			int readLength = tcpStream.EndRead(ar);
			if (readLength > 0)
			{
				//convert to byte array
				var bytes = new byte[readLength];
				System.Buffer.BlockCopy(buffer, 0, bytes, 0, readLength);
				DataReceived(bytes);

				//read ended with content, try to read again
				tcpStream.BeginRead(buffer, 0, buffer.Length, ReadCallback, this);
			}
			else //no byte read, probably end of the stream
			{
				// A zero-length read is how NetworkStream reports that the remote side closed.
				Disconnected(DisconnectReason.SERVER_CLOSED);
			}
		}
		catch (System.ObjectDisposedException e)
		{
			//user has closed the connection
		}
		catch (Exception e)
		{
			UnityThreadDispatcher.LogException(e);
			Disconnected(GetDisconnectReason(e));
		}
	}

	private void SendCallback(IAsyncResult ar)
	{
		try
		{
			tcpStream.EndWrite(ar);
		}
		catch (System.ObjectDisposedException e)
		{
			//user has closed the connection
		}
		catch (Exception e)
		{
			UnityThreadDispatcher.LogException(e);
			Disconnected(GetDisconnectReason(e));
		}
		// Cleared on every outcome so the next LateUpdate can start another write; after a failure
		// IsConnected is false and nothing more is written.
		IsSending = false;
	}

	public override void SendData(byte[] buffer, int count)
	{
		// Copied because Flush resets the shared send buffer and refills it while this chunk may
		// still wait in the queue.
		byte[] data = new byte[count];
		Buffer.BlockCopy(buffer, 0, data, 0, count);
		MessageQueue.Enqueue(data);
	}
	private void ReallySend(byte[] data)
	{
		IsSending = true;
		tcpStream.BeginWrite(data, 0, data.Length, SendCallback, this);

		sendTimer.Restart();
	}
	public override void LateUpdate()
	{
		base.LateUpdate();

		// Only one write runs at a time; everything queued while it runs goes out together in the
		// next batch. Nothing is written while the stream is not connected.
		if (IsConnected && !IsSending && MessageQueue.Count > 0)
		{
			// A lone entry goes out unchanged, without repacking.
			if (MessageQueue.Count == 1){
				ReallySend(MessageQueue.Dequeue());
			} else {
				//combine multiple messages into one buffer to send, to save on bandwidth
				MemoryStream ms = new MemoryStream();
				int count = 0;
				int skipped = 0;
				Dictionary<uint, byte[]> lastInputsByPlayer = new Dictionary<uint, byte[]>();
				while (MessageQueue.Count > 0) {
					// Each queued chunk may hold several packets from one flush; they are split
					// back out, passed through CompressData one by one and concatenated into a
					// single write.
					MemoryStream dataMemStream = new MemoryStream( MessageQueue.Dequeue());
					foreach (var packet in Message.GetMultiplayerPackets(ref dataMemStream))
					{
						packet.CompressData();
						ms.Write(packet.Data, 0, packet.Data.Length);
						count++;
					}
				}
				foreach (var kv in lastInputsByPlayer)
				{
					ms.Write(kv.Value, 0, kv.Value.Length);
					count++;
				}

				ReallySend(ms.ToArray());
				Debug.Log("Combined " + count + " packets into one, total bytes: " + ms.Length + ", queue size: " + MessageQueue.Count + ", skipped messages: " + skipped);
			}
		}

		if (IsConnected)
		{
			// While connected, the queue length is sampled about once per second, which shows
			// whether writes keep up with sends.
			queueSizeLogTimer += UnityEngine.Time.deltaTime;
			if (queueSizeLogTimer >= 1f)
			{
				queueSizeLogTimer = 0f;
				SendQueueSizeHistory.Add(MessageQueue.Count);
			}
		}
	}
}

public class SocketHelper : MonoSingleton<SocketHelper>
{
	public List<SocketConnection> AllConnections = new List<SocketConnection>();
	/// <summary>
	/// Only TCP connections are created; any other protocol throws NotSupportedException.
	/// </summary>
	public SocketConnection CreateConnection(string host, int port, ProtocolType protocol)
	{
		if (protocol == ProtocolType.Tcp)
		{
			TcpConnection conn = new TcpConnection(host, port);
			AllConnections.Add(conn);
			return conn;
		}

		throw new System.NotSupportedException();
	}
	public override void OnAwake()
	{
		// The event is static, so every connection's disconnect, wherever it is raised, removes
		// that connection from AllConnections.
		SocketConnection.OnDisconnected += OnDisconnected;
	}
	void OnDestroy()
	{
		// Unsubscribed first so the final HandleEvents below does not edit AllConnections through
		// OnDisconnected; other listeners still receive the disconnect.
		SocketConnection.OnDisconnected -= OnDisconnected;
		//clean up all connections
		foreach (var conn in AllConnections.Copy())
		{
			if (conn == null)
			{
				Debug.LogError("connection is null in AllConnections");
				continue;
			}
			conn.Disconnect();
			//allow handling of last disconnect event
			conn.HandleEvents();
		}
		AllConnections.Clear();
	}

	void FixedUpdate()
	{
		for (int i = AllConnections.Count - 1; i >= 0; i--)
		{
			var conn = AllConnections[i];
			if (conn == null)
			{
				Debug.LogError("connection is null in AllConnections");
				continue;
			}
			conn.FixedUpdate();
		}
	}
	void Update()
	{
		//traversed backwards for fast removal
		for (int i = AllConnections.Count - 1; i >= 0; i--)
		{
			var conn = AllConnections[i];
			if (conn == null)
			{
				Debug.LogError("connection is null in AllConnections");
				continue;
			}

			// conn.Update may raise OnDisconnected, which removes the entry at i; lower indices
			// are unaffected, so the loop carries on over the rest.
			conn.Update();
		}
		
	}
	void LateUpdate()
	{
		for (int i = AllConnections.Count - 1; i >= 0; i--)
		{
			var conn = AllConnections[i];
			if (conn == null)
			{
				Debug.LogError("connection is null in AllConnections");
				continue;
			}
			conn.LateUpdate();
		}
	}
	private void OnDisconnected(SocketConnection conn, DisconnectReason reason)
	{
		AllConnections.Remove(conn);
	}
}
