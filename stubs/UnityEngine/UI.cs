// Stand-in for Unity's UI and events: state only, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.UI
{
    public class MaskableGraphic : MonoBehaviour { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace UnityEngine.Events
{
    // Listeners are kept as a scene keeps them: a target, a method's name and an optional argument.
    [Serializable]
    public class UnityEvent
    {
        [Serializable]
        class Call
        {
            public Object target;
            public string method;
            public object argument;
        }

        List<Call> calls = new List<Call>();

        /// <summary>
        /// The only way to add a listener here; Unity's UnityEvent also takes runtime listeners
        /// through AddListener.
        /// </summary>
        public void AddPersistentListener(Object target, string method, object argument = null)
        {
            calls.Add(new Call { target = target, method = method, argument = argument });
        }

        public void Invoke()
        {
            foreach (var call in calls.ToArray())
            {
                var args = call.argument == null ? new object[0] : new[] { call.argument };
                call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .First(m => m.Name == call.method && m.GetParameters().Length == args.Length)
                    .Invoke(call.target, args);
            }
        }
    }
}
