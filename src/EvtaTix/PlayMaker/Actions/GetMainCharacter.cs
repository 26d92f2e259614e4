/*
 * Hands the main character to the FSM, makes it visible and, when a locator is given, moves it
 * onto that locator's x and y before finishing at once.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class GetMainCharacter : FsmStateAction
    {
        public FsmGameObject mainCharacter;
        public FsmGameObject startPositionLocator;

        public override void OnEnter()
        {
            mainCharacter.Value = SingletonGameObject<CharacterManager>.Instance.MainCharacter.gameObject;
            SingletonGameObject<CharacterManager>.Instance.MainCharacter.ShowCharacter(true);

            if (startPositionLocator.Value != null)
            {
                // Only x and y are copied; the two-argument Vector3 constructor sets z to 0.
                Vector3 newPosition = new Vector3(startPositionLocator.Value.transform.position.x, startPositionLocator.Value.transform.position.y);
                mainCharacter.Value.transform.position = newPosition;
            }

            Finish();
        }
    }
}
