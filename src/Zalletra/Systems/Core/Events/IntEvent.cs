/*
 * Shares one UnityEvent<int> through an asset. Subscribe and Unsubscribe update both the
 * UnityEvent and a listener list kept for inspector display, and Invoke stores the value before
 * raising the event. Unlike BoolEvent it has no UnsubscribeAll.
 */
using System.Collections.Generic;
using Zalletra.Systems.Core.Events.Libraries;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Zalletra.Systems.Core.Events
{
    [CreateAssetMenu(menuName = "Zalletra/Events/IntEvent")]
    public class IntEvent : ExtendedScriptableObject
    {
        [BoxGroup("Info")]
        [SerializeField]
        [ReadOnly]
        private int _lastValue;

        public void Invoke(int value)
        {
            _lastValue = value;
            eventHappen.Invoke(value);
        }

        public void Subscribe(UnityAction<int> action)
        {
            listeners.Add(action);
            eventHappen.AddListener(action);
        }

        /// <summary>
        /// List.Remove drops only the first matching entry when an action was added more than once.
        /// </summary>
        public void Unsubscribe(UnityAction<int> action)
        {
            listeners.Remove(action);
            eventHappen.RemoveListener(action);
        }

        [BoxGroup("Event")]
        [SerializeField]
        [ReadOnly]
        private UnityEvent_Int eventHappen = new UnityEvent_Int();

        [SerializeField]
        [ReadOnly]
        [BoxGroup("Listeners")]
        private List<UnityAction<int>> listeners = new List<UnityAction<int>>();
    }
}
