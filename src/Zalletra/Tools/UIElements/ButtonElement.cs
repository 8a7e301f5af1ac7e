using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Zalletra.Tools.UIElements
{
    /// <summary>
    /// Runs the subscribed actions when the Button on this object is clicked.
    /// </summary>
    public class ButtonElement : MonoBehaviour
    {
        private List<Action> _onClick;

        /// <summary>
        /// Set up on first use, since subclasses subscribe in their own OnEnable.
        /// </summary>
        private List<Action> OnClick
        {
            get
            {
                if (_onClick == null)
                {
                    _onClick = new List<Action>();
                    GetComponent<Button>().onClick.AddListener(Click);
                }
                return _onClick;
            }
        }

        protected void SubscribeToClick(Action action)
        {
            OnClick.Add(action);
        }

        /// <summary>
        /// Removes one action equal to the given one (same method and target).
        /// </summary>
        protected void UnsubscribeToClick(Action action)
        {
            OnClick.Remove(action);
        }

        private void Click()
        {
            foreach (var action in _onClick.ToArray())
                action();
        }
    }
}
