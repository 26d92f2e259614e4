/*
 * Appends a loss prevention summary to this object's Text when it starts, reading the flags from
 * the level editor singleton.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    public class LevelVariationDisplay : MonoBehaviour
    {
        private void Start()
        {
            // LossPrevention2 is tested first and lists both variations; += keeps any label text
            // already present.
            if(SingletonGameObject<LevelEditorManager>.Instance.LossPrevention2)
            {
                gameObject.GetComponent<Text>().text += "Loss Prevention 1\nLoss Prevention 2";
            }
            else if(SingletonGameObject<LevelEditorManager>.Instance.LossPrevention1)
            {
                gameObject.GetComponent<Text>().text += "Loss Prevention 1";
            }
            else
            {
                gameObject.GetComponent<Text>().text += "No Loss Prevention";
            }
        }
    }
}
