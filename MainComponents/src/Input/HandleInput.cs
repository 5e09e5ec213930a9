using System.Collections.Generic;
using GameStateManagement;
using Microsoft.Xna.Framework.Graphics;

namespace MainComponents
{
    /// <summary>
    /// A source of commands for one team: a player's keyboard, mouse, touch or game pad, or a bot.
    /// Each update turns its input into the messages that the world applies.
    /// </summary>
    public abstract class HandleInput
    {
        public Camera MyCamera;
        /// <summary>
        /// An inactive input sends no messages and draws nothing.
        /// </summary>
        public bool IsActive = true;
        /// <summary>
        /// Cleared by the game screen for all inputs but the one that sent messages last, so only
        /// one on-screen control is drawn.
        /// </summary>
        public bool DrawInput = true;
        public float TransitionAlpha = 1;

        public abstract List<BaseMessage> Update(MyGameTime game_time, InputState input);

        public virtual void Draw(Effect effect)
        {
        }

        public virtual void Reset()
        {
        }
    }
}
