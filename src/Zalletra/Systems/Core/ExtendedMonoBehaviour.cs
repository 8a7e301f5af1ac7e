/*
 * MonoBehaviour base adding a _debug flag that subclasses check before logging.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Zalletra.Systems.Core
{
    public class ExtendedMonoBehaviour : SerializedMonoBehaviour
    {
        [SerializeField] [PropertyOrder(100)] protected bool _debug;
    }
}
