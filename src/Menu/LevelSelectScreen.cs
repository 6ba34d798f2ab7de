/*
 * Drives the three-by-three level grid: each Update reads the unlock flags from save data once,
 * moves the selection from the D-pad or left stick, and on A starts a thread that loads the chosen
 * level while the menu switches to the loading mode. Selection is held as a column and row, and
 * the cell index column + row * 3 is shared by the unlock array, the level name table and the
 * drawn grid. Render pulses the background and the highlighted box and draws a lock over cells
 * whose flag is false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FenriTro.Menu
{
	/// <summary>
	/// This Screen will render the level selection grid
	/// and load the highlighted level when it is unlocked.
	/// </summary>
	public class LevelSelectScreen
	{
		SpriteFont spriteFontTitle;
		SpriteFont spriteFont;
		SpriteBatch spriteBatch;
		MainMenu mainMenu;

		/// <summary>
		/// Column and row of the highlighted cell; the move methods keep each in 0..2, so the cell
		/// index stays in 0..8.
		/// </summary>
		int SelectionX = 0;
		int SelectionY = 0;

		Texture2D tex_LevelSelectionBox;
		Texture2D tex_LevelLocked;
		Texture2D tex_Background;

		public FenriTro.Save.SaveUnlockData saveUnlockData = new FenriTro.Save.SaveUnlockData();
		public FenriTro.Save.SaveGameData saveGameData;

		/// <summary>
		/// One flag per grid cell, indexed column + row * 3; true lets A load that cell, and false
		/// draws the lock overlay over it.
		/// </summary>
		public bool[] levelsLockedArray = new bool[9];

		string sThreadLevelName;
		
		/// <summary>
		/// Total game time in milliseconds of the last accepted grid move, used to space moves 250
		/// ms apart.
		/// </summary>
		double lastStrategicMove;


		float bgAlpha = 0.0f;
		float textAlpha = 0.0f;
		float textAlphaDelta = 0.0f;
		float bgAlphaDelta = 0.0f;


		public LevelSelectScreen(MainMenu mainMenu)
		{	
			this.mainMenu = mainMenu;
			spriteBatch = mainMenu.spriteBatch;
			spriteFont = mainMenu.menuFont;
			spriteFontTitle = mainMenu.menuFontTitle;

			tex_LevelSelectionBox = mainMenu.escapeEngine.Content.Load<Texture2D>("Menu/Level Selection/level box 2");
			tex_LevelLocked = mainMenu.escapeEngine.Content.Load<Texture2D>("Menu/Level Selection/level box locked");
			tex_Background = mainMenu.escapeEngine.Content.Load<Texture2D>("Menu/Level Selection/background4");

		}


		/// <summary>
		/// Unlock data is read before any button check so A tests filled flags; the D-pad runs
		/// before the stick, so when both push in one frame the D-pad move takes the 250 ms slot.
		/// </summary>
		public void Update()
		{

			UpdateUnlockList();
			
			checkDPad();
			checkThumbSticks();
			checkButtonB();
            checkButtonA();

		}

		//loads the unlock list from the save data once.
		public void UpdateUnlockList()
		{
			// Reads only while saveGameData is null, so the save is loaded on the first Update and
			// reused afterwards; setting it back to null forces a fresh read.
			if (saveGameData == null)
			{
				saveGameData = saveUnlockData.ReadGameData(mainMenu.escapeEngine.mainMenu.identifyControler.controllingPlayer);

				for (int i = 0; i < 9; i++)
				{
					levelsLockedArray[i] = saveGameData.levelsLockedArray[i];
				}
		    }
		}

		/// <summary>
		/// Copies the nine flags back into saveGameData and writes it for the controlling player,
		/// so UpdateUnlockList must have read it first.
		/// </summary>
		public void SaveLevelUnlockData()
		{
			for (int i = 0; i < 9; i++)
			{
				saveGameData.levelsLockedArray[i] = levelsLockedArray[i];
			}


			saveUnlockData.SaveGameData(saveGameData, mainMenu.escapeEngine.mainMenu.identifyControler.controllingPlayer);
		}

		private void checkButtonX()
		{
			if ((mainMenu.escapeEngine.lastGamepadState.Buttons.X == ButtonState.Released) && (mainMenu.escapeEngine.currentGamepadState.Buttons.X == ButtonState.Pressed))
			{
				mainMenu.menuSelectionActivate.Play();

				SaveLevelUnlockData();
			}

		}
		private void checkButtonY()
		{
			if ((mainMenu.escapeEngine.lastGamepadState.Buttons.Y == ButtonState.Released) && (mainMenu.escapeEngine.currentGamepadState.Buttons.Y == ButtonState.Pressed))
			{
				mainMenu.menuSelectionActivate.Play();
				levelsLockedArray[SelectionX + SelectionY * 3] = true;
			}

		}

		private void checkButtonB()
		{
			if ((mainMenu.escapeEngine.lastGamepadState.Buttons.B == ButtonState.Released) && (mainMenu.escapeEngine.currentGamepadState.Buttons.B == ButtonState.Pressed))
			{
				mainMenu.menuSelectionActivate.Play();
				mainMenu.currentMenuMode = MainMenu.menuModeEnum.MainMenuNavigation;
			}

		}
		private void checkButtonA()
		{
			
			if ((mainMenu.escapeEngine.lastGamepadState.Buttons.A == ButtonState.Released) && (mainMenu.escapeEngine.currentGamepadState.Buttons.A == ButtonState.Pressed))
			{
				mainMenu.menuSelectionActivate.Play();

				//hard code here to load levels
				switch (SelectionX + SelectionY * 3)
				{
					// Maps the cell index to a level name; for example column 1, row 2 gives 1 + 2
					// * 3 = 7, drawn as box 8, which loads Level2.
					case 0:  
					    sThreadLevelName = "Level4";
                        break;
					case 1:  
                        sThreadLevelName = "Level3";
                        break;
					case 2:  
					    sThreadLevelName = "Level7";
                        break;
					case 3:  
					    sThreadLevelName = "Level5";
                        break;
					case 4:  
					    sThreadLevelName = "Level6";
                        break;
					case 5:  
					    sThreadLevelName = "Level9";
                        break;
					case 6:  
					    sThreadLevelName = "Level8";
                        break;
					case 7:  
					    sThreadLevelName = "Level2";
                        break;
					case 8:  
					    sThreadLevelName = "Level10";
                        break;
				}
				
				// The name is chosen before this test, but only an unlocked cell switches to
				// Loading and starts the thread; on a locked cell A only plays the sound.
				if (levelsLockedArray[SelectionX + SelectionY * 3])
				{
					mainMenu.currentMenuMode = MainMenu.menuModeEnum.Loading;

					//start level load thread
					System.Threading.Thread t = new System.Threading.Thread(StartLevelLoadingThread);
                    t.Start();

				}

			}
			
		}

		
        //this will preload the selected level
        public void StartLevelLoadingThread()
        {
            //indicate loading is not complete
            mainMenu.loadingScreen.bLoadingComplete = false;

            //load the level based on the selection from the level select menu
            switch (sThreadLevelName.ToLower())
			{
				// Matching ignores case through ToLower; the grid only produces Level2 to Level10,
				// and level1 or level11 would mark loading complete with nothing loaded. Each load
				// fills the engine's currentLevel by reference on this thread.
				case "level1": 
					break;
				case "level2":
					mainMenu.escapeEngine.Load_Level_2(ref mainMenu.escapeEngine.currentLevel); 
					break;
				case "level3":
					mainMenu.escapeEngine.Load_Level_3(ref mainMenu.escapeEngine.currentLevel); 
					break;
				case "level4": 
					mainMenu.escapeEngine.Load_Level_4(ref mainMenu.escapeEngine.currentLevel); 
					break;
				case "level5": 
					mainMenu.escapeEngine.Load_Level_5(ref mainMenu.escapeEngine.currentLevel); 
					break;
				case "level6": 
					mainMenu.escapeEngine.Load_Level_6(ref mainMenu.escapeEngine.currentLevel); 
					break;
				case "level7": 
					mainMenu.escapeEngine.Load_Level_7(ref mainMenu.escapeEngine.currentLevel); 
					break;
				case "level8": 
					mainMenu.escapeEngine.Load_Level_8(ref mainMenu.escapeEngine.currentLevel); 
					break;
				case "level9": 
					mainMenu.escapeEngine.Load_Level_9(ref mainMenu.escapeEngine.currentLevel); 
					break;
				case "level10":mainMenu.escapeEngine.Load_Level_10(ref mainMenu.escapeEngine.currentLevel); 
					break;
				case "level11":
                    break;


			}

            //indicate loading is complete
            mainMenu.loadingScreen.bLoadingComplete = true;

        }
		
		private bool checkStrategicMoveTimer()
		{
			// Accepts a move once 250 ms of game time have passed since the last accepted one,
			// records the new time and plays the sound; a held stick therefore steps about four
			// cells per second.
			if (mainMenu.escapeEngine.gameTime.TotalGameTime.TotalMilliseconds >= lastStrategicMove + 250)
			{
				lastStrategicMove = mainMenu.escapeEngine.gameTime.TotalGameTime.TotalMilliseconds;
                mainMenu.menuSelectionActivate.Play();
                return true;
			}
            return false;
		}
		private void moveLeft()
		{
			if (!checkStrategicMoveTimer())
				return;
			// Wraps from the first column to the last column of the row above, so (0,1) becomes
			// (2,0); the top-left cell stays put but still uses the timer slot and sound.
			if (SelectionX > 0) SelectionX--;
			else
			{
				SelectionX = 0;
				if (SelectionY > 0)
				{
					SelectionY += -1;
					SelectionX = 2;
				}
			}


		}

		private void moveRight()
		{
			if (!checkStrategicMoveTimer())
				return;
			// Wraps from the last column to the first of the next row, so (2,0) becomes (0,1); the
			// bottom-right cell stays put.
			if (SelectionX < 2) SelectionX++;
			else
			{
				SelectionX = 2;

				if (SelectionY < 2)
				{
					SelectionY++;
					SelectionX = 0;
				}
				

			}


		}

		private void moveUp()
		{
			if (!checkStrategicMoveTimer())
				return;
			// Up and down clamp to rows 0..2 with no wrap.
			if (SelectionY > 0) SelectionY--;
			else
			{
				SelectionY = 0;
			}
			

		}

		private void moveDown()
		{
			if (!checkStrategicMoveTimer())
				return;
			if (SelectionY < 2) SelectionY++;
			else
			{
				SelectionY = 2;
			}
			

		}



		/// <summary>
		/// Any nonzero deflection counts, with no dead zone here. Stick Y is positive when pushed
		/// up, so negative Y moves down. On a diagonal the horizontal move runs first and takes the
		/// timer slot, so the vertical one is dropped that frame.
		/// </summary>
		private void checkThumbSticks()
		{
			if (mainMenu.escapeEngine.currentGamepadState.ThumbSticks.Left.X < 0)
			{
				moveLeft();
			}

			if (mainMenu.escapeEngine.currentGamepadState.ThumbSticks.Left.X > 0)
			{
				moveRight();
			}


			if (mainMenu.escapeEngine.currentGamepadState.ThumbSticks.Left.Y < 0)
			{
				moveDown();
			}

			if (mainMenu.escapeEngine.currentGamepadState.ThumbSticks.Left.Y > 0)
			{
				moveUp();
			}
		}


		private void checkDPad()
		{
			if ((mainMenu.escapeEngine.lastGamepadState.DPad.Left == ButtonState.Released) && (mainMenu.escapeEngine.currentGamepadState.DPad.Left == ButtonState.Pressed))
			{
				moveLeft();
			}
			if ((mainMenu.escapeEngine.lastGamepadState.DPad.Right == ButtonState.Released) && (mainMenu.escapeEngine.currentGamepadState.DPad.Right == ButtonState.Pressed))
			{
				moveRight();
			}
			if ((mainMenu.escapeEngine.lastGamepadState.DPad.Up == ButtonState.Released) && (mainMenu.escapeEngine.currentGamepadState.DPad.Up == ButtonState.Pressed))
			{
				moveUp();
			}
			if ((mainMenu.escapeEngine.lastGamepadState.DPad.Down == ButtonState.Released) && (mainMenu.escapeEngine.currentGamepadState.DPad.Down == ButtonState.Pressed))
			{
				moveDown();
			}

		}




		public void Render()
		{
			// Draws in two batches on the shared sprite batch: the additive one brightens the
			// background, the alpha-blended one draws the grid in call order; it opens and closes
			// each batch itself.
			spriteBatch.GraphicsDevice.Clear(Color.Black);

			Color titleColor;

			titleColor = Color.DarkOrange;
			titleColor.A = (byte)(255 * textAlpha);
			titleColor.R = (byte)(255 * textAlpha);
			titleColor.G = (byte)(140 * textAlpha);
			titleColor.B = (byte)(0 * textAlpha);

			// textAlpha climbs by 0.01 per Render call from 0 to past 0.5, then swings between
			// about 0.5 and 1.0, roughly 50 frames each way; it fades the highlighted box.
			if (textAlpha < 0.5f) textAlphaDelta = 0.01f;
			if (textAlpha > 0.99f) textAlphaDelta = -0.01f;

			textAlpha += textAlphaDelta;



			//bg color fade
			Color bgColor;

			bgColor = Color.White;
			bgColor.A = (byte)(255 * bgAlpha);
			bgColor.R = (byte)(255 * bgAlpha);
			bgColor.G = (byte)(255 * bgAlpha);
			bgColor.B = (byte)(255 * bgAlpha);

			if (bgAlpha < 0.6f) bgAlphaDelta = 0.005f;
			if (bgAlpha > 0.9f) bgAlphaDelta = -0.005f;

			bgAlpha += bgAlphaDelta;




			spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.Additive);

			//draw bg
			spriteBatch.Draw(tex_Background, new Rectangle(0, 0, 1280, 720), bgColor);



			spriteBatch.DrawString(spriteFontTitle, "Levels", new Vector2(650f, 130f), Color.DarkOrange);

			spriteBatch.End();


			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

			int levelID;
			// i is the column and j the row, and levelID is the cell index plus one; boxes are 128
			// px on a 140 px step from (100, 100), so levelID 6 (i = 2, j = 1) sits at (380, 240).
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					levelID = i + 1 + j * 3;

					if(levelID == (SelectionX + 1 + SelectionY * 3))
					{
						spriteBatch.Draw(tex_LevelSelectionBox, new Rectangle(100 + i * 140, 100 + j * 140, 128, 128), new Color(textAlpha, textAlpha, textAlpha, textAlpha));
						spriteBatch.DrawString(spriteFontTitle, levelID.ToString(), new Vector2(120 + i * 140, 120 + j * 140), Color.White);
					}
					else
					{
						spriteBatch.Draw(tex_LevelSelectionBox, new Rectangle(100 + i * 140, 100 + j * 140, 128, 128), Color.White);
						spriteBatch.DrawString(spriteFontTitle, levelID.ToString(), new Vector2(120 + i * 140, 120 + j * 140), Color.Black);
					}

					// The lock texture is drawn over the box, keyed by levelID - 1.
					if (!levelsLockedArray[levelID - 1])
					{
						spriteBatch.Draw(tex_LevelLocked, new Rectangle(100 + i * 140, 100 + j * 140, 128, 128), Color.White);
					}
					
				}

			}
			



			spriteBatch.End();
		}
	}
}
