/*
 * Subclasses System.Random to count every draw and, when the log settings entry matching its Name
 * has logging enabled, log each value with its call number and bounds. CheckLog runs in every
 * constructor, so the logging switch is fixed when the generator is created.
 */
using System;
using System.Text;
using UnityEngine;

namespace LogModuleConfigs
{
    public class StateRandom : LogModuleConfig<StateRandom> { }
}

[Serializable]
public class StateRandom : System.Random
{
    /// <summary>
    /// Raised once by each overridden Next, NextDouble and NextBytes call, before the base method
    /// draws.
    /// </summary>
    int numberOfInvokes = 0;

    private class Log : LogModule<LogModuleConfigs.StateRandom> { }
    public StateRandom()
    {
        this.Name = "StateRandom";
        CheckLog();
    }

    public StateRandom(string name = "")
    {
        this.Name = name;
        CheckLog();

        if (this.ShouldDebugStateRandom)
        {
            Log.i("StateRandom {0} debug: no seed", name, this.Seed);
        }
    }

    /// <summary>
    /// Only this constructor sets Seed, so the other constructors leave it at 0. Each of the
    /// forward calls to Next(0) advances the underlying sequence and adds one to NumberOfInvokes.
    /// With forward 3, the first value the caller sees is the fourth value of the sequence, and
    /// NumberOfInvokes already reads 3.
    /// </summary>
    public StateRandom(Int32 Seed, string name = "", int forward = 0)
        : base(Seed)
    {
        this.Seed = Seed;
        this.Name = name;
        CheckLog();

        if (this.ShouldDebugStateRandom)
        {
            Log.i("StateRandom {0} debug: seed: {1}, fowrard: {2}", name, this.Seed, forward);
        }

        while (forward > 0)
        {
            Next(0);
            forward--;
        }
    }

    public int NumberOfInvokes
    {
        get { return numberOfInvokes; }
    }

    public int Seed { get; private set; }

    public string Name { get; private set; }

    private bool ShouldDebugStateRandom { get; set; }

    /// <summary>
    /// A matching entry sets the logging switch from its LogEnabled. In the editor, an unknown name
    /// is added as a new entry with logging off. Outside the editor, an unknown name leaves logging
    /// off.
    /// </summary>
    private void CheckLog()
    {
        if (LogSettings.Instance != null && LogSettings.Instance.StateRandomSettings != null)
        {
            LogSettings.StateRandomConfig config = LogSettings.Instance.StateRandomSettings.Find(x => x.Name == this.Name);
            if (config != null)
            {
                ShouldDebugStateRandom = config.LogEnabled;
            }
            else if (Application.isEditor)
            {
                config = new LogSettings.StateRandomConfig { Name = this.Name };
                LogSettings.Instance.StateRandomSettings.Add(config);
            }
        }
    }

    public override int Next(int maxValue)
    {
        numberOfInvokes++;
        return DebugStateRandom(base.Next(maxValue), maxValue);
    }

    public override int Next(int minValue, int maxValue)
    {
        numberOfInvokes++;
        return DebugStateRandom(base.Next(minValue, maxValue), minValue, maxValue);
    }

    public override void NextBytes(byte[] buffer)
    {
        numberOfInvokes++;

        base.NextBytes(buffer);

        DebugStateRandomBytes(buffer);
    }

    public override double NextDouble()
    {
        numberOfInvokes++;
        return DebugStateRandom(base.NextDouble());
    }

    /// <summary>
    /// Returns value unchanged, and logs only when the switch is on. For example, the fourth call
    /// Next(3, 7) that returns 5 on "Loot" logs "StateRandom Loot debug (Int32): numberOfInvokes:
    /// 4, value: 5, inputValues (2): [3;7]".
    /// </summary>
    private T DebugStateRandom<T>(T value, params int[] inputValues)
    {
        if (ShouldDebugStateRandom)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("StateRandom {3} debug ({0}): numberOfInvokes: {1}, value: {2}", typeof(T).Name, numberOfInvokes, value, this.Name);
            if (inputValues != null && inputValues.Length > 0)
            {
                sb.AppendFormat(", inputValues ({0}): [", inputValues.Length);
                bool first = true;
                foreach (var item in inputValues)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        sb.Append(";");
                    }
                    sb.AppendFormat("{0}", item);
                }
                sb.Append("]");
            }
            Log.i(sb);
        }

        return value;
    }

    private void DebugStateRandomBytes(byte[] buffer)
    {
        if (ShouldDebugStateRandom)
        {
            Log.i("StateRandom {2} debug (byte[]): numberOfInvokes: {0}, value: {1}", numberOfInvokes, buffer == null ? "null buffer" : buffer.ToBase64String(), this.Name);
        }
    }
}
