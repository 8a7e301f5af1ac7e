using System.Collections.Generic;
using System.Linq;
using Zalletra.Systems.Core;
using UnityEngine;

namespace Zalletra.Systems.Handler
{
    /// <summary>
    /// Walks a sequence, handing each system to HandleSystem once its dependencies are handled,
    /// and finishes once every system is handled.
    /// </summary>
    public abstract class SystemsHandler : ExtendedMonoBehaviour
    {
        [SerializeField] protected SystemsHandlingSequence _sequence;

        /// <summary>
        /// The systems of the current pass; the handling events are subscribed on these.
        /// </summary>
        protected List<ZalletraSystem> _systemsLeftToHandle = new List<ZalletraSystem>();

        private bool _finished;

        public abstract bool AllSystemsHandled { get; }

        public void Handle()
        {
            _finished = false;
            _sequence.Reset();
            _systemsLeftToHandle = _sequence.systemsToHandle.Select(x => x.system).ToList();
            SubscribeToHandlingEvents();
            CheckFinish();
        }

        /// <summary>
        /// Handles every system now ready, in sequence order. Systems may call back into this while
        /// being handled, so each is marked handled first and the finish runs only once.
        /// </summary>
        protected void CheckFinish()
        {
            bool progress = true;
            while (progress)
            {
                progress = false;
                foreach (var systemData in _sequence.systemsToHandle)
                {
                    if (systemData.handled || !DependenciesHandled(systemData))
                        continue;
                    systemData.handled = true;
                    HandleSystem(systemData);
                    progress = true;
                }
            }

            if (_finished || !AllSystemsHandled)
                return;
            _finished = true;
            UnsubscribeToHandlingEvents();
            AfterHandling();
        }

        protected abstract void HandleSystem(SystemsHandlingSequence.SystemData systemData);

        protected abstract void SubscribeToHandlingEvents();

        protected abstract void UnsubscribeToHandlingEvents();

        protected abstract bool DependenciesHandled(SystemsHandlingSequence.SystemData systemData);

        protected virtual void AfterHandling()
        {
        }
    }
}
