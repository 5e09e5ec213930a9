// Plain stand-in for the Android types (Mono.Android) that LostBitsAndroid's Activity1 and Game1 name, written
// from their calls. There is no Android here: the activity is driven by Launcher/Program.cs and the
// game draws into its own MonoGame DesktopGL window.
using System;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
        }

        public string[] Categories { get; set; }
        public bool AutoVerify { get; set; }
    }

    public class Activity
    {
        public Window Window { get; } = new Window();

        /// <summary>
        /// Empty here; on Android a subclass must call the base OnCreate, or the activity throws.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        /// <summary>Shows the view filling the screen: see AndroidGameActivity.</summary>
        public virtual void SetContentView(View view)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}

namespace Android.Content
{
    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryLeanbackLauncher = "android.intent.category.LEANBACK_LAUNCHER";
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { SingleTask = 2 }

    public enum ScreenOrientation { Landscape = 0 }

    [Flags]
    public enum ConfigChanges { Keyboard = 0x10, KeyboardHidden = 0x20, Navigation = 0x40, Orientation = 0x80, ScreenSize = 0x400 }

    /// <summary>
    /// Has no members here, unlike Mono.Android, where it has Granted and Denied.
    /// </summary>
    public enum Permission { }
}

namespace Android.Content.Res
{
    // Named by a using line only.
    public class Resources
    {
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Views
{
    public class View
    {
        /// <summary>
        /// Only stored here; on Android, setting it on the decor view shows or hides the system
        /// bars.
        /// </summary>
        public StatusBarVisibility SystemUiVisibility { get; set; }
    }

    public class Window
    {
        public View DecorView { get; } = new View();
    }

    [Flags]
    public enum SystemUiFlags
    {
        HideNavigation = 0x2,
        Fullscreen = 0x4,
        LayoutStable = 0x100,
        LayoutHideNavigation = 0x200,
        LayoutFullscreen = 0x400,
        ImmersiveSticky = 0x1000
    }

    public enum StatusBarVisibility { }
}

namespace Android.Widget
{
    // Named by a using line only.
    public class FrameLayout
    {
    }
}
