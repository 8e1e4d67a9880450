/*
 * Asks an NTP server for the current time over UDP and passes each result to the caller's callback
 * and to OnTimeRetrieved. The socket work finishes on pool threads, so every outcome is put on a
 * locked queue. That outcome is network time or, on any failure, local time. A coroutine started
 * in Awake takes at most one entry per quarter second and runs the listeners on the main thread.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

public class TimeManager : MonoBehaviour
{
    private Socket socket;
    [SerializeField] private string ntpServer = "pool.ntp.org";

    public event Action<TimeManagerResult> OnTimeRetrieved = a => { };
    private bool alive;

    public void RequestTime()
    {
        // The result still reaches OnTimeRetrieved; only the per-request callback is empty.
        RequestTimeWithCallback(a => { });
    }

    public void RequestTimeWithCallback(Action<TimeManagerResult> callback)
    {
        try
        {
            var ntpData = new byte[48];
            ntpData[0] = 0x1B;
            // An empty address list makes addresses[0] throw, and the catch then queues local
            // time. Only the first address is tried, over IPv4, on the NTP port.
            var addresses = Dns.GetHostEntry(ntpServer).AddressList;

            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Connect(new IPEndPoint(addresses[0], 123));
            socket.ReceiveTimeout = 1000;
            // ReceiveTimeout does not apply to ReceiveAsync, so the socket is closed after that time;
            // a receive still pending then fails and the local time is queued.
            var requestSocket = socket;
            Task.Delay(socket.ReceiveTimeout).ContinueWith(t => requestSocket.Close());

            var sendingEventArgs = new SocketAsyncEventArgs();
            sendingEventArgs.SetBuffer(ntpData, 0, ntpData.Length);
            // The callback travels on the event args through send and receive, so each reply
            // reaches the caller that asked for it.
            sendingEventArgs.UserToken = callback;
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

            // A failed request still gets an answer, marked as not from the network.
            lock (resultQueue) resultQueue.Add(Tuple.Create(LocalTime(), callback));
        }
    }

    #region Callbacks

    private void OnSocketSendingCompleted(object sender, SocketAsyncEventArgs e)
    {
        // The request's own socket: the field may already hold a later request's.
        var socket = (Socket)sender;
        e.Completed -= OnSocketSendingCompleted;

        if (e.SocketError == SocketError.Success)
        {
            e.Completed += OnSocketReceivingCompleted;
            // The same event args and buffer receive the reply, so its 48 bytes overwrite the
            // request in place.
            if (!socket.ReceiveAsync(e)) OnSocketReceivingCompleted(socket, e);
        }
        else
        {
            if (socket != null)
            {
                socket.Close();
            }

            Console.WriteLine("Socket Error: {0}", e.SocketError);

            lock (resultQueue) resultQueue.Add(Tuple.Create(LocalTime(), (Action<TimeManagerResult>)e.UserToken));
        }
    }

    private void OnSocketReceivingCompleted(object sender, SocketAsyncEventArgs e)
    {
        var socket = (Socket)sender;
        e.Completed -= OnSocketReceivingCompleted;

        if (e.SocketError == SocketError.Success)
        {
            var ntpData = e.Buffer;

            // These bytes hold the reply's transmit timestamp. Bytes 40 to 43 are big-endian whole
            // seconds, and bytes 44 to 47 are the binary fraction of a second.
            var intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | ntpData[43];
            var fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | ntpData[47];

            socket.Close();

            // The fraction is scaled to whole milliseconds and truncated. For example, a fraction
            // of 0x80000000 adds 500 ms, giving intPart plus 0.5 seconds.
            var seconds = ((intPart * 1000UL) + ((fractPart * 1000UL) / 0x100000000UL)) * 0.001;

            lock (resultQueue) resultQueue.Add(Tuple.Create(new TimeManagerResult(true, seconds), (Action<TimeManagerResult>)e.UserToken));
        }
        else
        {
            if (socket != null)
            {
                socket.Close();
            }

            Console.WriteLine("Socket Error: {0}", e.SocketError);

            lock (resultQueue) resultQueue.Add(Tuple.Create(LocalTime(), (Action<TimeManagerResult>)e.UserToken));
        }
    }

    #endregion

    #region Special

    /// <summary>
    /// Counted from the same epoch as NTP seconds, so local and network results can be compared
    /// with CompareTo.
    /// </summary>
    public TimeManagerResult LocalTime()
    {
        return new TimeManagerResult(false, DateTime.UtcNow.Subtract(new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
    }

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        alive = true;
        StartCoroutine(StartCheckingForResults());
    }

    private void OnDestroy()
    {
        // Ends the checking loop; entries still queued, or added later, are never delivered.
        alive = false;
    }

    #endregion

    #region Cooroutines

    /// <summary>
    /// Socket completions only add entries here, on pool threads, so adding and taking lock the list.
    /// Listeners are invoked from the coroutine.
    /// </summary>
    private List<Tuple<TimeManagerResult, Action<TimeManagerResult>>> resultQueue = new List<Tuple<TimeManagerResult, Action<TimeManagerResult>>>();

    private IEnumerator StartCheckingForResults()
    {
        while (alive)
        {
            // WaitForSeconds follows scaled time, so while timeScale is 0 no results are
            // delivered.
            yield return new WaitForSeconds(0.25f);
            // Only this coroutine removes entries, so a count seen above 0 stays so.
            if (resultQueue.Count > 0)
            {
                Tuple<TimeManagerResult, Action<TimeManagerResult>> item;
                lock (resultQueue)
                {
                    item = resultQueue[0];
                    resultQueue.RemoveAt(0);
                }

                // Listeners run after the lock is released, so a slow listener never holds up a
                // pool thread that is adding a result.
                OnTimeRetrieved(item.Item1);
                item.Item2(item.Item1);
            }
        }
    }

    #endregion
}
