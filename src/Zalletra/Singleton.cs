using UnityEngine;

namespace Zalletra
{
    /// <summary>
    /// Component reached through the static Instance of its type; the last one to wake is the
    /// Instance.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance;

        protected virtual void Awake()
        {
            Instance = this as T;
        }
    }
}
