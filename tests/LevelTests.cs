/*
 * Drives the running game through the shared GameFixture to check level play: movement and
 * collision, pickups, floor sampling, switches, force fields, scripts, level loading, enemies, the
 * pause and death menus, and unlock saving. Each test starts a level with Play using a cell of the
 * level grid. It then moves the hero with PlaceHero or simulated pad input and advances frames
 * with Tick, TickFor or TickUntil. It reads state back mostly through Do. Script writes a one-off
 * script file and registers it with the current level's script manager, Run executes one pass of
 * it, and Spawn combines the two to place an actor at a chosen point.
 */
using System;
using System.IO;
using System.Linq;
using FenriTro.Actors;
using FenriTro.Game;
using FenriTro.Map;
using FenriTro.Menu;
using FenriTro.Script;
using Microsoft.Xna.Framework;
using Xunit;

namespace FenriTro.Tests
{
    /// <summary>
    /// Being in the Game collection with the menu tests means xUnit runs these one at a time rather
    /// than in parallel, since they all drive the same game instance.
    /// </summary>
    [Collection("Game")]
    public class LevelTests
    {
        readonly GameFixture game;

        // Cells of the level grid: 0 loads Level4, 7 loads Level2.
        const int Level4 = 0, Level2 = 7;

        public LevelTests(GameFixture game)
        {
            this.game = game;
        }

        Vector3 HeroPosition()
        {
            return game.Do(e => e.playerActor.Position);
        }

        void PlaceHero(Vector3 position, float direction)
        {
            // Zeroing currentSpeed along with the move lets the hero start from rest at the new
            // spot instead of keeping speed from earlier input.
            game.Do(e => { e.playerActor.Position = position; e.playerActor.Direction = direction; e.playerActor.currentSpeed = 0; });
        }

        /// <summary>
        /// A script of the current level, as its manager holds one, made active.
        /// </summary>
        EscapeEngineScript Script(params string[] lines)
        {
            // AddScript takes a file path, so the lines go to a fresh temp file, one command per
            // line.
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            return game.Do(e => e.currentLevel.scriptManager.AddScript(path, EscapeEngineScript.scriptStartType.Immediate));
        }

        void Run(EscapeEngineScript script)
        {
            // One call is one pass over the script; tests call it again to get past a pause or to
            // run a restarted script.
            game.Do(e => script.ReadScript());
        }

        /// <summary>
        /// Runs a spawn command from a script placed at the given point; gives the newest actor.
        /// </summary>
        BasicActor Spawn(string command, Vector3 at)
        {
            EscapeEngineScript spawn = Script(command);
            // The position must be set before Run because the spawn commands place the actor at or
            // around the script's position.
            spawn.position = at;
            Run(spawn);
            // Takes the last entry of Actors as the actor the command just created.
            return game.Do(e => e.actorManager.Actors.Last());
        }

        [Fact]
        public void TheHeroDrivesFromTheSpawnOverTheFloorAndFires()
        {
            game.Play(Level4);
            // The hero starts within 2 units of the origin, with the chase camera behind it (Z
            // below -200) and above it (Y above 150).
            Assert.InRange(Vector3.Distance(Vector3.Zero, HeroPosition()), 0, 2);
            Vector3 camera = game.Do(e => e.chaseCam.Position);
            Assert.True(camera.Z < -200 && camera.Y > 150);
            Assert.Equal(50, game.Do(e => e.playerActor.Health));
            Color bar = game.Do(e => (Color)GameFixture.Field(GameFixture.Field(e, "headsUpDisplay"), "healthBarColor"));
            Assert.Equal(new[] { 221, 100, 0 }, new int[] { bar.R, bar.G, bar.B });

            // Full forward stick until the hero passes Z 330 carries it over the first pill. That
            // pill turns inactive and raises health from 50 to 54, while the hero stays on the
            // floor at Y 0.
            game.Pad("stick 0 1");
            game.TickUntil(e => e.playerActor.Position.Z > 330);
            game.Pad("stick 0 0");
            Assert.Equal(0f, HeroPosition().Y, 3);
            Assert.False(game.Do(e => e.currentLevel.pills[0].active));
            Assert.Equal(54, game.Do(e => e.playerActor.Health));

            // Firing costs health: 54 drops to 52 once the first bullet exists. The shot's hit
            // point is already fixed at Z 2400 when it is created.
            game.Pad("trigger right 1");
            game.TickUntil(e => e.bulletManager.bulletArray.Count > 0);
            game.Pad("trigger right 0");
            Bullet shot = game.Do(e => e.bulletManager.bulletArray[0]);
            Assert.Equal(52, game.Do(e => e.playerActor.Health));
            Assert.Equal(2400f, shot.preDeterminedHitPoint.Z, 1);
            int effects = game.Do(e => e.bulletManager.EscapeParticleSystems.Count);
            // Once the bullet leaves the array, at least one more particle system exists than
            // before, which is the impact effect.
            game.TickUntil(e => !e.bulletManager.bulletArray.Contains(shot));
            Assert.True(game.Do(e => e.bulletManager.EscapeParticleSystems.Count) > effects);
        }

