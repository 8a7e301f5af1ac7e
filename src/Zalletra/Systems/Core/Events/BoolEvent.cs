/*
 * Wraps a UnityEvent<bool> in an asset so separate objects can share one event. It also keeps a
 * parallel list of subscribed actions and the last value for display in the inspector.
 */
using System.Collections.Generic;
using Zalletra.Systems.Core.Events.Libraries;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Zalletra.Systems.Core.Events
{
    [CreateAssetMenu(menuName = "Zalletra/Events/BoolEvent")]
    public class BoolEvent : ExtendedScriptableObject
    {
        [BoxGroup("Info")]
        [SerializeField]
        [ReadOnly]
        private bool _lastValue;

        public void Invoke(bool value)
        {
            // The value is recorded before listeners run, so it holds the latest value even if a
            // listener throws.
            _lastValue = value;
            eventHappen.Invoke(value);
        }

        /// <summary>
        /// Subscribing the same action twice adds it twice to the list.
        /// </summary>
        public void Subscribe(UnityAction<bool> action)
        {
            listeners.Add(action);
            eventHappen.AddListener(action);
        }

        public void Unsubscribe(UnityAction<bool> action)
        {
            listeners.Remove(action);
            eventHappen.RemoveListener(action);
        }

        public void UnsubscribeAll()
        {
            listeners.Clear();
            eventHappen.RemoveAllListeners();
        }

        [BoxGroup("Event")]
        [ReadOnly]
        [SerializeField] private
            UnityEvent_Bool eventHappen = new UnityEvent_Bool();


        [BoxGroup("Listeners")]
        [ReadOnly]
        [SerializeField] private
            List<UnityAction<bool>> listeners = new List<UnityAction<bool>>();
    }
}
