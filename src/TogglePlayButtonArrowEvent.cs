/*
 * Event whose Enable flag tells MapHUD to show or hide the play button arrow.
 */
using UnityEngine;

public class TogglePlayButtonArrowEvent : GameEvent {

  public bool Enable { get; set; }

}
