/*
 * ScriptableObject base adding an inspector _debug flag that subclasses check before logging.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Zalletra.Systems.Core
{
    public abstract class ExtendedScriptableObject : SerializedScriptableObject
    {
        [SerializeField] [PropertyOrder(1000)] protected bool _debug;
    }
}
