using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Encapsulates a Queue of <see cref="AbstractCommand"/> commands.
/// </summary>
public class CommandQueue
{
    /// <summary>
    /// Lower values run first; commands of equal priority keep the order they were added in.
    /// </summary>
    public enum CommandPriority
    {
        OPEN_FTUE,
        OPEN_SEQUENCE,
        OPEN_DAILY_SPIN,
        OPEN_QUEST_PANEL,
        OPEN_RATE_GAME_POPUP,
        OPEN_DEEPLINK_POPUP,
        SHOW_CRM
    }

    private bool _isExecuting;
    AbstractCommand _currentCommand;

    private List<AbstractCommand> _commands = new List<AbstractCommand>();

    /// <summary>
    /// Initializes a new CommandQueue instance and establishes any necessary listeners.
    /// </summary>
    public CommandQueue()
    {
        Events.Instance.AddListener<CommandCompleteEvent>(OnCommandCompleteEvent);
        Events.Instance.AddListener<ExecuteCommandEvent>(ExecuteCommand);
    }

    /// <summary>
    /// The number of commands currently queued. This value will reset once commands are complete.
    /// </summary>
    public int QueuedCommandsCount
    {
        get
        {
            return _commands.Count;
        }
    }

    /// <summary>
    /// Whether or not a command is currently being executed in this queue.
    /// </summary>
    public bool IsExecuting
    {
        get
        {
            return _isExecuting;
        }
    }

    /// <summary>
    /// Adds a command to the queue.
    /// </summary>
    /// <param name="command">The command to run.</param>
    /// <param name="forceExecution">If true, is capable of interrupting normal order in which commands are executed. Defaults to false.</param>
    /// <param name="exclusive">If true, will ignore any attempt to add a command if there is an existing command of the same type. Used to ensure only one instance of a command is queued at a time. Defaults to false.</param>
    public void AddCommand(AbstractCommand command, bool forceExecution = false, bool exclusive = false)
    {
        if (exclusive)
        {
            var existingCommand = _commands.Find(c => c.GetType() == command.GetType());

            if (existingCommand != null)
            {
                return;
            }
        }

        bool inserted = false;

        // Now that we support execution based on priority, we need to loop through our commands and place it in the list according to its priority
        for (int i = 0; i < _commands.Count; i++)
        {
            // if this command has a lower priority, put it there
            if (_commands[i].Priority > command.Priority)
            {
                _commands.Insert(i, command);
                inserted = true;
                break;
            }
        }

        // If we didn't add this to the list already, place it at the end
        if (!inserted)
        {
            _commands.Add(command);
        }

        // If we're forcing execution, attempty to run our next command, which will be our new command, unless we're already executing
        if (forceExecution && !_isExecuting)
        {
            ExecuteCommand();
        }
    }

    /// <summary>
    /// Attempts to run the next command in the queue.
    /// </summary>
    private void ExecuteCommand(ExecuteCommandEvent evt = null)
    {
        // If we're already running, don't do anything.
        if (_isExecuting)
        {
            return;
        }

        // If we don't have any commands to process, also do nothing
        if (_commands.Count <= 0)
        {
            return;
        }

        // Make sure that we're able to process the command right now, defined by the command itself
        if (!_commands[0].CanExecute())
        {
            return;
        }

        // Establish that we're officially running now and supply our current command to be handled
        _isExecuting = true;
        _currentCommand = _commands[0];
        // Removed before Execute so a command that completes synchronously inside Execute can
        // start the next one cleanly.
        _commands.RemoveAt(0);
        _currentCommand.Execute();
    }

    /// <summary>
    /// Called when a <see cref="AbstractCommand"/> evokes the <see cref="AbstractCommand.Complete"/> method. Resets <see cref="_isExecuting"/> and <see cref="_currentCommand"/> to execute the next command, if there is one.
    /// </summary>
    /// <param name="msg">The <see cref="CommandCompleteEvent"/> thrown by _currentCommands.Complete/</param>
    private void OnCommandCompleteEvent(CommandCompleteEvent msg)
    {
        // Completion events from commands other than the current one are ignored.
        if (_currentCommand == msg.CompletedCommand)
        {
            _isExecuting = false;
            _currentCommand = null;

            ExecuteCommand();
        }
    }

    /// <summary>
    /// Removes any lingering listeners from this queue. <b>Note:</b> This is not intended to be called unless shutting down the app.
    /// </summary>
    public void RemoveListeners()
    {
        Events.Instance.RemoveListener<CommandCompleteEvent>(OnCommandCompleteEvent);
        Events.Instance.RemoveListener<ExecuteCommandEvent>(ExecuteCommand);
    }

    /// <summary>
    /// Clears all commands from the queue and attempts to call <b>terminate</b> on the one currently being processed. <b>Note:</b> This should not be called for typical commands. <see cref="AbstractCommand.Terminate"/> <see cref="AbstractCommand.Complete"/>
    /// </summary>
    public void FlushCommandQueue()
    {
        // Queued commands are discarded without Terminate; only the running one is terminated.
        _commands.Clear();

        if (_currentCommand != null)
        {
            _currentCommand.Terminate();
        }
    }

    public bool IsCommandTypeInQueue<T>() where T : AbstractCommand
    {
        foreach (var command in _commands)
        {
            if (command.GetType() == typeof(T))
            {
                return true;
            }
        }

        if (_isExecuting)
        {
            if (_currentCommand.GetType() == typeof(T))
            {
                return true;
            }
        }

        return false;
    }
}
