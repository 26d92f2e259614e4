/*
 * Base types for orientation setters: a saved flag that gates applying data, and one abstract
 * method that applies the data for an orientation.
 */
using System;
using UnityEngine;

namespace Orientation
{
    [Serializable]
    public class BaseComponentSetterData
    {
        public bool DataIsSaved;
    }
    
    public abstract class BaseComponentSetter : MonoBehaviour
    {
        public abstract void LoadComponentData(ScreenOrientation orientation);
    }
}
