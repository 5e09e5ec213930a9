/*
 * There are two tests of player input and world objects, each run on TestGame's thread. The
 * gamepad test calls HandleGamePadInput.Update directly with hand-built pad states and reads the
 * returned messages and the screen's team. The tower test places a tower and a character in a
 * World and steps it frame by frame through Run. It then reads the tower's private target and beam
 * lists by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GameStateManagement;
using Input;
using MainComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Particles;
using Screens;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Player input reaching the world, and the defence tower's lasers. These build world objects,
    /// so they need the graphics device and content of TestGame.
    /// </summary>
    public class InputTests
    {
        /// <summary>
        /// Each step advances 16 ms, so 100 steps cover 1.6 seconds of game time.
        /// </summary>
        private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));

        private static void Run(World world, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                world.Update(Frame);
                // The message list is empty, so no player moves arrive and only the world's own
                // logic advances.
                world.HandleInput(new List<BaseMessage>());
            }
        }

        [Fact]
        public void GamePadJoinsMovesAndLeaves()
        {
            TestGame.Run(_ =>
            {
                Settings.UserSettings.GamepadRotated = false;
                GameCampaignScreen screen = new GameCampaignScreen(6, 6);
                World world = new World(6, 6);
                HandleGamePadInput pad = new HandleGamePadInput(screen, world, null, 2, 1);
                InputState input = new InputState();

                // GamePadDPad's arguments are up, down, left and right, so this state holds down.
                // The first input joins player 2 to the team, and the resulting message reads 0,
                // CharacterSpeed, 2.
                input.CurrentGamePadStates[1] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad(ButtonState.Released, ButtonState.Pressed, ButtonState.Released, ButtonState.Released));
                BaseMessage move = Assert.Single(pad.Update(world.MyTime, input));
                Assert.Equal(new[] { 1, 2 }, screen.Team);
                Assert.Equal(new[] { 0, Settings.CharacterSpeed, 2 }, move.Data[0..3]);

                // With the left stick fully to the left, the message reads -CharacterSpeed, 0, 2.
                input.CurrentGamePadStates[1] = new GamePadState(new GamePadThumbSticks(new Vector2(-1, 0), Vector2.Zero), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad());
                move = Assert.Single(pad.Update(world.MyTime, input));
                Assert.Equal(new[] { -Settings.CharacterSpeed, 0, 2 }, move.Data[0..3]);

                // With no input, the pad produces no message and player 2 leaves the team.
                input.CurrentGamePadStates[1] = GamePadState.Default;
                Assert.Empty(pad.Update(world.MyTime, input));
                Assert.Equal(new[] { 1 }, screen.Team);
            });
        }

        [Fact]
        public void DefenceTowerWithEnemyInRangeGetsLaserBeams()
        {
            TestGame.Run(_ =>
            {
                World world = new World(9, 9);
                TowerDefence tower = new TowerDefence(new Cell(4, 4), 2, 2, 10);
                Assert.True(world.AddTower(tower));
                // The character stands one cell from the tower, at (5,4) next to (4,4).
                world.AddCharacter(new Cell(5, 4), 1, 1);
                // After 1.6 seconds of updates, the tower has picked up the character as a target.
                Run(world, 100);

                BindingFlags own = BindingFlags.NonPublic | BindingFlags.Instance;
                var targets = (List<ProjectileBase>)typeof(TowerDefence).GetField("ProjectilesUnderAttack", own).GetValue(tower);
                Assert.Contains(world.GetCharacter(1), targets);
                // One beam per level, from the world's ParticleManager.
                var beams = (List<LaserBeamEffect>)typeof(TowerDefence).GetField("LaserBeam", own).GetValue(tower);
                Assert.Equal(2, beams.Count);
                Assert.All(beams, b => Assert.True(b.Active));
            });
        }
    }
}
