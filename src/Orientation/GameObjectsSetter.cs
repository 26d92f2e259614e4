/*
 * Shows or hides a list of GameObjects together, using one saved active flag for portrait and
 * another for landscape.
 */
using System;
using EvtaTix.Utilities;
using UnityEngine;

namespace Orientation
{
    [Serializable]
    public class GameObjectsSetterData : BaseComponentSetterData
    {
        public bool Active;
    }

    public class GameObjectsSetter : BaseComponentSetter
    {
        [SerializeField] private GameObject[] _gameObjects = null;
        [Space, SerializeField] private GameObjectsSetterData _portraitData = null;
        [Space, SerializeField] private GameObjectsSetterData _landscapeData = null;

        
        public override void LoadComponentData(ScreenOrientation orientation)
        {
            // An empty array is reported and skipped before any data is read.
            if (_gameObjects.Length == 0)
            {
                DebugLog.LogWarning("_gameObjects not assigned. Data not saved.");
                return;
            }

            if (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown)
            {
                LoadData(_portraitData);
            }
            else
            {
                LoadData(_landscapeData);
            }
        }
        
        private void LoadData(GameObjectsSetterData data)
        {
            if (!data.DataIsSaved)
            {
                DebugLog.LogWarning("No data saved, skipping.");
                return;
            }
            
            // Every object gets the same Active value, so objects that need opposite visibility
            // belong in separate setters.
            foreach (GameObject go in _gameObjects)
            {
                go.SetActive(data.Active);
            }
        }
    }
}
