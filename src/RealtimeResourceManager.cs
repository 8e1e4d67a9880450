using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Extensions.System;
using UnityEngine.SceneManagement;

#region

using UnityEngine;


#endregion

/// <summary>
/// Keeps each RealtimeResource charging one unit per ChargeInterval, both while running and for
/// time spent closed, and stores the state in PlayerPrefs.
/// </summary>
public class RealtimeResourceManager : MonoBehaviour
{
    #region Inspector

    [SerializeField] private List<RealtimeResource> resourceList;
    public IList<RealtimeResource> ResourceList
    {
        get
        {
            // Callers get a read-only list, but the resources in it can still be changed.
            return resourceList.AsReadOnly();
        }
    }

    [SerializeField] private bool useOnlyNetTime;
    /// <summary>
    /// Seconds between NTP requests in StartTicking. The reply then triggers a save; a local-time
    /// fallback does so too unless useOnlyNetTime is set.
    /// </summary>
    [SerializeField] private int savingInterval = 15;
    [SerializeField] private string ntpServer = "pool.ntp.org";

    private bool alive;
    private long lastValidTimestamp;
    private Socket socket;
    // Set by a time reply, which may arrive on a pool thread; the save itself runs in StartTicking.
    private volatile bool saveDue;

    #endregion

    #region Constants

    private const string SAVING_KEY = "RealtimeResourceManager";
    private const string TIMESTAMP_KEY = SAVING_KEY + ".LastValidTimestamp";

    #endregion

    #region Unity Methods

    private void Awake()
    {
        alive = true;

        // Must come before AccountForTime, so offline charge is added to the saved values rather
        // than to inspector defaults.
        Load();

        var localTimestamp = GetCurrentDate();

        if (PlayerPrefs.HasKey(TIMESTAMP_KEY))
        {
            // An unparsable value falls back to now, which gives no elapsed time.
            var savedTimestamp = PlayerPrefs.GetString(TIMESTAMP_KEY).ToLong(localTimestamp);
            // Example: saved 1000 and now 1600 give 600 seconds of offline charge.
            AccountForTime(((int)(localTimestamp - savedTimestamp)).ClampToPositive());
        }
        else
        {
            // On first run, record a baseline so the next start can measure time away.
            PlayerPrefs.SetString(TIMESTAMP_KEY, localTimestamp.ToString());
        }

        SceneManager.sceneLoaded += OnSceneLoaded;
        StartCoroutine(StartTicking());
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        // The timestamp is written with the values, so time played since the last save is not
        // credited again as time away. PlayerPrefs.Save is not called.
        SaveAllData();
    }

    #endregion

    public RealtimeResource GetResource(string resourceName)
    {
        return resourceList.Find(r => r.Name == resourceName);
    }

    public int GetCurrentValue(string resourceName)
    {
        var resource = resourceList.Find(r => r.Name == resourceName);
        // -1 marks an unknown name.
        return resource != null ? resource.CurrentValue : -1;
    }

    public int GetChargingTimeSeconds(string resourceName)
    {
        var resource = resourceList.Find(r => r.Name == resourceName);
        return resource != null ? resource.SecondsToCharge : -1;
    }

    public string GetChargingTimeText(string resourceName)
    {
        var resource = resourceList.Find(r => r.Name == resourceName);
        if (resource != null)
        {
            if (resource.IsCurrentlyChargable)
            {
                // Only the Minutes and Seconds parts are printed, so 125 seconds shows "2:05".
                var timeValue = System.TimeSpan.FromSeconds(resource.SecondsToCharge);
                return string.Format("{0:0}:{1:00}", timeValue.Minutes, timeValue.Seconds);
            }

            // A full or non-chargeable resource shows no countdown.
            return string.Empty;
        }

        return string.Empty;
    }

    private void AccountForTime(int seconds)
    {
        // Offline credit is at least 1 second and at most one day (86400 s).
        seconds = seconds.ClampTo(1, 86400);

        foreach (var resource in resourceList)
        {
            // ChargeInterval must be nonzero. Time already spent on the current charge counts too.
            // Example: 1000 s away with 250 s to go at a 300 s interval adds 3 units and leaves 150 s.
            var chargedSeconds = seconds + resource.ChargeInterval - resource.SecondsToCharge;
            var incrementsAccountedFor = chargedSeconds / resource.ChargeInterval;
            var unaccountedForSeconds = resource.ChargeInterval - chargedSeconds % resource.ChargeInterval;

            // Charging stops at the chargable maximum; a value above it, gained otherwise, is kept.
            if (resource.IsCurrentlyChargable)
            {
                resource.CurrentValue += incrementsAccountedFor;
                resource.CurrentValue = resource.CurrentValue.ClampTo(0, resource.ChargableMaximum);
            }

            // A resource that can still charge keeps the time left to its next unit. One that cannot
            // restarts at the full interval.
            resource.SecondsToCharge = resource.IsCurrentlyChargable ? unaccountedForSeconds : resource.ChargeInterval;
        }
    }

    private long GetCurrentDate()
    {
        return DateTime.Now.ToUnixSeconds();
    }

    private void Load()
    {
        foreach (var resource in resourceList)
        {
            var key = SAVING_KEY + ".SecondsToCharge." + resource.Name;
            if (PlayerPrefs.HasKey(key))
            {
                resource.SecondsToCharge = PlayerPrefs.GetInt(key, resource.ChargeInterval);
            }

            key = SAVING_KEY + ".CurrentValue." + resource.Name;
            if (PlayerPrefs.HasKey(key))
            {
                resource.CurrentValue = PlayerPrefs.GetInt(key, resource.ChargableMaximum);
            }
        }
    }