        [Fact]
        public void TheHeroStopsAtAClosedDoorPadAndAtTheEdgeOfTheMap()
        {
            game.Play(Level4);
            // The stick stays pushed for both placements; the first run ends between Z 900 and
            // 950, short of the closed door pad that checkPosition rejects at Z 1000.
            PlaceHero(new Vector3(0, 0, 850), 0);
            game.Pad("stick 0 1");
            game.TickFor(800);
            Assert.InRange(HeroPosition().Z, 900, 950);

            // Facing PiOver2 drives the hero along +X from X 200, and it stops between X 280 and
            // 300 at the map's edge.
            PlaceHero(new Vector3(200, 0, 500), MathHelper.PiOver2);
            game.TickFor(800);
            game.Pad("stick 0 0");
            Assert.InRange(HeroPosition().X, 280, 300);
        }

        [Fact]
        public void ABatteryGivesFourHealthUpTo100OnlyOnce()
        {
            game.Play(Level4);
            game.Do(e => e.playerActor.Health = 98);
            // Standing on the battery at Z 1400 for one tick takes 98 + 4 = 102, capped to 100. A
            // second tick at 60 health gives nothing, so the battery is used up.
            PlaceHero(new Vector3(0, 0, 1400), 0);
            game.Tick();
            Assert.Equal(100, game.Do(e => e.playerActor.Health));
            game.Do(e => e.playerActor.Health = 60);
            game.Tick();
            Assert.Equal(60, game.Do(e => e.playerActor.Health));
        }

        [Fact]
        public void CheckPositionFindsTheFloorAStepUpAndNoneOffTheMapOrUnderAClosedPad()
        {
            game.Play(Level4);
            BasicLevel level = game.Do(e => e.currentLevel);
            float? sample = null;
            // On the floor footprint the sampled height comes back as the probe's own Y, both 40
            // above and 30 below the floor.
            Assert.True(game.Do(e => level.checkPosition(new Vector3(0, 40, 500), level.floorFootPrint, out sample)));
            Assert.Equal(40f, sample.Value, 2);
            Assert.True(game.Do(e => level.checkPosition(new Vector3(0, -30, 500), level.floorFootPrint, out sample)));
            Assert.Equal(-30f, sample.Value, 2);
            // Off the map at Z 3000 the result is false and the out value is left null.
            Assert.False(game.Do(e => level.checkPosition(new Vector3(0, 0, 3000), level.floorFootPrint, out sample)));
            Assert.Null(sample);
            // Z 1000 lies under the GATE1 door pad and is blocked while the pad is closed. Opening
            // it by the upper-case name makes the spot walkable, so the name lookup ignores case.
            // An unknown name gives null.
            Assert.False(game.Do(e => level.checkPosition(new Vector3(0, 0, 1000), level.floorFootPrint, out sample)));
            game.Do(e => level.getDoorPadByName("GATE1").Open = true);
            Assert.True(game.Do(e => level.checkPosition(new Vector3(0, 0, 1000), level.floorFootPrint, out sample)));
            Assert.Null(game.Do(e => level.getDoorPadByName("nothing")));
        }

