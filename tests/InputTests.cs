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
        private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));

        private static void Run(World world, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                world.Update(Frame);
                world.HandleInput(new List<BaseMessage>());
            }
        }

        /// <summary>
        /// InputState reads the real keyboard in Update; a test sets this frame's keys directly.
        /// </summary>
        private static void Press(InputState input, params Keys[] keys)
        {
            typeof(InputState).GetProperty(nameof(InputState.CurrentKeyboardStates)).SetValue(input, new KeyboardState(keys));
        }

        [Fact]
        public void ArrowKeyMovesTheHero()
        {
            TestGame.Run(_ =>
            {
                Settings.UserSettings.GamepadRotated = false;
                World world = new World(6, 6);
                world.AddCharacter(new Cell(2, 2), 1, 1);
                ProjectileFreeMove hero = world.GetCharacter(1);
                Run(world, 100);
                Assert.Equal(ActiveObjectState.Moving, hero.State);

                InputState input = new InputState();
                Press(input, Keys.Right);
                HandleMouseInput keyboard = new HandleMouseInput(null, world, new Camera(6, 6), 1);
                List<BaseMessage> messages = keyboard.Update(world.MyTime, input);

                BaseMessage move = Assert.Single(messages);
                Assert.Equal(MsgType.Move, move.Type);
                // Normalizing (speed, 0) gives 0.99999994, so the truncated step can be one short.
                Assert.InRange(move.Data[0], Settings.CharacterSpeed - 1, Settings.CharacterSpeed);
                Assert.Equal(new[] { 0, 1 }, move.Data[1..3]);

                Vector3 start = hero.Center;
                world.HandleInput(messages);
                world.Update(Frame);
                Assert.True(hero.Center.X > start.X);
                Assert.Equal(start.Z, hero.Center.Z);
            });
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

                input.CurrentGamePadStates[1] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad(ButtonState.Released, ButtonState.Pressed, ButtonState.Released, ButtonState.Released));
                BaseMessage move = Assert.Single(pad.Update(world.MyTime, input));
                Assert.Equal(new[] { 1, 2 }, screen.Team);
                Assert.Equal(new[] { 0, Settings.CharacterSpeed, 2 }, move.Data[0..3]);

                input.CurrentGamePadStates[1] = new GamePadState(new GamePadThumbSticks(new Vector2(-1, 0), Vector2.Zero), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad());
                move = Assert.Single(pad.Update(world.MyTime, input));
                Assert.Equal(new[] { -Settings.CharacterSpeed, 0, 2 }, move.Data[0..3]);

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
                world.AddCharacter(new Cell(5, 4), 1, 1);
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
