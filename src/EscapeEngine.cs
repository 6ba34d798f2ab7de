/*
 * Runs the game's top-level loop on the XNA Game class: each frame Update sends control either to
 * the main menu or to gameplay, depending on bMenuMode, and Draw does the same inside a bloom
 * post-process pass. LoadContent builds the shared pieces (menu, actor and bullet managers, HUD,
 * bloom, chase camera). A level is then built by a Load_Level_N method into a BasicLevel
 * reference, promoted by Activate_Next_Level, and given its hero by SpawnPlayer. During play,
 * gamepad input read each frame steers the player actor, fires weapons and triggers switch
 * scripts, and the chase camera follows the player's position and heading. currentLevel,
 * playerActor, the two gamepad states and the accumulated play time are the state these methods
 * share.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ChaseCameraSample;
using FenriTro.Map;
using FenriTro.Actors;
using FenriTro.Menu;
using FenriTro.userInterface;
using FenriTro.Game;

namespace FenriTro
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class EscapeEngine : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Created in the constructor because XNA needs the manager to exist before the device is
        /// created; Initialize then applies the back-buffer settings.
        /// </summary>
        public GraphicsDeviceManager graphics;
        public SpriteBatch spriteBatch;
        /// <summary>
        /// Timing of the latest Update, stored at the start of each Update so UpdateGame can read
        /// it without a parameter. DrawGame reads this field too, so actor rendering and the FPS
        /// counter use the last Update's timing rather than the argument passed to Draw.
        /// </summary>
        public GameTime gameTime;
        SpriteFont font;
        /// <summary>
        /// Built in LoadContent; DrawGame hands it the current player every frame before rendering,
        /// so it never holds a stale actor after a respawn.
        /// </summary>
        escapeHUD headsUpDisplay;
        
        Texture2D texKite;
        Texture2D texTombstone;
        Texture2D texHealthbar;
        Texture2D texHealthbag;
        Model mPill;
        /// <summary>
        /// Played by testPills once for each pill picked up.
        /// </summary>
        SoundEffect pillSound;

        /// <summary>
        /// The level that UpdateGame and DrawGame work on; both dereference it without a null
        /// check, so it must be set before bMenuMode becomes false.
        /// </summary>
        public BasicLevel currentLevel;
        /// <summary>
        /// Staging slot: a Load_Level_N(ref nextLevel) call can fill it while currentLevel is still
        /// in use, and Activate_Next_Level then swaps it in.
        /// </summary>
        public BasicLevel nextLevel;
        /// <summary>
        /// Set by SpawnPlayer. While it is null, UpdateChaseCameraTarget skips its work, but
        /// UpdateGame and testPills would fail.
        /// </summary>
        public BasicActor playerActor;
        public ActorManager actorManager;
        public BulletManager bulletManager;

        public Model testGunModel;
        public Model testSwordModel;

        public Model spotShadow;
        /// <summary>
        /// Configured once in LoadContent as a multiplicative blend and then reused by every
        /// spot-shadow draw.
        /// </summary>
        readonly BlendState shadowBlendState = new BlendState();


        public MainMenu mainMenu;
        public BloomPostprocess.BloomComponent bloom;

        /// <summary>
        /// Built at field initialisation so it already exists when LoadContent configures it.
        /// </summary>
        public ChaseCamera chaseCam = new ChaseCamera();

        /// <summary>
        /// Camera offset from the chased position: 180 units up and 240 units along negative Z.
        /// LoadContent assigns it as the camera's desired offset.
        /// </summary>
        Vector3 heroCameraOffset = new Vector3(0, 180, -240);
        Vector3 duploCameraOffset = new Vector3(0, 220, -340);

        /// <summary>
        /// Starts true, so the first frames run the menu. UpdateGame sets it back to true on Start,
        /// on the Guide overlay, or on the player's death.
        /// </summary>
        public bool bMenuMode = true;

        public bool bRidingEdward;

        /// <summary>
        /// Grows only while UpdateGame runs, so time spent in the menu or pause screen is left out.
        /// It serves as the forcefield clock.
        /// </summary>
        public double playTimeInMilliseconds;

        /// <summary>
        /// Comparing this against currentGamepadState (Released before, Pressed now) turns a held
        /// button into a single press event.
        /// </summary>
        public GamePadState lastGamepadState; // state from previous frame
        public GamePadState currentGamepadState; // state of controller right now

        /// <summary>
        /// Copied into chaseCam.playerLookPosition each time the camera target is updated.
        /// </summary>
        Vector3 playerCameraLook;
        float playerLookX;
        float playerLookY;

        float lookSpeed = 0.5f;

        /// <summary>
        /// Pulse factor for the trial banner, in the range 0 to 1. Draw steps it by textAlphaDelta
        /// once per frame.
        /// </summary>
        float textAlpha;
        float textAlphaDelta;

        /// <summary>
        /// Frames counted since fpsLastCheck. It is moved into fpsCurrent about once per second.
        /// </summary>
        int fpsCount;
        int fpsCurrent;
        double fpsLastCheck;

        public EscapeEngine()
        {
            graphics = new GraphicsDeviceManager(this);

            // Asset names passed to Content.Load are resolved relative to this folder, which is
            // why the level loaders drop the "Content/" prefix for Content.Load but keep it for
            // plain file paths.
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {

            // A windowed 1280x720 buffer with multisampling, vsync and a 24-bit depth plus 8-bit
            // stencil buffer. Vsync ties the frame rate to the display refresh.
            graphics.IsFullScreen = false;
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferMultiSampling = true;
            graphics.SynchronizeWithVerticalRetrace = true;
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
            // Applies the settings before base.Initialize, which in XNA goes on to call
            // LoadContent, so content loads against the configured device.
            graphics.ApplyChanges();

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Created first because Update reads mainMenu.identifyControler from the very first
            // frame, and the menu is what the game shows while bMenuMode is true.
            mainMenu = new MainMenu(this);
            mainMenu.LoadMenu();

            font = Content.Load<SpriteFont>("Fonts/font");

            // The managers must exist before SpawnPlayer or any level load, since both go through
            // actorManager.
            actorManager = new ActorManager(this);
            bulletManager = new BulletManager(this);

            mPill = Content.Load<Model>(@"characters/pill/battery1");
            pillSound = Content.Load<SoundEffect>(@"characters/pill/UI_Misc07");

            spotShadow = Content.Load<Model>("characters/Spot Shadow/spotshadow");

            // Color result = source*0 + destination*sourceColor, so the shadow model multiplies
            // the pixels beneath it: a source channel of 0.5 over a destination of 0.8 gives 0.4,
            // and white leaves the scene unchanged. Alpha is treated the same way.
            shadowBlendState.ColorSourceBlend = Blend.Zero;
            shadowBlendState.ColorDestinationBlend = Blend.SourceColor;
            shadowBlendState.ColorBlendFunction = BlendFunction.Add;
            shadowBlendState.AlphaSourceBlend = Blend.Zero;
            shadowBlendState.AlphaDestinationBlend = Blend.SourceColor;
            shadowBlendState.AlphaBlendFunction = BlendFunction.Add;

            // 1280/720 gives about 1.778. The float casts stop integer division from truncating it
            // to 1.
            chaseCam.AspectRatio = (float)graphics.GraphicsDevice.Viewport.Width / (float)graphics.GraphicsDevice.Viewport.Height;
            // When playerActor is still null this leaves the camera targets as they are, and Reset
            // then snaps the camera. The offsets are assigned after these two calls.
            UpdateChaseCameraTarget();
            chaseCam.Reset();
            chaseCam.DesiredPositionOffset = heroCameraOffset;
            // The camera aims 110 units above the chased position rather than at its base.
            chaseCam.LookAtOffset = new Vector3(0, 110, 0);
            // Depth range is 0.01 to 15000 units; everything beyond the far plane is clipped.
            chaseCam.NearPlaneDistance = 0.01f;
            chaseCam.FarPlaneDistance = 15000.0f;


            lastGamepadState = GamePad.GetState(PlayerIndex.One);

            headsUpDisplay = new escapeHUD(this);

            bloom = new BloomPostprocess.BloomComponent(this);
            

            // The bloom component is driven by hand: Draw calls BeginDraw and Draw on it every
            // frame.
            bloom.LoadContent();
            
        }


        /// <summary>
        /// Clears every actor first, so right after this call the new hero is the only actor. Its
        /// type is looked up by the name "Hero", which must match an actor type known to
        /// actorManager.
        /// </summary>
        public void SpawnPlayer()
        {
            Clear_Level();
            playerActor = new BasicActor(this);
            playerActor.setActorType(actorManager.getActorTypeByName("Hero"));
            playerActor.Name = "Hero";
            actorManager.addNewActor(playerActor);
        }

        /// <summary>
        /// Removes actors only; the level's geometry, pills and scripts stay in currentLevel.
        /// </summary>
        public void Clear_Level()
        {
            actorManager.ClearActors();
        }

        /// <summary>
        /// Copies a reference; nextLevel still points at the same level afterwards, so the next
        /// Load_Level_N call replaces it with a new object instead of changing the active one.
        /// </summary>
        public void Activate_Next_Level()
        {
            currentLevel = nextLevel;
        }
        /// <summary>
        /// Replaces the caller's variable with a new BasicLevel, so the argument only chooses where
        /// the result goes. Each model is loaded before the read method that parses it. levelFolder
        /// and the doorpads and script paths carry the "Content/" prefix because they are plain
        /// file paths, while Content.Load names are relative to RootDirectory.
        /// </summary>
        public void Load_Level_2(ref BasicLevel level)
        {
            level = new BasicLevel();
            level.escapeEngine = this;

            level.levelFolder = "Content/Levels/Level 2/";
            
            level.fullLevel = Content.Load<Model>(@"Levels/LevelGraphics/_Level2");
            level.fullLevelLightMap = Content.Load<Texture2D>(@"Levels/Level 2/completeLightMap");
            level.floorFootPrint = Content.Load<Model>(@"Levels/Level 2/walkmap");
            level.model3DCollisionTest = Content.Load<Model>(@"Levels/Level 2/Level2 3D Data");

            level.playerSpawnAndExit = Content.Load<Model>(@"Levels/Level 2/playerspawn");
            // Reads spawn and exit data from the model assigned just above, so these two steps
            // must stay in this order.
            level.readPlayerSpawnAndExit();

            level.pillsModel = Content.Load<Model>(@"Levels/Level 2/pills");
            level.readPills();
            // ContentManager caches assets by name, so this gives back the same battery model
            // instance the engine loaded in LoadContent.
            level.pillModel = Content.Load<Model>(@"characters/pill/battery1");

            level.forcefieldsModel = Content.Load<Model>(@"Levels/LevelGraphics/_Level2_forcefields");
            level.readforcefields();

            // Takes a file-system path, hence the full "Content/..." form, unlike the Content.Load
            // calls around it.
            level.ReadDoorPads("Content/Levels/Level 2/doorpads.txt");


            level.glass = Content.Load<Model>(@"Levels/LevelGraphics/_Level2_GLASS");

            // A fresh script manager per level, so scripts from a previous level don't carry over.
            // In this loader SetupButtonHelpers runs before the script events are read, whereas
            // the other loaders call it afterwards.
            level.scriptManager = new FenriTro.Script.EscapeEngineScriptManager(this);
            level.SetupButtonHelpers();
            level.sciptEventsModel = Content.Load<Model>(@"Levels/Level 2/scriptEvents");
            level.readScriptEvents();

            // Queues the level's opening script with the Immediate start type, unlike the Switch
            // triggers that UpdateGame fires on the X button.
            level.scriptManager.AddScript("Content/Levels/Level 2/scripts/StartScript.txt", FenriTro.Script.EscapeEngineScript.scriptStartType.Immediate);

            // Every loader builds a new skybox object but loads the same Jupiter skybox model.
            level.skybox = new SkyBox.EscapeSkybox(this);
            level.skybox.loadSkyboxModel("Levels/Skyboxes/JupiterSystem/skybox1");

        }

        /// <summary>
        /// Same construction as Load_Level_2 with level 3 assets. This one queues no start script,
        /// and it reads door pads before loading the pill model.
        /// </summary>
        public void Load_Level_3(ref BasicLevel level)
        {
            level = new BasicLevel();
            level.escapeEngine = this;

            level.levelFolder = "Content/Levels/Level 3/";

            level.fullLevel = Content.Load<Model>(@"Levels/LevelGraphics/_Level3");
            level.fullLevelLightMap = Content.Load<Texture2D>(@"Levels/Level 3/completeLightMap");
            level.floorFootPrint = Content.Load<Model>(@"Levels/Level 3/walkmap");
            // Each level names its collision model differently, so these asset names must match
            // the content project exactly.
            level.model3DCollisionTest = Content.Load<Model>(@"Levels/Level 3/Level3 3D Data");

            level.playerSpawnAndExit = Content.Load<Model>(@"Levels/Level 3/playerspawn");
            level.readPlayerSpawnAndExit();

            level.pillsModel = Content.Load<Model>(@"Levels/Level 3/pills");
            level.readPills();

            level.ReadDoorPads("Content/Levels/Level 3/doorpads.txt");

            level.pillModel = Content.Load<Model>(@"characters/pill/battery1");

            level.forcefieldsModel = Content.Load<Model>(@"Levels/LevelGraphics/_Level3_forcefields");
            level.readforcefields();

            level.glass = Content.Load<Model>(@"Levels/LevelGraphics/_Level3_GLASS");

            level.scriptManager = new FenriTro.Script.EscapeEngineScriptManager(this);
            level.sciptEventsModel = Content.Load<Model>(@"Levels/Level 3/scriptEvents");
            level.readScriptEvents();
            // Called after readScriptEvents here, so the helpers are set up once the triggers
            // exist.
            level.SetupButtonHelpers();
            
            level.skybox = new SkyBox.EscapeSkybox(this);
            level.skybox.loadSkyboxModel("Levels/Skyboxes/JupiterSystem/skybox1");
        }
        /// <summary>
        /// Level 4 loader; same order as level 3, with uppercase forcefield and glass asset names.
        /// </summary>
        public void Load_Level_4(ref BasicLevel level)
        {
            level = new BasicLevel();
            level.escapeEngine = this;

            level.levelFolder = "Content/Levels/Level 4/";

            level.fullLevel = Content.Load<Model>(@"Levels/LevelGraphics/_Level4");
            level.fullLevelLightMap = Content.Load<Texture2D>(@"Levels/Level 4/completeLightMap");
            level.floorFootPrint = Content.Load<Model>(@"Levels/Level 4/walkmap");
            level.model3DCollisionTest = Content.Load<Model>(@"Levels/Level 4/level4collisiondata");

            level.playerSpawnAndExit = Content.Load<Model>(@"Levels/Level 4/playerspawn");
            level.readPlayerSpawnAndExit();

            level.pillsModel = Content.Load<Model>(@"Levels/Level 4/pills");
            level.readPills();

            level.ReadDoorPads("Content/Levels/Level 4/doorpads.txt");

            level.pillModel = Content.Load<Model>(@"characters/pill/battery1");

            level.forcefieldsModel = Content.Load<Model>(@"Levels/LevelGraphics/_Level4_FORCEFIELDS");
            level.readforcefields();

            level.glass = Content.Load<Model>(@"Levels/LevelGraphics/_Level4_GLASS");

            level.scriptManager = new FenriTro.Script.EscapeEngineScriptManager(this);
            level.sciptEventsModel = Content.Load<Model>(@"Levels/Level 4/scriptEvents");
            level.readScriptEvents();
            level.SetupButtonHelpers();

            level.skybox = new SkyBox.EscapeSkybox(this);
            level.skybox.loadSkyboxModel("Levels/Skyboxes/JupiterSystem/skybox1");

        }

        /// <summary>
        /// Level 5 loader. It queues a start script before reading the script events.
        /// </summary>
        public void Load_Level_5(ref BasicLevel level)
        {
            level = new BasicLevel();
            level.escapeEngine = this;

            level.levelFolder = "Content/Levels/Level 5/";

            level.fullLevel = Content.Load<Model>(@"Levels/LevelGraphics/_Level5");
            level.fullLevelLightMap = Content.Load<Texture2D>(@"Levels/Level 5/completelightmap");
            level.floorFootPrint = Content.Load<Model>(@"Levels/Level 5/walkmap");
            level.model3DCollisionTest = Content.Load<Model>(@"Levels/Level 5/level5data");

            level.playerSpawnAndExit = Content.Load<Model>(@"Levels/Level 5/playerspawn");
            level.readPlayerSpawnAndExit();

            level.pillsModel = Content.Load<Model>(@"Levels/Level 5/pills");
            level.readPills();

            level.ReadDoorPads("Content/Levels/Level 5/doorpads.txt");

            level.pillModel = Content.Load<Model>(@"characters/pill/battery1");

            level.forcefieldsModel = Content.Load<Model>(@"Levels/LevelGraphics/_Level5_FORCEFIELDS");
            level.readforcefields();

            level.glass = Content.Load<Model>(@"Levels/LevelGraphics/_Level5_GLASS");

            level.scriptManager = new FenriTro.Script.EscapeEngineScriptManager(this);
            // Added before the event triggers are read, so the Immediate script is queued while
            // scriptEvents is still unfilled for this level.
            level.scriptManager.AddScript("Content/Levels/Level 5/scripts/startscript.txt", FenriTro.Script.EscapeEngineScript.scriptStartType.Immediate);

            level.sciptEventsModel = Content.Load<Model>(@"Levels/Level 5/scriptEvents");
            level.readScriptEvents();
            level.SetupButtonHelpers();

            level.skybox = new SkyBox.EscapeSkybox(this);
            level.skybox.loadSkyboxModel("Levels/Skyboxes/JupiterSystem/skybox1");

        }
        /// <summary>
        /// Level 6 loader. Its start script is queued after the script events are read, and its
        /// event asset name is all lowercase.
        /// </summary>
        public void Load_Level_6(ref BasicLevel level)
        {
            level = new BasicLevel();
            level.escapeEngine = this;

            level.levelFolder = "Content/Levels/Level 6/";

            level.fullLevel = Content.Load<Model>(@"Levels/LevelGraphics/_Level6");
            level.fullLevelLightMap = Content.Load<Texture2D>(@"Levels/Level 6/completelightmap");
            level.floorFootPrint = Content.Load<Model>(@"Levels/Level 6/walkmap");
            level.model3DCollisionTest = Content.Load<Model>(@"Levels/Level 6/level6data");

            level.playerSpawnAndExit = Content.Load<Model>(@"Levels/Level 6/playerspawn");
            level.readPlayerSpawnAndExit();

            level.pillsModel = Content.Load<Model>(@"Levels/Level 6/pills");
            level.readPills();

            level.ReadDoorPads("Content/Levels/Level 6/doorpads.txt");

            level.pillModel = Content.Load<Model>(@"characters/pill/battery1");

            level.forcefieldsModel = Content.Load<Model>(@"Levels/LevelGraphics/_Level6_FORCEFIELDS");
            level.readforcefields();

            level.glass = Content.Load<Model>(@"Levels/LevelGraphics/_Level6_GLASS");

            level.scriptManager = new FenriTro.Script.EscapeEngineScriptManager(this);
            level.sciptEventsModel = Content.Load<Model>(@"Levels/Level 6/scriptevents");
            level.readScriptEvents();
            level.scriptManager.AddScript("Content/Levels/Level 6/scripts/startscript.txt", FenriTro.Script.EscapeEngineScript.scriptStartType.Immediate);
            level.SetupButtonHelpers();

            level.skybox = new SkyBox.EscapeSkybox(this);
            level.skybox.loadSkyboxModel("Levels/Skyboxes/JupiterSystem/skybox1");

        }
        /// <summary>
        /// Level 7 loader; same steps as level 4 and no start script.
        /// </summary>
        public void Load_Level_7(ref BasicLevel level)
        {
            level = new BasicLevel();
            level.escapeEngine = this;

            level.levelFolder = "Content/Levels/Level 7/";

            level.fullLevel = Content.Load<Model>(@"Levels/LevelGraphics/_Level7");
            level.fullLevelLightMap = Content.Load<Texture2D>(@"Levels/Level 7/completelightmap");
            level.floorFootPrint = Content.Load<Model>(@"Levels/Level 7/walkmap");
            level.model3DCollisionTest = Content.Load<Model>(@"Levels/Level 7/level7data");

            level.playerSpawnAndExit = Content.Load<Model>(@"Levels/Level 7/playerspawn");
            level.readPlayerSpawnAndExit();

            level.pillsModel = Content.Load<Model>(@"Levels/Level 7/pills");
            level.readPills();

            level.ReadDoorPads("Content/Levels/Level 7/doorpads.txt");

            level.pillModel = Content.Load<Model>(@"characters/pill/battery1");

            level.forcefieldsModel = Content.Load<Model>(@"Levels/LevelGraphics/_Level7_FORCEFIELDS");
            level.readforcefields();

            level.glass = Content.Load<Model>(@"Levels/LevelGraphics/_Level7_GLASS");

            level.scriptManager = new FenriTro.Script.EscapeEngineScriptManager(this);
            level.sciptEventsModel = Content.Load<Model>(@"Levels/Level 7/scriptEvents");
            level.readScriptEvents();
            level.SetupButtonHelpers();

            level.skybox = new SkyBox.EscapeSkybox(this);
            level.skybox.loadSkyboxModel("Levels/Skyboxes/JupiterSystem/skybox1");

        }
        /// <summary>
        /// Level 8 loader; same steps as level 7 with level 8 assets.
        /// </summary>
        public void Load_Level_8(ref BasicLevel level)
        {
            level = new BasicLevel();
            level.escapeEngine = this;

            level.levelFolder = "Content/Levels/Level 8/";

            level.fullLevel = Content.Load<Model>(@"Levels/LevelGraphics/_Level8");
            level.fullLevelLightMap = Content.Load<Texture2D>(@"Levels/Level 8/completelightmap");
            level.floorFootPrint = Content.Load<Model>(@"Levels/Level 8/walkmap");
            level.model3DCollisionTest = Content.Load<Model>(@"Levels/Level 8/level8data");

            level.playerSpawnAndExit = Content.Load<Model>(@"Levels/Level 8/playerspawn");
            level.readPlayerSpawnAndExit();

            level.pillsModel = Content.Load<Model>(@"Levels/Level 8/pills");
            level.readPills();

            level.ReadDoorPads("Content/Levels/Level 8/doorpads.txt");

            level.pillModel = Content.Load<Model>(@"characters/pill/battery1");

            level.forcefieldsModel = Content.Load<Model>(@"Levels/LevelGraphics/_Level8_FORCEFIELDS");
            level.readforcefields();

            level.glass = Content.Load<Model>(@"Levels/LevelGraphics/_Level8_GLASS");

            level.scriptManager = new FenriTro.Script.EscapeEngineScriptManager(this);
            level.sciptEventsModel = Content.Load<Model>(@"Levels/Level 8/scriptEvents");
            level.readScriptEvents();
            level.SetupButtonHelpers();

            level.skybox = new SkyBox.EscapeSkybox(this);
            level.skybox.loadSkyboxModel("Levels/Skyboxes/JupiterSystem/skybox1");

        }
        /// <summary>
        /// Level 9 loader; same steps as level 7 with level 9 assets.
        /// </summary>
        public void Load_Level_9(ref BasicLevel level)
        {
            level = new BasicLevel();
            level.escapeEngine = this;

            level.levelFolder = "Content/Levels/Level 9/";

            level.fullLevel = Content.Load<Model>(@"Levels/LevelGraphics/_Level9");
            level.fullLevelLightMap = Content.Load<Texture2D>(@"Levels/Level 9/completelightmap");
            level.floorFootPrint = Content.Load<Model>(@"Levels/Level 9/walkmap");
            level.model3DCollisionTest = Content.Load<Model>(@"Levels/Level 9/level9data");

            level.playerSpawnAndExit = Content.Load<Model>(@"Levels/Level 9/playerspawn");
            level.readPlayerSpawnAndExit();

            level.pillsModel = Content.Load<Model>(@"Levels/Level 9/pills");
            level.readPills();

            level.ReadDoorPads("Content/Levels/Level 9/doorpads.txt");

            level.pillModel = Content.Load<Model>(@"characters/pill/battery1");

            level.forcefieldsModel = Content.Load<Model>(@"Levels/LevelGraphics/_Level9_FORCEFIELDS");
            level.readforcefields();

            level.glass = Content.Load<Model>(@"Levels/LevelGraphics/_Level9_GLASS");

            level.scriptManager = new FenriTro.Script.EscapeEngineScriptManager(this);
            level.sciptEventsModel = Content.Load<Model>(@"Levels/Level 9/scriptEvents");
            level.readScriptEvents();
            level.SetupButtonHelpers();

            level.skybox = new SkyBox.EscapeSkybox(this);
            level.skybox.loadSkyboxModel("Levels/Skyboxes/JupiterSystem/skybox1");

        }
        /// <summary>
        /// Level 10 loader; same steps as level 7, except that the forcefields asset name is
        /// lowercase.
        /// </summary>
        public void Load_Level_10(ref BasicLevel level)
        {
            level = new BasicLevel();
            level.escapeEngine = this;

            level.levelFolder = "Content/Levels/Level 10/";

            level.fullLevel = Content.Load<Model>(@"Levels/LevelGraphics/_Level10");
            level.fullLevelLightMap = Content.Load<Texture2D>(@"Levels/Level 10/completelightmap");
            level.floorFootPrint = Content.Load<Model>(@"Levels/Level 10/walkmap");
            level.model3DCollisionTest = Content.Load<Model>(@"Levels/Level 10/level10data");

            level.playerSpawnAndExit = Content.Load<Model>(@"Levels/Level 10/playerspawn");
            level.readPlayerSpawnAndExit();

            level.pillsModel = Content.Load<Model>(@"Levels/Level 10/pills");
            level.readPills();

            level.ReadDoorPads("Content/Levels/Level 10/doorpads.txt");

            level.pillModel = Content.Load<Model>(@"characters/pill/battery1");

            level.forcefieldsModel = Content.Load<Model>(@"Levels/LevelGraphics/_Level10_forcefields");
            level.readforcefields();

            level.glass = Content.Load<Model>(@"Levels/LevelGraphics/_Level10_GLASS");

            level.scriptManager = new FenriTro.Script.EscapeEngineScriptManager(this);
            level.sciptEventsModel = Content.Load<Model>(@"Levels/Level 10/scriptEvents");
            level.readScriptEvents();
            level.SetupButtonHelpers();

            level.skybox = new SkyBox.EscapeSkybox(this);
            level.skybox.loadSkyboxModel("Levels/Skyboxes/JupiterSystem/skybox1");

        }


        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Saved so UpdateGame and DrawGame see this frame's timing.
            this.gameTime = gameTime;

            // The previous frame's reading is shifted into lastGamepadState before the new one is
            // read, which is what makes the press-edge checks work.
            lastGamepadState = currentGamepadState;
            // Reads the pad the menu identified as the controlling player, not a fixed index.
            currentGamepadState = GamePad.GetState(mainMenu.identifyControler.controllingPlayer);

            // Menu and gameplay updates exclude each other, so actors, bullets and scripts freeze
            // while any menu is up.
            if (bMenuMode)
            {
                mainMenu.Update();
            }
            else
            {
                UpdateGame();
            }

            // In trial mode, once a controller is known, a fresh Y press plays the menu sound and
            // opens the Marketplace for that player. This runs in both menu and game modes.
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                if (mainMenu.identifyControler.controlerIdentified)
                {
                    if (lastGamepadState.Buttons.Y == ButtonState.Released && currentGamepadState.Buttons.Y == ButtonState.Pressed)
                    {
                        mainMenu.menuSelectionActivate.Play();
                        Microsoft.Xna.Framework.GamerServices.Guide.ShowMarketplace(mainMenu.identifyControler.controllingPlayer);
                    }
                }
            }

            // Lets the base class update any registered game components.
            base.Update(gameTime);

        }

        private void UpdateGame()
        {
            // hacky bug fix
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsVisible == true)
            {
                // Switching to the Pause menu stops gameplay updates while the system Guide
                // overlay is open.
                bMenuMode = true;
                mainMenu.currentMenuMode = MainMenu.menuModeEnum.Pause;
            }

            // Adds this frame's elapsed time; for example, 60 frames of 16.67 ms add about 1000.
            playTimeInMilliseconds += gameTime.ElapsedGameTime.TotalMilliseconds;

            // Checks whether Start is held, not for a press edge, and leaves currentMenuMode as it
            // was, so the menu opens in whatever mode it last had.
            if (currentGamepadState.Buttons.Start == ButtonState.Pressed)
            {
                bMenuMode = true;
            }

            // update the chase camera to make it follow the player

            UpdateChaseCameraTarget();
            // The target was just set from the player's position before this frame's actor update,
            // so the camera follows where the player was at the start of the frame.
            chaseCam.Update(gameTime);

            testPills();
            // Forcefields are driven by accumulated play time, not wall-clock time, so they don't
            // advance while the game is paused.
            currentLevel.Updateforcefields(playTimeInMilliseconds);

            bulletManager.Update(gameTime);
            currentLevel.scriptManager.Update();

            // A player at 0 health or less enters the Dead menu; input is skipped, but actors
            // still update once more this frame.
            if (playerActor.Health < 1)
            {
                bMenuMode = true;
                mainMenu.currentMenuMode = MainMenu.menuModeEnum.Dead;
            }
            else
            {
                // Control player's throttle, steer and brake.
                float steer = this.currentGamepadState.ThumbSticks.Left.X;
                float throttle = this.currentGamepadState.ThumbSticks.Left.Y;

                // Turn rate is 0.0025 radians per millisecond at full stick. TimeSpan.Milliseconds
                // is the whole-millisecond part, so a 16.67 ms frame counts as 16: full right
                // deflection (X = 1) lowers Direction by 0.04 rad.
                playerActor.Direction -= steer * 0.0025f * gameTime.ElapsedGameTime.Milliseconds;

                if (playerActor.physicsForce.Y == 0)
                {
                    // Pushing the stick up (positive Y) lowers currentSpeed by Y times the frame's
                    // milliseconds; full stick over 16.67 ms changes speed by about 16.67 before
                    // clamping.
                    playerActor.currentSpeed -= throttle * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                }
                else
                {
                    playerActor.currentSpeed -= throttle * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                }

                // Clamps speed to the range [-maxSpeed, maxSpeed] in both directions.
                if (playerActor.currentSpeed > playerActor.maxSpeed)
                {
                    playerActor.currentSpeed = playerActor.maxSpeed;
                }

                if (playerActor.currentSpeed < -playerActor.maxSpeed)
                {
                    playerActor.currentSpeed = -playerActor.maxSpeed;
                }

                // face the respective way of travel
                float x = (float)Math.Sin(playerActor.Direction);
                float z = -(float)Math.Cos(playerActor.Direction);

                playerActor.setDestination(new Vector3(x, 0, z));

                if (lastGamepadState.Buttons.A == ButtonState.Released && currentGamepadState.Buttons.A == ButtonState.Pressed)
                {
                }

                // On a fresh X press, every Switch-type trigger within 200 units of the player is
                // activated; several nearby triggers can fire on one press. The loop is skipped
                // when the level has no script events model.
                if (lastGamepadState.Buttons.X == ButtonState.Released && currentGamepadState.Buttons.X == ButtonState.Pressed)
                {
                    
                    if (currentLevel.sciptEventsModel == null)
                    { }
                    else
                    {
                        foreach (escapeEngineEventTrigger trigerDude in currentLevel.scriptEvents)
                        {
                            // Only Switch triggers react to the button; scripts with other start
                            // types are ignored here.
                            if (trigerDude.refMyScript.scriptStartCondition == Script.EscapeEngineScript.scriptStartType.Switch)
                            {
                                if (Vector3.Distance(playerActor.Position, trigerDude.Position) < 200f)
                                {
                                    trigerDude.Activate();
                                }

                            }
                        }
                    }

                }
                else
                {
                }

                // Both triggers past halfway fire both weapons. This case is checked first so the
                // single-trigger branches below don't also run. The single & evaluates both
                // comparisons, which gives the same result here.
                if (currentGamepadState.Triggers.Left > .5f & currentGamepadState.Triggers.Right > .5f)
                {

                    
                    // shoot straight
                    playerActor.bAnimationOveride = true;
                    

                    // The clip is started only when it isn't already playing, so holding the
                    // triggers doesn't restart the animation each frame. The extra model gets the
                    // same clip so its animation stays in step.
                    if (playerActor.animationPlayer.CurrentClip != playerActor.myActorType.skinnedModel.SkinningData.AnimationClips["shootboth"])
                    {
                        playerActor.animationPlayer.StartClip(playerActor.myActorType.skinnedModel.SkinningData.AnimationClips["shootboth"]);

                        if(playerActor.myActorType.extraModel == true)
                        {
                            playerActor.extraAnimationPlayer.StartClip(playerActor.myActorType.extraSkinnedModel.SkinningData.AnimationClips["shootboth"]);
                        }
                        

                    }
                    // Called on every frame the triggers are held; any firing-rate limit has to
                    // come from the actor's weapon code.
                    playerActor.FirePrimaryWeapon();
                    playerActor.FireSecondaryWeapon();
                    
                    
                }
                else if (currentGamepadState.Triggers.Left > .5f)
                {
                    // fire left weapon
                    playerActor.bAnimationOveride = true;

                    if (playerActor.animationPlayer.CurrentClip != playerActor.myActorType.skinnedModel.SkinningData.AnimationClips["shootleft"])
                    { 
                        playerActor.animationPlayer.StartClip(playerActor.myActorType.skinnedModel.SkinningData.AnimationClips["shootleft"]);
                        if (playerActor.myActorType.extraModel == true)
                        {
                            playerActor.extraAnimationPlayer.StartClip(playerActor.myActorType.extraSkinnedModel.SkinningData.AnimationClips["shootleft"]);
                        }
                    }
                    
                    // The left trigger fires the secondary weapon, and the right trigger fires the
                    // primary one.
                    playerActor.FireSecondaryWeapon();
                }
                else if (currentGamepadState.Triggers.Right > .5f)
                {
                    playerActor.bAnimationOveride = true;

                    if (playerActor.animationPlayer.CurrentClip != playerActor.myActorType.skinnedModel.SkinningData.AnimationClips["shootright"])
                    {
                        playerActor.animationPlayer.StartClip(playerActor.myActorType.skinnedModel.SkinningData.AnimationClips["shootright"]);

                        if (playerActor.myActorType.extraModel == true)
                        {
                            playerActor.extraAnimationPlayer.StartClip(playerActor.myActorType.extraSkinnedModel.SkinningData.AnimationClips["shootright"]);
                        }
                    }
                    playerActor.FirePrimaryWeapon();
                    
                }

                // The thresholds leave a gap: a trigger at exactly 0.5 neither fires (which needs
                // more than 0.5) nor clears the override (which needs less than 0.5).
                if (currentGamepadState.Triggers.Right < .5f && currentGamepadState.Triggers.Left < .5f)
                {
                    playerActor.bAnimationOveride = false;
                }

            }

            // Actors move after input has set speed, heading and firing, so this frame's input
            // takes effect in the same frame.
            actorManager.updateActors(gameTime);

            AdjustCameraTarget();
            
        }

        public void UpdateChaseCameraTarget()
        {
            // Returns without touching the camera before SpawnPlayer has run.
            if (playerActor == null)
            { }
            else
            {
                chaseCam.playerLookPosition = playerCameraLook;
                chaseCam.ChasePosition = playerActor.Position;

                // Works out to (-sin d, 0, -cos d). It matches the player heading vector at d = 0,
                // (0, 0, -1), but at d = pi/2 it gives (-1, 0, 0) where UpdateGame's heading is
                // (1, 0, 0).
                chaseCam.ChaseDirection = new Vector3((float)Math.Sin(-playerActor.Direction) * 1.0f, 0, (float)-Math.Cos(-playerActor.Direction) * 1.0f);
                chaseCam.ChaseDirection.Normalize();
                // World Y is kept as the camera's up vector, so the camera never rolls.
                chaseCam.Up = new Vector3(0f, 1f, 0f);
            }
        }

        void AdjustCameraTarget() // Called after all objects have been updated.
        {
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Preset 0 is assigned again every frame, so changing bloom.Settings elsewhere has no
            // lasting effect.
            bloom.Settings = BloomPostprocess.BloomSettings.PresetSettings[0];

            // Everything drawn between BeginDraw and bloom.Draw (menu or game plus the trial
            // banner) goes through the bloom pass.
            bloom.BeginDraw();
            

            if (bMenuMode)
            {
                DrawMenu();
            }
            else
            {
                DrawGame();
            }

            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                if (mainMenu.identifyControler.controlerIdentified)
                {
                    Color bloomColor = Color.DarkOrange;
                    // Every channel is scaled by the same factor, which keeps the colour in
                    // premultiplied-alpha form for SpriteBatch: at 0.5 the colour is (127, 70, 0,
                    // 127).
                    bloomColor.A = (byte)(255 * textAlpha);
                    bloomColor.R = (byte)(255 * textAlpha);
                    bloomColor.G = (byte)(140 * textAlpha);
                    bloomColor.B = (byte)(0 * textAlpha);

                     // Triangle-wave pulse at 0.01 per frame: starting from 0 it climbs for about
                     // 100 frames to above 0.99, then falls to below 0.5 and turns back up, so it
                     // keeps moving between about 0.5 and 1.
                     if (textAlpha < .5f)
                        {
                            textAlphaDelta = .01f;
                        }

                        if (textAlpha > .99f)
                        {
                            textAlphaDelta = -.01f;
                        }
                        textAlpha += textAlphaDelta;
                   
                    spriteBatch.Begin();
                    // Drawn at a fixed pixel position that assumes the 1280x720 back buffer.
                    spriteBatch.DrawString(mainMenu.menuFont, "Press Y to Buy Now!", new Vector2(465f, 30f), bloomColor);
                    spriteBatch.End();
                }
            }

            // Composites the bloomed scene to the back buffer; it must come after all drawing for
            // this frame.
            bloom.Draw(gameTime);

        }

        private void DrawGame()
        {
            graphics.GraphicsDevice.Clear(Color.Aqua);

            // Uses the view and projection that chaseCam.Update computed during Update.
            chaseCam.UpdateViewFrustum();


            // Draw the skybox
            if (currentLevel.skybox != null)
            {
                // The skybox is drawn first with the view matrix only, so level geometry then
                // draws over it.
                currentLevel.skybox.RenderSkybox(chaseCam.View);
            }

            // Opaque, depth-tested and culled state is set for the actors and level whatever state
            // the skybox draw left behind.
            graphics.GraphicsDevice.BlendState = BlendState.Opaque;
            graphics.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;  // counter clockwise is right!!  blender apparently calculates surface normals in reverse.  is wasted because 3d max doesnt render that way.
            graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphics.GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicWrap;    // for non power of two textures
            graphics.GraphicsDevice.SamplerStates[1] = SamplerState.AnisotropicWrap;


            // Actors, then level geometry, are drawn against the depth buffer.
            actorManager.renderActors(gameTime);
            currentLevel.Render(chaseCam.View, chaseCam.Projection, chaseCam.Position);

            // The same state is set again before bullets and translucent surfaces, whatever state
            // the level render left behind.
            graphics.GraphicsDevice.BlendState = BlendState.Opaque;
            graphics.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;  // counter clockwise is right!!  blender apparently calculates surface normals in reverse.  is wasted because 3d max doesnt render that way.
            graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphics.GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicWrap;    // for non power of two textures
            graphics.GraphicsDevice.SamplerStates[1] = SamplerState.AnisotropicWrap;

            bulletManager.Render(gameTime);
            // Glass and forcefields come after the opaque geometry, so they are drawn over what is
            // already in the depth buffer.
            currentLevel.RenderGlass(chaseCam.View, chaseCam.Projection);
            currentLevel.Renderforcefields(chaseCam.View, chaseCam.Projection);

            foreach (BasicActor a in actorManager.Actors)
            {
                // One shadow per actor, lifted 1 unit so it sits just above the floor rather than
                // in its plane.
                drawSpotShadow(Matrix.CreateTranslation(a.Position + new Vector3(0, 1.0f, 0)));
            }

            // track FPS
            if (fpsLastCheck + 1000 < gameTime.TotalGameTime.TotalMilliseconds)
            {
                fpsLastCheck = gameTime.TotalGameTime.TotalMilliseconds;
                fpsCurrent = fpsCount;
                fpsCount = 0;
            }
            fpsCount++;

            headsUpDisplay.currentPlayer = playerActor;
            // Runs after the 3D scene, so the HUD sits on top.
            headsUpDisplay.Render();

            spriteBatch.Begin();
            spriteBatch.End();

            // Draws any registered game components.
            base.Draw(gameTime);
        }

        private void DrawMenu()
        {
            mainMenu.Render();
        }

        private void drawPlayerWeapons()
        {
        }

        private void drawHealthIndicator()
        {


            spriteBatch.Begin();
            spriteBatch.Draw(texHealthbar, new Vector2(0f, 0), new Rectangle(0, 0, 200, 32), Color.White, MathHelper.ToRadians(90), new Vector2(0, 32), 1f, SpriteEffects.None, 1);
            spriteBatch.Draw(texHealthbar, new Vector2(0f, 0), new Rectangle(0, 32, 480, 32), Color.White, MathHelper.ToRadians(90), new Vector2(0, 32), 1f, SpriteEffects.None, 1);
            spriteBatch.Draw(texHealthbag, new Vector2(672f, 240), new Rectangle(0, 0, 256, 256), Color.White, MathHelper.ToRadians(0), new Vector2(128, 128), 1f, SpriteEffects.None, 1);

            spriteBatch.Draw(texTombstone, new Vector2(32f, 448), new Rectangle(0, 0, 64, 64), Color.White, MathHelper.ToRadians(0), new Vector2(32, 32), 1f, SpriteEffects.None, 1);
            spriteBatch.Draw(texKite, new Vector2(32f, 32), new Rectangle(0, 0, 64, 64), Color.White, MathHelper.ToRadians(0f), new Vector2(32, 32), 1f, SpriteEffects.None, 1);

            spriteBatch.End();
        }


        /// <summary>
        /// Draws the spot-shadow model at world matrix m with the multiplicative blend. The foreach
        /// cast means every mesh effect must be a BasicEffect, or an InvalidCastException is
        /// thrown.
        /// </summary>
        private void drawSpotShadow(Matrix m)
        {
            foreach (ModelMesh mesh in spotShadow.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    ConfigureEffectLighting(effect);

                    // The blend state is set through the effect's device, the same device the game
                    // draws with, and is left in place after the shadow is drawn.
                    effect.GraphicsDevice.BlendState = shadowBlendState;

                    ConfigureEffectMatrices(effect, m, chaseCam.View, chaseCam.Projection);

                }
                mesh.Draw();

            }
        }
        


        /// <summary>
        /// Each active pill within 50 units of the player is consumed once: it is deactivated, adds
        /// 4 health capped at 100 (98 becomes 102, which is cut back to 100), spawns a pickup
        /// effect 25 units above it and plays the pickup sound.
        /// </summary>
        void testPills()
        {
            foreach (BasicPill pill in currentLevel.pills)
            {
                if (pill.active == true)
                {
                    if (Vector3.Distance(pill.location, playerActor.Position) < 50f)
                    {
                        pill.active = false;
                        playerActor.Health += 4;
                        if (playerActor.Health > 100)
                        {
                            playerActor.Health = 100;
                        }

                        bulletManager.pSystem_AddPillPickUp(pill.location + new Vector3(0, 25, 0));
                        pillSound.Play();
                    }

                }
            }
            
        }

        /// <summary>
        /// Sets the world, view and projection matrices on any effect that supports them.
        /// </summary>
        void ConfigureEffectMatrices(IEffectMatrices effect, Matrix world, Matrix view, Matrix projection)
        {
            effect.World = world;
            effect.View = view;
            effect.Projection = projection;
        }

        // Configure a BasicEffect with default lighting settings.
        void ConfigureEffectLighting(IEffectLights effect)
        {
            // EnableDefaultLighting sets up the standard three-light rig; the three directional
            // lights are then switched on explicitly.
            effect.EnableDefaultLighting();
            effect.DirectionalLight0.Enabled = true;
            effect.DirectionalLight1.Enabled = true;
            effect.DirectionalLight2.Enabled = true;
        }

        void disableLighting(IEffectLights effect)
        {
            effect.LightingEnabled = false;

        }

        public void Quit()
        {
            // Ends the XNA run loop once the current frame finishes.
            this.Exit();
        }
    }
}
