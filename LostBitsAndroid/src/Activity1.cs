/*
 * Android launcher activity, also listed on the TV leanback launcher, that hosts the MonoGame
 * game. OnCreate builds Game1, takes the Android view the game registered in its services, shows
 * that view and starts the game loop before initializing Xamarin.Essentials. Permission results
 * are passed to Essentials, and immersive fullscreen is applied again on each resume.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Essentials;

namespace LostBits.Android
{
    /// <summary>
    /// Single-task launch keeps one instance in the task, and the listed configuration changes are
    /// delivered to the running activity instead of making Android recreate it and the game with
    /// it.
    /// </summary>
    [Activity(
        Label = "@string/app_name",
        Icon = "@drawable/Icon",
        Theme = "@style/Theme.Splash",
        MainLauncher = true,
        AlwaysRetainTaskState = true,
        LaunchMode = LaunchMode.SingleTask,
        ScreenOrientation = ScreenOrientation.Landscape,
        ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Navigation | ConfigChanges.Orientation | ConfigChanges.ScreenSize
    )]
    [IntentFilter(new[] { Intent.ActionMain },
#pragma warning disable CA1416 // Validate platform compatibility
        AutoVerify = true, Categories = new[] { Intent.CategoryLeanbackLauncher }
#pragma warning restore CA1416 // Validate platform compatibility
        )]
    public class Activity1 : Microsoft.Xna.Framework.AndroidGameActivity {
        private Game1 _game;
        private global::Android.Views.View _view;
        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);
            _game = new Game1();

            // The game places its Android view in its service container; `as` yields null if no
            // View is registered there.
            _view = _game.Services.GetService(typeof(View)) as View;
            SetContentView(_view);

            _game.Run();
            Platform.Init(this, bundle);
        }

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            // Essentials receives the result first so that any permission request it is waiting on
            // can complete.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Flags are set again on every resume because the system bars can come back while the
            // activity is away.
            HideNavBars();
        }

        private void HideNavBars()
        {
            // ImmersiveSticky lets a swipe show the bars briefly before they hide again, and the
            // Layout flags lay content out as if the bars were hidden, so the view keeps its size.
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)
            (SystemUiFlags.ImmersiveSticky | SystemUiFlags.LayoutStable | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutFullscreen | SystemUiFlags.HideNavigation | SystemUiFlags.Fullscreen);
        }
    }
}
