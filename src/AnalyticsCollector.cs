/*
 * Collects analytics events, stamps each with user, device, build, scene, menu, time and session
 * data, and buffers them in memory under a lock. When AutoSave is on and the buffer reaches
 * LocalStorageEventInterval, the batch becomes a hashed JSON packet. A background task writes it
 * to a file, and that file's path is queued. Each frame, Update uploads one queued file while no
 * request is active. Success deletes the file and failure re-queues it. Files left in the storage
 * folder are queued on awake, so unsent batches carry over between runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class AnalyticsCollector : AnalyticsCollector<AnalyticsEvent>
{
    UserInformation userInfo = new UserInformation();
    /// <summary>
    /// A null metadata argument becomes an empty dictionary, so stored events never carry null
    /// Metadata.
    /// </summary>
    public override void StoreEvent(string eventData, Dictionary<string, object> metaData = null)
    {
        StoreEvent(new AnalyticsEvent {EventData = eventData, Metadata = metaData ?? new Dictionary<string, object>()});
    }

    /// <summary>
    /// A null params array yields empty metadata. Duplicate keys keep the last value:
    /// ("a",1),("a",2) gives a=2.
    /// </summary>
    public override void StoreEvent(string eventData,  params KeyValuePair<string,object>[] metaDataItems)
    {
        var metaData = new Dictionary<string, object>();
        
        if (metaDataItems != null)
        {
            foreach (var item in metaDataItems)
            {
                metaData[item.Key] = item.Value;
            }
        }

        StoreEvent(eventData, metaData);
    }

    /// <summary>
    /// Fills the shared userInfo from the current user and device, sets the event's version, scene,
    /// menu, both timestamps and session ID, then buffers it through the base method.
    /// </summary>
    public override void StoreEvent(AnalyticsEvent eventObject)
    {
        userInfo.UserId = User.Me.Id;
        userInfo.DeviceId = User.Me.DeviceId;
        userInfo.GoogleId = "";
        userInfo.GameCenterId = "";
        userInfo.Username = User.Me.Username;
        userInfo.OS = SystemInfo.operatingSystem;
        userInfo.DeviceName = SystemInfo.deviceName;
        userInfo.DeviceModel = SystemInfo.deviceModel;

        eventObject.Version = Application.version;
        eventObject.Scene = SceneManager.GetActiveScene().name;
        // Falls back to "game" when no MenuStateController instance exists or its current state is
        // null.
        eventObject.Menu = MenuStateController.Instance?.GetCurrentState() ?? "game";
        eventObject.TimestampUtc = DateTime.UtcNow;
        eventObject.TimestampLocal = DateTime.Now;
        eventObject.SessionID = sessionID;
        eventObject.User = userInfo;


        base.StoreEvent(eventObject);
    }

    /// <summary>
    /// Called from SaveFile while the lock is held and before currentData is replaced. The hash is
    /// computed only after Events, Database and Collection are set, then the packet is serialized
    /// without indentation.
    /// </summary>
    protected override string SerializePacket()
    {
        var packet = new AnalyticsPacket
        {
            Events = currentData,
            Database = Database,
            Collection = Collection
        };
        
        packet.Hash = packet.CalculateHash();

        
        return packet.GetJsonString(Formatting.None);
    }
    
    
}

public abstract class AnalyticsCollector<T> : MonoSingleton<AnalyticsCollector<T>>
{
    [Tooltip("How many events to store in one batch of events. Use low value to prevent high memory allocation while serializing the JSON array to file.")]
    public int LocalStorageEventInterval = 20;
    [Tooltip("Should we serialize files automatically once current file has more than the Local Storage Event Interval events?")]
    public bool AutoSave = true;
    [Tooltip("Should we upload automatically if CanUpload() returns true?")]
    public bool AutoUpload = true;
    public HttpServerInfo ServerInfo;

    public string Database = "stumbleguys";
    public string Collection = "events";
    public string Endpoint = "raw_events";

    protected List<T> currentData = new List<T>();
    protected string sessionID;

    private string localStoragePath;
    /// <summary>
    /// Holds file paths waiting for upload. It is filled by background save tasks and on awake, and
    /// drained by Upload.
    /// </summary>
    private PlaynomicsPlugin.ConcurrentQueue<string> uploadQueue = new PlaynomicsPlugin.ConcurrentQueue<string>();
    private string typeName = typeof(T).FullName;
    private object lockObject = new object();
    private HttpRequest currentRequest;
    /// <summary>
    /// The last millisecond value used for a file name, so names keep increasing within a session.
    /// </summary>
    private long lastFileMillis;

    protected abstract string SerializePacket();

    public string BaseUrl => $"{Hosts.AnalyticsProtocol}{Hosts.AnalyticsHost}:{Hosts.AnalyticsPort}";

    /// <summary>
    /// False before any request has been created.
    /// </summary>
    public bool IsRequesting => currentRequest?.IsRequesting ?? false;

    /// <summary>
    /// Each awake starts a new session ID. The search is recursive, so files in the
    /// Database/Collection subfolders written by earlier runs are queued too.
    /// </summary>
    public override void OnAwake()
    {
        sessionID = Guid.NewGuid().ToString();
        localStoragePath = Application.persistentDataPath + "/analytics";
        
        Directory.CreateDirectory(localStoragePath);

        foreach (var file in Directory.EnumerateFiles(localStoragePath, "*.json", SearchOption.AllDirectories))
        {
            uploadQueue.Enqueue(file);
        }
    }

    private void OnDestroy()
    {
    }

    private bool CanUpload()
    {
        return !IsRequesting && uploadQueue.Count > 0;
    }

    /// <summary>
    /// Because CanUpload requires no active request, at most one upload is in flight at a time.
    /// </summary>
    void Update()
    {
        if (AutoUpload && CanUpload())
        {
            Upload();
        }
    }

    string GetFilename()
    {
        // Millisecond timestamps name the files; a save in the same millisecond as the last one
        // takes the next, so no two saves share a name.
        lastFileMillis = Math.Max(NetUtils.TimestampMillis(), lastFileMillis + 1);
        // Files are grouped as analytics/{Database}/{Collection}/{millis}.json under
        // persistentDataPath.
        return $"{localStoragePath}/{Database}/{Collection}/{lastFileMillis}.json";
    }

    string GetUrl(string path)
    {
        // Upload already passes "/" + Endpoint, so "raw_events" becomes BaseUrl + "/raw_events"
        // with no doubled slash.
        if (!path.StartsWith("/")) path = "/" + path;

        return BaseUrl + path;
    }
    
    /// <summary>
    /// An empty buffer returns a completed task and creates no file. Serialization and the list
    /// swap happen under the lock, so events stored during the write go into the next batch. Only
    /// the file write runs on a pool thread.
    /// </summary>
    public Task SaveFile()
    {
        lock (lockObject)
        {
            if (currentData.Count > 0)
            {
                string filename = GetFilename();
                
                Directory.CreateDirectory(Path.GetDirectoryName(filename));
                Debug.Log($"Save {currentData.Count} analytics events to {filename}");
                var timer = new Stopwatch();
                timer.Start();
                // copy list and empty current -> file contains the events as the list contained when SaveFile was called
                string json = SerializePacket();
                currentData = new List<T>();
                return Task.Run(() =>
                {
                    File.WriteAllText(filename, json);
                    // The path is enqueued only after the write finishes, so Upload never reads a
                    // partly written file.
                    uploadQueue.Enqueue(filename);
                    timer.Stop();

                    UnityThreadDispatcher.Log($"Saved {filename} ({json.Length} bytes) in {timer.ElapsedMilliseconds} ms");
                });
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// If a request is running, returns that request's task instead of starting another. Otherwise
    /// it dequeues one file, reads it synchronously and posts it as JSON.
    /// </summary>
    public Task Upload()
    {
        if (IsRequesting)
        {
            Debug.Log("Already sending data...");
            return currentRequest?.RequestTask ?? Task.CompletedTask;
        }
        if (uploadQueue.Count == 0)
        {
            Debug.Log("No events to send");
            return Task.CompletedTask;
        }
        string file = uploadQueue.Dequeue();
        byte[] data = File.ReadAllBytes(file);
        string url = GetUrl("/" + Endpoint);
        
        Debug.Log("Found events to send from " + file + " to " + url);

        currentRequest = MonoSingleton<HttpHelper>.Instance.CreateWebRequest(url, (req) =>
        {
            if (req.IsSuccess)
            {
                File.Delete(file);
                Debug.Log($"Analytics event OK for {file} ({data.Length} bytes)");
            }
            else
            {
                Debug.LogError("Analytics error: " + req.ErrorMessage);
                // Re-enqueueing puts the file at the back, so other pending files are tried before
                // it again.
                uploadQueue.Enqueue(file);  // retry later
            }
        }, data, null, "application/json");
        
        // ServerInfo is dereferenced here, so it has to be assigned before any upload starts.
        currentRequest.RequestCompression = ServerInfo.RequestCompression;
        currentRequest.ResponseDecompression = ServerInfo.ResponseDecompression;

        currentRequest.StartRequest();
        return currentRequest.RequestTask;
    }

    public abstract void StoreEvent(string eventData, Dictionary<string, object> metaData = null);
    
    public abstract void StoreEvent(string eventData,  params KeyValuePair<string,object>[] metaDataItems);

    /// <summary>
    /// The count is checked outside the lock, and SaveFile takes the lock again. With the default
    /// interval of 20, the 20th buffered event triggers a save. With AutoSave off, the buffer grows
    /// until SaveFile is called.
    /// </summary>
    public virtual void StoreEvent(T eventObject)
    {
        
        lock (lockObject)
        {
            currentData.Add(eventObject);
            Debug.Log($"Store event of type {typeName}. Current count: {currentData.Count}");
        }

        if (AutoSave && currentData.Count >= LocalStorageEventInterval)
        {
            SaveFile();
        }
    }
}
