using game.actor;
using game.manager.update;

namespace game.interaction.evnt
{
    /// <summary>
    /// Polls a JavaEventTest every Timer ms and resolves the event's children when it fires,
    /// with the given activator (the hero for map events, the object's actor for tile events).
    /// </summary>
    public class JavaEventPoller : IUpdatable
    {
        private readonly JavaEventTest _test;
        private readonly Interaction _event;
        private readonly Actor _activator;
        private readonly Actor _activated;
        private int _elapsed;
        private bool _lastResult;

        public JavaEventPoller(JavaEventTest test, Interaction evnt, Actor activator, Actor activated)
        {
            _test = test;
            _event = evnt;
            _activator = activator;
            _activated = activated;
        }

        public bool Update(int elapsedMilliseconds)
        {
            _elapsed += elapsedMilliseconds;
            if (_elapsed < _test.Timer)
            {
                return false;
            }
            _elapsed = 0;

            bool result = _test.Test();
            if (result && (_test.Repeat || !_lastResult))
            {
                _event.Resolve(_activator, _activated);
            }
            _lastResult = result;
            return false;
        }
    }
}
