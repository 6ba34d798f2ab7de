/*
 * Draws the battery display over the game each frame while currentPlayer is set. Render advances
 * two orange pulse colours, picks the bar tint and any warning text from the player's Health band,
 * and then draws the overlay, text, bar and outline in one SpriteBatch batch, in that order, so
 * the outline lands on top. The constructor takes the SpriteBatch and font from
 * escapeEngine.mainMenu, so the main menu must have run LoadMenu before this object is created.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FenriTro.Actors;

namespace FenriTro.userInterface
{
    public class escapeHUD
    {
        private EscapeEngine escapeEngine;
        private SpriteBatch spriteBatch;
        private SpriteFont spriteFontTitle;
        private SpriteFont spriteFont;

        private Texture2D tex2D_HealthBackground;
        private Texture2D tex2D_HealthBarOutline;
        private Texture2D tex2D_Healthbar;
        private Color healthBarColor;

        private Texture2D tex2D_HexOverlay;

        private float textAlpha;
        private float textAlphaDelta;

        private float textAlpha2;
        private float textAlphaDelta2;

        public BasicActor currentPlayer;


        public escapeHUD(EscapeEngine escapeEngine)
        {
            this.escapeEngine = escapeEngine;
            this.spriteBatch = escapeEngine.spriteBatch;
            this.tex2D_Healthbar = escapeEngine.Content.Load<Texture2D>("interface/healthBarWhite");
            this.tex2D_HealthBackground = escapeEngine.Content.Load<Texture2D>("interface/interface");
            this.tex2D_HealthBarOutline = escapeEngine.Content.Load<Texture2D>("interface/health bar outline");
            this.tex2D_HexOverlay = escapeEngine.Content.Load<Texture2D>("interface/1280x720 distort 7");
            // This reassignment replaces the engine SpriteBatch copied above with the main menu's
            // SpriteBatch.
            this.spriteBatch = escapeEngine.mainMenu.spriteBatch;
            this.spriteFont = escapeEngine.mainMenu.menuFont;
        }


        public void Update()
        {

        }

        /// <summary>
        /// prints the HUD. Chooses the health bar color based upon the health of the player.
        /// </summary>
        public void Render()
        {
            // if there is no player return. draw nothing
            if (currentPlayer == null)
            {
                return;
            }
            // set text alpha color.
            Color textColor = Color.DarkOrange;
            // The fast pulse steps 0.1 per frame. It goes from 0.5 to about 1 in five frames and
            // back, and it colours the warning text.
            textColor.A = (byte)(255 * textAlpha);
            textColor.R = (byte)(255 * textAlpha);
            textColor.G = (byte)(140 * textAlpha);
            textColor.B = (byte)(0 * textAlpha);

            // control alpha values.
            if (textAlpha < 0.5) textAlphaDelta = 0.1f;

            if (textAlpha > 0.99) textAlphaDelta = -0.1f;

            textAlpha += textAlphaDelta;

            // set text2 alpha color.
            Color textColor2 = Color.DarkOrange;
            // The second pulse uses the same colour maths as the first but steps ten times slower,
            // at 0.01 per frame.
            textColor2.A = (byte)(255 * textAlpha2);
            textColor2.R = (byte)(255 * textAlpha2);
            textColor2.G = (byte)(140 * textAlpha2);
            textColor2.B = (byte)(0 * textAlpha2);

            if (textAlpha2 < 0.5) textAlphaDelta2 = 0.01f;

            if (textAlpha2 > 0.99) textAlphaDelta2 = -0.01f;

            textAlpha2 += textAlphaDelta2; 
            spriteBatch.Begin();

            // draw tinted overlay and hud exterior.
            spriteBatch.Draw(tex2D_HealthBackground, new Rectangle(0, 0, 1280, 720), new Color(0.5f,0.5f,0.5f,0.1f));


            // check if actor has more than Overcharged battery. shows the correct warning thereafter.
            // colors change to colors based upon overusage or under usage of battery.
            if (currentPlayer.Health >= 80)
            {
                healthBarColor = new Color(127,0,0,(int)(255 * textAlpha));
                spriteBatch.DrawString(spriteFont, "Overcharged!", new Vector2(100, 40), textColor);

            }else if ((currentPlayer.Health <80) & (currentPlayer.Health >= 20)) {
                healthBarColor = new Color(221, 100, 0,(int)(255 * textAlpha));

            }else if (currentPlayer.Health < 20){
                healthBarColor = new Color(47,0,0,(int)(255 * textAlpha));
                spriteBatch.DrawString(spriteFont, "Critical Battery", new Vector2(100, 640), textColor);
            
            }

            // draw the health bar.
            drawHealthBar();

            // draw health bar outline.
            spriteBatch.Draw(tex2D_HealthBarOutline, new Rectangle(0, 0, 1280, 720), new Color(1, 1, 1, 0.5f));

            spriteBatch.End();
        }

        // draw the health bar
        private void drawHealthBar()
        {
            //draw the rectangle of the health bar to show health leaked. gives the shrinking battery effect.
            int nHealth = 6 * (100-currentPlayer.Health);

            // draws the health bar.
            spriteBatch.Draw(tex2D_Healthbar, new Rectangle(41,36+nHealth, 33, 646-nHealth), new Rectangle(0, 0+nHealth, 33, 646-nHealth), healthBarColor);
            
        }
    }
}
