/*
 * Shows an end-of-zone image and closes on confirm. The sprite id is a shared prefix constant with
 * the zone number appended, so zone 4 looks up that prefix followed by 4.
 */
using EvtaTix;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using UnityEngine;
using UnityEngine.UI;

public class EndOfZonePopupController : PopupController
{
    [Header("End of Zone:")]
    [SerializeField] private Image _zoneImage;

    public void Init(int zoneId)
    {
        base.Init();
        string id = Constants.EndOfZoneSpriteId + zoneId;
        _zoneImage.sprite = ContentManager.Instance.GetSprite(id);
    }

    public void OnConfirm()
    {
        OnCancel();
    }
}
