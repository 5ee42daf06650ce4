using System;

/// <summary>
/// Counter that calls its trigger with true when it leaves zero and with false when it comes back
/// to zero. Reads as true while nonzero; it never goes below zero.
/// </summary>
public class ZeroCounterTrigger
{
    private readonly Action<bool> trigger;

    public ZeroCounterTrigger(Action<bool> trigger)
    {
        this.trigger = trigger;
    }

    public int State { get; private set; }

    public static ZeroCounterTrigger operator ++(ZeroCounterTrigger counter)
    {
        counter.State++;
        if (counter.State == 1)
        {
            counter.trigger(true);
        }
        return counter;
    }

    public static ZeroCounterTrigger operator --(ZeroCounterTrigger counter)
    {
        // At zero there is nothing left to release: the counter never goes below it.
        if (counter.State == 0)
        {
            return counter;
        }
        counter.State--;
        if (counter.State == 0)
        {
            counter.trigger(false);
        }
        return counter;
    }

    public static implicit operator bool(ZeroCounterTrigger counter)
    {
        return counter.State != 0;
    }
}
