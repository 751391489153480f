/*
 * Adapts six optional delegates to the ICallbackListener stages. Each stage method runs its
 * delegate and does nothing when that delegate is null; a subclass can override a stage and call
 * base to keep the delegate.
 */
using System;

namespace game.component
{
    /// <summary>
    /// A callback listener built from optional actions; subclasses override the stages they need
    /// (calling the base runs the action given at construction).
    /// </summary>
    public class CallbackListenerImpl : ICallbackListener
    {
        private readonly Action _onStart;
        private readonly Action<float> _onProgress;
        private readonly Action _onFinish;
        private readonly Action _onCancel;
        private readonly Action _onPause;
        private readonly Action _onResume;

        /// <summary>
        /// Any argument may be null. The fields are readonly, so the delegates are fixed for the
        /// listener's life.
        /// </summary>
        public CallbackListenerImpl(Action onStart, Action<float> onProgress, Action onFinish, Action onCancel, Action onPause, Action onResume)
        {
            _onStart = onStart;
            _onProgress = onProgress;
            _onFinish = onFinish;
            _onCancel = onCancel;
            _onPause = onPause;
            _onResume = onResume;
        }

        public virtual void OnStart()
        {
            _onStart?.Invoke();
        }

        public virtual void OnProgress(float progress)
        {
            // The progress value is passed through unchanged, with no clamping.
            _onProgress?.Invoke(progress);
        }

        public virtual void OnFinish()
        {
            _onFinish?.Invoke();
        }

        public virtual void OnCancel()
        {
            _onCancel?.Invoke();
        }

        public virtual void OnPause()
        {
            _onPause?.Invoke();
        }

        public virtual void OnResume()
        {
            _onResume?.Invoke();
        }
    }
}
