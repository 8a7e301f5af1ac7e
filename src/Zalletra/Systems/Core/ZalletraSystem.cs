/*
 * Base for system assets, with overridable Initialize and Sync and callbacks a handler can listen
 * to. The status flags are NonSerialized, so they start false on each load instead of persisting
 * in the asset.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Zalletra.Systems.Core
{
    public abstract class ZalletraSystem : ExtendedScriptableObject
    {
        [System.NonSerialized]
        [ReadOnly]
        [BoxGroup("Initialization")]
        public bool initialized;

        [System.NonSerialized]
        [ReadOnly]
        [BoxGroup("Initialization")]
        public bool synchronized;

        [HideInInspector] public Action onSystemInitialized;

        [HideInInspector] public Action onSystemSynchronized;


        public virtual void Initialize()
        {
        }

        public virtual void Sync()
        {
        }
    }
}
