using HutongGames.PlayMaker;
using EvtaTix.Constants;
using System.Collections.Generic;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
  /// <summary>
  /// Limits board input to the listed cells, or lifts that limit.
  /// </summary>
  [ActionCategory("Studio")]
  public class RestrictBoardInput : FsmStateAction
  {
    [RequiredField]
    [HutongGames.PlayMaker.Tooltip("Coordiante represents the row and column number for a board piece")]
    public FsmVector2[] Coordinates;
    [RequiredField]
    public FsmBool Restrict;

    public override void OnEnter()
    {
      List<BoardCoordinates> coordinates = new List<BoardCoordinates>();

      // Each vector is read as (row, column). The fractional parts are truncated, so 2.9 becomes
      // 2.
      foreach (var coord in Coordinates)
      {
        coordinates.Add(new BoardCoordinates((int)coord.Value.x, (int)coord.Value.y));
      }

      // Restrict chooses RESTRICT_BOARD_INPUT when true and UNRESTRICT_BOARD_INPUT when false. The
      // same list is sent either way.
      var arg = Restrict.Value
          ? BoardControlEvent.EventType.RESTRICT_BOARD_INPUT
          : BoardControlEvent.EventType.UNRESTRICT_BOARD_INPUT;

      Events.Instance.Raise(new BoardControlEvent()
      {
        Event = arg,
        RestrictedInputCoordinates = coordinates
      });

      Finish();
    }
  }
}
