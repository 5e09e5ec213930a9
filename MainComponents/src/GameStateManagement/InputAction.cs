/*
 * Decides whether an input action fired by testing a fixed set of gamepad buttons, keyboard keys
 * and on-screen GUI buttons against an InputState. Each call picks one press test: either new
 * presses only or the held state. Gamepad buttons are tried first and can report which player
 * pressed. Keys and screen buttons always report PlayerIndex.One.
 */
using System.Timers;
using GUI.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    public class InputAction
    {
        private readonly Buttons[] buttons;
        private readonly Keys[] keys;
        private readonly Button[] screen_buttons;
        private readonly bool newPressOnly;

        private delegate bool ButtonPress(Buttons button,
            PlayerIndex? controllingPlayer, out PlayerIndex player);

        private delegate bool KeyPress(Keys key);

        public InputAction(Buttons[] buttons, Keys[] keys, bool newPressOnly)
        {
            // The array is copied, so later edits to the caller's array don't change this action.
            // A null argument becomes an empty array, so Evaluate's loop simply skips it.
            this.buttons = buttons != null ? buttons.Clone() as Buttons[] : new Buttons[0];
            this.keys = keys != null ? keys.Clone() as Keys[] : new Keys[0];
            this.screen_buttons = new Button[0];
            this.newPressOnly = newPressOnly;
        }

        public InputAction(Buttons[] buttons, Keys[] keys, Button[] screen_buttons, bool newPressOnly)
        {
            this.buttons = buttons != null ? buttons.Clone() as Buttons[] : new Buttons[0];
            this.keys = keys != null ? keys.Clone() as Keys[] : new Keys[0];
            this.screen_buttons = screen_buttons != null ? screen_buttons.Clone() as Button[] : new Button[0];
            this.newPressOnly = newPressOnly;
        }

        /// <summary>
        /// Returns on the first match, so the order (buttons, then keys, then screen buttons)
        /// decides which player is reported. When nothing matches, player is still set, to
        /// PlayerIndex.One.
        /// </summary>
        public bool Evaluate(InputState state, PlayerIndex? controllingPlayer, out PlayerIndex player)
        {
            ButtonPress buttonPress;
            KeyPress keyPress;

            // Забили на наследование
            if (newPressOnly)
            {
                buttonPress = state.IsNewButtonPress;
                keyPress = state.IsNewKeyPress;
            }
            else
            {
                buttonPress = state.IsButtonPressed;
                keyPress = state.IsKeyPressed;
            }

            // Испоьзуем делегаты с конечно бутонами
            foreach (var button in buttons)
            {
                if (buttonPress(button, controllingPlayer, out player))
                    return true;
            }

            foreach (var key in keys)
            {
                player = PlayerIndex.One;
                if (keyPress(key))
                    return true;
            }

            foreach (var b in screen_buttons)
            {
                player = PlayerIndex.One;
                if (state.IsButtonClicked(b))
                    return true;
            }

            player = PlayerIndex.One;
            return false;
        }
    }
}
