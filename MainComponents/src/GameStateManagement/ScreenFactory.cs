using System;
using Microsoft.Xna.Framework;


namespace GameStateManagement
{
    /// <summary>
    /// The default screen factory can create any screen via reflection.
    /// A game could install a custom factory to control creation of screens,
    /// for instance using an IoC container to construct them.
    /// </summary>
    public class ScreenFactory : IScreenFactory
    {
        /// <summary>
        /// Activator needs a public parameterless constructor. The result is null if the created
        /// type is not a GameScreen.
        /// </summary>
        public GameScreen CreateScreen(Type screenType)
        {
            return Activator.CreateInstance(screenType) as GameScreen;
        }
    }
}