        [Fact]
        public void XAtASwitchRunsItsScriptAndDropsTheForceField()
        {
            game.Play(Level4);
            PlaceHero(new Vector3(0, 0, 700), 0);
            // X is held for exactly one tick; the switch's script then runs over later frames
            // until the force field named gate1 is disabled and the door pad of the same name
            // opens.
            game.Pad("hold x");
            game.Tick();
            game.Pad("release x");
            game.TickUntil(e => e.currentLevel.forcefields[0].bDisabled);
            Assert.Equal("gate1", game.Do(e => e.currentLevel.forcefields[0].name));
            Assert.True(game.Do(e => e.currentLevel.getDoorPadByName("gate1").Open));

            // With the pad open, the hero now drives from Z 900 past Z 1100, where the closed pad
            // had stopped it before.
            PlaceHero(new Vector3(0, 0, 900), 0);
            game.Pad("stick 0 1");
            game.TickUntil(e => e.playerActor.Position.Z > 1100);
            game.Pad("stick 0 0");
        }

        [Fact]
        public void ALevelsStartScriptRunsWhenItLoads()
        {
            game.Play(Level2);
            // The level's Immediate script is already active right after loading, without any Run
            // call. Once it finishes, the level holds four script events.
            EscapeEngineScript start = game.Do(e => e.currentLevel.scriptManager.scriptList.First(s => s.scriptStartCondition == EscapeEngineScript.scriptStartType.Immediate));
            Assert.True(start.bScriptActive);
            game.TickUntil(e => start.bScriptFinished);
            Assert.Equal(4, game.Do(e => e.currentLevel.scriptEvents.Count));
        }

        [Fact]
        public void ForceFieldAndDoorCommandsOpenAndCloseThePadOfTheSameName()
        {
            game.Play(Level2);
            BasicLevel level = game.Do(e => e.currentLevel);
            // Toggling works with either case of the name, and each toggle flips both the force
            // field and its pad. Dropping twice leaves both down, so drop does not toggle back.
            Run(Script("toggle force field>Gate1"));
            Assert.True(level.forcefields[0].bDisabled);
            Assert.True(level.getDoorPadByName("gate1").Open);
            Run(Script("toggle force field>gate1"));
            Assert.False(level.forcefields[0].bDisabled);
            Assert.False(level.getDoorPadByName("gate1").Open);
            Run(Script("drop force field>gate1"));
            Run(Script("drop force field>gate1"));
            Assert.True(level.forcefields[0].bDisabled);
            Assert.True(level.getDoorPadByName("gate1").Open);

            level.getDoorPadByName("gate1").Open = false;
            // Both lines run in one pass, so the later open wins and the pad ends open.
            Run(Script("close door>gate1", "open door>gate1"));
            Assert.True(level.getDoorPadByName("gate1").Open);
        }

        [Fact]
        public void ScriptsPauseUntilPlayTimePassesEndAndRestart()
        {
            game.Play(Level2);
            // The pause starts at play time 5000, so it lasts until 5000 + 2000 = 7000. At exactly
            // 7000 the script is still held and the hero is not yet turned. At 7001 it goes on,
            // sets Direction to 3 and ends.
            EscapeEngineScript script = Script("pause script>2000", "rotate plater>3", "end script");
            game.Do(e => e.playTimeInMilliseconds = 5000);
            Run(script);
            game.Do(e => e.playTimeInMilliseconds = 7000);
            Run(script);
            Assert.False(script.bScriptFinished);
            Assert.Equal(0f, game.Do(e => e.playerActor.Direction));
            game.Do(e => e.playTimeInMilliseconds = 7001);
            Run(script);
            Assert.True(script.bScriptFinished);
            Assert.Equal(3f, game.Do(e => e.playerActor.Direction));

            // The first pass turns the hero and then restart leaves the script inactive. A pass
            // while inactive changes nothing, and making it active again runs it from its first
            // line, so Direction becomes 1 again.
            EscapeEngineScript again = Script("rotate plater>1", "restart script");
            Run(again);
            Assert.False(again.bScriptActive);
            game.Do(e => e.playerActor.Direction = 0);
            Run(again);
            Assert.Equal(0f, game.Do(e => e.playerActor.Direction));
            game.Do(e => again.bScriptActive = true);
            Run(again);
            Assert.Equal(1f, game.Do(e => e.playerActor.Direction));

            // A script without an end line is still finished once a pass goes past its last line.
            EscapeEngineScript twoLines = Script("rotate plater>1", "rotate plater>2");
            Run(twoLines);
            Assert.True(twoLines.bScriptFinished);
        }

