using GameStateManagement;
using MainComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Input
{
    /// <summary>
    /// The game screen's camera control: C switches between the top view and the angled view.
    /// The camera then tells its OnViewChange listeners, which update the lighting and shadows.
    /// </summary>
    public class HandleCamera
    {
        private Camera MyCamera;

        public HandleCamera(Camera camera)
        {
            MyCamera = camera;
        }

        public void HandleInput(GameTime game_time, InputState input)
        {
            if (input.IsNewKeyPress(Keys.C))
                MyCamera.ChangeCameraView();
        }
    }
}
