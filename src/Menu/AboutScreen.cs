/*
 * Shows a fixed about and credits page with a picture and a pulsing prompt, and returns to main
 * menu navigation when B is pressed. Update only handles input, while Render draws the two text
 * arrays and moves the pulse forward each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using FenriTro.Game;

namespace FenriTro.Menu
{
    public class AboutScreen
    {
        SpriteFont spriteFontTitle;
        SpriteFont spriteFont;
        SpriteBatch spriteBatch;
        MainMenu mainMenu;
        Texture2D tex2D_imageOfMe;

        /// <summary>
        /// Each entry is drawn on its own row, one font line spacing below the last.
        /// </summary>
        string[] credits;
        string[] about;
        private float textAlpha;
        private float textAlphaDelta;

        public AboutScreen(MainMenu mainMenu)
        {
            this.mainMenu = mainMenu;
            spriteBatch = mainMenu.spriteBatch;
            spriteFont = mainMenu.menuFont;
            spriteFontTitle = mainMenu.menuFontTitle;

            tex2D_imageOfMe = mainMenu.escapeEngine.Content.Load<Texture2D>("Menu/About/me on my birthday");

            about = new string[] { 
                "Me On my Birthday -->", 
                "June, 2011"                
            };

            credits = new string[] { 
                "- Sample Contributor    http://www.contributor.example" 
            };

        }

        public void Update()
        {
            checkButtonB();
        }

        
        private void checkButtonB()
        {
            #region Button Handling

            //check if B is being pressed once but not held down
            if ((mainMenu.escapeEngine.lastGamepadState.Buttons.B == ButtonState.Released)
                && (mainMenu.escapeEngine.currentGamepadState.Buttons.B == ButtonState.Pressed))
            {
                // Only the menu mode changes here; bMenuMode keeps its value.
                mainMenu.menuSelectionActivate.Play();
                mainMenu.currentMenuMode = MainMenu.menuModeEnum.MainMenuNavigation;

                
            }

            #endregion
        }

        public void Render()
        {
            #region Draw Calls
            spriteBatch.GraphicsDevice.Clear(Color.Black);
            // Uses the default Begin, unlike the loading and death screens, so the prompt is alpha
            // blended rather than additive.
            spriteBatch.Begin();

            spriteBatch.DrawString(spriteFontTitle, "Example Game Studio", new Vector2(75,50), Color.DarkOrange);

            for (int i = 0; i < about.Length; i++)
            {
                // Row i sits at y = 200 + i × LineSpacing; with a line spacing of 30, the second
                // about line lands at y 230.
                spriteBatch.DrawString(spriteFont, about[i], new Vector2(200, 200 + i * spriteFont.LineSpacing), Color.White);
            }
            for (int i = 0; i < credits.Length; i++)
            {
                spriteBatch.DrawString(spriteFont, credits[i], new Vector2(300, 500 + i * spriteFont.LineSpacing), Color.White);
            }

            // A tint of 0.5 on each colour channel draws the image at half brightness and full
            // opacity.
            spriteBatch.Draw(tex2D_imageOfMe, new Vector2(650, 200), null, new Color(0.5f, 0.5f, 0.5f, 1.0f));

            Color textColor;
            textColor = Color.DarkOrange;
            
            textColor.A = (byte)(255.0f * textAlpha);
            textColor.R = (byte)(255.0f * textAlpha);
            textColor.G = (byte)(140.0f * textAlpha);
            textColor.B = (byte)(0.0f * textAlpha);

            // The pulse swings between 0.5 and 1 at 0.01 per frame, twice the loading screen's
            // step; starting from 0, it takes 50 frames to reach 0.5.
            if (textAlpha < 0.5f)
            {
                textAlphaDelta = 0.01f;
            }
            if (textAlpha > 0.99f)
            {
                textAlphaDelta = -0.01f;
            }

            textAlpha += textAlphaDelta;

            // Drawn after the picture, so the prompt sits on top of it.
            spriteBatch.DrawString(spriteFont, "PRESS B", new Vector2(900, 600), textColor);
            spriteBatch.End();
            #endregion
        }

        
    }
}
