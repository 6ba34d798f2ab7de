/*
 * Runs the press-start screen before the main menu. Update polls the four gamepads; the first with
 * Start held becomes controllingPlayer and, on the first such press only, starts the unlock save
 * data setup. Once that save device reports ready, the unlock list is refreshed,
 * controlerIdentified is set and the activation sound plays. Render pulses the prompt text.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace FenriTro.Menu
{
    public class IdentifyController
    {
        #region Class-level variables
        SpriteFont spriteFont;
        SpriteBatch spriteBatch;

        MainMenu mainMenu;

        public PlayerIndex controllingPlayer = PlayerIndex.One;
        float textAlpha = 0.0f;
        float textAlphaDelta = 0.0f;
        public bool controlerIdentified = false;
        bool askedForStorageDevice = false;
        #endregion

        public IdentifyController(MainMenu mainMenu)
        {
            this.mainMenu = mainMenu;
            this.spriteFont = mainMenu.menuFontTitle;
            this.spriteBatch = mainMenu.spriteBatch;


        }

        /// <summary>
        /// Calls all of the important update methods
        /// </summary>
        public void Update()
        {
            identifyController();

        }

        private void identifyController()
        {
            // Pads are checked in index order and the loop stops at the first one holding Start,
            // so if Two and Three press together, Two wins; later presses can still change
            // controllingPlayer.
            for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
            {
                GamePadState state = GamePad.GetState(player);
                if (state.Buttons.Start == ButtonState.Pressed)
                {
                    controllingPlayer = player;

                    // This flag keeps Setup from running again on later presses.
                    if (!askedForStorageDevice)
                    {
                        mainMenu.levelSelectScreen.saveUnlockData.Setup(mainMenu.escapeEngine);
                        askedForStorageDevice = true;
                    }

                    break;
                }
            }


            // Checked on every Update after setup, since the device may become ready only later.
            if (askedForStorageDevice)
            {
                if (mainMenu.levelSelectScreen.saveUnlockData.saveDevice.IsReady)
                {
                    mainMenu.levelSelectScreen.UpdateUnlockList();
                    controlerIdentified = true;
                    mainMenu.menuSelectionActivate.Play();
                }
            }
        }

        public void Render()
        {
            this.spriteBatch.GraphicsDevice.Clear(Color.Black);

            this.spriteBatch.Begin();

            Color tmpColor = Color.DarkOrange;
            // Every channel is scaled by textAlpha (premultiplied alpha): at 0.7 the colour is
            // (178, 98, 0, 178).
            tmpColor.A = (byte)(255 * textAlpha);
            tmpColor.R = (byte)(255 * textAlpha);
            tmpColor.G = (byte)(140 * textAlpha);
            tmpColor.B = (byte)(000 * textAlpha);

            // Alpha rises 0.005 per call from 0 and first reaches 0.7 after 140 calls, then swings
            // between about 0.7 and 1.0; between those bounds the last delta is kept. The colour
            // is computed before this step, so it lags by one call.
            if (textAlpha < .7f)
            {
                textAlphaDelta = 0.005f;

            }
            if (textAlpha > 0.99f)
            {
                textAlphaDelta = -0.005f;
            }
            textAlpha = textAlpha + textAlphaDelta;

            spriteBatch.DrawString(spriteFont, "PRESS START", new Vector2(450, 340), tmpColor);
            this.spriteBatch.End();
        }
    }
}
