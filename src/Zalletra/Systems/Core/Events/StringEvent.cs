/*
 * String version of the shared event asset. Invoke saves the value as _lastValue and then raises
 * the UnityEvent, while Subscribe and Unsubscribe change both the UnityEvent and the parallel
 * listener list. It provides no UnsubscribeAll.
 */
using System.Collections.Generic;
using Zalletra.Systems.Core.Events.Libraries;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Zalletra.Systems.Core.Events
{
    [CreateAssetMenu(menuName = "Zalletra/Events/StringEvent")]
    public class StringEvent : ExtendedScriptableObject
    {
        [BoxGroup("Info")]
        [SerializeField]
        [ReadOnly]
        private string _lastValue;

        /// <summary>
        /// A null string passes through unchanged to listeners and is stored as the last value.
        /// </summary>
        public void Invoke(string value)
        {
            _lastValue = value;
            eventHappen.Invoke(value);
        }

        public void Subscribe(UnityAction<string> action)
        {
            listeners.Add(action);
            eventHappen.AddListener(action);
        }

        public void Unsubscribe(UnityAction<string> action)
        {
            listeners.Remove(action);
            eventHappen.RemoveListener(action);
        }

        [BoxGroup("Event")]
        [SerializeField]
        [ReadOnly]
        private UnityEvent_String eventHappen = new UnityEvent_String();

        [BoxGroup("Listeners")]
        [SerializeField]
        [ReadOnly]
        private List<UnityAction<string>> listeners = new List<UnityAction<string>>();
    }
}
