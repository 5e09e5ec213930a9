using System;
using System.Linq;
using System.Reflection;
using GameStateManagement;
using MainComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Screens;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The campaign as a player plays it from the main menu.
    /// </summary>
    public class CampaignTests
    {
        private static GameCampaignScreen Level(ScreenManager manager, int level)
        {
            return manager.GetScreens().OfType<GameCampaignScreen>().FirstOrDefault(s => s.Level == level && s.ScreenState == ScreenState.Active);
        }

        /// <summary>
        /// The player's progress as the game unlocks it; the arrow keys move along the grid (the
        /// Options "gamepad rotation" off).
        /// </summary>
        private static void Progress(int max_level)
        {
            TestGame.Run(m =>
            {
                Settings.UserSettings.GamepadRotated = false;
                Settings.UserSettings.Reset();
                Settings.UserSettings.Update(max_level, 0, 0, 0, 0, 0);
            });
        }

        /// <summary>
        /// A level over the main menu, built as the level select builds it, the menu its parent.
        /// </summary>
        private static GameCampaignScreen Play(int max_level, int level)
        {
            Progress(max_level);
            TestGame.MainMenu();
            TestGame.Run(m => m.AddScreen(new GameCampaignScreen(level, false) { ParentMenuScreen = m.GetTopScreen() }, PlayerIndex.One));
            GameCampaignScreen game = null;
            TestGame.Until(m => (game = Level(m, level)) != null);
            return game;
        }

        /// <summary>
        /// A fresh main menu, a click on the named button, and the screen it opens once active.
        /// </summary>
        private static GameScreen FromMainMenu<TScreen>(string button) where TScreen : GameScreen
        {
            TestGame.MainMenu();
            GameScreen screen = null;
            TestGame.Run(m => screen = m.GetTopScreen());
            TestGame.Click(screen, button);
            TestGame.Until(m => (screen = m.GetTopScreen()) is TScreen && screen.ScreenState == ScreenState.Active);
            return screen;
        }

        /// <summary>
        /// Main menu, Play, then a level button of the level select.
        /// </summary>
        private static GameCampaignScreen StartLevel(int max_level, int level)
        {
            Progress(max_level);
            GameScreen menu = FromMainMenu<SelectCampaignScreen>("play");
            TestGame.Click(menu, "level" + level);
            GameCampaignScreen game = null;
            TestGame.Until(m => (game = Level(m, level)) != null);
            return game;
        }

        private static ProjectileFreeMove Hero(GameCampaignScreen screen)
        {
            var world = (World)typeof(GameCampaignScreen).GetField("MyWorld", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
            return world.GetCharacter(1);
        }

        /// <summary>
        /// Holds the key down until the hero stands at the middle of the given column or row.
        /// </summary>
        private static void Walk(GameCampaignScreen screen, Keys key, int cell)
        {
            TestGame.Until(m =>
            {
                screen.HandleInput(new GameTime(), TestGame.Press(key));
                ProjectileFreeMove hero = Hero(screen);
                float at = key == Keys.Left || key == Keys.Right ? hero?.Center.X ?? -1 : hero?.Center.Z ?? -1;
                return Math.Abs(at - cell * Settings.WorldScale) < 30;
            });
        }

        /// <summary>
        /// V, in debug mode (the name "debugmodeon" on the leaderboard), checks every checkpoint;
        /// it is pressed until the condition holds.
        /// </summary>
        private static void CheckAllCheckpoints(GameCampaignScreen game, Func<ScreenManager, bool> condition)
        {
            TestGame.Run(m => Settings.DebugModeIsOn = true);
            try
            {
                TestGame.Until(m =>
                {
                    game.HandleInput(new GameTime(), TestGame.Press(Keys.V));
                    return condition(m);
                });
            }
            finally
            {
                TestGame.Run(m => Settings.DebugModeIsOn = false);
            }
        }

        [Fact]
        public void AnUnlockedLevelStartsALockedOneDoesNot()
        {
            GameCampaignScreen game = StartLevel(2, 2);
            Assert.Equal(2, game.Level);

            GameScreen menu = FromMainMenu<SelectCampaignScreen>("play");
            TestGame.Click(menu, "level3");
            TestGame.Frames(120);
            TestGame.Run(m => Assert.DoesNotContain(m.GetScreens(), s => s is GameCampaignScreen g && g.Level == 3 && g.ScreenState == ScreenState.Active));
        }

        /// <summary>
        /// A level button clicked while the first preview still loads starts that level once its
        /// own preview is in.
        /// </summary>
        [Fact]
        public void ALevelClickedWhileTheFirstPreviewLoadsStarts()
        {
            Progress(3);
            TestGame.MainMenu();
            GameScreen menu = null;
            TestGame.Run(m => menu = m.GetTopScreen());
            TestGame.Click(menu, "play");
            FieldInfo loader = typeof(SelectCampaignScreen).GetField("PreviewThread1", BindingFlags.Instance | BindingFlags.NonPublic);
            TestGame.Until(m => (menu = m.GetTopScreen()) is SelectCampaignScreen && loader.GetValue(menu) != null);
            TestGame.Click(menu, "level2");
            TestGame.Until(m => Level(m, 2) != null);
        }

        /// <summary>
        /// Level 12 holds two towers among its obstacles. Won from level 11, it is loaded object by
        /// object behind the victory screen, and its towers with them.
        /// </summary>
        [Fact]
        public void TheNextLevelAfterAWinHasItsTowers()
        {
            GameCampaignScreen game = Play(12, 11);
            CheckAllCheckpoints(game, m => Level(m, 12) != null);
            TestGame.Run(m => game = Level(m, 12));
            TestGame.Until(m => game.LevelIsLoaded);
            var world = (World)typeof(GameCampaignScreen).GetField("MyWorld", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
            TestGame.Run(m => Assert.Equal(2, world.TowersNum));
        }

        [Fact]
        public void ReachingTheLastCheckpointSavesTheNextLevelAndStartsIt()
        {
            // Level 1: spawn (1,1), checkpoints (2,4) and (9,1), a wall at (6,1) and (6,2).
            GameCampaignScreen game = Play(2, 1);
            Walk(game, Keys.Down, 4);
            Walk(game, Keys.Right, 2);
            Walk(game, Keys.Up, 3);
            Walk(game, Keys.Right, 9);
            TestGame.Until(m =>
            {
                game.HandleInput(new GameTime(), TestGame.Press(Keys.Up));
                return Level(m, 2) != null;
            });
            Assert.Equal(2, SettingsUser.Load().MaxLevel);
        }

        [Fact]
        public void ADeathIsCountedInTheUserFile()
        {
            // Level 6: spawn (1,1), a killer going up and down column 6 from row 1 to row 5.
            GameCampaignScreen game = Play(6, 6);
            int deaths = Settings.UserSettings.GetLevelScore(6);
            Walk(game, Keys.Right, 6);
            TestGame.Until(m => SettingsUser.Load().GetLevelScore(6) == deaths + 1);
        }

        [Fact]
        public void RPutsTheHeroBackAtTheSpawn()
        {
            GameCampaignScreen game = Play(2, 1);
            Walk(game, Keys.Down, 3);
            TestGame.Run(m => game.HandleInput(new GameTime(), TestGame.Press(Keys.R)));
            TestGame.Until(m =>
            {
                Cell at = Hero(game)?.GridPosition;
                return at != null && at.X == 1 && at.Y == 1;
            });
        }

        [Fact]
        public void PauseThenExitReturnsToTheMainMenu()
        {
            GameCampaignScreen game = Play(2, 1);
            TestGame.Run(m => game.HandleInput(new GameTime(), TestGame.Release(Keys.Escape)));
            TestGame.Until(m => m.GetTopScreen() is PauseScreen open && open.ScreenState == ScreenState.Active);
            GameScreen pause = null;
            TestGame.Run(m => pause = m.GetTopScreen());
            TestGame.Click(pause, "exit");
            TestGame.Until(m => m.GetTopScreen() is MainMenuScreen menu && menu.ScreenState == ScreenState.Active
                && !m.GetScreens().OfType<GameCampaignScreen>().Any());
        }

        [Fact]
        public void WinningTheLastLevelShowsTheFinalScreenAndStory()
        {
            GameCampaignScreen game = Play(Settings.LevelMax, Settings.LevelMax);
            CheckAllCheckpoints(game, m => m.GetTopScreen().GetType().Name == "StoryScreen" && m.GetScreens().Any(s => s.GetType().Name == "FinalCampaignScreen"));
        }

        [Fact]
        public void OptionsResetGoesBackToTheFirstLevelAndIsKeptInTheUserFile()
        {
            Progress(5);
            GameScreen screen = FromMainMenu<OptionsScreen>("options");
            TestGame.Click(screen, "reset");
            TestGame.Click(screen, "back");
            TestGame.Until(m => m.GetTopScreen() is MainMenuScreen && !m.GetScreens().OfType<OptionsScreen>().Any());

            Assert.Equal(1, SettingsUser.Load().MaxLevel);
        }

        [Fact]
        public void InfoShowsTheVersionAndBackReturnsToTheMainMenu()
        {
            GameScreen screen = FromMainMenu<InfoScreen>("info");
            TestGame.Run(m => Assert.Equal("v 1.9", TestGame.Find(screen, "version").Text));
            TestGame.Click(screen, "back");
            TestGame.Until(m => m.GetTopScreen() is MainMenuScreen menu && menu.ScreenState == ScreenState.Active
                && !m.GetScreens().OfType<InfoScreen>().Any());
        }

        /// <summary>
        /// For a new player Play goes straight into level 1, which opens with the intro story;
        /// Enter, on its release, moves it on once a picture has shown half a second, and closes
        /// it on the last one.
        /// </summary>
        [Fact]
        public void TheIntroStoryComesOnceOverTheFirstLevelAndEnterClosesIt()
        {
            Progress(1);
            TestGame.MainMenu();
            GameScreen menu = null;
            TestGame.Run(m => menu = m.GetTopScreen());
            TestGame.Click(menu, "play");
            GameScreen story = null;
            TestGame.Until(m => (story = m.GetTopScreen()).GetType().Name == "StoryScreen");
            TestGame.Until(m =>
            {
                story.HandleInput(new GameTime(), TestGame.Release(Keys.Enter));
                return !m.GetScreens().Contains(story) && Level(m, 1) != null;
            });
            TestGame.Frames(60);
            TestGame.Run(m => Assert.DoesNotContain(m.GetScreens(), s => s.GetType().Name == "StoryScreen"));
        }

        [Fact]
        public void AUserFileOfAnOlderVersionLoads()
        {
            // Version 4 came before the gamepad-rotation and touch-thumb settings at the end.
            string name = "old.sav";
            using (var writer = new System.IO.BinaryWriter(System.IO.File.Create(SettingsUser.DataPath("") + name)))
            {
                writer.Write(4);
                writer.Write("id");
                writer.Write("ann");
                foreach (int value in new[] { 7, 900 })
                    writer.Write(value);
                foreach (bool value in new[] { true, false, true })
                    writer.Write(value);
                foreach (int value in new[] { 0, 0, 3, 2 })
                    writer.Write(value);
                foreach (int value in new[] { 5, 2, 400, 0, 1000, 0, 900, 0, 3, 0 })
                    writer.Write(value);
            }

            SettingsUser user = SettingsUser.Load(name);

            Assert.Equal("ann", user.UserName);
            Assert.Equal(2, user.MaxLevel);
            Assert.Equal(2, user.GetLevelScore(2));
            Assert.False(user.MusicOn);
        }
    }
}
