/*
 * Shows the pause overlay and handles its two buttons: A clears the engine's bMenuMode, while B
 * switches the main menu to navigation and sets bMenuMode. Both buttons fire only on the frame
 * they go from released to pressed, so a held button acts once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FenriTro.Menu
{
	/// <summary>
	/// This Screen will render the pause screen
	/// and lets the player continue or exit the game.
	/// </summary>
	public class PauseScreen
	{
		SpriteFont spriteFont;
		SpriteBatch spriteBatch;
		MainMenu mainMenu;
		public PlayerIndex controllingPlayer;

		public Texture2D texPauseScreen;

		float bgAlpha = 0.5f;
		float textAlpha = 0.0f;
		float textAlphaDelta = 0.0f;
		float bgAlphaDelta = 0.0f;

		public bool bLoadingComplete;

		public bool controlerIdentified = false;


		public PauseScreen(MainMenu mainMenu)
		{	
			this.mainMenu = mainMenu;
			spriteFont = mainMenu.menuFontTitle;
			spriteBatch = mainMenu.spriteBatch;
			texPauseScreen = mainMenu.escapeEngine.Content.Load<Texture2D>("Menu/Pause Screen/pause hex 1");


			
		}
		
		public void Update()
		{
			checkButtonA();
			checkButtonB();
		}

		private void checkButtonA()
		{
			if ((mainMenu.escapeEngine.lastGamepadState.Buttons.A == ButtonState.Released) && (mainMenu.escapeEngine.currentGamepadState.Buttons.A == ButtonState.Pressed))
			{
				mainMenu.menuSelectionActivate.Play();
				//exit pause menu
				mainMenu.escapeEngine.bMenuMode = false;

			}

		}

		private void checkButtonB()
		{
			if ((mainMenu.escapeEngine.lastGamepadState.Buttons.B == ButtonState.Released) && (mainMenu.escapeEngine.currentGamepadState.Buttons.B == ButtonState.Pressed))
			{
				mainMenu.menuSelectionActivate.Play();
				// Menu mode is set before bMenuMode so the menu shown next is navigation, not
				// whatever mode was last left, such as Loading.
				mainMenu.currentMenuMode = MainMenu.menuModeEnum.MainMenuNavigation;
				//exit to menu menu
				mainMenu.escapeEngine.bMenuMode = true;

			}

		}


		public void Render()
		{
			// Clears to black and draws with additive blending, opening and closing the shared
			// batch itself.
			spriteBatch.GraphicsDevice.Clear(Color.Black);



			spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.Additive);

			Color tintColor;

			tintColor = Color.DarkOrange;
			// Red and green are equal and blue is zero, all scaled by bgAlpha, which starts at
			// 0.5, rises by 0.005 per frame to past 0.7 and then swings between 0.7 and 1.0.
			tintColor.A = (byte)(255 * bgAlpha);
			tintColor.R = (byte)(255 * bgAlpha);
			tintColor.G = (byte)(255 * bgAlpha);
			tintColor.B = (byte)(0 * bgAlpha);

			if (bgAlpha < 0.7f) bgAlphaDelta = 0.005f;
			if (bgAlpha > 0.99f) bgAlphaDelta = -0.005f;

			bgAlpha += bgAlphaDelta;


			Color titleColor;

			titleColor = Color.DarkOrange;
			titleColor.A = (byte)(255 * textAlpha);
			titleColor.R = (byte)(255 * textAlpha);
			titleColor.G = (byte)(140 * textAlpha);
			titleColor.B = (byte)(0 * textAlpha);

			if (textAlpha < 0.7f) textAlphaDelta = 0.005f;
			if (textAlpha > 0.99f) textAlphaDelta = -0.005f;

			textAlpha += textAlphaDelta;


			spriteBatch.Draw(texPauseScreen, new Rectangle(0, 0, 1280, 720), tintColor);

			spriteBatch.DrawString(spriteFont, "Paused", new Vector2(450f, 240f), Color.Orange);

			spriteBatch.DrawString(spriteFont, "Press A to Continue", new Vector2(450f, 400f), Color.Orange);
			spriteBatch.DrawString(spriteFont, "Press B to Exit Game", new Vector2(450f, 450f), Color.Orange);



			spriteBatch.End();




		}
	}
}
