/*
 * Shows the loading background with a pulsing prompt while a level loads, and lets the player
 * leave the menu with A once bLoadingComplete is set. The level loading code writes that flag on a
 * worker thread, while Update and Render read it in the game loop.
 */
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
    public class LoadingScreen
    {
        SpriteFont spriteFont;
        SpriteBatch spriteBatch;
        MainMenu mainMenu;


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
        /// Drawn stretched to a fixed 1280 by 720 rectangle.
        /// </summary>
        public Texture2D texLoadingScreen;
        public bool bLoadingComplete = false;
        private float textAlpha;
        private float textAlphaDelta;
        

        public LoadingScreen(MainMenu mainMenu) 
        {
            this.mainMenu = mainMenu;
            this.spriteFont = mainMenu.menuFontTitle;
            this.spriteBatch = mainMenu.spriteBatch;
            texLoadingScreen = mainMenu.escapeEngine.Content.Load<Texture2D>("Menu/Loading Screen/loading screen 1");
        }

        public void Update()
        {
            #region Draw Calls

            checkButtonA();

            #endregion
        }

        private void checkButtonA()
        {

            // Fires only on the frame A goes from released to pressed, so holding A does not
            // repeat the action.
            if ((mainMenu.escapeEngine.lastGamepadState.Buttons.A == ButtonState.Released)
                && (mainMenu.escapeEngine.currentGamepadState.Buttons.A == ButtonState.Pressed))
            {
                mainMenu.menuSelectionActivate.Play();

                // The click sound plays even while loading, but the screen stays until
                // bLoadingComplete is true.
                if (!bLoadingComplete)
                {
                    return;
                }
                // Leaving menu mode returns to play, and the menu's mode is set to Pause instead
                // of staying on Loading.
                mainMenu.escapeEngine.bMenuMode = false;
                mainMenu.currentMenuMode = MainMenu.menuModeEnum.Pause;
            }
        }

        public void Render()
        {
            #region Draw Calls

            spriteBatch.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);


            Color textColor;
            textColor = Color.DarkOrange;

            // Each channel is scaled by textAlpha and drawn with additive blending; at 0.8 this
            // gives A 204, R 204, G 112, B 0.
            textColor.A = (byte)(255.0f * textAlpha);
            textColor.R = (byte)(255.0f * textAlpha);
            textColor.G = (byte)(140.0f * textAlpha);
            textColor.B = (byte)(0.0f * textAlpha);

            // The pulse climbs from 0 at 0.005 per frame, taking about 140 frames to reach 0.7,
            // then swings between 0.7 and just over 0.99. It advances in Render, so its speed
            // follows the draw rate.
            if (textAlpha < 0.7f)
            {
                textAlphaDelta = 0.005f;
            }
            if (textAlpha > 0.99f)
            {
                textAlphaDelta = -0.005f;
            }

            textAlpha += textAlphaDelta;



            spriteBatch.Draw(texLoadingScreen, new Rectangle(0, 0, 1280, 720), Color.White);
            
            if (!bLoadingComplete)
            {
                spriteBatch.DrawString(spriteFont, "Loading...", new Vector2(75, 600), textColor);
            }
            else
            {
                spriteBatch.DrawString(spriteFont, "Loading... Press A to Continue", new Vector2(75, 600), textColor);
            }

            spriteBatch.End();
            #endregion
        }

        
    }
}
