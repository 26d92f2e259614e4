/*
 * Tests CommandQueue with commands that log their name when executed or terminated, and that
 * complete only when the test calls Finish, so each step of the queue can be seen. The tests cover
 * priority order, exclusive adds and flushing. Each test ends with RemoveListeners, because queues
 * are started through the shared Events bus.
 */
using System.Collections.Generic;
using Xunit;

public class CommandQueueTests
{
    /// <summary>
    /// Finish calls the protected Complete, which lets the queue start its next command. Terminate
    /// logs before calling the base, so the log shows the termination.
    /// </summary>
    private class TestCommand : AbstractCommand
    {
        public readonly string Name;
        public readonly List<string> Log;
        public TestCommand(string name, CommandQueue.CommandPriority priority, List<string> log) { Name = name; Priority = priority; Log = log; }
        public override bool CanExecute() { return true; }
        public override void Execute() { Log.Add(Name); }
        public override void Terminate() { Log.Add("terminated " + Name); base.Terminate(); }
        public void Finish() { Complete(); }
    }
    /// <summary>
    /// A separate type with a fixed SHOW_CRM priority, so the exclusive add and the type lookup
    /// have a type of their own to find.
    /// </summary>
    private class OtherCommand : TestCommand
    {
        public OtherCommand(string name, List<string> log) : base(name, CommandQueue.CommandPriority.SHOW_CRM, log) { }
    }

    [Fact]
    public void CommandsRunOneAtATimeByPriorityThenInTheOrderAdded()
    {
        var log = new List<string>();
        var queue = new CommandQueue();
        var crm = new TestCommand("crm", CommandQueue.CommandPriority.SHOW_CRM, log);
        var quest1 = new TestCommand("quest1", CommandQueue.CommandPriority.OPEN_QUEST_PANEL, log);
        var quest2 = new TestCommand("quest2", CommandQueue.CommandPriority.OPEN_QUEST_PANEL, log);
        var ftue = new TestCommand("ftue", CommandQueue.CommandPriority.OPEN_FTUE, log);
        queue.AddCommand(crm);
        queue.AddCommand(quest1);
        queue.AddCommand(quest2);
        queue.AddCommand(ftue);
        Assert.Empty(log);

        // Nothing runs until ExecuteCommandEvent is raised. Then only OPEN_FTUE starts, as the
        // highest priority, even though it was added last.
        Events.Instance.Raise(new ExecuteCommandEvent());
        Assert.Equal(new[] { "ftue" }, log);
        Assert.True(queue.IsExecuting);

        // Each Finish starts the next command: the two quests in the order they were added, then
        // crm, which has the lowest priority and so runs last.
        foreach (var c in new[] { ftue, quest1, quest2 }) c.Finish();
        Assert.Equal(new[] { "ftue", "quest1", "quest2", "crm" }, log);
        crm.Finish();
        Assert.False(queue.IsExecuting);
        queue.RemoveListeners();
    }

    [Fact]
    public void AnExclusiveCommandIsNotQueuedTwice()
    {
        var log = new List<string>();
        var queue = new CommandQueue();
        queue.AddCommand(new OtherCommand("a", log), exclusive: true);
        queue.AddCommand(new OtherCommand("b", log), exclusive: true);
        Assert.Equal(1, queue.QueuedCommandsCount);
        Assert.True(queue.IsCommandTypeInQueue<OtherCommand>());
        queue.RemoveListeners();
    }

    [Fact]
    public void FlushDropsTheQueuedCommandsAndTerminatesTheRunningOne()
    {
        var log = new List<string>();
        var queue = new CommandQueue();
        // forceExecution starts the command at once without the event, so the flush has a running
        // command to terminate.
        queue.AddCommand(new TestCommand("running", CommandQueue.CommandPriority.OPEN_FTUE, log), forceExecution: true);
        queue.AddCommand(new TestCommand("waiting", CommandQueue.CommandPriority.SHOW_CRM, log));
        queue.FlushCommandQueue();
        // The waiting command never logs, because the flush drops it unexecuted.
        Assert.Equal(new[] { "running", "terminated running" }, log);
        Assert.False(queue.IsExecuting);
        Assert.Equal(0, queue.QueuedCommandsCount);
        queue.RemoveListeners();
    }
}
