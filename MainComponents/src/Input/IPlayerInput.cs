/*
 * Receives the player's choice of projectile amount and of spell mode.
 */
using GUI.Controls;
using MainComponents;
using Screens;

namespace Input
{
    public interface IPlayerInput
    {
        void SetProjectilesAmount(ProjectilesAmount proj_amount);
        void SetSpellMode(int spell_index);
    }
}
