using System;
namespace MainComponents
{
    //<summary>
    /// Provides data for BaseObject events.
    /// </summary>
    public class BaseObjectArgs : EventArgs
    {
        /// <summary>
        /// Current game objest
        /// </summary>
        public BaseObject GameObject { get; protected set; }
        /// <summary>
        /// Create new object instance for BaseObject events
        /// </summary>
        public BaseObjectArgs(BaseObject game_object){ GameObject = game_object; }
    }
}
