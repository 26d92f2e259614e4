/*
 * Edits the player name. A name in which the profanity filter finds words is rejected, and its
 * text turns red until the next edit. Any other new name is saved locally and sent to the server
 * before the popup closes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using EvtaTix.Transactions;
using EvtaTix.Utilities;
using System.Text.RegularExpressions;
using Crosstales.BWF.Manager;

public class PlayerNameInputPopupController : PopupController
{
    [Header("Player Name:")]

    [SerializeField]
    private TMP_InputField _inputField;

    private string _currentName;

    public override void Init()
    {
        _currentName = SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.PlayerName;
        _inputField.text = _currentName;
        base.Init();
    }
    
    public void OnConfirm()
    {
        string inputName = _inputField.text;
        //Check cancelled
        if (string.IsNullOrEmpty(inputName))
        {
            return;
        }

        //If the new name is the same, do nothing
        if (inputName != _currentName)
        {
            // Spaces and underscores are stripped first so split words are still caught: "Joe_
            // Smith" is checked as "JoeSmith".
            string checkableString = Regex.Replace(inputName, @"[\s_]", string.Empty);
            //Profanity check
            List<string> badWords = BadWordManager.GetAll(checkableString);
            if (badWords.Count == 0)
            {
                //Good name, save it
                PlayerTransactionManager.SetPlayerName(inputName, (result) =>
                {
                    if (!result.Success)
                    {
                        DebugLog.LogError("Failed to save player name to server");
                    }
                });
                SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.PlayerName = inputName;
                ClosePopup();
            }
            else
            {
                _inputField.textComponent.color = Color.red;
            }
        }
        else
        {
            ClosePopup();
        }      
    }

    //Called from Unity TMP Event
    public void OnValueChanged()
    {
        // Returns early once the color is already white, so it is not rewritten on every
        // keystroke.
        if (_inputField.textComponent.color == Color.white)
        {
            return;
        }
        _inputField.textComponent.color = Color.white;
    }
}
