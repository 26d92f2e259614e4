using System;
using UnityEngine;

/// <summary>
/// A map prop the player can customise: it shows one of its configurations and opens the picker for them.
/// </summary>
public class CustomPropGroup : MonoBehaviour
{
    public PropData[] propConfigurations;

    [SerializeField]
    private string _propName;

    public string PropName
    {
        get
        {
            return _propName;
        }
    }

    public void SetupProps(int configIdx, bool playAnimation = false)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Shows the equipped configuration again, dropping any preview.
    /// </summary>
    public void Refresh()
    {
        SetupProps(PropUtils.GetEquippedConfig(PropName));
    }

    public void EnablePropSelection(bool questReward)
    {
        SingletonGameObject<UIManager>.Instance.OpenPopup<ItemSelectPopupController>().Init(this, questReward);
    }
}
