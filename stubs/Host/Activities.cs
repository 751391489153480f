// The host's activity manager and main thread: what Android's system does with the app's activities. It keeps them
// in a stack, top last, and moves each through its lifecycle (through Instrumentation) as Android does:
// - a start creates the activity (OnCreate, OnStart, OnResume) after pausing the one on top, which then stops; a
//   running instance is brought to the front instead when the intent has ReorderToFront, when the activity's launch
//   mode is SingleInstance, or when it is SingleTop and already on top (OnRestart, OnStart, OnResume);
// - a finished activity is paused, the one below comes back, and it is stopped and destroyed; finishing in OnCreate
//   goes straight to OnDestroy;
// - an intent without a component goes to the activity whose intent filter takes its action, the default category
//   and its data's scheme and host; none found is ActivityNotFoundException (there are no other apps here).
// A game activity's OnCreate holds the main thread while its game runs; meanwhile its window tells its lifecycle
// (see Microsoft.Xna.Framework.AndroidGameActivity) and the game's frames run what was posted here.
// Each lifecycle step is written to standard output as "host: TYPE STEP".
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Host {
    public sealed class Activities : Stubs.IActivityHost {
        private enum Stage {
            Created, Started, Resumed, Paused, Stopped
        }

        private sealed class Record {
            internal Activity Activity;
            internal Stage Stage;
            internal bool InCreate;
        }

        private readonly Assembly _app;
        private readonly string _package;
        private readonly TextWriter _out;
        private readonly Instrumentation _instrumentation = new Instrumentation();
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly List<Record> _stack = new List<Record>();
        private int _startsPending;

        public Activities(Assembly app, string package, TextWriter output) {
            _app = app;
            _package = package;
            _out = output;
        }

        private Record Top => _stack.Count == 0 ? null : _stack[_stack.Count - 1];

        /// <summary>
        /// Runs the main thread until no activity is left.
        /// </summary>
        public void Loop() {
            while (_stack.Count > 0 || Volatile.Read(ref _startsPending) > 0 || _queue.Count > 0) {
                _queue.Take()();
            }
        }

        public void Post(Action action) {
            _queue.Add(action);
        }

        public void RunPending() {
            while (_queue.TryTake(out var action)) {
                action();
            }
        }

        public void StartActivity(Intent intent) {
            var type = Resolve(intent);
            Interlocked.Increment(ref _startsPending);
            Post(() => {
                try {
                    Start(type, intent);
                } finally {
                    Interlocked.Decrement(ref _startsPending);
                }
            });
        }

        public void Finish(Activity activity) {
            Post(() => {
                var record = Find(activity);
                // One still in OnCreate is ended when OnCreate returns.
                if (record != null && !record.InCreate) {
                    Remove(record);
                }
            });
        }

        public void WindowFocusChanged(Activity activity, bool hasFocus) {
            var record = Find(activity);
            if (record == null) {
                return;
            }
            if (record.Stage == Stage.Created) {
                Step(record, "OnStart", Stage.Started, _instrumentation.CallActivityOnStart);
            }
            if (hasFocus) {
                // Focusing the window of an activity that is not on top brings it to the front.
                BringToFront(record);
            } else if (record.Stage == Stage.Resumed) {
                Step(record, "OnPause", Stage.Paused, _instrumentation.CallActivityOnPause);
            }
        }

        private Type Resolve(Intent intent) {
            if (intent.Component != null) {
                var type = intent.Component.PackageName == _package ? _app.GetType(intent.Component.ClassName) : null;
                if (type == null || type.IsAbstract || !typeof(Activity).IsAssignableFrom(type)) {
                    throw new ActivityNotFoundException("Unable to find explicit activity class {" + intent.Component.PackageName + "/"
                        + intent.Component.ClassName + "}; have you declared this activity in your AndroidManifest.xml?");
                }
                return type;
            }
            var data = intent.Data;
            foreach (var type in _app.GetTypes().Where(t => !t.IsAbstract && typeof(Activity).IsAssignableFrom(t))) {
                foreach (var filter in type.GetCustomAttributes<IntentFilterAttribute>()) {
                    if (filter.Actions.Contains(intent.Action)
                        && (filter.Categories ?? new string[0]).Contains(Intent.CategoryDefault)
                        && (filter.DataScheme == null ? data == null
                            : data != null && data.Scheme == filter.DataScheme && (filter.DataHost == null || filter.DataHost == data.Host))) {
                        return type;
                    }
                }
            }
            throw new ActivityNotFoundException("No Activity found to handle Intent { act=" + intent.Action + (data == null ? "" : " dat=" + data) + " }");
        }

        private void Start(Type type, Intent intent) {
            var launchMode = type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode;
            var running = _stack.LastOrDefault(r => r.Activity.GetType() == type);
            if (running != null && ((intent.Flags & ActivityFlags.ReorderToFront) != 0 || launchMode == LaunchMode.SingleInstance
                    || (launchMode == LaunchMode.SingleTop && running == Top))) {
                BringToFront(running);
                return;
            }

            var previous = Top;
            if (previous != null && previous.Stage == Stage.Resumed) {
                Step(previous, "OnPause", Stage.Paused, _instrumentation.CallActivityOnPause);
            }
            var activity = (Activity) Activator.CreateInstance(type);
            activity.Intent = intent;
            var record = new Record { Activity = activity, Stage = Stage.Created, InCreate = true };
            _stack.Add(record);
            _out.WriteLine("host: {0} OnCreate", type.FullName);
            try {
                _instrumentation.CallActivityOnCreate(activity, null);
            } finally {
                record.InCreate = false;
            }
            if (activity.IsFinishing) {
                Remove(record);
            } else {
                Settle();
            }
        }

        private void BringToFront(Record record) {
            _stack.Remove(record);
            _stack.Add(record);
            Settle();
        }

        /// <summary>
        /// Ends a finishing activity: paused, the new top comes back, then stopped and destroyed.
        /// </summary>
        private void Remove(Record record) {
            if (record.Stage == Stage.Resumed) {
                Step(record, "OnPause", Stage.Paused, _instrumentation.CallActivityOnPause);
            }
            _stack.Remove(record);
            Settle();
            if (record.Stage == Stage.Started || record.Stage == Stage.Paused) {
                Step(record, "OnStop", Stage.Stopped, _instrumentation.CallActivityOnStop);
            }
            _out.WriteLine("host: {0} OnDestroy", record.Activity.GetType().FullName);
            _instrumentation.CallActivityOnDestroy(record.Activity);
        }

        /// <summary>
        /// Brings every activity to where it belongs: the others paused, the top one resumed, then the others
        /// stopped. One whose OnCreate still runs (a game) is left to its window.
        /// </summary>
        private void Settle() {
            var top = Top;
            foreach (var record in _stack.Where(r => r != top && r.Stage == Stage.Resumed).ToList()) {
                Step(record, "OnPause", Stage.Paused, _instrumentation.CallActivityOnPause);
            }
            if (top != null && !(top.InCreate && top.Stage == Stage.Created)) {
                if (top.Stage == Stage.Stopped) {
                    Step(top, "OnRestart", Stage.Stopped, _instrumentation.CallActivityOnRestart);
                }
                if (top.Stage == Stage.Created || top.Stage == Stage.Stopped) {
                    Step(top, "OnStart", Stage.Started, _instrumentation.CallActivityOnStart);
                }
                if (top.Stage == Stage.Started || top.Stage == Stage.Paused) {
                    Step(top, "OnResume", Stage.Resumed, _instrumentation.CallActivityOnResume);
                }
            }
            foreach (var record in _stack.Where(r => r != top && (r.Stage == Stage.Started || r.Stage == Stage.Paused)).ToList()) {
                Step(record, "OnStop", Stage.Stopped, _instrumentation.CallActivityOnStop);
            }
        }

        private void Step(Record record, string name, Stage stage, Action<Activity> call) {
            _out.WriteLine("host: {0} {1}", record.Activity.GetType().FullName, name);
            record.Stage = stage;
            call(record.Activity);
        }

        private Record Find(Activity activity) {
            return _stack.FirstOrDefault(r => r.Activity == activity);
        }
    }
}
