/*
 * Runs a SystemsHandlingSequence as initialization. Awake starts Handle, and handling a system
 * calls its Initialize. A system's dependencies count as met once each of its dependentSystems is
 * initialized. CheckFinish is attached to onSystemInitialized on every remaining system.
 * Completion requires every system in the list to be initialized, which holds at once for an empty
 * list.
 */
using System.Linq;
using Sirenix.OdinInspector;

namespace Zalletra.Systems.Handler
{
    public class SystemsInitializer : SystemsHandler
    {
        [ReadOnly]
        [BoxGroup("Systems info")]
        public override bool AllSystemsHandled =>
            _sequence.systemsToHandle.All(x => x.system.initialized);


        private void Awake()
        {
            Handle();
        }

        protected override void HandleSystem(SystemsHandlingSequence.SystemData systemData)
        {
            systemData.system.Initialize();
        }

        protected override void SubscribeToHandlingEvents()
        {
            _systemsLeftToHandle.ForEach(x => x.onSystemInitialized += CheckFinish);
        }

        protected override void UnsubscribeToHandlingEvents()
        {
            _systemsLeftToHandle.ForEach(x => x.onSystemInitialized -= CheckFinish);
        }

        protected override bool DependenciesHandled(SystemsHandlingSequence.SystemData systemData)
        {
            // An empty dependentSystems array counts as satisfied, since All returns true when
            // there are no elements.
            return systemData.dependentSystems.All(x => x.initialized);
        }

        protected override void AfterHandling()
        {
            if (_debug)
                Log.Message("<color=#00FF00>All systems have successfully been initialized");
        }
    }
}
