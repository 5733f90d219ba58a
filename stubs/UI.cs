// Stand-in for UnityEngine.Events (UnityAction, UnityEvent with runtime listeners and persistent
// calls invoked by reflection, as the inspector's calls are), UnityEngine.UI (Button, Image) and
// TextMeshPro (TextMeshProUGUI).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] List<PersistentCall> persistentCalls = new List<PersistentCall>();
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        /// <summary>What a scene sets in the inspector: a method of target, with no argument or one.</summary>
        public void AddPersistentCall(Object target, string methodName, object argument = null) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

        public int GetPersistentEventCount() => persistentCalls.Count;

        public void Invoke()
        {
            foreach (PersistentCall call in persistentCalls)
            {
                object[] arguments = call.argument == null ? new object[0] : new[] { call.argument };
                call.target.GetType().GetMethods().First(m => m.Name == call.methodName && m.GetParameters().Length == arguments.Length)
                    .Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
            foreach (UnityAction listener in listeners) listener();
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Color color;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text;
    }
}