        [Fact]
        public void EndLevelAndShowCreditsGoToTheirMenus()
        {
            game.Play(Level2);
            // End level drops into the menus at level selection, and show credits switches to the
            // About screen.
            Run(Script("end level"));
            Assert.True(game.Do(e => e.bMenuMode));
            Assert.Equal(MainMenu.menuModeEnum.LevelSelectionMode, game.Do(e => e.mainMenu.currentMenuMode));
            Run(Script("show credits"));
            Assert.Equal(MainMenu.menuModeEnum.About, game.Do(e => e.mainMenu.currentMenuMode));
        }

        [Fact]
        public void LoadLevelLoadsAtOnceAndLoadNextLevelWaitsForAdvance()
        {
            game.Play(Level2);
            // The level name Level3 maps to the folder "Content/Levels/Level 3/", and load level
            // replaces the current level during the same pass.
            Run(Script("load level>Level3"));
            Assert.Equal("Content/Levels/Level 3/", game.Do(e => e.currentLevel.levelFolder));

            EscapeEngineScript next = Script("load next level>Level5", "pause script>1000", "advance to next level");
            // nextLevel and the loading flag are cleared first so WaitFor waits for this load
            // rather than an earlier one. Play time is set to 0 so the pause has a known start.
            game.Do(e => { e.nextLevel = null; e.playTimeInMilliseconds = 0; e.mainMenu.loadingScreen.bLoadingComplete = false; });
            Run(next);
            game.WaitFor(e => e.mainMenu.loadingScreen.bLoadingComplete);
            // The next level loads in the background under the loading menu, while the current
            // level is still Level 3.
            Assert.Equal(MainMenu.menuModeEnum.Loading, game.Do(e => e.mainMenu.currentMenuMode));
            Assert.Equal("Content/Levels/Level 5/", game.Do(e => e.nextLevel.levelFolder));
            Assert.Equal(3, game.Do(e => e.nextLevel.pills.Count));
            // Play time is still 0, so this pass stays in the 1000 ms pause and nothing advances.
            // At 1001 the advance line makes Level 5 current.
            Run(next);
            Assert.Equal("Content/Levels/Level 3/", game.Do(e => e.currentLevel.levelFolder));
            game.Do(e => e.playTimeInMilliseconds = 1001);
            Run(next);
            Assert.Equal("Content/Levels/Level 5/", game.Do(e => e.currentLevel.levelFolder));
        }

        [Fact]
        public void SpawnEnemyPutsARobotWithABrainAtTheScriptOrNearIt()
        {
            game.Play(Level2);
            BasicActor robot = Spawn("spawn enemy>Byron", new Vector3(100, 0, 600));
            Assert.Equal("Byron", robot.myActorType.Name);
            // The plain command puts the robot exactly at the script's position and gives it a
            // brain.
            Assert.Equal(new Vector3(100, 0, 600), robot.Position);
            Assert.NotNull(robot.myBrain);

            int effects = game.Do(e => e.bulletManager.EscapeParticleSystems.Count);
            // The random form lands within -100 to 99 of the script's position on X and Z and adds
            // one particle effect.
            Vector3 offset = Spawn("spawn enemy randomly>Byron", new Vector3(0, 0, 1500)).Position - new Vector3(0, 0, 1500);
            Assert.InRange(offset.X, -100, 99);
            Assert.InRange(offset.Z, -100, 99);
            Assert.Equal(effects + 1, game.Do(e => e.bulletManager.EscapeParticleSystems.Count));
        }

