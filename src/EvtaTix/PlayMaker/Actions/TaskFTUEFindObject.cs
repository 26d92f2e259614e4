/*
 * Looks up one UI object used by the tutorial and writes it into fsmGameObject so later actions
 * can point at it. taskFTUEGameObject picks the source: the map or board HUD, or a popup that must
 * already be active. boosterType is read only by the two booster cases.
 */
using HutongGames.PlayMaker;
using EvtaTix.Constants;
using EvtaTix.Match.Core;

namespace EvtaTix.Playmaker.Actions
{
  [ActionCategory("Studio")]
  public class TaskFTUEFindObject : FsmStateAction
  {
    /// <summary>
    /// Values are implicit, from QuestButton = 0 to ItemSelectGrid = 10, and taskFTUEGameObject is
    /// serialized, so reordering members shifts saved choices.
    /// </summary>
    public enum TaskObjects
    {
      QuestButton,
      QuestList,
      ItemSelectConfirmButton,
      PlayButton,
      EnergyPanel,
      BoardObjectivePanel,
      ItemConfigLabel,
      BoosterButton,
      PrelevelBoosterButton,
      PrelevelPopup,
      ItemSelectGrid
    }

    public TaskObjects taskFTUEGameObject;

    public FsmGameObject fsmGameObject;
    public BoosterType boosterType;

    public override void OnEnter()
    {
      switch (taskFTUEGameObject)
      {
        case TaskObjects.QuestButton:

          fsmGameObject.Value = SingletonGameObject<UIManager>.Instance.MapHUD.QuestButton;

          break;
        case TaskObjects.PlayButton:

          fsmGameObject.Value = SingletonGameObject<UIManager>.Instance.MapHUD.PlayButton;

          break;
        // Any value without its own case falls through to the item-select confirm button, which
        // needs that popup to be open.
        case TaskObjects.ItemSelectConfirmButton:
        default:

          fsmGameObject.Value = SingletonGameObject<UIManager>.Instance.GetActivePopup<ItemSelectPopupController>().ConfirmButton.gameObject;

          break;
        case TaskObjects.QuestList:

          fsmGameObject.Value = SingletonGameObject<UIManager>.Instance.GetActivePopup<QuestPanelPopupController>().GetQuestListObject();

          break;
        case TaskObjects.EnergyPanel:

          // The energy panel is taken as the parent object of the EnergyAmount element, not the
          // element itself.
          fsmGameObject.Value = SingletonGameObject<UIManager>.Instance.MapHUD.EnergyAmount.transform.parent.gameObject;

          break;
        case TaskObjects.BoardObjectivePanel:

          fsmGameObject.Value = SingletonGameObject<UIManager>.Instance.BoardHUD.ObjectivePanel;

          break;
        case TaskObjects.ItemConfigLabel:

          fsmGameObject.Value = SingletonGameObject<UIManager>.Instance.GetActivePopup<ItemSelectPopupController>().QuestLabel;

          break;
        case TaskObjects.BoosterButton:

          // BoosterButton reads from the board HUD and PrelevelBoosterButton from the active
          // pre-level popup, both keyed by boosterType.
          fsmGameObject.Value = SingletonGameObject<UIManager>.Instance.BoardHUD.GetBoosterButtonComponent(boosterType).gameObject;

          break;
        case TaskObjects.PrelevelBoosterButton:

          fsmGameObject.Value = SingletonGameObject<UIManager>.Instance.GetActivePopup<PreLevelPopupController>().GetPrelevelBoosterComponent(boosterType).gameObject;

          break;
        case TaskObjects.PrelevelPopup:

          fsmGameObject.Value = SingletonGameObject<UIManager>.Instance.GetActivePopup<PreLevelPopupController>().gameObject;
          break;
        case TaskObjects.ItemSelectGrid:

          fsmGameObject.Value = SingletonGameObject<UIManager>.Instance.GetActivePopup<ItemSelectPopupController>().GridObject;
          break;

      }

      Finish();
    }


  }
}
