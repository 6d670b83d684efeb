/*
 * Keeps a clock that starts from the local UTC time, advances it with a background stopwatch, and
 * resets it from a time read off a web page. Start clears the state, starts the timer thread,
 * which publishes Elapsed seconds about every 5 ms, and then calls Sync, which runs GetNetworkTime
 * on a separate load thread. Update, on Unity's main thread, adds each new stretch of Elapsed to
 * Time. GetNetworkTime writes Time and IsOnline from the load thread, and OnDestroy sets
 * m_destroyed and aborts both threads.
 */
using System;
using System.Net;
using System.Net.Cache;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

public class TimeComponent : MonoBehaviour
{
    public DateTime Time;
    public bool IsOnline;
    public float DeltaTime;
    public float Elapsed;
	public float ElapsedUnity;

    /// <summary>
    /// The Elapsed value already added to Time, so each stopwatch interval is counted once.
    /// </summary>
    private float m_lastElapsed;

    private Thread m_loadThread;
    private Thread m_timerThread;
    /// <summary>
    /// Volatile so the load thread sees the flag that OnDestroy sets on the main thread.
    /// </summary>
    private volatile bool m_destroyed;

    public void Start()
    {
        Time = System.DateTime.UtcNow;
        DeltaTime = 0;
        Elapsed = 0;
        m_lastElapsed = 0;
		ElapsedUnity = 0;
        IsOnline = false;

        m_loadThread = new Thread(GetNetworkTime);
        m_timerThread = new Thread(OnTimerThread);

        // Sync reads m_loadThread's state, so that thread must be created above before this call.
        m_timerThread.Start();

        Sync();
    }

    public void OnTimerThread()
    {
        System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
        while (true)
        {
            Elapsed = (float)watch.Elapsed.TotalSeconds;

            Thread.Sleep(5);
        }
    }

    protected virtual void Update()
    {
        // For example, Elapsed 1.25 and m_lastElapsed 1.23 give delta 0.02, so Time moves 20 ms.
        // If the timer has not ticked since the last frame, DeltaTime keeps its previous value.
        float delta = Elapsed - m_lastElapsed;
        if (delta > 0)
        {
            DeltaTime = delta;
            m_lastElapsed = Elapsed;

            Time += TimeSpan.FromMilliseconds(delta * 1000);
        }

		// Sums Unity's frame time, which Time.timeScale scales, apart from the stopwatch clock.
		ElapsedUnity += UnityEngine.Time.deltaTime;
    }        

    public void Sync()
    {
        // A Thread can be started only once, so a used one is aborted and replaced.
        if (m_loadThread.ThreadState != ThreadState.Unstarted)
        {
            if (m_loadThread != null)
            {
                m_loadThread.Abort();
            }

            m_loadThread = new Thread(GetNetworkTime);
        }

        Debug.Log("InternetTime> Sync Request ...");

        m_loadThread.Start();
    }

    public void OnDestroy()
    {
        m_destroyed = true;
        if (m_loadThread.IsAlive)
        {
            m_loadThread.Abort();
        }

        if (m_timerThread.IsAlive)
        {
            m_timerThread.Abort();
        }
    }

    public void GetNetworkTime()
    {
        DateTime dateTime = DateTime.UtcNow;

        HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://nist.time.gov/timezone.cgi?UTC/s/0");

        request.Method = "GET";
        request.Accept = "text/html, application/xhtml+xml, */*";
        request.UserAgent = "Mozilla/5.0 (compatible; MSIE 9.0; Windows NT 6.1; Trident/5.0)";
        request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);

        HttpWebResponse result;
        try
        {
            result = (HttpWebResponse)request.GetResponse();
        }
        catch (WebException)
        {
            return; // the request of a destroyed clock, aborted by OnDestroy
        }

        // OnDestroy may run while the request blocks, so this stops a late write to Time.
        if (m_destroyed)
        {
            return;
        }

        if (result.StatusCode == HttpStatusCode.OK)
        {
            StreamReader reader = new StreamReader(result.GetResponseStream());
            string html = reader.ReadToEnd().ToUpper();

            // The page is uppercased first. Each pattern takes the text between '>' and '<', and
            // those brackets are then stripped before parsing. If parsing fails, local UtcNow is
            // used, and IsOnline is still set.
            string sTime = Regex.Match(html, @">\d+:\d+:\d+<").Value;
            string sDate = Regex.Match(html, @">\w+,\s\w+\s\d+,\s\d+<").Value;

			if (!DateTime.TryParse((sDate + " " + sTime).Replace(">", string.Empty).Replace("<", string.Empty), out dateTime))
			{
				dateTime = DateTime.UtcNow;
			}
        }

        Time = dateTime;
        IsOnline = true;

        Debug.Log("InternetTime> Time loaded [" + Time + "]");
    }

    public string TimeString
    {
        get
        {
            int day = Time.Day;
            int month = Time.Month;
            int year = Time.Year;

            int hour = Time.Hour;
            int minute = Time.Minute;
            int second = Time.Second;

            // Pads to two digits, so day 7 becomes "07".
            string dayString = day < 10 ? "0" + day : day + string.Empty;
            string monthString = month < 10 ? "0" + month : month + string.Empty;

            string hourString = hour < 10 ? "0" + hour : hour + string.Empty;
            string minuteString = minute < 10 ? "0" + minute : minute + string.Empty;
            string secondString = second < 10 ? "0" + second : second + string.Empty;

            string timeString = "Time: " + dayString + "/" + monthString + "/" + year + " - " + hourString + ":" + minuteString + ":" + secondString;

            return timeString;
        }
    }
}
