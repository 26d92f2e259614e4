/*
 * Finds a map prop by name and starts its interaction for the given character, finishing when the
 * prop calls back, or at once if no prop matches.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class InteractWithProp : FsmStateAction
    {
        public FsmGameObject character;
        public FsmString interactiveProp;

        public override void OnEnter()
        {
            var props = SingletonGameObject<MapGeometryManager>.Instance.GetAvailableProps();

            // Linear search by exact name; the first match wins and the method returns, leaving
            // Finish to OnInteractionComplete.
            for (int i = 0; i < props.Count; i++)
            {
                Debug.Log(props[i].name);
                if (props[i].name == interactiveProp.Value)
                {
                    props[i].PropSelected(character.Value.name, false, OnInteractionComplete);
                    Debug.Log(character.Value.name);
                    return;
                }
            }

            Debug.LogWarning(interactiveProp.Value + " was not found.");
            Finish();
        }

        public void OnInteractionComplete()
        {
            Finish();
        }
    }
}
