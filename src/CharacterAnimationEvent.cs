/*
 * An event carrying an animation name, raised by CharacterMover.RaiseAnimationEvent.
 */
using UnityEngine;

public class CharacterAnimationEvent : GameEvent
{
 public string animationName; 
}
