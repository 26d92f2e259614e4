// Stand-in for PlayMaker's stock Call Method action (HutongGames.PlayMaker.Actions): a method of the
// active component of the named type, called with the parameters.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace HutongGames.PlayMaker.Actions
{
    public class CallMethod : FsmStateAction
    {
        public string behaviour;
        public string methodName;
        public object[] parameters = new object[0];

        public override void OnEnter()
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(behaviour)).First(t => t != null);
            type.GetMethod(methodName).Invoke(Object.FindObjectOfType(type), parameters);
            Finish();
        }
    }
}
