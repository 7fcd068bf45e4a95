// The host's part and no more: starts the app on the device (its [Application], then its MainLauncher activity)
// and hands the device standard input and output.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Android.Host;

namespace Launch
{
    public static class Program
    {
        [DllImport("libc")]
        static extern void _exit(int status);

        public static void Main()
        {
            var device = new Device(Assembly.Load("CYNOVIA"));
            device.Log = Console.Error;
            device.Start();
            // The screens go to standard output; what the app itself writes to the console goes to standard error.
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            device.Serve(Console.In, screen);
            // Android ends an app's process at once, without running its finalizers; the app's own threads
            // (the image loader's) would otherwise keep it alive, and a finalizer that joins them hangs Environment.Exit.
            screen.Flush();
            Console.Error.Flush();
            _exit(0);
        }
    }
}
