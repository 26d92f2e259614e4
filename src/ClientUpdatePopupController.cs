/*
 * Asks the player to update the client. A forced update hides the close button and shows the
 * forced message, while a recommended one shows the close button and the recommend message.
 * Confirming opens the stored link.
 */
using EvtaTix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ClientUpdatePopupController : PopupController
{
	private static string FORCE_UPDATE_MSG_KEY = "Client_Update_Msg";
	private static string RECOMMEND_UPDATE_MSG_KEY = "Recommend_Update_Msg";

	[SerializeField]
	private TextMeshProUGUI _message;

	[SerializeField]
	private Button _closeBtn;

	private string _appLink;

	public void Init(string appStoreLink, string googlePlayLink, bool force = true)
	{
		Init();

		// This is the only link stored, and it is the one OnConfirm opens.
		_appLink = googlePlayLink;

		if (!force)
		{
			_closeBtn.gameObject.SetActive(true);
			_message.text = LanguageManager.Instance.GetLocalizedText(RECOMMEND_UPDATE_MSG_KEY);
		}
		else
		{
			_closeBtn.gameObject.SetActive(false);
			_message.text = LanguageManager.Instance.GetLocalizedText(FORCE_UPDATE_MSG_KEY);
		}
	}

	public void OnConfirm()
	{
		Application.OpenURL(_appLink);
	}
}
