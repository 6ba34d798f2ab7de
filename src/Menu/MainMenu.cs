/*
 * Runs the gamepad-driven front end as a state machine. Update and Render are called every frame.
 * Until the controller identification screen reports a controller, both hand off to that screen;
 * after that they dispatch on currentMenuMode to the main button list or to a sub-screen. LoadMenu
 * must run once before either method, because it loads fonts, sounds and textures and creates the
 * buttons and the sub-screens, each of which receives this menu. The button list reads the
 * engine's current and last gamepad states and its game time, so the engine refreshes those before
 * Update.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;


namespace FenriTro.Menu
{
    public class MainMenu
    {
        //// fields
        private int selectionChangeRate = 250;
        public List<MenuButton> menuButtons;
        /// <summary>
        /// Index into menuButtons. checkButtonA maps 0, 1 and 2 to Play, About and Exit, so the
        /// order of the Add calls in LoadMenu must match.
        /// </summary>
        private int selectionIndex = 0;
        /// <summary>
        /// Total game time in milliseconds of the last selection move. It starts at 0, so the first
        /// move is accepted only after 250 ms of game time.
        /// </summary>
        private double lastSelectionChange;
        public EscapeEngine escapeEngine;
        public SpriteBatch spriteBatch;

        public SpriteFont menuFont;
        public SpriteFont menuFontSelected;
        public SpriteFont menuFontTitle;

        public SoundEffect menuSelectionChange;
        public SoundEffect menuSelectionActivate;
        private SoundEffect menuMusic;
        private SoundEffectInstance menuMusicSoundEffectInstance;

        private Song menuSong;

        private Texture2D menuBackGround;
        private Texture2D menuSelectionIndicator;
        private float bgAlpha = 0.0f;
        private float bgAlphaDelta;

        private float textAlpha;
        private float textAlphaDelta;

        /// <summary>
        /// Read and written by both switchboards, so changing it switches the screen on the next
        /// Update and Render.
        /// </summary>
        public menuModeEnum currentMenuMode = menuModeEnum.MainMenuNavigation;

        
        //// classes
        public IdentifyController identifyControler;
        public AboutScreen aboutScreen;
        public LevelSelectScreen levelSelectScreen;
        public LoadingScreen loadingScreen;
        public PauseScreen pauseScreen;
        public DeathScreen deathScreen;



        /// <summary>
        /// main menu enums. the current menumode defines what is shown on screen during the game loop.
        /// initial run eMenu.MainMenuNavigation.
        /// </summary>
        public enum menuModeEnum
        {
            MainMenuNavigation,
            LevelSelectionMode,
            Options,
            Achievements,
            About,
            Exit,
            Loading,
            Pause,
            Dead,
        }

        /// <summary>
        /// Main menu constructor parameter EscapeEngine. creates global link to Escapengine.
        /// </summary>
        /// <param name="escapeEngine"></param>
        public MainMenu(EscapeEngine escapeEngine)
        {
            this.escapeEngine = escapeEngine;
            // The engine's SpriteBatch must already exist when this constructor runs, because the
            // reference is copied here.
            this.spriteBatch = escapeEngine.spriteBatch;
        }

        public void LoadMenu()
        {
            this.menuFont = escapeEngine.Content.Load<SpriteFont>("Menu/MenuFont");
            this.menuFontSelected = escapeEngine.Content.Load<SpriteFont>("Menu/MenuFontSelected");
            this.menuFontTitle = escapeEngine.Content.Load<SpriteFont>("Menu/MenuFontTitle");
            this.menuButtons = new List<MenuButton>();
            menuButtons.Add(new MenuButton("Play", new Vector2(785, 305)));
            menuButtons.Add(new MenuButton("About", new Vector2(785, 335)));
            menuButtons.Add(new MenuButton("Exit", new Vector2(785, 365)));
            this.menuSelectionChange = escapeEngine.Content.Load<SoundEffect>("Audio/Menu Sounds/ScrollE");
            this.menuSelectionActivate = escapeEngine.Content.Load<SoundEffect>("Audio/Menu Sounds/WeirdMetalicSelectDelicate");
            this.menuSong = escapeEngine.Content.Load<Song>("Audio/Menu Sounds/Ether Disco");
            // The menu song starts as soon as the menu loads and loops until other code changes
            // the MediaPlayer.
            MediaPlayer.Play(menuSong);
            MediaPlayer.IsRepeating = true;
            this.menuBackGround = escapeEngine.Content.Load<Texture2D>("Menu/Main/menu hex 6");
            this.menuSelectionIndicator = escapeEngine.Content.Load<Texture2D>("Menu/Main/selection indicator");
            // The sub-screens are created last, after every font, sound and texture they might
            // read from this menu has been loaded.
            identifyControler = new IdentifyController(this);
            aboutScreen = new AboutScreen(this);
            levelSelectScreen = new LevelSelectScreen(this);
            this.loadingScreen = new LoadingScreen(this);
            this.pauseScreen = new PauseScreen(this);
            this.deathScreen = new DeathScreen(this);
        }
        
        /// <summary>
        /// Moves the highlight down one button and wraps to the top. With three buttons, index 2
        /// becomes 3, which resets to 0. Requests inside the throttle window are dropped, not
        /// queued.
        /// </summary>
        private void increaseSelection()
        {
            if (escapeEngine.gameTime.TotalGameTime.TotalMilliseconds > lastSelectionChange + selectionChangeRate)
            {
                selectionIndex++;

                if (selectionIndex > menuButtons.Count - 1)
                {
                    selectionIndex = 0;
                }

                lastSelectionChange = escapeEngine.gameTime.TotalGameTime.TotalMilliseconds;
                this.menuSelectionChange.Play();
            }
        }

        /// <summary>
        /// Moves the highlight up one button and wraps to the bottom. With three buttons, index 0
        /// becomes -1, which resets to 2.
        /// </summary>
        private void descreaseSelection()
        {
            if (escapeEngine.gameTime.TotalGameTime.TotalMilliseconds > lastSelectionChange + selectionChangeRate)
            {
                selectionIndex--;

                if (selectionIndex < 0)
                {
                    selectionIndex = menuButtons.Count - 1;
                }

                lastSelectionChange = escapeEngine.gameTime.TotalGameTime.TotalMilliseconds;
                menuSelectionChange.Play();
            }
        }


        /// <summary>
        /// Main menu switchboard.
        /// </summary>
        public void Update()
        {
            // Until a controller is identified, no menu mode is updated at all.
            if ( !identifyControler.controlerIdentified)
            {
                identifyControler.Update();

            } else 
                switch (currentMenuMode)
            {
                    
                case menuModeEnum.MainMenuNavigation:
                    UpdateMainMenu();
                    break;
                case menuModeEnum.LevelSelectionMode:
                    levelSelectScreen.Update();
        

                    break;
                // Options, Achievements and Exit have no update handling, so in these modes input
                // is ignored.
                case menuModeEnum.Options:
                    break;
                case menuModeEnum.Achievements:
                    break;
                case menuModeEnum.About:
                    aboutScreen.Update();
                    break;
                case menuModeEnum.Exit:
                    break;
                case menuModeEnum.Loading:
                    loadingScreen.Update();
                    break;
                case menuModeEnum.Pause:
                    pauseScreen.Update();
                    break;
                case menuModeEnum.Dead:
                    deathScreen.Update();
                    break;
            }
        }


        /// <summary>
        /// updates the main menu.
        /// </summary>
        private void UpdateMainMenu()
        {
            checkThumbSticks();
           
            checkDPad();

            checkButtonA();
        }

        /// <summary>
        /// checks the thumbsticks
        /// </summary>
        private void checkThumbSticks()
        {
            // Any nonzero stick Y counts, and Y is positive when pushed up, so up moves toward
            // index 0. The stick needs no fresh press; it repeats at the throttle rate while held.
            if (escapeEngine.currentGamepadState.ThumbSticks.Left.Y > 0)
            {
               descreaseSelection();
            }

            if (escapeEngine.currentGamepadState.ThumbSticks.Left.Y < 0)
            {
              increaseSelection();
            }
        }

        /// <summary>
        /// checks the dpad.
        /// </summary>
        private void checkDPad()
        {
            // The D-pad acts only on a press edge (released last frame, pressed now). The throttle
            // still applies, so a second press within 250 ms is lost.
            if ((escapeEngine.lastGamepadState.DPad.Up == ButtonState.Released) && (escapeEngine.currentGamepadState.DPad.Up == ButtonState.Pressed))
            {
                descreaseSelection();
            }

            if ((escapeEngine.lastGamepadState.DPad.Down == ButtonState.Released) && (escapeEngine.currentGamepadState.DPad.Down == ButtonState.Pressed))
            {
                increaseSelection();
            }
        }

        /// <summary>
        /// checks the A button.
        /// </summary>
        private void checkButtonA()
        {
            // Edge-detected like the D-pad, so holding A activates only once. The activation sound
            // plays before the mode change.
            if ((escapeEngine.lastGamepadState.Buttons.A == ButtonState.Released) && (escapeEngine.currentGamepadState.Buttons.A == ButtonState.Pressed))
            {
                this.menuSelectionActivate.Play();
                switch (selectionIndex)
                {
                    case 0:
                        currentMenuMode = menuModeEnum.LevelSelectionMode;
                        break;

                    case 1:
                        currentMenuMode = menuModeEnum.About;
                        break;
                    case 2:
                        currentMenuMode = menuModeEnum.Exit;
                        escapeEngine.Quit();
                        break;
                }
            }
        }


        /// <summary>
        /// Main menu graphics switchboard.
        /// </summary>
        public void Render()
        {
            // Modes with no case here (Options, Achievements, Exit) draw nothing, not even a
            // clear.
            if (!identifyControler.controlerIdentified)
            {
                identifyControler.Render();

            }else
                switch (currentMenuMode)
            {
                case menuModeEnum.MainMenuNavigation:
                    renderMenuBackground();
                    renderMenuButtons();
                    break;
                case menuModeEnum.LevelSelectionMode:
                    levelSelectScreen.Render();
                    break;
                case menuModeEnum.About:
                    aboutScreen.Render();
                    break;
                case menuModeEnum.Loading:
                    loadingScreen.Render();
                    break;
                case menuModeEnum.Pause:
                    pauseScreen.Render();
                    break;
                case menuModeEnum.Dead:
                    deathScreen.Render();
                    break;
            }
        }

        ///<summary>
        ///renders the main menu background.
        ///</summary>
        private void renderMenuBackground()
        {
            escapeEngine.GraphicsDevice.Clear(Color.Black);

            // With additive blending, darker pixels add less to the black background. Scaling all
            // channels by bgAlpha therefore dims the whole image.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);

            Color bgColor = Color.White;
            // Every channel is multiplied by the pulse level. For example, bgAlpha 0.6 gives 153
            // in each channel.
            bgColor.A = (byte)(255 * bgAlpha);
            bgColor.R = (byte)(255 * bgAlpha);
            bgColor.G = (byte)(255 * bgAlpha);
            bgColor.B = (byte)(255 * bgAlpha);

            // The pulse starts at 0 and climbs at 0.005 per frame. It then bounces between about
            // 0.6 and 0.9, and the direction flips only when a bound is passed.
            if (bgAlpha < 0.6) bgAlphaDelta = 0.005f;

            if (bgAlpha > 0.9) bgAlphaDelta = -0.005f;

            bgAlpha += bgAlphaDelta;

            spriteBatch.Draw(menuBackGround, new Rectangle(0, 0, 1280, 720), bgColor); 
            spriteBatch.End();
        }

        ///<summary>
        ///render the main menu buttons
        ///</summary>
        private void renderMenuButtons()
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            spriteBatch.DrawString(menuFontTitle, "Escape From Robot Doom", new Vector2(465, 130), Color.DarkOrange);

            for (int i = 0; i < menuButtons.Count; i++)
            {
                if (selectionIndex == i){

                    // DarkOrange (255, 140, 0) is scaled by the pulse. At textAlpha 0.5 this gives
                    // (127, 70, 0) with alpha 127.
                    Color selectColor = Color.DarkOrange;
                    selectColor.A = (byte)(255 * textAlpha);
                    selectColor.R = (byte)(255 * textAlpha);
                    selectColor.G = (byte)(140 * textAlpha);
                    selectColor.B = (byte)(0 * textAlpha);

                    // The text pulse moves 0.01 per frame between 0.5 and 1. It advances only
                    // while the main menu is rendered.
                    if (textAlpha < 0.5) textAlphaDelta = 0.01f;

                    if (textAlpha > 0.99) textAlphaDelta = -0.01f;

                    textAlpha += textAlphaDelta;

                    // The indicator bar sits 15 px left of and 8 px below the button's text
                    // position. It is 512x32 and drawn at half intensity.
                    spriteBatch.Draw(menuSelectionIndicator, new Rectangle((int)menuButtons[i].position.X-15, (int)menuButtons[i].position.Y+8, 512, 32), new Color(0.5f, 0.5f, 0.5f, 0.5f));
                    this.renderButton(menuButtons[i], selectColor, menuFontSelected);
                }
                else
                    this.renderButton(menuButtons[i], Color.White, menuFont);
                
            }

            spriteBatch.End();
        }

        ///<summary>
        ///renders a menu button.
        ///</summary>
        ///<param name="button">the menu button</param>
        ///<param name ="textColor"> text color on the menu button</param>
        ///<param name ="font">the spritefont on the menu buttonl</param>
        private void renderButton(MenuButton button, Color textColor, SpriteFont font)
        {
            spriteBatch.DrawString(font, button.displayText, button.position, textColor);
        }
    }

    
}
