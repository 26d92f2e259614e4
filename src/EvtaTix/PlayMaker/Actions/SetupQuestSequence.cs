/*
 * Prepares the map for a dialog sequence: loads the characters into the dialog panel, announces
 * the sequence start by event and by a broadcast to all FSMs, resets character positions, blocks
 * map input, hides the map HUD and closes any chat bubbles before finishing.
 */
using HutongGames.PlayMaker;
using EvtaTix;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
  [ActionCategory("Studio")]
  public class SetupQuestSequence : FsmStateAction
  {
    public Character2D[] characters;

    public override void OnEnter()
    {
      SingletonGameObject<DialogPanelController>.Instance.SetupDialogSequence(characters);
      Events.Instance.Raise(new DialogSequenceEvent() { Type = DialogSequenceEvent.EventType.SequenceStart });
      Fsm.BroadcastEvent("QUEST SEQUENCE");
      SingletonGameObject<CharacterManager>.Instance.ResetCharacterPositions(false);
      SingletonGameObject<UIManager>.Instance.BlockMapControlInput();
      SingletonGameObject<UIManager>.Instance.MapHUD.ShowMapHUDUI(false);
      SingletonGameObject<UIManager>.Instance.ClosePopupsOfType<ChatBubblePopupController>();
      Finish();
    }
  }
}
