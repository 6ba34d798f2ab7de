/*
 * Holds a fixed list of achievements and shows one at a time as an on-screen notice that fades in
 * and then out. achievementsMenu builds the list when it is constructed and finds entries by
 * title. setActiveAchievement hands the match to the displayAchievement it holds, which restarts
 * its timer, and RenderAchievementNotice forwards each frame's draw to that notice.
 * displayAchievement reads time from the engine's GameTime and draws with the engine's sprite
 * batch and the main menu's font, so the engine must have those set before a notice is made.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FenriTro;
#endregion
namespace FenriTro.Menu
{
    public class achievementsMenu
    {
        private EscapeEngine escapeEngine;

        public Texture2D achievementSheet;

        public List<achievement> achievementList = new List<achievement>();
        public achievement selectedAchievement;

        public displayAchievement activeDisplayAchievement;
        public achievementsMenu(EscapeEngine escapeEngine)
        {
            this.escapeEngine = escapeEngine;
            LoadAchievementList();
            
        }
        /// <summary>
        /// Every entry shares the rectangle at 0,0 sized 128 by 128 and starts locked, since
        /// unlocked defaults to false. Calling this again appends a second copy of each entry.
        /// </summary>
        public void LoadAchievementList()
        {
            achievementList.Add(new achievement("Crossed the First Threshhold", "You are playing the most despraved robot game ever.",
                new Rectangle(0, 0, 128, 128)));
            achievementList.Add(new achievement("Coupling with Edward", "Where do you end? Where does Edward begin?",
                new Rectangle(0, 0, 128, 128)));
            achievementList.Add(new achievement("Killing Mr Clean", "He isn't so clean anymore.",
               new Rectangle(0, 0, 128, 128)));
            achievementList.Add(new achievement("Viewed the Credits", "Building a better, more masculine tomorrow.",
               new Rectangle(0, 0, 128, 128)));
            achievementList.Add(new achievement("Bought the Game", "Like buying the farm, but for people who really want to live.",
               new Rectangle(0, 0, 128, 128)));
            achievementList.Add(new achievement("Completed Level 1", "Thursday comes before Friday!",
               new Rectangle(0, 0, 128, 128)));
            achievementList.Add(new achievement("Completed Level 2", "Saturday comes after Friday!",
               new Rectangle(0, 0, 128, 128)));
            achievementList.Add(new achievement("Completed Level 3", "Fun Fun Fun Fun!",
               new Rectangle(0, 0, 128, 128)));
            achievementList.Add(new achievement("Your first Kill", "Who's the target drone now?",
              new Rectangle(0, 0, 128, 128)));
            achievementList.Add(new achievement("Five kills and Counting", "If you were a fighter pilot, you would be an ace.",
              new Rectangle(0, 0, 128, 128)));
            achievementList.Add(new achievement("Ten Kills", "They are bluring together, can you remeber all of their faces?",
              new Rectangle(0, 0, 128, 128)));
                                   achievementList.Add(new achievement("Twenty Kills", "You had better call Guinness, or get a Guinness, or something.",
              new Rectangle(0, 0, 128, 128)));
            
        }
        /// <summary>
        /// Compares titles case-insensitively through ToLower, so "completed level 1" matches
        /// "Completed Level 1". With no match nothing changes; activeDisplayAchievement must
        /// already be assigned before a match is found.
        /// </summary>
        public void setActiveAchievement(string achievementTitle)
        {
            foreach (achievement a in achievementList)
            {
                if (a.title.ToLower() == achievementTitle.ToLower())
                {
                    activeDisplayAchievement.changeCurrentAchievement(a);
                }
            }
        }
        
        public void Update()
        {
            UpdateDPad();
        }
        /// <summary>
        /// A direction is treated as a press only on the frame it goes from released in
        /// lastGamepadState to pressed in currentGamepadState, so holding it down counts once.
        /// </summary>
        private void UpdateDPad()
        {
            if ((escapeEngine.lastGamepadState.DPad.Up == ButtonState.Released))
            {
                if ((escapeEngine.currentGamepadState.DPad.Up == ButtonState.Pressed))
                {
                    
                } // END padUp CASE

            }
            if ((escapeEngine.lastGamepadState.DPad.Down == ButtonState.Released))
            {
                if ((escapeEngine.currentGamepadState.DPad.Down == ButtonState.Pressed))
                {
                    
                } // END padDown CASE

            }
            if ((escapeEngine.lastGamepadState.DPad.Left == ButtonState.Released))
            {
                if ((escapeEngine.currentGamepadState.DPad.Left == ButtonState.Pressed))
                {

                } // END padLeft CASE

            }
            if ((escapeEngine.lastGamepadState.DPad.Right == ButtonState.Released))
            {
                if ((escapeEngine.currentGamepadState.DPad.Right == ButtonState.Pressed))
                {

                } // END padRight CASE

            }
        }
        public void RenderAchievementsList()
        {
            foreach (achievement a in achievementList)
            {

            }
        }
        /// <summary>
        /// Draws nothing until a displayAchievement has been assigned. After that it forwards to
        /// Render every frame, which also advances the fade.
        /// </summary>
        public void RenderAchievementNotice()
        {
            if (activeDisplayAchievement != null)
            {
                activeDisplayAchievement.Render();
            }
        }
        
    }
    

    public class achievement
    {
        public string title;
        public string description;
        public Rectangle rect;
        public bool unlocked;

        public achievement(string title, string description, Rectangle rect)
        {
            this.title = title;
            this.description = description;
            this.rect = rect;


        }
    }
    /// <summary>
    /// Shows one achievement's title and description, fading them in after the achievement is
    /// chosen and fading them out once 9000 ms have passed.
    /// </summary>
    public class displayAchievement
    {
        achievement activeAchievement;
        Texture2D texBackground;
        SpriteFont textFont;
        double achievementDisplayStart;
        float currentAchievementOpacity;
        GameTime gameTime;
        EscapeEngine escapeEngine;
        /// <summary>
        /// Opacity moves by 0.01 per millisecond, so a full fade takes 100 ms; the fade-out starts
        /// 9000 ms after the display start.
        /// </summary>
        float achievementFadeRate = 0.01f;
        double achievementFadeStart = 9000;
        public displayAchievement(EscapeEngine escapeEngine)
        {
            this.escapeEngine = escapeEngine;
            gameTime = escapeEngine.gameTime;
            textFont = escapeEngine.mainMenu.menuFont;
            achievementDisplayStart = gameTime.TotalGameTime.TotalMilliseconds;
        }
        public void changeCurrentAchievement(achievement myAchievement)
        {
            activeAchievement = myAchievement;
            achievementDisplayStart = gameTime.TotalGameTime.TotalMilliseconds;
            // Restarting the clock and zeroing opacity makes each new notice fade in from
            // invisible and stay up for the full 9000 ms, even if one was already showing.
            currentAchievementOpacity = 0f;
        }
        public void Render()
        {
            // Opacity changes only when Render runs, by the frame's elapsed time. At 16 ms a frame
            // it rises by 0.16, reaching 1 or more after seven frames, and then stops rising. At
            // exactly start plus 9000, neither branch runs and opacity holds.
            if (gameTime.TotalGameTime.TotalMilliseconds < achievementDisplayStart + achievementFadeStart)
            {
                if (currentAchievementOpacity < 1f)
                {
                    currentAchievementOpacity += achievementFadeRate * ((float)gameTime.ElapsedGameTime.TotalMilliseconds);
                }
            }
            else if (gameTime.TotalGameTime.TotalMilliseconds > achievementDisplayStart + achievementFadeStart)
            {
                if (currentAchievementOpacity > 0f)
                {
                    currentAchievementOpacity -= achievementFadeRate * ((float)gameTime.ElapsedGameTime.TotalMilliseconds);
                }
            }
            // Opens and closes its own sprite batch pass, so it must be called outside any other
            // Begin and End pair on the engine's sprite batch; XNA throws if Begin is called twice
            // without End.
            escapeEngine.spriteBatch.Begin();
            // Requires activeAchievement to be set; Render does not check it.
            escapeEngine.spriteBatch.DrawString(textFont, activeAchievement.title, new Vector2(250, 600f), Color.DarkOrange * currentAchievementOpacity);
            // The description is drawn 30 pixels below the title, in white instead of dark orange,
            // and both are scaled by the same opacity.
            escapeEngine.spriteBatch.DrawString(textFont, activeAchievement.description, new Vector2(250, 630f), Color.White * currentAchievementOpacity);

            escapeEngine.spriteBatch.End();
        }
    }
}
