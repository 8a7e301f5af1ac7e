/*
 * Non-generic UnityEvent<bool> subclass, marked Serializable so Unity can serialize the field.
 */
using UnityEngine.Events;

namespace Zalletra.Systems.Core.Events.Libraries
{
    [System.Serializable]
    public class UnityEvent_Bool : UnityEvent<bool>
    {
    }
}
