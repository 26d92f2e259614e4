/*
 * Checks how the Events singleton keeps and calls listeners for each event type. Listeners are
 * called in the order they were registered, and re-adding one moves it to the end unless
 * duplicates are allowed. A removed listener is not called, and raising an event with no listeners
 * does nothing, but raising null throws.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class EventsTests
{
    private class PingEvent : GameEvent { }
    /// <summary>
    /// No test ever adds a listener for this type, so raising it covers the case with no listeners.
    /// </summary>
    private class UnheardEvent : GameEvent { }

    [Fact]
    public void ListenersRunInRegistrationOrderAndADuplicateIsReplacedAtTheEnd()
    {
        var calls = new List<string>();
        Events.EventDelegate<PingEvent> a = e => calls.Add("a");
        Events.EventDelegate<PingEvent> b = e => calls.Add("b");
        Events.Instance.AddListener(a);
        Events.Instance.AddListener(b);
        Events.Instance.Raise(new PingEvent());
        Assert.Equal(new[] { "a", "b" }, calls);

        calls.Clear();
        // Without allowRegisterDuplicates, a is taken out and appended after b, so the order
        // becomes b, a.
        Events.Instance.AddListener(a);
        Events.Instance.Raise(new PingEvent());
        Assert.Equal(new[] { "b", "a" }, calls);

        calls.Clear();
        Events.Instance.AddListener(a, allowRegisterDuplicates: true);
        Events.Instance.Raise(new PingEvent());
        Assert.Equal(new[] { "b", "a", "a" }, calls);

        // Events.Instance outlives this test, so every registration is removed here, including
        // both copies of a, to leave no listener behind.
        Events.Instance.RemoveListener(a);
        Events.Instance.RemoveListener(a);
        Events.Instance.RemoveListener(b);
    }

    [Fact]
    public void ARemovedListenerIsNotCalled()
    {
        int calls = 0;
        Events.EventDelegate<PingEvent> a = e => calls++;
        Events.Instance.AddListener(a);
        Events.Instance.RemoveListener(a);
        Events.Instance.Raise(new PingEvent());
        Assert.Equal(0, calls);
    }

    [Fact]
    public void RaisingWithNoListenerDoesNothingAndANullEventThrows()
    {
        Events.Instance.Raise(new UnheardEvent());
        Assert.Throws<ArgumentNullException>(() => Events.Instance.Raise<UnheardEvent>(null));
    }
}
