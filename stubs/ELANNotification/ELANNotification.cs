// Stand-in for ELAN local notifications (Android): sent notifications are kept in a list
using System;
using System.Collections.Generic;

public class ELANNotification
{
    public static readonly List<ELANNotification> Sent = new List<ELANNotification>();
    private static int _lastId;

    public string fullClassName, message, title;
    public int repetition, delay;
    public bool useSound, useVibration;
    public int ID { get; private set; }

    // Like the plug-in: the fire date becomes a delay in seconds from now.
    public void setFireDate(DateTime date)
    {
        delay = Math.Max(0, (int)(date - DateTime.Now).TotalSeconds);
    }

    public void send()
    {
        ID = ++_lastId;
        Sent.Add(this);
    }
}
