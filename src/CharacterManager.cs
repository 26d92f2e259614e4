/*
 * Loads character definitions from the "Characters" resources and keeps one spawned CharacterMover
 * per character type on the map. Init must run first because it creates the dictionary that every
 * other method uses. RefreshCharacters spawns each character whose quest dependency is empty or
 * completed, then places all active characters on map waypoints in dictionary order. The other
 * methods show, hide, activate or destroy the spawned characters, and ResetAllCharacters destroys
 * them all and spawns them again from the current quest state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using PolyNav;
using EvtaTix;
using UnityEngine;
using UnityEngine.EventSystems;

public class CharacterManager : SingletonGameObject<CharacterManager>
{
    private CharacterMover _mainCharacter;
    private Dictionary<Characters, CharacterMover> _activeCharacters;
    public BaseContentManager<CharacterItemEntry, ContentCollection<CharacterItemEntry>> CharacterContentManager = new BaseContentManager<CharacterItemEntry, ContentCollection<CharacterItemEntry>>();

    public CharacterMover MainCharacter
    {
        // Looked up from the active Joy character and cached, and null while Joy is not spawned.
        // Under Unity's object equality a destroyed Joy also compares equal to null, so after a
        // reset it is looked up again.
        get
        {
            if(_mainCharacter == null)
            {
                _activeCharacters.TryGetValue(Characters.Joy, out _mainCharacter);
            }

            return _mainCharacter;
            
        }
    }
    
    public void Init()
    {
        CharacterContentManager.LoadFromResources("Characters");
        _activeCharacters = new Dictionary<Characters, CharacterMover>();
        RefreshCharacters();
    }

    public void SetupCharacter(CharacterItemEntry characterData)
    {
        // A character with no quest dependency spawns right away; any other spawns only once its
        // quest is in the player's completed list. One that is already active is reused, not
        // duplicated.
        if(string.IsNullOrEmpty(characterData.questDependency) || SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.CompletedQuests.Contains(characterData.questDependency))
        {
            GetActiveCharacter(characterData.characterName);
        }
    }

    public void SetupCharacter(Characters character)
    {
        SetupCharacter(CharacterContentManager.GetItem(character.ToString()));
    }

    /// <summary>
    /// Returns the existing mover, or instantiates the prefab under the map geometry root, points
    /// its nav agent at the map's PolyNav and records it, so repeated calls share one instance.
    /// </summary>
    public CharacterMover GetActiveCharacter(Characters character)
    {
        _activeCharacters.TryGetValue(character, out CharacterMover characterMover);

        if(characterMover == null)
        {
            GameObject mount = CharacterContentManager.GetCharacterPrefab(character);
            characterMover = Instantiate(mount, MapGeometryManager.Instance.transform).GetComponent<CharacterMover>();
            characterMover.navAgent.map = MapGeometryManager.Instance.PolyNav;
            _activeCharacters.Add(character, characterMover);
        }

        return characterMover;
    }

    public void RefreshCharacters()
    {
        var keys = CharacterContentManager.GetContentKeys();

        if(keys == null || keys.Length == 0)
        {
            return;
        }

        for (var i = 0; i < keys.Length; i++)
        {
            SetupCharacter(CharacterContentManager.GetItem(keys[i]));
        }

        ResetCharacterPositions();
    }

    public void ResetCharacterPositions(bool resetIdleBehavior = true)
    {
        int index = 0;
        // Character i goes to waypoint i in the dictionary's enumeration order, so there must be
        // at least as many available waypoints as active characters.
        List<GameObject> waypoints = MapGeometryManager.Instance.waypointManager.AvailableWaypoints;

        foreach (CharacterMover characterMover in _activeCharacters.Values)
        {
            characterMover.transform.position = waypoints[index].transform.position;
            characterMover.OrientCharacter(225, 0);

            // Callers pass false to move characters without restarting their idle behaviour state
            // machine.
            if(resetIdleBehavior)
            {
                characterMover.idleBehaviorFSM.SendEvent("RESET");
            }

            index++;
        }
    }

    public void EnableCharacters(bool enable)
    {
        if(_activeCharacters.Count == 0)
        {
            return;
        }

        foreach(CharacterMover characterMover in _activeCharacters.Values)
        {
            characterMover.gameObject.SetActive(enable);
        }

        // When characters are hidden, open chat bubble popups are closed as well, but only if a
        // UIManager exists.
        if (!enable && SingletonGameObject<UIManager>.Exists)
        {
            SingletonGameObject<UIManager>.Instance.ClosePopupsOfType<ChatBubblePopupController>();
        }
    }

    public void ShowCharacters(bool visible)
    {
        foreach (CharacterMover characterMover in _activeCharacters.Values)
        {
            characterMover.ShowCharacter(visible);
        }
    }

    public void ResetAllCharacters()
    {
        // The keys are copied to a list first because RemoveCharacter changes the dictionary
        // during the loop.
        List<Characters> charactersToRemove = _activeCharacters.Keys.ToList();

        foreach (Characters character in charactersToRemove)
        {
            RemoveCharacter(character);
        }

        RefreshCharacters();
    }

    public void RemoveCharacter(Characters characterToRemove)
    {
        // Removing a character that is not active does nothing.
        if(!_activeCharacters.ContainsKey(characterToRemove))
        {   
            return;
        }

        Destroy(_activeCharacters[characterToRemove].gameObject);
        _activeCharacters.Remove(characterToRemove);
    }
}
