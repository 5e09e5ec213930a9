using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input.Touch;
using GUI.Controls;

namespace GameStateManagement
{
    /// <summary>
    /// Keeps this frame's and last frame's keyboard, mouse, gamepad and touch state. Comparing the
    /// two gives press and release edges.
    /// </summary>
    public class InputState
    {
        /// <summary>
        /// One slot per PlayerIndex One to Four. The gamepad arrays below are indexed by
        /// (int)PlayerIndex.
        /// </summary>
        public const int MaxInputs = 4;
        public readonly GamePadState[] CurrentGamePadStates;
        public readonly GamePadState[] PreviousGamePadStates;
        private Vector2 _mouse_position;
        private Vector2 _previous_mouse_position;
        private int _previous_scroll_wheel_value;
        public readonly bool[] GamePadWasConnected;


        //mouse and scroll wheel
        public MouseState CurrentMouseState { get; private set; }
        public MouseState PreviousMouseState { get; private set; }

        /// <summary>
        /// Adds up from construction and is never reset here.
        /// </summary>
        public double ElapsedTimeMiliseconds;

        //For touches in some devices.
        public GestureSample CurrentTouchGesture;
        public TouchCollection CurrentTouchState;
        public TouchCollection PreviousTouchState;
        public KeyboardState CurrentKeyboardStates { get; private set; }
        public KeyboardState PreviousKeyboardStates { get; private set; }


        public Vector2 MousePosition{
            get { return _mouse_position; }
        }

        public Vector2 PreviousMousePosition{
            get { return _previous_mouse_position; }
        }

        public int ScrollWheelValue{
            get { return CurrentMouseState.ScrollWheelValue; }
        }

        public int PreviousScrollWheelValue{
            get { return _previous_scroll_wheel_value; }
        }

        /// <summary>
        /// The wheel value is cumulative, so a lower value than last frame means scrolling down.
        /// Equal values count as neither up nor down.
        /// </summary>
        public bool IsScrollingDown{
            get {
                if (ScrollWheelValue >= PreviousScrollWheelValue)
                    return false;
                return true;
            }
        }

        public bool IsScrollingUp{
            get {
                if (ScrollWheelValue <= PreviousScrollWheelValue)
                    return false;
                return true;
            }
        }

        public readonly List<GestureSample> Gestures = new List<GestureSample>();
        public InputState()
        {
            CurrentGamePadStates = new GamePadState[MaxInputs];
            PreviousGamePadStates = new GamePadState[MaxInputs];

            GamePadWasConnected = new bool[MaxInputs];

            // Only tap and hold gestures are reported by ReadGesture. This setting applies to the
            // whole TouchPanel, not just this instance.
            TouchPanel.EnabledGestures = GestureType.Tap | GestureType.Hold;
        }

        /// <summary>
        /// Call once per frame, before any handler reads state. Each call shifts current into
        /// previous, so a second call in the same frame erases every edge.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            ElapsedTimeMiliseconds += gameTime.ElapsedGameTime.TotalMilliseconds;
            // Reset so a frame without gestures does not keep the last frame's sample.
            CurrentTouchGesture = new GestureSample();
            Gestures.Clear();

            // The first gesture also becomes CurrentTouchGesture. The loop drains the rest so none
            // are left over for the next frame.
            if (TouchPanel.IsGestureAvailable == true)
            {
                CurrentTouchGesture = TouchPanel.ReadGesture();
                Gestures.Add(CurrentTouchGesture);
            }

            while (TouchPanel.IsGestureAvailable)
                Gestures.Add(TouchPanel.ReadGesture());
            CurrentTouchState = TouchPanel.GetState();


            PreviousKeyboardStates = CurrentKeyboardStates;
            CurrentKeyboardStates = Keyboard.GetState();

