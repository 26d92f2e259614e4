// Stand-in for UnityEngine.SortingLayer: the project's sorting layers in their order. "Default" is the
// first; a layer name that the code asks for and that is not known yet is added after the others.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct SortingLayer
    {
        private static readonly List<string> _names = new List<string> { "Default" };

        public static int GetLayerValueFromName(string name)
        {
            int i = _names.IndexOf(name);
            if (i >= 0) return i;
            _names.Add(name);
            return _names.Count - 1;
        }
    }
}
