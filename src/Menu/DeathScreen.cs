/*
 * Shown when the player dies: draws a background with pulsing text and waits for a fresh press of
 * A or B. A switches to the Loading menu mode and runs the level select screen's
 * StartLevelLoadingThread on a new thread. B switches to main menu navigation with menu mode on.
 * Update checks A before B, so if both go down in the same frame the mode B sets is the one kept,
 * while the thread A started keeps running.
 */
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FenriTro.Game;
using FenriTro.Map;
using FenriTro.Actors;

namespace FenriTro.Menu
{
    public class DeathScreen
    {
        SpriteFont spriteFont;
        SpriteBatch spriteBatch;
        MainMenu mainMenu;

        float bgAlpha = 0.5f;
        float bgAlphaDelta;

        /// <summary>
        /// Checks whether or not a PlayerID has been assigned
        /// for a controller connected to the game
        /// </summary>
        public bool controlerIdentified = false;

        /// <summary>
        /// Used for tying this particular screen to a specific controller
        /// </summary>
        public PlayerIndex controllingPlayer;
        /// <summary>
        /// Drawn full screen at 1280 by 720.
        /// </summary>
        public Texture2D texDeathScreen;
        public bool bLoadingComplete = false;
        private float textAlpha;
        private float textAlphaDelta;

        public DeathScreen(MainMenu mainMenu) 
        {
            this.mainMenu = mainMenu;
            this.spriteFont = mainMenu.menuFontTitle;
            this.spriteBatch = mainMenu.spriteBatch;
            texDeathScreen = mainMenu.escapeEngine.Content.Load<Texture2D>("Menu/Death Screen/death screen 1");
        }

        public void Update()
        {
            #region Draw Calls

            checkButtonA();

            checkButtonB();

            #endregion
        }

        private void checkButtonA()
        {

            // Acts only when A was up last frame and is down now.
            if ((mainMenu.escapeEngine.lastGamepadState.Buttons.A == ButtonState.Released)
                && (mainMenu.escapeEngine.currentGamepadState.Buttons.A == ButtonState.Pressed))
            {
                mainMenu.menuSelectionActivate.Play();

                mainMenu.currentMenuMode = MainMenu.menuModeEnum.Loading;
                // Update returns without waiting for this thread to finish.
                Thread levelLoadingThread = new Thread(mainMenu.levelSelectScreen.StartLevelLoadingThread);
                levelLoadingThread.Start();
            }
        }

        private void checkButtonB()
        {
            if ((mainMenu.escapeEngine.lastGamepadState.Buttons.B == ButtonState.Released)
                && (mainMenu.escapeEngine.currentGamepadState.Buttons.B == ButtonState.Pressed))
            {
                // Sets menu navigation and menu mode together; nothing here closes the game.
                mainMenu.menuSelectionActivate.Play();
                mainMenu.currentMenuMode = MainMenu.menuModeEnum.MainMenuNavigation;
                mainMenu.escapeEngine.bMenuMode = true;
            }
        }

        public void Render()
        {
            #region Draw Calls

            spriteBatch.GraphicsDevice.Clear(Color.Black);
            // Additive blending adds the text's light on top of the background.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);

            Color bgColor;
            bgColor = Color.DarkOrange;

            bgColor.A = (byte)(255.0f * bgAlpha);
            bgColor.R = (byte)(255.0f * bgAlpha);
            bgColor.G = (byte)(255.0f * bgAlpha);
            bgColor.B = (byte)(0.0f * bgAlpha);

            if (bgAlpha < 0.7f)
            {
                bgAlphaDelta = 0.005f;
            }
            if (bgAlpha > 0.99f)
            {
                bgAlphaDelta = -0.005f;
            }

            bgAlpha += bgAlphaDelta;

            Color textColor;
            textColor = Color.DarkOrange;

            textColor.A = (byte)(255.0f * textAlpha);
            textColor.R = (byte)(255.0f * textAlpha);
            // Green is scaled from 128 rather than the loading screen's 140; at textAlpha 0.8 the
            // colour is A 204, R 204, G 102, B 0.
            textColor.G = (byte)(128.0f * textAlpha);
            textColor.B = (byte)(0.0f * textAlpha);

            // The text fades up from 0 to 0.7 over 140 frames, then pulses between 0.7 and 1.
            if (textAlpha < 0.7f)
            {
                textAlphaDelta = 0.005f;
            }
            if (textAlpha > 0.99f)
            {
                textAlphaDelta = -0.005f;
            }

            textAlpha += textAlphaDelta;


            spriteBatch.Draw(texDeathScreen, new Rectangle(0, 0, 1280, 720), Color.White);
            spriteBatch.DrawString(spriteFont, "You're Dead!", new Vector2(350, 200), textColor);
            spriteBatch.DrawString(spriteFont, "Press A to Respawn", new Vector2(100,550), textColor);
            spriteBatch.DrawString(spriteFont, "Press B to Exit Game", new Vector2(100,600), textColor);

            spriteBatch.End();
            #endregion
        }

        
    }
}