    private void SaveAllData()
    {
        // Uses the device clock, even when called after an NTP reply.
        lastValidTimestamp = GetCurrentDate();
        PlayerPrefs.SetString(TIMESTAMP_KEY, lastValidTimestamp.ToString());

        SaveResourceData();
    }

    private void SaveResourceData()
    {
        foreach (var resource in resourceList)
        {
            var key = SAVING_KEY + ".SecondsToCharge." + resource.Name;
            PlayerPrefs.SetInt(key, resource.SecondsToCharge);

            key = SAVING_KEY + ".CurrentValue." + resource.Name;
            PlayerPrefs.SetInt(key, resource.CurrentValue);
        }
    }

    #region NTP Methods

    public void RequestNetTime()
    {
        try
        {
            var ntpData = new byte[48];
            // First byte of an NTP client request: leap indicator 0, version 3, mode 3.
            ntpData[0] = 0x1B;
            // Only the first resolved address is tried.
            var addresses = Dns.GetHostEntry(ntpServer).AddressList;

            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Connect(new IPEndPoint(addresses[0], 123));
            socket.ReceiveTimeout = 1000;
            // ReceiveTimeout does not apply to ReceiveAsync, so the socket is closed after that time;
            // a receive still pending then fails and reports local time.
            var requestSocket = socket;
            Task.Delay(socket.ReceiveTimeout).ContinueWith(t => requestSocket.Close());

            var sendingEventArgs = new SocketAsyncEventArgs();
            sendingEventArgs.SetBuffer(ntpData, 0, ntpData.Length);
            sendingEventArgs.Completed += OnSocketSendingCompleted;

            // An operation that completes at once raises no Completed event, so its handler is called here.
            if (!socket.SendAsync(sendingEventArgs)) OnSocketSendingCompleted(socket, sendingEventArgs);
        }
        catch (Exception e)
        {
            if (socket != null)
            {
                socket.Close();
            }

            Debug.LogFormat("Could not get NTP time. {0}", e);

            // Any DNS or socket failure reports local time, which leads to a save unless
            // useOnlyNetTime is set.
            OnTimeObtained(false, LocalTime());
        }
    }

    private void OnSocketSendingCompleted(object sender, SocketAsyncEventArgs e)
    {
        // The request's own socket: the field may already hold a later request's.
        var socket = (Socket)sender;
        e.Completed -= OnSocketSendingCompleted;

        if (e.SocketError == SocketError.Success)
        {
            e.Completed += OnSocketReceivingCompleted;
            // The same event args and buffer carry the reply, overwriting the request bytes.
            if (!socket.ReceiveAsync(e)) OnSocketReceivingCompleted(socket, e);
        }
        else
        {
            if (socket != null)
            {
                socket.Close();
            }

            Console.WriteLine("Socket Error: {0}", e.SocketError);
            OnTimeObtained(false, LocalTime());
        }
    }

    private void OnSocketReceivingCompleted(object sender, SocketAsyncEventArgs e)
    {
        var socket = (Socket)sender;
        e.Completed -= OnSocketReceivingCompleted;

        if (e.SocketError == SocketError.Success)
        {
            var ntpData = e.Buffer;

            // Bytes 40-47 hold the NTP transmit timestamp: 32-bit seconds since 1900 and a 32-bit
            // binary fraction.
            var intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | ntpData[43];
            var fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | ntpData[47];

            socket.Close();

            // The fraction becomes milliseconds: 0x80000000 adds 500 ms. The result is seconds
            // since 1900 with millisecond precision.
            var seconds = ((intPart * 1000ul) + ((fractPart * 1000ul) / 0x100000000ul)) * 0.001;

            OnTimeObtained(true, seconds);
        }
        else
        {
            if (socket != null)
            {
                socket.Close();
            }

            Console.WriteLine("Socket Error: {0}", e.SocketError);
            OnTimeObtained(false, LocalTime());
        }
    }

    private double LocalTime()
    {
        // Uses the same 1900 UTC epoch as NTP, so both sources are comparable.
        return DateTime.UtcNow.Subtract(new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    #endregion

    #region Callbacks

    private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        SaveAllData();
        // Flush to disk on every scene change.
        PlayerPrefs.Save();
    }

    private void OnTimeObtained(bool isNetTime, double timestamp)
    {
        // The timestamp argument is unused, because the save reads the device clock. Local time
        // is refused only when useOnlyNetTime is set.
        if (isNetTime || !useOnlyNetTime)
        {
            saveDue = true;
        }
    }

    #endregion

    #region Coroutines

    private IEnumerator StartTicking()
    {
        var secondsToSave = savingInterval;

        while (alive)
        {
            // Realtime wait, so the countdown ignores Time.timeScale.
            yield return new WaitForSecondsRealtime(1.0f);

            // account for 1 second passed
            foreach (var resource in resourceList)
            {
                // A non-chargeable resource keeps its countdown frozen.
                if (resource.IsCurrentlyChargable)
                {
                    resource.SecondsToCharge--;
                }

                if (resource.SecondsToCharge <= 0)
                {
                    // time to add one charge...
                    resource.CurrentValue++;

                    // resets cooldown anyway because either it charged or it got filled already.
                    resource.SecondsToCharge = resource.ChargeInterval;
                }
            }

            // The save a time reply asked for runs here, on the main thread.
            if (saveDue)
            {
                saveDue = false;
                SaveAllData();
            }

            secondsToSave--;
            // Saving waits for OnTimeObtained to receive the time reply.
            if (secondsToSave <= 0)
            {
                secondsToSave = savingInterval;
                RequestNetTime();
            }
        }
    }

    #endregion
}
