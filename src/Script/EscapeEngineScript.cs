/*
 * Loads a text script of one command per line and runs it a step at a time against the shared
 * EscapeEngine. Each line has the form command>argument. ReadLine picks a handler by the
 * lower-cased command, and the handler acts on the current level, the player, the menus or the
 * script's own state. A handler that returns false halts ReadScript and leaves currentLineIndex on
 * that line, so the next ReadScript call runs it again; this is how timed pauses wait across
 * frames. Loading the next level runs on a worker thread, which reports when it is done through
 * the loading screen's bLoadingComplete flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FenriTro.Game;
using Microsoft.Xna.Framework;
using FenriTro.Map;
using FenriTro.Menu;
using System.Threading;

namespace FenriTro.Script
{
    /// <summary>
    /// One instance holds one script file. ReadScript must be called again and again for pauses to
    /// move on, and it does nothing while bScriptActive is false; nothing in this class sets that
    /// flag to true.
    /// </summary>
    public class EscapeEngineScript
    {
        /// <summary>
        /// Stored in scriptStartCondition. ReadScript never reads it; only bScriptActive and
        /// bScriptFinished decide whether commands run.
        /// </summary>
        public enum scriptStartType { Immediate = 0, Proximity = 1, Switch = 2 };
     
        #region Fields
        
        /// <summary>
        /// Command lines in file order, with blank lines and lines starting with // removed;
        /// currentLineIndex counts positions in this list.
        /// </summary>
        public List<string> scriptInstructions;
        /// <summary>
        /// The index the next ReadScript call starts from. It changes only when a command returns
        /// false, through AdvanceLine, or through RestartScript.
        /// </summary>
        private int currentLineIndex;
        private EscapeEngine escapeEngine;
        /// <summary>
        /// True from the first visit to a pause line until its wait has passed; PauseScript uses it
        /// to tell the starting visit from the waiting ones.
        /// </summary>
        private bool bScriptPaused;
        /// <summary>
        /// Play time in milliseconds when the current pause began; PauseScript compares it with
        /// escapeEngine.playTimeInMilliseconds.
        /// </summary>
        private double timeAtPause;
        public bool bScriptFinished;
        public bool bScriptActive;
        /// <summary>
        /// Origin for spawned enemies: SpawnEnemy uses it as it is, and SpawnEnemyRandomly offsets
        /// from it.
        /// </summary>
        public Vector3 position;
        public scriptStartType scriptStartCondition;
        /// <summary>
        /// Written by LoadNextLevel just before the worker thread starts, and read by
        /// StartLevelLoadingThread on that thread.
        /// </summary>
        private string nextLevelName;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Reads the whole file up front; a missing file throws from the StreamReader constructor.
        /// </summary>
        public EscapeEngineScript(string filePath, EscapeEngine escapeEngine)
        {
            this.escapeEngine = escapeEngine;
            scriptInstructions = new List<string>();
            string line;
            StreamReader sr = new StreamReader(filePath);

            while ((line = sr.ReadLine()) != null)
            {
                // Only truly empty lines are dropped. A line of spaces is kept, matches no
                // command, and so stops the script at that line.
                if (line != "")
                {
                    //read the string if it is not a comment
                    if (!line.StartsWith("//", StringComparison.Ordinal))
                    {
                        // The ordinal StartsWith treats a line as a comment only when its very
                        // first characters are //; an indented // line is kept as a command.
                        scriptInstructions.Add(line);
                    }
                }
            }
            sr.Close();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Runs commands from currentLineIndex onward in a single call, until one returns false or
        /// the list ends.
        /// </summary>
        public void ReadScript()
        {
            if (!bScriptActive)
                return;

            if (bScriptFinished)
                return;

            for (int i = currentLineIndex; i < scriptInstructions.Count; i++)
            {

                // A false result ends this call and saves i, so the same line runs again next
                // time. For example, a pause at index 3 makes every later call start at index 3
                // until the pause has passed.
                if (!ReadLine(scriptInstructions[i]))
                {
                    currentLineIndex = i;
                    return;
                }
                //if this is the last line... done (unless it was restart script, which re-arms it)
                if (i == scriptInstructions.Count - 1 && bScriptActive)
                {
                    bScriptFinished = true;
                }
            }
        }

        /// <summary>
        /// Splitting on '&gt;' puts the command in split[0], matched without regard to case.
        /// Handlers split the raw line again to read split[1], so a command that needs an argument
        /// throws IndexOutOfRangeException if its line has no '&gt;'.
        /// </summary>
        private bool ReadLine(string line)
        {
            string[] split = line.Split('>');
            switch (split[0].ToLower())
            {
                case "pause script":
                    return PauseScript(line);

                case "pause script until item found":
                    return PauseScriptUntilItemFound(line);

                case "open door":
                    return OpenDoor(line);

                case "close door":
                    return CloseDoor(line);

                case "display dialog screen":
                    return DisplayDialogScreen(line);

                case "spawn enemy":
                    return SpawnEnemy(line);

                case "spawn enemy randomly":
                    return SpawnEnemyRandomly(line);

                case "play sound":
                    return PlaySound(line);

                case "end script":
                    return EndScript(line);

                case "restart script":
                    return RestartScript(line);

                case "advance to next level":
                    return AdvanceToNextLevel(line);

                case "load level":
                    return LoadLevel(line);

                case "load next level":
                    return LoadNextLevel(line);

                case "drop force field":
                    return DropForceField(line);

                case "teleport actor to marker":
                    return TeleportActorToMarker(line);

                case "teleport actor to location":
                    return TeleportActorToLocation(line);

                case "toggle force field":
                    return ToggleForceField(line);

                case "unlock level":
                    return UnlockLevel(line);

                case "end level":
                    return EndLevel(line);

                case "show credits":
                    return ShowCredits(line);

                case "rotate plater":
                    return SetPlayerOrientation(line);

                // An unrecognised command returns false, so ReadScript halts on that line and
                // tries it again on every later call.
                default:
                    return false;
            }

        }

        /// <summary>
        /// Puts the main menu on the About screen and turns on menu mode; the argument is ignored.
        /// </summary>
        private bool ShowCredits(string line)
        {
            escapeEngine.mainMenu.currentMenuMode = MainMenu.menuModeEnum.About;
            escapeEngine.bMenuMode = true;
            return true;
        }

        private bool SetPlayerOrientation(string line)
        {
            string[] split = line.Split('>');
            // The argument must parse as an integer; otherwise int.Parse throws FormatException.
            escapeEngine.playerActor.Direction = int.Parse(split[1]);
            return true;
        }

        private bool UnlockLevel(string line)
        {
            string[] split = line.Split('>');
            // An id outside levelsLockedArray throws before anything is saved. Otherwise the entry
            // is set and the unlock data is written out at once.
            int id = int.Parse(split[1]);
            escapeEngine.mainMenu.levelSelectScreen.levelsLockedArray[id] = true;
            escapeEngine.mainMenu.levelSelectScreen.SaveLevelUnlockData();
            return true;
        }

        private bool EndLevel(string line)
        {
            // Sends the player to the level selection menu; no level state changes here.
            escapeEngine.bMenuMode = true;
            escapeEngine.mainMenu.currentMenuMode = MainMenu.menuModeEnum.LevelSelectionMode;
            
            return true;
        }

        /// <summary>
        /// Flips every force field whose name matches the argument, ignoring case, and then flips
        /// the door pad of the same name if one exists.
        /// </summary>
        private bool ToggleForceField(string line)
        {
            string[] split = line.Split('>');
            foreach (Laser ff in escapeEngine.currentLevel.forcefields)
            {
                if (ff.name.ToLower() == split[1].ToLower())
                {
                    if (ff.bDisabled)
                    {
                        ff.bDisabled = false;
                        escapeEngine.currentLevel.soundForceFieldOn.Play();
                    }
                    else
                    {
                        ff.bDisabled = true;
                        escapeEngine.currentLevel.soundForceFieldOff.Play();
                    }
                    // The switch sound plays once for each matching field, so two fields that
                    // share a name play it twice.
                    escapeEngine.currentLevel.soundComputerSwitch.Play();
                }
            }

            //open the door if there is one. 
            doorPad dp = escapeEngine.currentLevel.getDoorPadByName(split[1]);
            // getDoorPadByName gives null when no pad has that name, so a name used only by force
            // fields skips this step.
            if (dp != null)
            {
                if (dp.Open)
                {
                    dp.Open = false;
                }
                else
                {
                    dp.Open = true;
                }
            }


            return true;
        }

        private bool TeleportActorToMarker(string line)
        {
            return true;
        }

        private bool TeleportActorToLocation(string line)
        {
            return true;
        }

        /// <summary>
        /// Works like ToggleForceField but in one direction only: matching fields end up disabled
        /// and the matching pad open, whatever their state was before, and no sound plays.
        /// </summary>
        private bool DropForceField(string line)
        {

            string[] split = line.Split('>');
            foreach (Laser ff in escapeEngine.currentLevel.forcefields)
            {
                if (ff.name.ToLower() == split[1].ToLower())
                {
                    ff.bDisabled = true;
                }
            }

            //open the door if there is one. 
            doorPad dp = escapeEngine.currentLevel.getDoorPadByName(split[1]);
            if (dp != null)
            {
                dp.Open = true;
            }

            return true;
        }

        private bool AdvanceToNextLevel(string line)
        {
            escapeEngine.Activate_Next_Level();
            return true;
        }

        /// <summary>
        /// Runs on the worker thread started by LoadNextLevel. It clears bLoadingComplete and shows
        /// the loading screen, loads into escapeEngine.nextLevel rather than currentLevel, then
        /// sets bLoadingComplete so that LoadingScreen accepts A. A name with no case here, such as
        /// level1, loads nothing but still marks loading as complete.
        /// </summary>
        private void StartLevelLoadingThread()
        {
            escapeEngine.mainMenu.loadingScreen.bLoadingComplete = false;
            escapeEngine.mainMenu.currentMenuMode = MainMenu.menuModeEnum.Loading;
            switch (nextLevelName.ToLower())
            {
                case "level2":
                    escapeEngine.Load_Level_2(ref escapeEngine.nextLevel);
                    break;
                case "level3":
                     escapeEngine.Load_Level_3(ref escapeEngine.nextLevel);
                    break;
                case "level4":
                     escapeEngine.Load_Level_4(ref escapeEngine.nextLevel);
                    break;
                case "level5":
                     escapeEngine.Load_Level_5(ref escapeEngine.nextLevel);
                    break;
                case "level6":
                     escapeEngine.Load_Level_6(ref escapeEngine.nextLevel);
                    break;
                case "level7":
                     escapeEngine.Load_Level_7(ref escapeEngine.nextLevel);
                    break;
                case "level8":
                     escapeEngine.Load_Level_8(ref escapeEngine.nextLevel);
                    break;
                case "level9":
                     escapeEngine.Load_Level_9(ref escapeEngine.nextLevel);
                    break;
                case "level10":
                     escapeEngine.Load_Level_10(ref escapeEngine.nextLevel);
                    break;
            }
            escapeEngine.mainMenu.loadingScreen.bLoadingComplete = true;
        }

        /// <summary>
        /// Returns at once without waiting for the load, so the script carries on to its next line
        /// while the worker thread runs.
        /// </summary>
        private bool LoadNextLevel(string line)
        {
            
            string[] split = line.Split('>');

            // Must be set before Start, because the thread reads nextLevelName when it begins.
            nextLevelName = split[1];
            Thread loadLevelThread = new Thread(StartLevelLoadingThread);
            loadLevelThread.Start();
            return true;
        }

        /// <summary>
        /// Loads synchronously on the calling thread and writes into escapeEngine.currentLevel.
        /// Names without a loader call return true and change nothing.
        /// </summary>
        private bool LoadLevel(string line)
        {
            string[] split = line.Split('>');

            switch (split[1].ToLower())
            {
                case "level1":
                    break;
                case "level2":
                    escapeEngine.Load_Level_2(ref escapeEngine.currentLevel);
                    break;
                case "level3":
                    escapeEngine.Load_Level_3(ref escapeEngine.currentLevel);
                    break;
                case "level4":
                    break;
                case "level5":
                    break;
                case "level6":
                    break;
                case "level7":
                    break;
                case "level8":
                    break;
                case "level9":
                    break;
                case "level10":
                    break;
                case "level11":
                    break;
            }
            return true;
        }

        private bool EndScript(string line)
        {
            // Marks the script finished, so later ReadScript calls return at once.
            bScriptFinished = true;
            return true;
        }

        /// <summary>
        /// Rewinds to the first line and clears bScriptActive. The script then stays idle until
        /// something sets bScriptActive again, and after that it runs from the top.
        /// </summary>
        private bool RestartScript(string line)
        {
            bScriptFinished = false;
            bScriptActive = false;
            currentLineIndex = 0;
            return true;
        }

        /// <summary>
        /// Waits in two phases. The first visit records the start time and returns false; each
        /// later visit returns false until more than the argument's milliseconds have passed. For
        /// example, pausing at 5000 ms with pause script&gt;2000 resumes on the first call where
        /// play time is above 7000, and bScriptPaused is cleared for the next pause.
        /// </summary>
        private bool PauseScript(string line)
        {

            if (!bScriptPaused)
            {
                bScriptPaused = true;
                timeAtPause = escapeEngine.playTimeInMilliseconds;
                return false;
            }
            else
            {
                string[] split = line.Split('>');
                if ((timeAtPause + int.Parse(split[1])) < escapeEngine.playTimeInMilliseconds)
                {
                    bScriptPaused = false;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private bool PlaySound(string line)
        {
            return true;
        }

        private bool SpawnEnemy(string line)
        {

            // split[1] is passed unchanged to currentLevel.SpawnEnemy, with the script's position
            // as the spawn point.
            string[] split = line.Split('>');
            

            //for now, just make the position the position of the script-containing object
            escapeEngine.currentLevel.SpawnEnemy(split[1], position);

            return true;
        }

        private bool SpawnEnemyRandomly(string line)
        {
            //add a random value to the position... 
            Random rand = new Random();
            string[] split = line.Split('>');

            // rand.Next(200) gives 0 to 199, so X and Z each shift by -100 to 99 while Y stays the
            // same; draws of 150 and 20 give an offset of (50, 0, -80). The local position hides
            // the field, which is left unchanged.
            Vector3 position = this.position + new Vector3(rand.Next(200) - 100, 0, rand.Next(200) - 100);

            escapeEngine.currentLevel.SpawnEnemy(split[1], position);

            // The teleport particle effect is placed at the same offset point as the enemy.
            escapeEngine.bulletManager.pSystem_AddTeleport(position);
            return true;
        }

        private bool PauseScriptUntilItemFound(string line)
        {
            return true;
        }

        private bool CloseDoor(string line)
        {

            string[] split = line.Split('>');
            // If no door has that name, nothing happens. Closing also calls Play_DoorOpeningSound.
            escapeEngineLargeTwoPieceVerticleDoor door = escapeEngine.currentLevel.getDoorByName(split[1]);
            if (door != null)
            {
                door.CloseDoor();
                door.Play_DoorOpeningSound();
            }
            return true;
        }

        /// <summary>
        /// Opens the named door and also sets the door pad of the same name to open; either one may
        /// be absent.
        /// </summary>
        private bool OpenDoor(string line)
        {
            string[] split = line.Split('>');

            escapeEngineLargeTwoPieceVerticleDoor door = escapeEngine.currentLevel.getDoorByName(split[1]);
            if (door != null)
            {
                door.OpenDoor();
                door.Play_DoorOpeningSound();
            }
            //just like with unlocking force fields... 
            doorPad dp = escapeEngine.currentLevel.getDoorPadByName(split[1]);
            if (dp != null)
            {
                dp.Open = true;
            }

            return true;
        }

        private bool DisplayDialogScreen(string line)
        {
            return true;
        }

        /// <summary>
        /// Lets outside code move past the current line, for example one that keeps returning
        /// false; ReadScript starts from the new index on its next call.
        /// </summary>
        public void AdvanceLine()
        {
            currentLineIndex += 1;
        }

        #endregion
    }
}
