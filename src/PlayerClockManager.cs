/*
 * Keeps a UTC clock shifted by an offset and runs countdown timers. UpdateTimestamp stores the gap
 * between device time and a reference epoch-millisecond time, and CurrentUtcTime, CurrentEpoch and
 * the conversion and formatting helpers all read that shifted clock. CreateClock starts one
 * coroutine per PlayerClock, which polls until the end time passes, removes the clock from the
 * dictionary and then invokes its callback. App close, app termination or restart stops every
 * coroutine and empties the dictionary, and in that case no callback fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvtaTix.Constants;
using UnityEngine;

public class PlayerClockManager : SingletonGameObject<PlayerClockManager>
{
    /// <summary>
    /// The offset is device time minus the given time. If the device is 5 s ahead, the offset is +5
    /// s and CurrentUtcTime subtracts it. The offset is static, so every static helper shares it.
    /// </summary>
    public static void UpdateTimestamp(long millisFromEpoch)
    {
        DateTime b = PlayerClockManager.DateTimeFromMillisFromEpoch(millisFromEpoch);
        PlayerClockManager._timeOffset = DateTime.UtcNow - b;
    }

    public static DateTime CurrentUtcTime
    {
        get
        {
            // Until UpdateTimestamp runs, the offset is zero and this equals device UTC.
            return DateTime.UtcNow - PlayerClockManager._timeOffset;
        }
    }

    public static long CurrentEpoch
    {
        get
        {
            return PlayerClockManager.MillisEpochFromDateTime(PlayerClockManager.CurrentUtcTime);
        }
    }

    public static DateTime DateTimeFromMillisFromEpoch(long millisFromEpoch)
    {
        // Negative inputs are clamped to 0, so they map to Constants.Epoch itself. The result is
        // always marked Utc.
        millisFromEpoch = Math.Max(0L, millisFromEpoch);
        return new DateTime((Constants.Epoch + TimeSpan.FromMilliseconds((double)millisFromEpoch)).Ticks, DateTimeKind.Utc);
    }

    public static long MillisEpochFromDateTime(DateTime dateTime)
    {
        // The cast truncates fractional milliseconds toward zero.
        return (long)(dateTime - Constants.Epoch).TotalMilliseconds;
    }

    public static TimeSpan TimeLeftUntilMillisFromEpoch(long millisFromEpoch)
    {
        // The result is negative once the given moment is past.
        return PlayerClockManager.DateTimeFromMillisFromEpoch(millisFromEpoch) - PlayerClockManager.CurrentUtcTime;
    }

    public static long TimeLeftUntilDateTimeFromEpoch(DateTime dateTime)
    {
        // Returns milliseconds as a long, measured against the shifted clock, and negative if the
        // time has already passed.
        return PlayerClockManager.MillisEpochFromDateTime(dateTime) - PlayerClockManager.CurrentEpoch;
    }

    /// <summary>
    /// Picks a format tier. At 1 day or more it shows days and hours, at 1 hour or more hours and
    /// minutes, and at 1 second or more minutes and seconds. For example, 1 day 3 h 20 min gives
    /// days 1 and hours 3, and the minutes are dropped.
    /// </summary>
    public static string FormatTimeRemaining(TimeSpan remainingTimeSpan)
    {
        string localizedText;
        if (remainingTimeSpan.TotalDays >= 1.0)
        {
            localizedText = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(PlayerClockManager.TimeFormatDaysHoursKey);
            localizedText = localizedText.Replace(Constants.TIME_NUM_DAYS_TOKEN, remainingTimeSpan.Days.ToString());
            return localizedText.Replace(Constants.TIME_NUM_HOURS_TOKEN, remainingTimeSpan.Hours.ToString());
        }
        if (remainingTimeSpan.TotalHours >= 1.0)
        {
            localizedText = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(PlayerClockManager.TimeFormatHoursMinutesKey);
            localizedText = localizedText.Replace(Constants.TIME_NUM_HOURS_TOKEN, remainingTimeSpan.Hours.ToString());
            return localizedText.Replace(Constants.TIME_NUM_MINUTES_TOKEN, remainingTimeSpan.Minutes.ToString());
        }
        if (remainingTimeSpan.TotalSeconds >= 1.0)
        {
            localizedText = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(PlayerClockManager.TimeFormatMinutesSecondsKey);
            localizedText = localizedText.Replace(Constants.TIME_NUM_MINUTES_TOKEN, remainingTimeSpan.Minutes.ToString());
            // Only seconds are padded, so 0 min 5 s fills the tokens with "0" and "05".
            return localizedText.Replace(Constants.TIME_NUM_SECONDS_TOKEN, remainingTimeSpan.Seconds.ToString().PadLeft(2, '0'));
        }
        // Anything under one second, including negative spans, yields an empty string.
        return string.Empty;
    }

    public static string GetFormattedTimeLeftForLives(long endTimeMillisFromEpoch)
    {
        // Negative spans are clamped to zero, so an expired end time shows "00:00".
        TimeSpan timeSpan = PlayerClockManager.DateTimeFromMillisFromEpoch(endTimeMillisFromEpoch) - PlayerClockManager.CurrentUtcTime;
        if (timeSpan < TimeSpan.Zero)
        {
            timeSpan = TimeSpan.Zero;
        }
        string result;
        if (timeSpan.Hours > 0 || timeSpan.Days > 0)
        {
            // Days are folded into the hour count: 1 day 2 h 5 min 9 s becomes "26:05:09". Hours
            // are not padded.
            result = string.Format("{0}:{1:00}:{2:00}", timeSpan.Hours + timeSpan.Days * 24, timeSpan.Minutes, timeSpan.Seconds);
        }
        else
        {
            // Under an hour, both fields have two digits: 4 min 7 s becomes "04:07".
            result = string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
        }
        return result;
    }

    public static string GetUnlimitedLivesRewardTime(long unlimitedLivesMillis)
    {
        string result;
        TimeSpan timeSpan = TimeSpan.FromMilliseconds((double)unlimitedLivesMillis);
        // TotalMinutes and TotalHours are doubles, so uneven amounts print with decimals. For
        // example, 5,400,000 ms is 90 minutes, or 1.5 hours once past the limit.
        if (timeSpan.TotalMinutes <= Constants.MaxMinutesForUnlimitedLivesDisplay)
        {
            result = timeSpan.TotalMinutes.ToString() + SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("Minute_min");
        }
        else
        {
            result = timeSpan.TotalHours.ToString() + SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("Hour_hr");
        }
        return result;
    }

    private void Start()
    {
        // The dictionary only exists after Start, so CreateClock and TerminateClock need Start to
        // have run.
        this._playerClocks = new Dictionary<PlayerClock, IEnumerator>();
        Events.Instance.AddListener<AppEvent>(new Events.EventDelegate<AppEvent>(this.HandleAppEvent), false);
        Events.Instance.AddListener<ApplicationRestartEvent>(new Events.EventDelegate<ApplicationRestartEvent>(this.HandleApplicationRestart), false);
    }

    public override void OnDestroy()
    {
        Events.Instance.RemoveListener<AppEvent>(new Events.EventDelegate<AppEvent>(this.HandleAppEvent));
        Events.Instance.RemoveListener<ApplicationRestartEvent>(new Events.EventDelegate<ApplicationRestartEvent>(this.HandleApplicationRestart));
        base.OnDestroy();
    }

    private void HandleAppEvent(AppEvent evt)
    {
        AppEvent.Type eventType = evt.EventType;
        // Only Close and Terminated stop clocks. Other app event types are ignored.
        if (eventType == AppEvent.Type.Close || eventType == AppEvent.Type.Terminated)
        {
            this.TerminateAllClocks();
        }
    }

    private void HandleApplicationRestart(ApplicationRestartEvent evt)
    {
        this.TerminateAllClocks();
    }

    public PlayerClock CreateClock(TimeSpan duration, Action onClockEnds)
    {
        // The end time is taken from the shifted clock, which is the same timeline PlayerClockTick
        // checks against.
        PlayerClock playerClock = new PlayerClock(onClockEnds, duration, PlayerClockManager.CurrentUtcTime);
        IEnumerator enumerator = this.PlayerClockTick(playerClock);
        base.StartCoroutine(enumerator);
        // The enumerator is stored as the value so TerminateClock can stop exactly this clock's
        // coroutine.
        this._playerClocks.Add(playerClock, enumerator);
        return playerClock;
    }

    /// <summary>
    /// A clock that is unknown or already finished is ignored. Stopping a clock never invokes its
    /// callback.
    /// </summary>
    public void TerminateClock(PlayerClock clock)
    {
        IEnumerator coroutine = null;
        if (this._playerClocks.TryGetValue(clock, out coroutine))
        {
            base.StopCoroutine(coroutine);
            this._playerClocks.Remove(clock);
        }
    }

    public void TerminateAllClocks()
    {
        // This stops every coroutine on this behaviour, not only those tracked in the dictionary.
        base.StopAllCoroutines();
        this._playerClocks.Clear();
    }

    /// <summary>
    /// The clock is checked every 0.1 s, so a callback can fire up to about 0.1 s plus a frame
    /// after the end time.
    /// </summary>
    private IEnumerator PlayerClockTick(PlayerClock clock)
    {
        while (!clock.IsEnded(PlayerClockManager.CurrentUtcTime))
        {
            yield return new WaitForSeconds(0.1f);
        }
        // The clock is removed before the callback runs, so the callback can create or stop clocks
        // without meeting this one.
        this._playerClocks.Remove(clock);
        clock.Ends();
        yield break;
    }

    private Dictionary<PlayerClock, IEnumerator> _playerClocks;

    private static TimeSpan _timeOffset = TimeSpan.Zero;

    private static string TimeFormatDaysHoursKey = "TimeFormat_DaysAndHours";

    private static string TimeFormatHoursMinutesKey = "TimeFormat_HoursAndMinutes";

    private static string TimeFormatMinutesSecondsKey = "TimeFormat_MinutesAndSeconds";
}
