/*
 * Contracts for GUI controls: a level getter, a settable position, and an active flag that panels
 * use for radio-style selection.
 */
using MainComponents;
using Microsoft.Xna.Framework;

namespace GUI.Controls
{
    interface GetLevel
    {
        GameLevel GetLevel();
    }
    public interface IMovable
    {
        Vector2 Position
        {
            get;
            set;
        }

    }
    public interface IRadioControl
    {
        bool IsDeactivatable { get; set; }
        bool IsActive { get; set; }
    }
}