        [Fact]
        public void ARobotTurnsToTheHeroFiresAndDiesFromHisShots()
        {
            game.Play(Level2);
            BasicActor robot = Spawn("spawn enemy>Byron", new Vector3(0, 0, 600));
            PlaceHero(new Vector3(-500, 0, 100), MathHelper.PiOver4 + 0.3f);
            // The auto-target angle ignores the hero's own facing. From (-500, 0, 100) the robot
            // at (0, 0, 600) is 500 ahead on both X and Z, which gives PiOver4.
            Assert.Equal(MathHelper.PiOver4, game.Do(e => e.playerActor.findAutoTargetAngle()), 3);
            PlaceHero(Vector3.Zero, 0);
            // The robot first switches to attacking and then damages the hero below its starting
            // 50 health.
            game.TickUntil(e => robot.myBrain.mindMode == EscapeEngineRobotAI.mindModeEnum.Attacking);
            game.TickUntil(e => e.playerActor.Health < 50);

            // Both triggers stay held until the robot's health drops below 1. Its animation is
            // then the die clip and later moves on to the dead clip.
            game.Pad("trigger left 1", "trigger right 1");
            game.TickUntil(e => robot.Health < 1);
            game.Pad("trigger left 0", "trigger right 0");
            Assert.Equal(robot.myActorType.skinnedModel.SkinningData.AnimationClips["die"], game.Do(e => robot.animationPlayer.CurrentClip));
            game.TickUntil(e => robot.animationPlayer.CurrentClip == robot.myActorType.skinnedModel.SkinningData.AnimationClips["dead"]);
        }

        [Fact]
        public void StartPausesAResumesBLeaves()
        {
            game.Play(Level4);
            // Start is held for one tick and released for the next; the pause menu opens only
            // after the release tick.
            game.Pad("hold start");
            game.Tick();
            game.Pad("release start");
            game.Tick();
            Assert.True(game.Do(e => e.bMenuMode));
            Assert.Equal(MainMenu.menuModeEnum.Pause, game.Do(e => e.mainMenu.currentMenuMode));
            game.Pad("hold a");
            game.Tick();
            game.Pad("release a");
            Assert.False(game.Do(e => e.bMenuMode));

            // Menu mode is turned back on directly rather than with Start, and a B press then
            // leaves for the main menu.
            game.Do(e => e.bMenuMode = true);
            game.Press(Microsoft.Xna.Framework.Input.Buttons.B);
            Assert.Equal(MainMenu.menuModeEnum.MainMenuNavigation, game.Do(e => e.mainMenu.currentMenuMode));
        }

        [Fact]
        public void DeathShowsTheDeathScreenAndAPlaysTheLevelAgain()
        {
            game.Play(Level4);
            BasicActor dead = game.Do(e => e.playerActor);
            game.Do(e => e.playerActor.Health = 0);
            game.Tick();
            Assert.Equal(MainMenu.menuModeEnum.Dead, game.Do(e => e.mainMenu.currentMenuMode));
            // The loading flag is cleared before A so WaitFor sees the reload finish. The second A
            // then starts play with a new hero actor at 50 health.
            game.Do(e => e.mainMenu.loadingScreen.bLoadingComplete = false);
            game.Press(Microsoft.Xna.Framework.Input.Buttons.A);
            Assert.Equal(MainMenu.menuModeEnum.Loading, game.Do(e => e.mainMenu.currentMenuMode));
            game.WaitFor(e => e.mainMenu.loadingScreen.bLoadingComplete);
            game.Press(Microsoft.Xna.Framework.Input.Buttons.A);
            game.Tick();
            Assert.False(game.Do(e => e.bMenuMode));
            Assert.NotSame(dead, game.Do(e => e.playerActor));
            Assert.Equal(50, game.Do(e => e.playerActor.Health));

            // A second death followed by B leaves the death screen for the main menu instead of
            // replaying.
            game.Do(e => e.playerActor.Health = 0);
            game.Tick();
            game.Press(Microsoft.Xna.Framework.Input.Buttons.B);
            Assert.Equal(MainMenu.menuModeEnum.MainMenuNavigation, game.Do(e => e.mainMenu.currentMenuMode));
        }

        [Fact]
        public void UnlockLevelIsSavedAndReadBackByANewSaveDevice()
        {
            game.Play(Level2);
            Run(Script("unlock level>4"));
            // True in levelsLockedArray marks a level as open.
            Assert.True(game.Do(e => e.mainMenu.levelSelectScreen.levelsLockedArray[4]));
            // A separate save object set up on the same game reads the saved record back, so the
            // unlock reached storage.
            FenriTro.Save.SaveUnlockData restarted = new FenriTro.Save.SaveUnlockData();
            game.Do(e => restarted.Setup(e));
            Assert.True(game.Do(e => restarted.ReadGameData(PlayerIndex.One)).levelsLockedArray[4]);
        }
    }
}
