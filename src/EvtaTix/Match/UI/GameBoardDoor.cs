using System;
using UnityEngine;

namespace EvtaTix.Match.UI
{
    /// <summary>
    /// The banner shown at the start of a level: it presents the level's game mode, then opens its
    /// doors and raises BoardDoorsOpenedEvent.
    /// </summary>
    public class GameBoardDoor : MonoBehaviour
    {
        public void PopulateGameModeInfo()
        {
            throw new NotImplementedException();
        }

        public void Open()
        {
            throw new NotImplementedException();
        }
    }
}
