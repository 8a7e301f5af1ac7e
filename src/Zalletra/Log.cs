using UnityEngine;

namespace Zalletra
{
    /// <summary>
    /// Game log output; a non-empty tag is shown in front of the message.
    /// </summary>
    public static class Log
    {
        public static void Message(string message, string tag = "", int level = 0)
        {
            Debug.Log(string.IsNullOrEmpty(tag) ? message : "[" + tag + "] " + message);
        }
    }
}
