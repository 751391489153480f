// The host program: does what Android does to start this app, and no more. Its command line is that of `am start`:
//   host [-n ACTIVITY] [-a ACTION] [-e KEY VALUE]... [--device phone|tablet|tv] [--screen WxH] [--account-server]
// ACTIVITY is the activity's full type name (or PACKAGE/CLASS, CLASS may start with '.'); without it, the activity
// marked MainLauncher starts. It starts the app's process (Stubs.AppProcess), makes the Intent (action, string
// extras), starts the activity (see Activities) and runs the main thread until no activity is left. With
// --account-server, the account server stand-in (Stubs.AccountServer) runs beside the app, at the app's default
// address, as the service it signs in to would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace Host {
    public static class Program {
        public static int Main(string[] args) {
            // The host's own lines go to the real standard output: the app redirects Console into its log.
            var code = Run(args, TextWriter.Synchronized(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true }));
            // The process ends with its last activity, whatever threads the app left running.
            Environment.Exit(code);
            return code;
        }

        /// <summary>
        /// Starts the app as the command line says and runs the main thread until no activity is left.
        /// </summary>
        public static int Run(string[] args, TextWriter stdout) {

            string activity = null;
            string action = null;
            var extras = new List<KeyValuePair<string, string>>();
            var accountServer = false;
            try {
                for (var i = 0; i < args.Length; i++) {
                    switch (args[i]) {
                        case "-n":
                            activity = Value(args, ref i);
                            break;
                        case "-a":
                            action = Value(args, ref i);
                            break;
                        case "-e":
                            var key = Value(args, ref i);
                            extras.Add(new KeyValuePair<string, string>(key, Value(args, ref i)));
                            break;
                        case "--device":
                            var kind = Value(args, ref i);
                            if (kind != "phone" && kind != "tablet" && kind != "tv") {
                                throw new ArgumentException("--device is phone, tablet or tv, not " + kind);
                            }
                            Stubs.HostDevice.Kind = kind;
                            break;
                        case "--screen":
                            var size = Value(args, ref i).Split('x');
                            if (size.Length != 2 || !int.TryParse(size[0], out var width) || !int.TryParse(size[1], out var height) || width <= 0 || height <= 0) {
                                throw new ArgumentException("--screen is WIDTHxHEIGHT in pixels, e.g. 1920x1080");
                            }
                            Stubs.HostDevice.ScreenWidth = width;
                            Stubs.HostDevice.ScreenHeight = height;
                            break;
                        case "--account-server":
                            accountServer = true;
                            break;
                        default:
                            throw new ArgumentException("unknown argument " + args[i]);
                    }
                }
            } catch (ArgumentException e) {
                Console.Error.WriteLine("host: " + e.Message);
                Console.Error.WriteLine("usage: host [-n ACTIVITY] [-a ACTION] [-e KEY VALUE]... [--device phone|tablet|tv] [--screen WxH] [--account-server]");
                return 2;
            }

            var app = Assembly.Load("bento");
            var package = app.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == "ApplicationId")?.Value;
            string className;
            if (activity == null) {
                var launchers = app.GetTypes().Where(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true).ToList();
                if (launchers.Count != 1) {
                    Console.Error.WriteLine("host: the app has " + launchers.Count + " activities marked MainLauncher; name one with -n");
                    return 2;
                }
                className = launchers[0].FullName;
            } else if (activity.Contains('/')) {
                var parts = activity.Split('/', 2);
                if (parts[0] != package) {
                    Console.Error.WriteLine("host: no package " + parts[0] + " is installed (the app is " + package + ")");
                    return 2;
                }
                className = parts[1].StartsWith(".") ? package + parts[1] : parts[1];
            } else {
                className = activity;
            }

            var intent = new Intent();
            intent.SetComponent(new ComponentName(package, className));
            if (action != null) {
                intent.SetAction(action);
            }
            foreach (var extra in extras) {
                intent.PutExtra(extra.Key, extra.Value);
            }
            stdout.WriteLine("host: starting {0}/{1} action={2} extras={3} device={4} screen={5}x{6}", package, className, action,
                string.Join(",", extras.Select(e => e.Key + "=" + e.Value)), Stubs.HostDevice.Kind, Stubs.HostDevice.ScreenWidth, Stubs.HostDevice.ScreenHeight);

            using var server = accountServer ? new Stubs.AccountServer() : null;
            var activities = new Activities(app, package, stdout);
            Stubs.ActivityHost.Current = activities;
            // As on a device, the app's process starts before its first activity: its [Application] class runs
            // first, and the device services are ready for MAUI.
            Stubs.AppProcess.Start(app);
            try {
                activities.StartActivity(intent);
            } catch (ActivityNotFoundException e) {
                Console.Error.WriteLine("host: " + e.Message);
                return 1;
            }
            activities.Loop();
            stdout.WriteLine("host: no activity left, exiting");
            return 0;
        }

        private static string Value(string[] args, ref int i) {
            if (i + 1 >= args.Length) {
                throw new ArgumentException(args[i] + " needs a value");
            }
            return args[++i];
        }
    }
}
