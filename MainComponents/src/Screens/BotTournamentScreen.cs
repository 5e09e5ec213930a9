/*
 * Declares an empty tournament screen class with only a parameterless constructor and no
 * behaviour.
 */
using EvolutionManager;
using GameStateManagement;
using Input;
using MainComponents;
using MainComponents.Bot;
using Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyGUI;
using PathLib;
using System.Runtime.CompilerServices;

namespace Screens
{
    public class BotTournamentScreen
    {
        public BotTournamentScreen() { }
    }
}
