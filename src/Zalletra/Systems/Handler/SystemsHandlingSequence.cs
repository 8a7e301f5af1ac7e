/*
 * Asset listing the systems a handler processes, each with the systems it depends on and a handled
 * flag. Reset clears every handled flag so the same sequence can be run again. SystemsInitializer
 * reads this list to check initialization and dependencies.
 */
using System.Collections.Generic;
using Zalletra.Systems.Core;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Zalletra.Systems.Handler
{
    [CreateAssetMenu(menuName = "Zalletra/Systems/Handler/Sequence")]
    public class SystemsHandlingSequence : ExtendedScriptableObject
    {
        public void Reset()
        {
            foreach (var systemData in systemsToHandle)
                systemData.handled = false;
        }

        [BoxGroup("Systems")]
        public List<SystemData> systemsToHandle = new List<SystemData>();

        [System.Serializable]
        public class SystemData
        {
            [BoxGroup("System")] [AssetsOnly] public ZalletraSystem system;

            [BoxGroup("System")] [AssetsOnly] public ZalletraSystem[] dependentSystems;

            [BoxGroup("System")] [ReadOnly] public bool handled;
        }
    }
}
