/*
 * Declares board-related marker events and a singleton that switches the board's root object on
 * and off. Awake hides the root, LoadBoard shows it, and UnloadBoard hides it again and then
 * raises BoardSceneUnloadEvent so listeners learn the board is gone.
 */
using UnityEngine;

public class DebugWinEvent : GameEvent
{
}
public class DebugLoseEvent : GameEvent
{
}
public class BoardStatePauseEvent : GameEvent
{
    /// <summary>
    /// Pause state requested of the board, set once through the constructor.
    /// </summary>
    public bool Pause;

    public BoardStatePauseEvent(bool pause)
    {
        Pause = pause;
    }
}

public class BoardHintDisableEvent : GameEvent
{
    public bool Disable;
}

public class BoardSceneLoader : SingletonGameObject<BoardSceneLoader>
{
    [SerializeField]
    private GameObject _boardOjectParent;

    [SerializeField]
    private GameObject _uiScrimParent;
    public GameObject UIScrimParent
    {
        get { return _uiScrimParent; }
    }

    private void Awake()
    {
        _boardOjectParent.SetActive(false);
    }
    
    public void LoadBoard()
    {
        _boardOjectParent.SetActive(true);
    }

    public void UnloadBoard()
    {
        _boardOjectParent.SetActive(false);
        // Raised after deactivation, so listeners already see the board root inactive.
        Events.Instance.Raise(new BoardSceneUnloadEvent());
    }
}

public class BoardSceneUnloadEvent : GameEvent
{
}
