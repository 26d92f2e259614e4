/*
 * A one-shot countdown. The constructor turns the given time plus duration into an absolute end
 * time, IsEnded compares a time the caller passes in against it, and Ends fires the callback.
 */
using System;

public class PlayerClock
{
    public PlayerClock(Action onClockEnds, TimeSpan duration, DateTime currentTime)
    {
        this._onClockEnds = onClockEnds;
        this._endTime = currentTime + duration;
    }

    public void Ends()
    {
        this._onClockEnds.SafeInvoke();
    }

    public bool IsEnded(DateTime currentTime)
    {
        bool result;
        if (currentTime >= this._endTime)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    private Action _onClockEnds;

    private DateTime _endTime;
}
