// Plain stand-in for MonoGame's Android activity base, written from this project's calls. On Android
// the game's view is the activity's content and fills the screen; on the desktop the game draws into
// its own window instead, and this base makes that window fill the display.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Android.App.Activity
    {
        /// <summary>
        /// The view (null: nothing registers one here) stands for the game's window, which is the current
        /// GL context's. The game asked for full screen, which X leaves to a window manager that Xvfb
        /// doesn't have: the window would stay at its first size while the game draws at the display's.
        /// So it is made a plain window at the display's size and place, as the view on Android.
        /// </summary>
        public override void SetContentView(Android.Views.View view)
        {
            IntPtr window = SDL_GL_GetCurrentWindow();
            DisplayMode display = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
            SDL_SetWindowFullscreen(window, 0);
            SDL_SetWindowPosition(window, 0, 0);
            SDL_SetWindowSize(window, display.Width, display.Height);
        }

        [DllImport("libSDL2-2.0.so.0")]
        private static extern IntPtr SDL_GL_GetCurrentWindow();

        [DllImport("libSDL2-2.0.so.0")]
        private static extern int SDL_SetWindowFullscreen(IntPtr window, uint flags);

        [DllImport("libSDL2-2.0.so.0")]
        private static extern void SDL_SetWindowPosition(IntPtr window, int x, int y);

        [DllImport("libSDL2-2.0.so.0")]
        private static extern void SDL_SetWindowSize(IntPtr window, int w, int h);
    }
}
