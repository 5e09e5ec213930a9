// Plain stand-in for the Android launcher, compiled into the start program: like Android, it finds the
// activity marked [Activity(MainLauncher = true)] in the start assembly, creates it, and calls OnCreate
// and then OnResume. On the desktop Game.Run (called in OnCreate) blocks until the game exits.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.OS;

namespace Android.Launcher
{
    public static class Program
    {
        private const BindingFlags Lifecycle = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DoNotWrapExceptions;

        public static void Main()
        {
            var type = typeof(Program).Assembly.GetTypes()
                .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(type);
            type.GetMethod("OnCreate", Lifecycle).Invoke(activity, new object[] { new Bundle() });
            type.GetMethod("OnResume", Lifecycle).Invoke(activity, null);
        }
    }
}
