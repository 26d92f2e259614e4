/*
 * Carries the popup whose quest items should begin their transitions; the quest panel raises it.
 */
using UnityEngine;

public class StartQuestItemTransitionsEvent : GameEvent {
    public PopupController PopupController { get; private set; }

    public StartQuestItemTransitionsEvent(PopupController controller) {
        PopupController = controller;
    }
}
