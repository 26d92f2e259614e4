using System;

/// <summary>
/// One quest row in the quest panel.
/// </summary>
public class QuestPanelItemComponent : ComponentController
{
    public enum StartState
    {
        Collapsed,
        Expanded
    }

    public void Init(string questId, QuestPanelPopupController questPanel, string completedQuestId, StartState startState)
    {
        throw new NotImplementedException();
    }

    public void EnterList(float delay, int index)
    {
        throw new NotImplementedException();
    }
}
