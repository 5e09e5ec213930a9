// Plain stand-in for Xamarin.Essentials, written from this project's calls. The NuGet package
// (1.8.1) resolves off a device to its netstandard2.0 reference build, which reports Unknown, throws
// from DeviceDisplay.MainDisplayInfo and has no Platform.Init(Activity, Bundle). This one describes a
// tablet in landscape showing the desktop's display; ANDROID_STUB_IDIOM=TV makes it a TV.
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Microsoft.Xna.Framework.Graphics;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        // Nothing here keeps the activity or waits on a permission request.
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }

    public enum DeviceIdiom { Tablet, TV }

    public enum DevicePlatform { Android }

    public enum DeviceType { Virtual }

    public static class DeviceInfo
    {
        public static DeviceIdiom Idiom { get; } =
            Environment.GetEnvironmentVariable("ANDROID_STUB_IDIOM") == "TV" ? DeviceIdiom.TV : DeviceIdiom.Tablet;
        public static string Model { get { return Idiom.ToString(); } }
        public static string Manufacturer { get { return "MonoGame DesktopGL"; } }
        public static string Name { get { return Environment.MachineName; } }
        public static string VersionString { get { return Environment.OSVersion.VersionString; } }
        public static DevicePlatform Platform { get { return DevicePlatform.Android; } }
        public static DeviceType DeviceType { get { return DeviceType.Virtual; } }
    }

    public enum DisplayOrientation { Landscape }

    public enum DisplayRotation { Rotation0 }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get { return 1; } }
        public DisplayOrientation Orientation { get { return DisplayOrientation.Landscape; } }
        public DisplayRotation Rotation { get { return DisplayRotation.Rotation0; } }
    }

    public static class DeviceDisplay
    {
        // Read once a game exists, as the desktop display mode comes from its window system.
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var mode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
                return new DisplayInfo(mode.Width, mode.Height);
            }
        }
    }
}
