/*
 * Accumulates wall-clock milliseconds per named block. Each Interval call closes the running block
 * and opens a new one, and IntervalEnd only closes. Report logs the time since Start and each
 * block's share, largest first, then clears the totals.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Debug = UnityEngine.Debug;

public static class Profile
{
    private static DateTime totalStart = DateTime.Now;
    private static string measureName = string.Empty;   // always add interval for the last measured block, hence we use empty string to close it
    private static DateTime measureStart;
    private static Dictionary<string, double> measureTimes = new Dictionary<string,double>();

    public static void Interval(string name)
    {
        DateTime now = DateTime.Now;

        // close the previous interval
        if (measureName != string.Empty)
        {
            // The same name can be opened many times. Its durations add up under one key.
            if (!measureTimes.ContainsKey(measureName)) measureTimes.Add(measureName, 0.0);

            measureTimes[measureName] += (now - measureStart).TotalMilliseconds;
        }

        // begin new interval
        measureName = name;
        measureStart = DateTime.Now;
    }

    public static void IntervalEnd()
    {
        Interval(string.Empty);
    }

    public static void Start()
    {
        totalStart = DateTime.Now;
    }

    public static void Report()
    {
        // A block still open is not counted until Interval or IntervalEnd closes it. totalStart is
        // not reset here.
        double total = (DateTime.Now - totalStart).TotalMilliseconds;
         
        string s = "Total: " + total + "\n\r";
        
        foreach (KeyValuePair<string, double> item in measureTimes.OrderBy(x => -x.Value).ToList())
        {
            // The share is truncated to a whole percent and left-padded to three characters, so
            // 250 ms of 1000 ms becomes " 25".
            string percentage = ((int)(item.Value / total * 100)).ToString();

            while (percentage.Length < 3) percentage = " " + percentage; 

            s += "\t[" + percentage + "%]"+ item.Key + " : " +  item.Value + " ms\n\r";
        }

        measureTimes.Clear();
        LogModule<LogModuleConfigs.Global>.w(s);
    }
}
