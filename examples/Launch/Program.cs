// The host's part and no more: starts the app on the device (its [Application], then its MainLauncher activity)
// and hands the device standard input and output.
using System;
using System.Reflection;
using Android.Host;

namespace Launch
{
    public static class Program
    {
        public static void Main()
        {
            var device = new Device(Assembly.Load("CYNOVIA"));
            device.Log = Console.Error;
            device.Start();
            device.Serve(Console.In, Console.Out);
        }
    }
}
