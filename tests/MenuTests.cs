/*
 * Checks the front-end menus by setting the menu mode directly, feeding pad input, and reading or
 * writing private selection fields through GameFixture.Field and SetField. The tests cover the
 * start screen and its music, controller identification and the first save record, main-menu and
 * level-select navigation, how locks are drawn on the level grid, the loading screen's gate and
 * the Y-button message. They share the Game collection with the level tests and leave the game in
 * menu mode where they take it out.
 */
using System;
using System.IO;
using System.Linq;
using FenriTro.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace FenriTro.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture game;

        public MenuTests(GameFixture game)
        {
            this.game = game;
        }

        MainMenu.menuModeEnum Mode()
        {
            return game.Do(e => e.mainMenu.currentMenuMode);
        }

        void SetMode(MainMenu.menuModeEnum mode)
        {
            // Menu mode is switched on together with the screen so the test can put the game on
            // that screen from any state.
            game.Do(e => { e.bMenuMode = true; e.mainMenu.currentMenuMode = mode; });
        }

        static GamePadState Stick(float x, float y)
        {
            // Only the left stick is set; the right stick, both triggers and all buttons stay at
            // rest.
            return new GamePadState(new Vector2(x, y), Vector2.Zero, 0, 0, new Buttons[0]);
        }

        [Fact]
        public void StartOpensThePressStartScreenWithTheMenuSong()
        {
            // No controller has been identified yet when the game starts. It runs at a 1280 by 720
            // back buffer with the menu song playing on repeat.
            Assert.False(game.IdentifiedAtStart);
            Assert.Equal(1280, game.Do(e => e.GraphicsDevice.PresentationParameters.BackBufferWidth));
            Assert.Equal(720, game.Do(e => e.GraphicsDevice.PresentationParameters.BackBufferHeight));
            Assert.Equal(MediaState.Playing, game.Do(e => MediaPlayer.State));
            Assert.True(game.Do(e => MediaPlayer.IsRepeating));
        }

        [Fact]
        public void StartOnThePadIdentifiesItAndReadsAFreshUnlockRecord()
        {
            game.Identify();
            // After identification player one is in control and the save device is ready. Exactly
            // one save file has been written, and only the first level is open.
            Assert.Equal(PlayerIndex.One, game.Do(e => e.mainMenu.identifyControler.controllingPlayer));
            Assert.True(game.Do(e => e.mainMenu.levelSelectScreen.saveUnlockData.saveDevice.IsReady));
            Assert.Single(Directory.GetFiles(Path.Combine(game.SaveFolder, "SaveDevice"), "*", SearchOption.AllDirectories));
            bool[] unlocked = game.Do(e => e.mainMenu.levelSelectScreen.levelsLockedArray.ToArray());
            Assert.True(unlocked[0]);
            Assert.Equal(1, unlocked.Count(u => u));
        }

        [Fact]
        public void MainMenuMovesTheHighlightAndAActivatesIt()
        {
            game.Identify();
            SetMode(MainMenu.menuModeEnum.MainMenuNavigation);
            // Down from entry 0 moves to entry 1, and A there opens About.
            game.Do(e => GameFixture.SetField(e.mainMenu, "selectionIndex", 0));
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
            Assert.Equal(MainMenu.menuModeEnum.About, Mode());

            SetMode(MainMenu.menuModeEnum.MainMenuNavigation);
            // Positive stick Y moves up, from entry 1 back to entry 0, and A there opens level
            // selection.
            game.Step(Stick(0, 0.5f));
            game.Press(Buttons.A);
            Assert.Equal(MainMenu.menuModeEnum.LevelSelectionMode, Mode());
        }

        [Fact]
        public void MainMenuSelectionWrapsAndMovesAtMostEvery250Milliseconds()
        {
            game.Identify();
            SetMode(MainMenu.menuModeEnum.MainMenuNavigation);
            game.Do(e => GameFixture.SetField(e.mainMenu, "selectionIndex", 0));
            // Up from entry 0 wraps to entry 2, so the list has three entries. Down 100 ms later
            // is ignored. After 200 ms more, 300 ms since the last move, down wraps from 2 back to
            // 0.
            game.Step(Stick(0, 0.5f));
            Assert.Equal(2, game.Do(e => GameFixture.Field(e.mainMenu, "selectionIndex")));
            game.Step(Stick(0, -0.5f), 100);
            Assert.Equal(2, game.Do(e => GameFixture.Field(e.mainMenu, "selectionIndex")));
            game.Step(Stick(0, -0.5f), 200);
            Assert.Equal(0, game.Do(e => GameFixture.Field(e.mainMenu, "selectionIndex")));
        }

        [Fact]
        public void BLeavesTheAboutScreen()
        {
            game.Identify();
            SetMode(MainMenu.menuModeEnum.About);
            // A does nothing on the About screen; only B leaves it.
            game.Press(Buttons.A);
            Assert.Equal(MainMenu.menuModeEnum.About, Mode());
            game.Press(Buttons.B);
            Assert.Equal(MainMenu.menuModeEnum.MainMenuNavigation, Mode());
        }

        [Fact]
        public void LevelSelectLoadsAnUnlockedCellAndOnlyClicksOnALockedOne()
        {
            game.Identify();
            SetMode(MainMenu.menuModeEnum.LevelSelectionMode);
            game.Do(e =>
            {
                GameFixture.SetField(e.mainMenu.levelSelectScreen, "SelectionX", 0);
                GameFixture.SetField(e.mainMenu.levelSelectScreen, "SelectionY", 0);
                // Cell 1 is locked for this test and the previous load state is cleared. From (0,
                // 0) right moves to that locked cell, where A leaves the mode unchanged.
                e.mainMenu.levelSelectScreen.levelsLockedArray[1] = false;
                e.mainMenu.loadingScreen.bLoadingComplete = false;
            });
            game.Press(Buttons.DPadRight);
            game.Press(Buttons.A);
            Assert.Equal(MainMenu.menuModeEnum.LevelSelectionMode, Mode());

            // Back at cell 0, A starts loading, and the loaded level's folder shows cell 0 is
            // Level 4.
            game.Press(Buttons.DPadLeft);
            game.Press(Buttons.A);
            Assert.Equal(MainMenu.menuModeEnum.Loading, Mode());
            game.WaitFor(e => e.mainMenu.loadingScreen.bLoadingComplete);
            Assert.Equal("Content/Levels/Level 4/", game.Do(e => e.currentLevel.levelFolder));

            SetMode(MainMenu.menuModeEnum.LevelSelectionMode);
            game.Press(Buttons.B);
            Assert.Equal(MainMenu.menuModeEnum.MainMenuNavigation, Mode());
        }

        [Fact]
        public void LevelSelectDrawsEachLockOverItsBox()
        {
            Color[] screen = game.Do(e =>
            {
                bool[] unlocked = e.mainMenu.levelSelectScreen.levelsLockedArray;
                // Every level is drawn as locked, and the saved flags are copied back right after
                // rendering so later tests see the real unlock state.
                bool[] saved = (bool[])unlocked.Clone();
                Array.Fill(unlocked, false);
                e.mainMenu.levelSelectScreen.Render();
                Array.Copy(saved, unlocked, saved.Length);
                Color[] data = new Color[1280 * 720];
                e.GraphicsDevice.GetBackBufferData(data);
                return data;
            });
            // Cells sit in rows of three, 140 pixels apart from (210, 210). For example, cell 5 is
            // row 1, column 2, so the pixel read is x 490, y 350, which is index 350 * 1280 + 490.
            for (int cell = 0; cell < 9; cell++)
            {
                Assert.Equal(new Color(160, 24, 24), screen[(210 + cell / 3 * 140) * 1280 + 210 + cell % 3 * 140]);
            }
        }

        [Fact]
        public void LevelSelectWrapsRowsAndMovesAtMostEvery250Milliseconds()
        {
            game.Identify();
            SetMode(MainMenu.menuModeEnum.LevelSelectionMode);
            LevelSelectScreen screen = game.Do(e => e.mainMenu.levelSelectScreen);
            game.Do(e => { GameFixture.SetField(screen, "SelectionX", 2); GameFixture.SetField(screen, "SelectionY", 0); });
            // Right from the last column (2, 0) wraps to the first column of the next row (0, 1).
            // Left 100 ms later is ignored. After 150 ms more, 250 in all, left wraps back to (2,
            // 0).
            game.Step(Stick(0.5f, 0));
            Assert.Equal(new object[] { 0, 1 }, game.Do(e => new[] { GameFixture.Field(screen, "SelectionX"), GameFixture.Field(screen, "SelectionY") }));
            game.Step(Stick(-0.5f, 0), 100);
            Assert.Equal(0, game.Do(e => GameFixture.Field(screen, "SelectionX")));
            game.Step(Stick(-0.5f, 0), 150);
            Assert.Equal(new object[] { 2, 0 }, game.Do(e => new[] { GameFixture.Field(screen, "SelectionX"), GameFixture.Field(screen, "SelectionY") }));
        }

        [Fact]
        public void LoadingScreenTakesAOnlyOnceTheLevelIsLoaded()
        {
            game.Identify();
            SetMode(MainMenu.menuModeEnum.Loading);
            game.Do(e => e.mainMenu.loadingScreen.bLoadingComplete = false);
            // While the level is not loaded, A leaves the game in the loading menu. Once the load
            // is flagged complete, A leaves menu mode.
            game.Press(Buttons.A);
            Assert.True(game.Do(e => e.bMenuMode));
            Assert.Equal(MainMenu.menuModeEnum.Loading, Mode());

            game.Do(e => e.mainMenu.loadingScreen.bLoadingComplete = true);
            game.Press(Buttons.A);
            Assert.False(game.Do(e => e.bMenuMode));
            // Menu mode is turned back on so the shared game is left in the menus for the next
            // test.
            game.Do(e => e.bMenuMode = true);
        }

        [Fact]
        public void YOpensTheMarketplaceStandInWhichSellsNothing()
        {
            game.Identify();
            SetMode(MainMenu.menuModeEnum.About);
            // The game runs in trial mode here, and Y is expected to print a message instead of
            // selling anything.
            Assert.True(Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Console output is captured to catch the message, and the finally block puts the
            // original writer back even if a tick throws.
            Console.SetOut(output);
            try
            {
                // Y is held across two ticks before its release.
                game.Pad("hold y");
                game.Tick();
                game.Tick();
                game.Pad("release y");
                game.Tick();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("marketplace is not available", output.ToString());
        }
    }
}
