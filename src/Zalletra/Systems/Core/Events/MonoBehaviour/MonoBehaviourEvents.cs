/*
 * Relays Unity's OnApplicationPause callback into a shared BoolEvent asset, with true on pause and
 * false on resume, so ScriptableObject systems such as AdsSystem can react to it.
 */
using Zalletra.Systems.Core.Events;
using Zalletra.Systems.Core;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Zalletra.Systems.Core.Events.MonoBehaviour
{
    public class MonoBehaviourEvents : ExtendedMonoBehaviour
    {
        [BoxGroup("EventsData")]
        [AssetsOnly]
        [SerializeField] public BoolEvent pauseEvent;

        protected void OnApplicationPause(bool pause)
        {
            pauseEvent.Invoke(pause);
            if (_debug)
                Log.Message($"Pause event invoked with value: {pause}");
        }
    }
}
