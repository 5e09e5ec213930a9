using System;
using GUI.Controls;
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// Base screen. The transition position runs from 1 (fully off) to 0 (fully on), and an
    /// optional delay runs before the fade-in.
    /// </summary>
    public abstract class GameScreen
    {
        private bool isPopup;

        /// <summary>
        /// When set, a covered screen that has finished fading off becomes ActiveCovered instead of
        /// Hidden.
        /// </summary>
        public bool DrawWhenHidden;

        /// <summary>
        /// Gets or sets a value indicating whether this screen is a popup.
        /// </summary>
        public bool IsPopup
        {
            get { return isPopup; }
            protected set
            {
                isPopup = value;
            }
        }

        /// <summary>
        /// Whether the screen transitions off when covered by another screen.
        /// </summary>
        public bool TransitionWhenCovered = true;

        /// <summary>
        /// Gets or sets the transition on.
        /// </summary>
        /// <value>
        /// The transition on.
        /// </value>
        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            protected set
            {
                transitionOnTime = value;
            }
        }
        /// <summary>
        /// A zero transition time makes a transition finish in a single Update.
        /// </summary>
        private TimeSpan transitionOnTime = TimeSpan.Zero;

        /// <summary>
        /// Gets or sets the transition off.
        /// </summary>
        /// <value>
        /// The transition off.
        /// </value>
        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            protected set
            {
                transitionOffTime = value;
            }
        }
        private TimeSpan transitionOffTime = TimeSpan.Zero;

        /// <summary>
        /// Gets or sets the transition on time delay.
        /// </summary>
        /// <value>
        /// The transition on time delay.
        /// </value>
        public TimeSpan TransitionOnTimeDelay
        {
            get { return transitionOnTimeDelay; }
            set
            {
                transitionOnTimeDelay = value;
            }
        }
        private TimeSpan transitionOnTimeDelay = TimeSpan.Zero;

        /// <summary>
        /// Gets or sets the transition position.
        /// </summary>
        /// <value>
        /// The transition position.
        /// </value>
        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set
            {
                transitionPosition = value;
            }
        }
        /// <summary>
        /// Starts at 1, so a new screen begins fully off and fades in.
        /// </summary>
        private float transitionPosition = 1;

        /// <summary>
        /// Gets the delay position.
        /// </summary>
        /// <value>
        /// The delay position.
        /// </value>
        public float DelayPostion
        {
            get { return delayPosition; }
            protected set
            {
                delayPosition = value;
            }
        }
        /// <summary>
        /// Counts down from 1 over TransitionOnTimeDelay before the fade-in starts.
        /// </summary>
        private float delayPosition = 1;

        /// <summary>
        /// Gets the transition alpha.
        /// </summary>
        /// <value>
        /// The transition alpha.
        /// </value>
        public float TransitionAlpha
        {
            // For example, a position of 0.25 gives an alpha of 0.75.
            get { return 1f - TransitionPosition; }
        }

        private ScreenState screenState;

        /// <summary>
        /// Gets or sets the state of the screen.
        /// </summary>
        /// <value>
        /// The state of the screen.
        /// </value>
        public ScreenState ScreenState
        {
            get { return screenState; }
            protected set
            {
                screenState = value;
            }
        }

        private bool isExiting;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is exiting.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is exiting; otherwise, <c>false</c>.
        /// </value>
        public bool IsExiting
        {
            get { return isExiting; }
            protected internal set
            {
                isExiting = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive
        {
            get
            {
                // A screen that is still fading in already counts as active and can take input.
                return !otherScreenHasFocus &&
                       (ScreenState == ScreenState.TransitionOn ||
                        ScreenState == ScreenState.Active);
            }
        }

        protected bool otherScreenHasFocus;

        private ScreenManager screenManager;

        /// <summary>
        /// Gets the screen manager.
        /// </summary>
        /// <value>
        /// The screen manager.
        /// </value>
        public ScreenManager ScreenManager
        {
            get { return screenManager; }
            internal set { screenManager = value; }
        }

        private PlayerIndex? controllingPlayer;

        /// <summary>
        /// Gets or sets the index of the player.
        /// </summary>
        /// <value>
        /// The index of the player.
        /// </value>
        public PlayerIndex? ControllingPlayer
        {
            get { return controllingPlayer; }
            internal set { controllingPlayer = value; }
        }

        /// <summary>
        /// Screens are serializable unless a subclass turns this off.
        /// </summary>
        private bool isSerializable = true;

        /// <summary>
        /// Whether music fades in on entry.
        /// </summary>
        public bool FadeInMusic;

        /// <summary>
        /// Whether music fades out on exit.
        /// </summary>
        public bool FadeOutMusic;

        Microsoft.Xna.Framework.Input.Touch.GestureType enabledGestures;

        /// <summary>
        /// Gets or sets the enabled gestures.
        /// </summary>
        /// <value>
        /// The enabled gestures.
        /// </value>
        public Microsoft.Xna.Framework.Input.Touch.GestureType EnabledGestures
        {
            get { return enabledGestures; }
            protected set
            {
                enabledGestures = value;

                // If someone is trying to set this property while
                // we are active, we must set it immediately, since
                // it will not otherwise take effect until the next
                // time we get a screen transition.
                if (ScreenState == ScreenState.Active)
                {
                    Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnabledGestures = value;
                }
            }
        }

        /// <summary>
        /// Gets whether or not a serialized version of this screen should
        /// be stored so that the game can return to this screen if it is
        /// tombstoned later.
        /// </summary>
        /// <value>
        /// if [is serializable]; otherwise, <c>false</c>.
        /// </value>
        public bool IsSerializable
        {
            get { return isSerializable; }
            protected set { isSerializable = value; }
        }

        public event EventHandler<EventArgs> OnExit;
        public event EventHandler<EventArgs> OnTransitionOnDone;
        public event EventHandler<EventArgs> OnTransitionOffDone;

        /// <summary>
        /// Called when the screen is activated.
        /// </summary>
        public virtual void Activate(bool instancePreserved)
        {
        }

        /// <summary>
        /// Sets the state of the screen active.
        /// </summary>
        public void SetScreenStateActive()
        {
            this.IsExiting = false;
            ScreenState = ScreenState.Active;
            // Skips the fade. A position of 0 means fully on.
            TransitionPosition = 0;
        }

        /// <summary>
        /// Sets the state of the screen transition on.
        /// </summary>
        public virtual void SetScreenStateTransitionOn()
        {
            this.IsExiting = false;
            ScreenState = ScreenState.TransitionOn;
            TransitionPosition = 1;
            // Resets the delay as well, so both the delay and the fade replay. The variant below
            // keeps the delay position, so a delay that has already elapsed is not repeated.
            DelayPostion = 1;
        }
        public virtual void SetScreenStateTransitionOn2()
        {
            this.IsExiting = false;
            ScreenState = ScreenState.TransitionOn;
            TransitionPosition = 1;
        }

        /// <summary>
        /// Sets the state of the screen transition off.
        /// </summary>
        public virtual void SetScreenStateTransitionOff()
        {
            // The position is left as it is, and the next Update may overwrite this state.
            ScreenState = ScreenState.TransitionOff;
        }

        /// <summary>
        /// Called when the screen loses focus.
        /// </summary>
        public virtual void Deactivate()
        {
            return;
        }

        /// <summary>
        /// Called when the screen is unloaded.
        /// </summary>
        public virtual void Unload()
        {
            return;
        }

        /// <summary>
        /// Branch order matters: exiting beats covered, covered beats the on-delay, and the delay
        /// beats the fade-in.
        /// </summary>
        public virtual void Update(Microsoft.Xna.Framework.GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                // If the screen is going away due to being popped, tell it to transition off.
                ScreenState = ScreenState.TransitionOff;
                
                // Returns false once the position reaches 1. The event fires before removal, and
                // with no ScreenManager the screen is not removed.
                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                {
                    // When the transition has finished, remove the screen.
                    OnTransitionOffDone?.Invoke(this, EventArgs.Empty);
                    ScreenManager?.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // With this flag off, a covered screen keeps its state and position unchanged.
                if (TransitionWhenCovered)
                {
                    if (UpdateTransition(gameTime, TransitionOffTime, 1))
                        this.ScreenState = ScreenState.TransitionOff;
                    else 
                        this.ScreenState = DrawWhenHidden ? ScreenState.ActiveCovered : ScreenState.Hidden;
                }
            }
            else if (UpdateDelay(gameTime, TransitionOnTimeDelay, -1)){}
            else if (UpdateTransition(gameTime, TransitionOnTime, -1))
                ScreenState = ScreenState.TransitionOn;
            else
            {
                // This branch is reached on every Update while the screen stays fully on, so
                // the event is raised only when the state changes to Active.
                if (ScreenState != ScreenState.Active)
                {
                    ScreenState = ScreenState.Active;
                    OnTransitionOnDone?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        protected virtual void SetMouseOn()
        {
            if (ScreenManager == null)
                return;

            // The system cursor and the GUI mouse are switched together. SetMouseOff mirrors this.
            ScreenManager.MyGame.IsMouseVisible = true;
            GUIManager.EnabledMouse = true;
        }

        protected virtual void SetMouseOff()
        {
            if (ScreenManager == null)
                return;

            ScreenManager.MyGame.IsMouseVisible = false;
            GUIManager.EnabledMouse = false;
        }

        public virtual void MouseHadling(InputState input)
        {
            var mouse_state = Microsoft.Xna.Framework.Input.Mouse.GetState();
            var prev_state = MouseStatePrev;

            // If either coordinate of the previous sample is zero, the check is skipped. This
            // includes the default state before the first sample.
            if (prev_state.X != 0 && prev_state.Y != 0)
            {
                if (mouse_state.X != prev_state.X || mouse_state.Y != prev_state.Y)
                {   
                    // Movement only turns the mouse on. Nothing here turns it off.
                    if (!IsMouseOn())
                    {
                        SetMouseOn();
                    }
                }
            }

            MouseStatePrev = mouse_state;
        }

        protected Microsoft.Xna.Framework.Input.MouseState MouseStatePrev;

        protected bool IsMouseOn()
        {
            return (ScreenManager != null 
                && ScreenManager.MyGame.IsMouseVisible);
        }

        /// <summary>
        /// Playes select sound
        /// </summary>
        /// <param name="sender">Sender</param>
        protected virtual void PlaySelectSound(MyGUI.Control sender)
        {
            if (MainComponents.Settings.UserSettings.SoundOn)
                Managers.SoundManager.ButtonSelectSound.Play();
        }

        /// <summary>
        /// Helper for updating the screen transition position.
        /// Returns true if our are still transiting
        /// false if reach out state
        /// </summary>
        protected bool UpdateTransition(Microsoft.Xna.Framework.GameTime gameTime, TimeSpan time, int direction)
        {
            // Works on transitionPosition. UpdateDelay does the same on delayPosition.
            return UpdateTransition(gameTime, time, direction, ref transitionPosition);
        }
        protected bool UpdateDelay(Microsoft.Xna.Framework.GameTime gameTime, TimeSpan time, int direction = -1)
        {
            return UpdateTransition(gameTime, time, direction, ref delayPosition);
        }
        protected bool UpdateTransition(Microsoft.Xna.Framework.GameTime gameTime, TimeSpan time, int direction, ref float transition_position)
        {
            // How much should we move by?
            float transitionDelta;

            // For example, 16 ms elapsed against a 250 ms transition moves 0.064 per call,
            // finishing in about 16 calls.
            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            // Update the transition position.
            transition_position += transitionDelta * direction;

            // Did we reach the end of the transition?
            if (direction < 0 && transition_position <= 0f || direction > 0 && transition_position >= 1f)
            {
                // Clamping removes the overshoot, so later calls keep returning false at the
                // bound.
                transition_position = Microsoft.Xna.Framework.MathHelper.Clamp(transition_position, 0f, 1f);
                return false;
            }

            // Otherwise we are still busy transitioning.
            return true;
        }

        /// <summary>
        /// Handles input.
        /// </summary>
        /// <param name="input">Input to handle.</param>
        public virtual void HandleInput(Microsoft.Xna.Framework.GameTime gameTime, InputState input)
        {
            // Only gamepad index 0 feeds the GUI, whatever ControllingPlayer is.
            GUIManager.Update(input.CurrentMouseState,
                input.CurrentKeyboardStates,
                input.CurrentGamePadStates[0],
                input.CurrentTouchState,
                input.CurrentTouchGesture);

            MouseHadling(input);
        }

        /// <summary>
        /// Draw current screen. 
        /// One is called for each GameState that is currently active in the ScreenManager.
        /// </summary>
        /// <param name="gameTime">Time passed since last call</param>
        public virtual void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            return;
        }

        /// <summary>
        /// Decides to either pop this screen if it is exiting,
        /// or hide it otherwise.
        /// </summary>
        public void ExitScreen()
        {
            // OnExit is raised first on both paths. A zero off-time needs ScreenManager to be set.
            OnExitScreen();
            // If the screen has a zero transition time, remove it immediately.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                ScreenManager.RemoveScreen(this);
                return;
            }
            // Otherwise flag that it should transition off and then exit.
            isExiting = true;
        }

        protected virtual void OnExitScreen()
        {
            OnExit?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each screen owns its own GUI form.
        /// </summary>
        protected MyGUI.Form GUIManager = new MyGUI.Form(true);
    }
}
