/*
 * Parameterless counterpart of BoolEvent: an asset wrapping a UnityEvent, whose Subscribe and
 * Unsubscribe keep a listener list shown in the inspector in step. It stores no last value, since
 * Invoke carries no payload.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Zalletra.Systems.Core.Events
{
    [CreateAssetMenu(menuName = "Zalletra/Events/SimpleEvent")]
    public class SimpleEvent : ExtendedScriptableObject
    {
        public void Invoke()
        {
            eventHappen.Invoke();
        }

        public void Subscribe(UnityAction action)
        {
            listeners.Add(action);
            eventHappen.AddListener(action);
        }

        public void Unsubscribe(UnityAction action)
        {
            listeners.Remove(action);
            eventHappen.RemoveListener(action);
        }

        [ReadOnly]
        [BoxGroup("Event")]
        [SerializeField]
        private UnityEvent eventHappen = new UnityEvent();

        /// <summary>
        /// Mirrors the UnityEvent's runtime listeners, which the inspector does not display.
        /// </summary>
        [ReadOnly]
        [SerializeField]
        [BoxGroup("Listeners")]
        private List<UnityAction> listeners = new List<UnityAction>();
    }
}
