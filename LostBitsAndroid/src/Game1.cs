/*
 * Fullscreen MonoGame game that sets up graphics, the screen-management services and the first
 * screen, then records platform and device in MainComponents.Settings and MyGUI.Control. The
 * device is Tablet unless Essentials reports a TV idiom, and touch input is added only for non-TV
 * devices. In the constructor, graphics come first, and InitScreenManager must run before
 * AddInitialScreens because AddScreen uses the ScreenManager field created there.
 */
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xamarin.Essentials;

namespace LostBits.Android {
    public class Game1 : Game {
        private GraphicsDeviceManager Graphics;
        private GameStateManagement.ScreenManager ScreenManager;
        private GameStateManagement.ScreenFactory ScreenFactory;

        public Game1() {
           SetGraphicsParams();
           InitScreenManager();
           AddInitialScreens();

           MyGUI.Control.Platform = "ANDROID";

            // Default to tablet
            MainComponents.Settings.Platform = "ANDROID";
            MainComponents.Settings.Device = "Tablet";
            MyGUI.Control.Device = "Tablet";

            // If device is android TV
            if (DeviceInfo.Idiom == DeviceIdiom.TV) {
                MainComponents.Settings.Device = "TV";
                MyGUI.Control.Device = "TV";
            }

            _ = Xamarin.Essentials.DeviceInfo.Model;
            _ = Xamarin.Essentials.DeviceInfo.Manufacturer;
            _ = Xamarin.Essentials.DeviceInfo.Name;
            _ = Xamarin.Essentials.DeviceInfo.VersionString;
            _ = Xamarin.Essentials.DeviceInfo.Platform;
            _ = Xamarin.Essentials.DeviceInfo.DeviceType;

            var displayInfo = DeviceDisplay.MainDisplayInfo;
            _ = displayInfo.Orientation;
            _ = displayInfo.Rotation;
            _ = displayInfo.Width;
            _ = displayInfo.Height;
            _ = displayInfo.Density;

            // A TV gets no Touch entry in the input list, so it depends on whatever input the list
            // already holds.
            if (MainComponents.Settings.Device != "TV")
                MainComponents.Settings.Input.Add(MainComponents.UserInput.Touch);

            MainComponents.Settings.DrawEditorInfo = false;
            IsMouseVisible = true;
        }
        private void SetGraphicsParams() {
            IsMouseVisible = true;
            Content.RootDirectory = "Content";
            Graphics = new GraphicsDeviceManager(this);
            // The handler is attached before the first ApplyChanges so that device creation
            // already requests preserved render target contents.
            Graphics.PreparingDeviceSettings += SetToPreserve;
            Graphics.ApplyChanges();
            Graphics.IsFullScreen = true;
            Graphics.ApplyChanges();
            // Gives a fixed step of one frame at the configured rate: an Fps of 60 yields 1/60 s,
            // about 16.7 ms per update.
            TargetElapsedTime = System.TimeSpan.FromSeconds(1f / MainComponents.Settings.Fps);
        }
        private void SetToPreserve(object sender, PreparingDeviceSettingsEventArgs eventargs) {
            // PreserveContents keeps a render target's pixels when it is set again instead of
            // letting them be discarded.
            eventargs.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
        }
        private void InitScreenManager() {
            ScreenFactory = new GameStateManagement.ScreenFactory();
            // Registered under the IScreenFactory interface so other code can find the factory
            // through Game.Services.
            Services.AddService(typeof(GameStateManagement.IScreenFactory), ScreenFactory);
            ScreenManager = new GameStateManagement.ScreenManager(this);
            // As a game component, the screen manager is updated and drawn by the base Game calls
            // each frame.
            Components.Add(ScreenManager);
        }
        private void AddInitialScreens() {
            ScreenManager.AddScreen(new Screens.MainMenuScreen(), PlayerIndex.One);
        }

        protected override void Initialize() {
            base.Initialize();
        }

        protected override void LoadContent() {
            
        }

        /// <summary>
        /// Only defers to the base class, which updates the registered components, including the
        /// screen manager.
        /// </summary>
        protected override void Update(GameTime gameTime) {
            base.Update(gameTime);
        }
    }
}
