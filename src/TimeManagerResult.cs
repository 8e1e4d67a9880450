/*
 * Value type pairing a time in seconds since the NTP epoch with whether it came from the network.
 * AsDateTime turns those seconds into a UTC DateTime, and CompareTo orders results by seconds
 * alone.
 */
using System;

public struct TimeManagerResult : IComparable<TimeManagerResult>
{
    private bool isFromNetwork;

    private double seconds;

    public TimeManagerResult(bool isFromNetwork, double seconds)
    {
        this.isFromNetwork = isFromNetwork;
        this.seconds = seconds;
    }

    public bool IsFromNetwork
    {
        get { return isFromNetwork; }
        set { isFromNetwork = value; }
    }

    public double Seconds
    {
        get { return seconds; }
        set { seconds = value; }
    }

    public DateTime AsDateTime
    {
        get { return new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds); }
    }

    /// <summary>
    /// The source flag plays no part, so network and local results sort together.
    /// </summary>
    public int CompareTo(TimeManagerResult other)
    {
        return seconds.CompareTo(other.seconds);
    }
}
