/*
 * Queued command that spawns a dialog event sequence prefab and completes when a SequenceComplete
 * dialog event arrives.
 */
using UnityEngine;

/// <summary>
/// Command wrapper for instantiating an sequence of dialog events.
/// </summary>
public class EventSequenceCommand : AbstractCommand
{
    protected GameObject _prefab;

    public EventSequenceCommand(GameObject sequencePrefab)
    {
        Priority = CommandQueue.CommandPriority.OPEN_SEQUENCE;

        _prefab = sequencePrefab;
    }

    public override bool CanExecute()
    {
        // Waits while any popup is open or a quest sequence is running. The queue tries again when
        // an ExecuteCommandEvent is raised or another command completes.
        return (SingletonGameObject<UIManager>.Instance.PopupCount == 0 && !SingletonObject<QuestManager>.Instance.InQuestSequence);
    }

    public override void Execute()
    {
        // The listener is added before spawning, so a completion raised during the spawn is not
        // missed.
        Events.Instance.AddListener<DialogSequenceEvent>(OnSequenceComplete);

        SingletonGameObject<PlayerEventManager>.Instance.SpawnEventSequence(_prefab);
    }

    private void OnSequenceComplete(DialogSequenceEvent evt)
    {
        if (evt.Type != DialogSequenceEvent.EventType.SequenceComplete)
        {
            return;
        }

        SingletonGameObject<PlayerEventManager>.Instance.EventSequenceEnded();

        Complete();
    }

    protected override void Complete()
    {
        // The listener is removed before base.Complete raises CommandCompleteEvent, so later
        // sequences cannot complete this command again.
        Events.Instance.RemoveListener<DialogSequenceEvent>(OnSequenceComplete);

        base.Complete();
    }
}
