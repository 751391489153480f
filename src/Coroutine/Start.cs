using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Dispatching;

namespace Coroutine
{
    /// <summary>
    /// Runs coroutines as Unity does, driven by the UI dispatcher instead of frames: the first step runs at once
    /// on the caller's thread, and each later step runs on the UI thread, after <c>yield return null</c> at the
    /// dispatcher's next turn, after <c>yield return new WaitForSeconds(s)</c> once s seconds have passed. An
    /// exception ends the coroutine and is logged.
    /// </summary>
    public static class Start
    {
        private static readonly bento.Logger Logger = bento.LogManager.GetLogger("Coroutine");

        /// <summary>
        /// Starts the routine; the name only tells it apart in the log. Call it from the UI thread: its dispatcher
        /// (else the app's) runs the later steps; with none at all, they run on the thread pool.
        /// </summary>
        public static void StartCoroutine(string name, IEnumerator<object> routine)
        {
            var dispatcher = Dispatcher.GetForCurrentThread() ?? Microsoft.Maui.Controls.Application.Current?.Dispatcher;
            Logger.Debug("Starting coroutine : {0}", name);
            Step(name, routine, dispatcher);
        }

        private static void Step(string name, IEnumerator<object> routine, IDispatcher dispatcher)
        {
            object yielded;
            try
            {
                if (!routine.MoveNext())
                {
                    Logger.Debug("Coroutine done : {0}", name);
                    return;
                }
                yielded = routine.Current;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Coroutine failed : {0}", name);
                return;
            }

            var delay = yielded is WaitForSeconds wait ? TimeSpan.FromSeconds(Math.Max(0, wait.Seconds)) : TimeSpan.Zero;
            Action next = () => Step(name, routine, dispatcher);
            if (dispatcher == null)
            {
                Task.Delay(delay).ContinueWith(_ => next());
            }
            else if (delay == TimeSpan.Zero)
            {
                dispatcher.Dispatch(next);
            }
            else
            {
                dispatcher.DispatchDelayed(delay, next);
            }
        }
    }
}