            PreviousMouseState = CurrentMouseState;
            CurrentMouseState = Mouse.GetState();
            _previous_mouse_position = _mouse_position;
            _mouse_position = new Vector2(CurrentMouseState.X, CurrentMouseState.Y);
            // Read from the previous mouse state, so this is always the wheel value one frame
            // earlier.
            _previous_scroll_wheel_value = PreviousMouseState.ScrollWheelValue;


            for (int i = 0; i < MaxInputs; i++)
            {
                PreviousGamePadStates[i] = CurrentGamePadStates[i];
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);


                // Keep track of whether a gamepad has ever been
                // connected, so we can detect if it is unplugged.
                if (CurrentGamePadStates[i].IsConnected)
                    GamePadWasConnected[i] = true;
            }
        }

        public bool IsKeyPressed(Keys key)
        {
            return CurrentKeyboardStates.IsKeyDown(key);
        }

        public bool IsPrevKeyPressed(Keys key)
        {
            return PreviousKeyboardStates.IsKeyDown(key);
        }

        /// <summary>
        /// Helper for checking if gamepad button has been pressed in the current frame
        /// </summary>
        /// <param name="button">Gamegamepad button</param>
        /// <param name="controllingPlayer">The player we are reading the input for</param>
        /// <param name="playerIndex">Player index recieved by input</param>
        /// <returns></returns>
        public bool IsButtonPressed(Buttons button,
                                    PlayerIndex? controllingPlayer,
                                    out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // Read the specified player's input.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return CurrentGamePadStates[i].IsButtonDown(button);
            }

            // With no controlling player, players One to Four are tried in order and the first
            // match wins. When none match, playerIndex ends as Four, because that was the last
            // call.
            return IsButtonPressed(button, PlayerIndex.One, out playerIndex) ||
                   IsButtonPressed(button, PlayerIndex.Two, out playerIndex) ||
                   IsButtonPressed(button, PlayerIndex.Three, out playerIndex) ||
                   IsButtonPressed(button, PlayerIndex.Four, out playerIndex);
        }

        /// <summary>
        /// True only on the frame the key goes from up to down. Holding the key does not repeat it.
        /// </summary>
        public bool IsNewKeyPress(Keys key)
        {
            return (CurrentKeyboardStates.IsKeyDown(key) &&
                    PreviousKeyboardStates.IsKeyUp(key));

        }

        /// <summary>
        /// True only on the frame the key goes from down to up.
        /// </summary>
        public bool IsNewKeyReleased(Keys key)
        {
            return (CurrentKeyboardStates.IsKeyUp(key) &&
                    PreviousKeyboardStates.IsKeyDown(key));

        }

        /// <summary>
        /// Helper for checking if a button was newly pressed during this update. The
        /// controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a button press
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        /// <param name="button">Gamegamepad buttons for input detection.</param>
        /// <param name="controllingPlayer">The index of the player supposed to read the input event.</param>
        /// <param name="playerIndex">Return index of the player reading the input</param>
        /// <returns></returns>
        public bool IsNewButtonPress(Buttons button,
                                     PlayerIndex? controllingPlayer,
                                     out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // Read the specified player's input.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentGamePadStates[i].IsButtonDown(button) &&
                        PreviousGamePadStates[i].IsButtonUp(button));
            }

            return IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                   IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                   IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                   IsNewButtonPress(button, PlayerIndex.Four, out playerIndex);
        }


        /// <summary>
        /// Left-button edge: pressed now and released last frame, so holding the button fires once.
        /// </summary>
        public bool IsLeftButtonClicked()
        {
            if (CurrentMouseState.LeftButton == ButtonState.Pressed)
            {
                if (PreviousMouseState.LeftButton == ButtonState.Released)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The same edge test as IsLeftButtonClicked, plus a hit test at the current mouse
        /// position.
        /// </summary>
        public bool IsButtonClicked(Button button)
        {
            if (CurrentMouseState.LeftButton == ButtonState.Pressed)
            {
                if (PreviousMouseState.LeftButton == ButtonState.Released)
                    if (button.IsInside(this.MousePosition))
                        return true;
            }
            return false;
        }
    }
}
