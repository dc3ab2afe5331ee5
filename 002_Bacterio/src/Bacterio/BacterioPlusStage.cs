/*
 * Runs one stage of the falling-block game as a state machine that the caller drives one frame at
 * a time. The constructor loads the models, fonts and the stage from one of three XML files,
 * chosen by stage category. It also builds the cell controller, the typewriter text, the pause
 * menu and the option box. Update advances the counter of the current StageState and moves to the
 * next state when that counter runs out. In the play state it spawns falling feed boxes, runs
 * catastrophes and collapses, lands boxes into stageData, updates the cells and checks for death
 * or a clear. Draw follows the same state, and every model pass goes through the RenderBasic
 * helpers. Dispose unloads the content.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using GardeTor;
using GardeTor.AudioCtrl;
using GardeTor.TextFX;

#endregion

namespace Bacterio
{
    public class BacterioPlusStage : IDisposable
    {
        /// <summary>
        /// Used for the sprite batch, for render-state toggles and for back-buffer sizes, which
        /// centre all on-screen text and menus.
        /// </summary>
        private GraphicsDevice graphics;
        /// <summary>
        /// Each stage has its own content manager, which every asset here is loaded through and
        /// which the cell controller and UI helpers receive; Dispose unloads all of it at once.
        /// </summary>
        protected ContentManager content;
        private SpriteBatch spBatch;
        private SpriteFont spFont;
        private SpriteFont spFontHuge;
        /// <summary>
        /// Chases the head cell, bacterioCells[0]; its view and projection matrices go to every
        /// model render call.
        /// </summary>
        private Camera camera;
        /// <summary>
        /// Overwritten with the stage's average block height by every GetStageHeightAverage call in
        /// the camera-driven states.
        /// </summary>
        private float cameraTargetHeight;
        /// <summary>
        /// Mean position of all stage blocks at construction time; the background model and the
        /// collapse sound are placed relative to it.
        /// </summary>
        private Vector3 centerPosition;
        /// <summary>
        /// Seeded from the system tick count at construction.
        /// </summary>
        private System.Random rnd;

        /// <summary>
        /// Four background slots, of which the constructor loads at most the one at bgNum and sets
        /// the others to null, so DrawBackGround must index with bgNum.
        /// </summary>
        protected Model[] modelBackGround = new Model[4];
        /// <summary>
        /// Models 33–38 are picked per block kind in the draw passes; DrawFallBox uses the fall
        /// model for boxes in flight, and DrawStageBoxAlpha uses the feed model again, scaled, for
        /// reserve blocks.
        /// </summary>
        private Model modelStageBox;
        private Model modelStageBoxFall;
        private Model modelStageBoxFeed;
        private Model modelStageBoxGoal;
        private Model modelStageBoxGoalFinal;
        private Model modelStageBoxShadow;

        private Model modelFXFeed;
        private Texture2D texBatsu;
        private Texture2D texBack;
        private BasicEffect basicFX;
        /// <summary>
        /// stageReader is kept only so Dispose can release it; stageData holds the live block grid
        /// that the spawns, landings, collapse and cell controller all change.
        /// </summary>
        protected StageReader stageReader;
        protected StageData stageData;
        /// <summary>
        /// Counts simulated play frames and drives the fall cadence, the catastrophe cadence and
        /// survival time; StartNewGame leaves it unchanged, so the cadence carries on across
        /// levels.
        /// </summary>
        private int stageFrameCount;
        /// <summary>
        /// Boxes still in flight. Regular spawns, catastrophes, the dead-end flood and killed cells
        /// all add to it; landing removes a box, and StartNewGame clears the list.
        /// </summary>
        protected List<BacterioPlusFallBox> fallBoxes = new List<BacterioPlusFallBox>();
        protected GameSetting gameSetting;
        protected PlayerStatus playerStatus;
        protected BacterioPlusCellCtrl bacterioPlusCellCtrl;

        /// <summary>
        /// Public so the caller can watch for the end, stageClearAndNext and ending states, for
        /// which Update does nothing itself.
        /// </summary>
        public StageState stageState;
        /// <summary>
        /// Each xxxCount/xxxCountMax pair is a frame timer for one state; the count is reset when
        /// the state is entered and compared with Max using "greater than", so a state lasts Max +
        /// 1 frames.
        /// </summary>
        private int gameOverCount;
        private int gameOverCountMax = 120;
        private int initializeStartScreenCount;
        private int initializeStartScreenCountMax = 600;
        private int levelStartCount;
        protected int levelStartCountMax = 180;
        /// <summary>
        /// Split points of the level-start caption animation: it fades in during frames 0–19, holds
        /// during 20–119 and separates while fading from 120 until levelStartCountMax.
        /// </summary>
        private int levelStartCountStepA = 20;
        private int levelStartCountStepB = 120;
        protected int levelClearCount;
        protected int levelClearCountMax = 180;
        private int stageClearCount;
        protected int stageClearCountMax = 120;
        private int stageStartCount;
        protected int stageStartCountMax = 180;
        private int showScoreCount;
        private int showScoreCountMax = 600;
        /// <summary>
        /// Only read in simple mode: it decides whether the second pause-menu item calls GoBack or
        /// plays a refusal sound, and whether Draw marks that item with the cross texture.
        /// </summary>
        protected bool tutorialDemoStage;

        /// <summary>
        /// Shows the intro, game-over and ending lines letter by letter; Initialize clears it
        /// before each new set of MakeText calls.
        /// </summary>
        private TypeWriterFXCtrl typeWriterFXCtrl;
        private Audio3DCtrl audioCtrl;

        /// <summary>
        /// poseFlag freezes the simulation and shows the pause menu; optionFlag, which only means
        /// something while paused, swaps the menu for the settings box.
        /// </summary>
        protected bool poseFlag;
        protected bool optionFlag;

        /// <summary>
        /// On-screen score and information overlay, refreshed with the current setting, status and
        /// frame count; it also draws the help text under the pause menu.
        /// </summary>
        private DrawInformation drawInformation;

        /// <summary>
        /// When true, the camera also runs UpdateAutoCamera with the head ray and the stage block
        /// positions after chasing the head.
        /// </summary>
        private bool autoCameraFlag = false;
        private ImpactCtrl impactCtrl;

        /// <summary>
        /// Selects the danger-tinted render helpers: top stage blocks darken as a fall box nears
        /// them, and falling boxes redden as they near the floor.
        /// </summary>
        private bool usedangerSignForFallBoxes = true;
        private bool usedangerSignForFloorBoxes = true;
        /// <summary>
        /// When set, the stage skips music, big captions, the background, the information overlay
        /// and regular feed spawning, and the pause menu's second item behaves as described for
        /// tutorialDemoStage.
        /// </summary>
        protected bool simpleMode;
        /// <summary>
        /// Set by the pause menu's third item; this class never reads it, so the caller must poll
        /// it.
        /// </summary>
        public bool quitFlag;

        protected ListBox poseMenu;
        private Texture2D poseBlackBack;

        /// <summary>
        /// When set at initialize time, the intro typewriter screen is shown once and the flag is
        /// cleared; otherwise play goes straight to stageStart.
        /// </summary>
        public bool startNewStageFlag;

        /// <summary>
        /// Both indexes are derived from the same sum modulo 4, so the background and the music
        /// number always match at construction.
        /// </summary>
        private int bgmNum;
        private int bgNum;
        private SettingBox settingBoxOption;
        private SpriteFont spFontHGKyo;
        private SpriteFont spFontHGKyoBold;

        /// <summary>
        /// Requires gameSetting.stageCategory to be one of the three handled categories, because
        /// stageData is dereferenced right after the selection, and requires playerStatus.ID to
        /// have a numeric tail after its first character. gs is taken by ref but stored as a field.
        /// </summary>
        public BacterioPlusStage(GraphicsDevice g, GameServiceContainer s,ref GameSetting gs,PlayerStatus ps,Audio3DCtrl ac, bool loadBG)
        {
            //グラフィックデバイス
            graphics = g;
            // Asset names below resolve relative to the "Content" root directory.
            content = new ContentManager(s);
            content.RootDirectory = "Content";

            gameSetting = gs;
            playerStatus = ps;

            //モデル設定
            modelStageBox = content.Load<Model>("BacStageBox");
            modelStageBoxFall = content.Load<Model>("bacFall");
            modelStageBoxFeed = content.Load<Model>("bacFeed");
            modelStageBoxGoal = content.Load<Model>("bacGoal");
            modelStageBoxGoalFinal = content.Load<Model>("bacGoalFinal");
            modelStageBoxShadow = content.Load<Model>("BacStageBoxShadow");

            spBatch = new SpriteBatch(graphics);
            spFont = content.Load<SpriteFont>("Arial");
            spFontHuge = content.Load<SpriteFont>("CGothicBoldHuge");
            spFontHGKyo = content.Load<SpriteFont>("HGKyoukasyo");
            spFontHGKyoBold = content.Load<SpriteFont>("HGKyoukasyoBold");
            camera = new Camera(graphics, viewPosition.RIGHT,15.0f);

            //ステージ読み込み
            if (gameSetting.stageCategory == (int)StageCategorySelect.defaultStage)
            {
                // The reader is created and then queried with the same path and stage name; the
                // user and network categories differ only in the XML file they use.
                stageReader = new StageReader("Content/StageDataXML.xml", gameSetting.stageName);
                stageData = stageReader.ReadStage("Content/StageDataXML.xml", gameSetting.stageName);
            }
            else if (gameSetting.stageCategory == (int)StageCategorySelect.UserStage)
            {
                stageReader = new StageReader("Content/UserStageDataXML.xml", gameSetting.stageName);
                stageData = stageReader.ReadStage("Content/UserStageDataXML.xml", gameSetting.stageName);
            }
            else if (gameSetting.stageCategory == (int)StageCategorySelect.NetStage)
            {
                stageReader = new StageReader("Content/NetStageDataXML.xml", gameSetting.stageName);
                stageData = stageReader.ReadStage("Content/NetStageDataXML.xml", gameSetting.stageName);
            }

            //ステージデータのゲーム設定で上書き
            gameSetting.initialBoxes = stageData.gameSetting.initialBoxes;
            gameSetting.maxFallHeight = stageData.gameSetting.maxFallHeight;
            gameSetting.startFallHeight = stageData.gameSetting.startFallHeight;
            gameSetting.stageName = stageData.gameSetting.stageName;

            //背景とBGM番号の解決
            bgmNum = (playerStatus.stageNow + playerStatus.difficult + Convert.ToInt32(playerStatus.ID.Substring(1)))%4;
            bgNum = (playerStatus.stageNow + playerStatus.difficult + Convert.ToInt32(playerStatus.ID.Substring(1)))%4;

            //背景の読み込み
            if (loadBG)
            {
                // Only the chosen background is loaded, which keeps memory low; when loadBG is
                // false the array keeps the nulls it was created with.
                if (bgNum == 0)
                {
                    modelBackGround[0] = content.Load<Model>("bacBG0");
                    modelBackGround[1] = null;
                    modelBackGround[2] = null;
                    modelBackGround[3] = null;
                }
                if (bgNum == 1)
                {
                    modelBackGround[0] = null;
                    modelBackGround[1] = content.Load<Model>("bacBG1");
                    modelBackGround[2] = null;
                    modelBackGround[3] = null;
                }
                if (bgNum == 2)
                {
                    modelBackGround[0] = null;
                    modelBackGround[1] = null;
                    modelBackGround[2] = content.Load<Model>("bacBG2");
                    modelBackGround[3] = null;
                }
                if (bgNum == 3)
                {
                    modelBackGround[0] = null;
                    modelBackGround[1] = null;
                    modelBackGround[2] = null;
                    modelBackGround[3] = content.Load<Model>("bacBG3");
                }
            }


            audioCtrl = ac;
            // Reads simpleMode as it stands during this constructor.
            if (!simpleMode)
            {
                audioCtrl.MusicPlay((int)Bgm.stage01 + bgmNum);
            }

            // Sums every block position and divides by the block count; a stage with no blocks
            // would give NaN components.
            centerPosition = new Vector3(0, 0, 0);
            for (int i = 0; i < stageData.stageBlocks.Count; i++)
            {
                centerPosition += stageData.stageBlocks[i].position;
            }
            centerPosition /= stageData.stageBlocks.Count;

            // The cell controller shares this stage's device, content, camera, setting, audio and
            // stageData, so the cells and the grid stay in step.
            bacterioPlusCellCtrl 
                = new BacterioPlusCellCtrl(graphics, content, camera, gameSetting, audioCtrl, stageData);

            rnd = new Random(Environment.TickCount);
            drawInformation = new DrawInformation(graphics, content);

            impactCtrl = new ImpactCtrl();

            // Type sounds use seVolume scaled by 0.125, so the option range 0–8 maps to 0.0–1.0.
            typeWriterFXCtrl
                = new TypeWriterFXCtrl(graphics, content, "HGKyoukasyo", @"Content\BacterioPlusSound.xgs",
                    "se_type1", "se_type2", "se_type3", gs.seVolume * 0.125f);

            // The menu is centred horizontally at one fifth of the screen height.
            poseMenu = new ListBox(graphics, content, 100,
                new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, graphics.PresentationParameters.BackBufferHeight / 5),
                content.Load<SpriteFont>("HGKyoukasyo"));
            // Item order matters: Update treats index 0 as resume, 1 as option and 2 as back to
            // title, in both languages.
            if (gs.jpMode)
            {
                poseMenu.InitialSet(new List<string>()
                {
                    "ゲームを続ける",
                    "設定",
                    "タイトルに戻る",
                });
            }
            else
            {
                poseMenu.InitialSet(new List<string>()
                {
                    "Resume Game",
                    "Option",
                    "Back to Title",
                });
            }

            poseMenu.SetName("Pose");
            poseBlackBack = content.Load<Texture2D>("blackBack");

            // The position of each line is its index in AdaptOptionToGameSetting and in the
            // SetIndex calls made when the option screen opens, so reordering lines breaks both.
            List<SettingLine> ls = new List<SettingLine>();
            ls.Add(new SettingLine("Move", new string[] { "Simple", "Stick + Trigger" }));
            ls.Add(new SettingLine("Use Climb/Down Button", new string[] { "On", "Off" }));
            ls.Add(new SettingLine("Camera Invert X", new string[] { "On", "Off" }));
            ls.Add(new SettingLine("Camera Invert Y", new string[] { "On", "Off" }));
            // For the three sensitivity lines the stored value is index + 1 (1–9); for the two
            // volume lines it is the index itself (0–8).
            ls.Add(new SettingLine("Camera Control Sensitivity", new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9" }));
            ls.Add(new SettingLine("Left Thumb Stick Sensitivity", new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9" }));
            ls.Add(new SettingLine("Trigger Sensitivity", new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9" }));
            ls.Add(new SettingLine("Music Volume", new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8" }));
            ls.Add(new SettingLine("Sound Volume", new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8" }));
            settingBoxOption = new SettingBox(graphics, content, spFontHGKyo, spFontHGKyoBold,
                new Vector2(graphics.PresentationParameters.BackBufferWidth * 0.1f, graphics.PresentationParameters.BackBufferHeight * 0.9f - 450f),
                500, 500, 100, 50, true, content.Load<Texture2D>("cursor"));
            settingBoxOption.InitialSet(ls);

            texBatsu = content.Load<Texture2D>("texBatsu");
            texBack = content.Load<Texture2D>("blackOnePoint");
        }

        #region Dispose method
        /// <summary>
        /// Unloads all assets first, then disposes the sprite batch, the stage reader and the cell
        /// controller; call it only when the stage is finished with.
        /// </summary>
        public void Dispose()
        {
            content.Unload();
            spBatch.Dispose();
            stageReader.Dispose();
            bacterioPlusCellCtrl.Dispose();
        }
        #endregion

        /// <summary>
        /// Places gameSetting.initialBoxes feed blocks on random fall-enable cells. A pick that
        /// shares X and Z with cell 0 or cell 1 is retried through i--, so the loop ends only when
        /// enough positions away from those two cells turn up. At least two cells must exist.
        /// </summary>
        private void SetInitialBoxes()
        {
            for (int i = 0; i < gameSetting.initialBoxes; i++)
            {
                Vector3 pos = stageData.GetRandomFallEnablePosition();
                if ((pos.X == bacterioPlusCellCtrl.bacterioCells[0].position.X && pos.Z == bacterioPlusCellCtrl.bacterioCells[0].position.Z)
                    || (pos.X == bacterioPlusCellCtrl.bacterioCells[1].position.X && pos.Z == bacterioPlusCellCtrl.bacterioCells[1].position.Z))
                {
                    i--;
                }
                else
                {
                    stageData.SetBlockTop(new Vector2(pos.X, pos.Z), Blocks.feed);
                }
            }
        }

        /// <summary>
        /// Copies the option box into the game setting. For the four toggles, index 0 (the first
        /// label, "Simple" or "On") means true. The other lines are offset as described at
        /// construction: for example, a camera sensitivity index of 4 becomes 5. Both volumes are
        /// then scaled by 0.125 into the audio and type-sound controllers, so 8 gives 1.0.
        /// </summary>
        public void AdaptOptionToGameSetting()
        {
            if (settingBoxOption.GetSelectIndex(0) == 0)
            {
                gameSetting.moveSimple = true;
            }
            else
            {
                gameSetting.moveSimple = false;
            }

            if (settingBoxOption.GetSelectIndex(1) == 0)
            {
                gameSetting.useClimbDownButton = true;
            }
            else
            {
                gameSetting.useClimbDownButton = false;
            }

            if (settingBoxOption.GetSelectIndex(2) == 0)
            {
                gameSetting.reverseThumbStickRX = true;
            }
            else
            {
                gameSetting.reverseThumbStickRX = false;
            }

            if (settingBoxOption.GetSelectIndex(3) == 0)
            {
                gameSetting.reverseThumbStickRY = true;
            }
            else
            {
                gameSetting.reverseThumbStickRY = false;
            }

            gameSetting.sensitivityRThumbStick = settingBoxOption.GetSelectIndex(4) + 1;

            gameSetting.sensitivityLThumbStick = settingBoxOption.GetSelectIndex(5) + 1;

            gameSetting.sensitivityTrigger = settingBoxOption.GetSelectIndex(6) + 1;

            gameSetting.bgmVolume = settingBoxOption.GetSelectIndex(7);

            gameSetting.seVolume = settingBoxOption.GetSelectIndex(8);

            audioCtrl.ChangeVolume(0.125f * gameSetting.seVolume, 0.125f * gameSetting.bgmVolume);
            typeWriterFXCtrl.ChangeVolume(0.125f * gameSetting.seVolume);
        }

        /// <summary>
        /// Call once per frame. The setting and status come in by ref and are stored in the fields
        /// first. Some steps then write through gs and ps directly, and others through the fields.
        /// </summary>
        public void Update(PadCtrl padCtrl,ref GameSetting gs,ref PlayerStatus ps)
        {
            gameSetting = gs;
            playerStatus = ps;

            playerStatus.Update();

            // The grid is sorted by height every frame before any state logic runs, so the height
            // queries and draws below see a fresh order.
            stageData.SortByHeight();
            #region StartNewGame
            // Initialize runs for one frame only: it resets the stage, picks the intro screen or
            // stageStart, and resets stageStartCount in both cases.
            if (stageState == StageState.initialize)
            {
                StartNewGame();
                if (!simpleMode)
                {
                    if (startNewStageFlag)
                    {
                        stageState = StageState.initializeStartScreen;

                        initializeStartScreenCount = 0;

                        PresentationParameters pr = graphics.PresentationParameters;
                        typeWriterFXCtrl.Initialize();
                        // Three lines are queued at the screen centre and 50 pixels above and
                        // below it; the intro state then advances them through
                        // typeWriterFXCtrl.Update.
                        typeWriterFXCtrl.MakeText("Case : " + playerStatus.ID, "", "_",
                            Color.White, 50, 5, 600,
                            new Vector2(pr.BackBufferWidth / 2, (pr.BackBufferHeight / 2) - 50), true, true);
                        typeWriterFXCtrl.MakeText("You are the new kind of microbe, and we experiment on your ability.", "", "_",
                            Color.White, 180, 100, 600,
                            new Vector2(pr.BackBufferWidth / 2, pr.BackBufferHeight / 2), true, true);
                        typeWriterFXCtrl.MakeText("Show the intellect if you don't want to die.", "", "_",
                            Color.White, 120, 340, 600,
                            new Vector2(pr.BackBufferWidth / 2, (pr.BackBufferHeight / 2) + 50), true, true);
                        startNewStageFlag = false;
                    }
                    else
                    {
                        stageState = StageState.stageStart;
                    }
                }
                else
                {
                    stageState = StageState.stageStart;
                }

                stageStartCount = 0;
            }
            #endregion
            #region InitializeStartScreen
            else if (stageState == StageState.initializeStartScreen)
            {
                initializeStartScreenCount++;
                typeWriterFXCtrl.Update();
                // Any face button, or more than 600 frames, ends the intro.
                if (padCtrl.clickA || padCtrl.clickX || padCtrl.clickB || padCtrl.clickY || initializeStartScreenCount > initializeStartScreenCountMax)
                {
                    stageState = StageState.stageStart;
                    audioCtrl.SoundPlay("se_text");
                }
            }
            #endregion
            #region StageStart
            else if (stageState == StageState.stageStart)
            {
                stageStartCount++;
                audioCtrl.Update();

                // The camera always chases the head cell. With autoCameraFlag it also runs the
                // automatic adjustment against the stage blocks, and the same pattern repeats in
                // levelStart and play.
                GetStageHeightAverage();
                if (autoCameraFlag)
                {
                    camera.UpdateChase(
                        padCtrl,
                        bacterioPlusCellCtrl.bacterioCells[0].position
                        , 0.01f
                        , 10.0f
                        , 5.0f);
                    camera.UpdateAutoCamera(
                        bacterioPlusCellCtrl.headRay
                        , modelStageBox
                        , stageData.ConvertToVector3()
                    );
                }
                else
                {
                    camera.UpdateChase(
                        padCtrl,
                        bacterioPlusCellCtrl.bacterioCells[0].position
                        , 0.01f
                        , 10.0f
                        , 5.0f);
                }
                
                // Heights are recomputed against the boxes in flight, even though nothing falls in
                // this state.
                stageData.UpdateHeightRapid(fallBoxes);

                // After the stage-start delay the number of levels for this stage is chosen. Mode3
                // uses the level count listed for the current stage in the selected difficulty,
                // tutorial and mode1 use one level, and any other mode uses int.MaxValue, so the
                // level clear never reaches the stage clear.
                if (stageStartCount > stageStartCountMax)
                {
                    //level
                    if (!simpleMode)
                    {
                        if (gs.gameMode == GameMode.mode3)
                        {
                            gs.selectStageLevelSum = gs.stageStructure[(int)gs.difficultSelect].stageStructureList[ps.stageNow].stageDifficult.Count;
                        }
                        else if (gs.gameMode == GameMode.modeTutorial || gs.gameMode == GameMode.mode1)
                        {
                            gs.selectStageLevelSum = 1;
                        }
                        else
                        {
                            gs.selectStageLevelSum = int.MaxValue;
                        }
                    }

                    gs.deadEndFlag = false;
                    stageState = StageState.levelStart;

                    if (!simpleMode)
                    {
                        audioCtrl.SoundPlay("se_text");
                    }
                    levelStartCount = 0;

                }
            }
            #endregion
            #region LevelStart
            else if (stageState == StageState.levelStart)
            {
                levelStartCount++;
                audioCtrl.Update();

                GetStageHeightAverage();
                if (autoCameraFlag)
                {
                    camera.UpdateChase(
                        padCtrl,
                        bacterioPlusCellCtrl.bacterioCells[0].position
                        , 0.01f
                        , 10.0f
                        , 5.0f);
                    camera.UpdateAutoCamera(
                        bacterioPlusCellCtrl.headRay
                        , modelStageBox
                        , stageData.ConvertToVector3()
                    );
                }
                else
                {
                    camera.UpdateChase(
                        padCtrl,
                        bacterioPlusCellCtrl.bacterioCells[0].position
                        , 0.01f
                        , 10.0f
                        , 5.0f);
                }

                stageData.UpdateHeightRapid(fallBoxes);
                // Once the level-start delay passes, the per-level settings are applied through
                // gs, the overlay is refreshed and play begins.
                if (levelStartCount > levelStartCountMax)
                {
                    gs.AdaptGameSetting(ps.stageNow, ps.levelNow);
                    drawInformation.Update(gameSetting, playerStatus, stageFrameCount);
                    stageState = StageState.play;
                }
                // While the level is starting, the collapse size is re-captured every frame from
                // the current count of top fall-able blocks, and any running collapse is marked as
                // finished.
                if (gameSetting.regularCollapseFlag)
                {
                    gameSetting.regularCollapseNum = stageData.GetTopFallableBlocksNum();
                    gameSetting.regularCollapseNow = false;
                }
            }
            #endregion
            #region Play
            else if (stageState == StageState.play)
            {
                #region pose
                //ポーズ
                if (padCtrl.clickST
                    && !poseFlag)
                {
                    poseFlag = true;
                    return;
                }
                if (poseFlag)
                {
                    if (optionFlag)
                    {
                        // The movement mode is applied live while the option box is open; every
                        // other option is applied only when the box is left.
                        settingBoxOption.Update(padCtrl);
                        if (settingBoxOption.GetSelectIndex(0) == 0)
                        {
                            gameSetting.moveSimple = true;
                        }
                        else
                        {
                            gameSetting.moveSimple = false;
                        }
                        // B or Start leaves the option box and commits all options; Start also
                        // closes the pause menu in the same frame.
                        if (padCtrl.clickB || padCtrl.clickST)
                        {
                            optionFlag = false;
                            AdaptOptionToGameSetting();
                        }
                        if (padCtrl.clickST)
                        {
                            poseFlag = false;
                        }
                    }
                    else
                    {
                        poseMenu.Update(padCtrl);
                        // A is handled before B/Start below, so pressing B in the same frame still
                        // closes the pause after the A action.
                        if (padCtrl.clickA)
                        {
                            if (poseMenu.GetSelectIndex() == 0)
                            {
                                poseFlag = false;
                            }
                            else if (poseMenu.GetSelectIndex() == 1)
                            {
                                // In simple mode the option item either returns to the tutorial
                                // through GoBack or is refused with a sound, and the option box is
                                // never shown.
                                if (simpleMode)
                                {
                                    if (tutorialDemoStage)
                                    {
                                        GoBack();
                                        poseFlag = false;
                                    }
                                    else
                                    {
                                        audioCtrl.SoundPlay("se_menuNo");
                                    }
                                }
                                else
                                {
                                    //オプション
                                    optionFlag = true;
                                    // Loads the current settings into the option box, the reverse
                                    // of AdaptOptionToGameSetting: true toggles become index 0 and
                                    // sensitivities are shifted down by one.
                                    if (gameSetting.moveSimple)
                                    {
                                        settingBoxOption.SetIndex(0, 0);
                                    }
                                    else
                                    {
                                        settingBoxOption.SetIndex(0, 1);
                                    }
                                    if (gameSetting.useClimbDownButton)
                                    {
                                        settingBoxOption.SetIndex(1, 0);
                                    }
                                    else
                                    {
                                        settingBoxOption.SetIndex(1, 1);
                                    }
                                    if (gameSetting.reverseThumbStickRX)
                                    {
                                        settingBoxOption.SetIndex(2, 0);
                                    }
                                    else
                                    {
                                        settingBoxOption.SetIndex(2, 1);
                                    }
                                    if (gameSetting.reverseThumbStickRY)
                                    {
                                        settingBoxOption.SetIndex(3, 0);
                                    }
                                    else
                                    {
                                        settingBoxOption.SetIndex(3, 1);
                                    }
                                    settingBoxOption.SetIndex(4, gameSetting.sensitivityRThumbStick - 1);
                                    settingBoxOption.SetIndex(5, gameSetting.sensitivityLThumbStick - 1);
                                    settingBoxOption.SetIndex(6, gameSetting.sensitivityTrigger - 1);
                                    settingBoxOption.SetIndex(7, gameSetting.bgmVolume);
                                    settingBoxOption.SetIndex(8, gameSetting.seVolume);
                                }
                            }
                            else if (poseMenu.GetSelectIndex() == 2)
                            {
                                // Only raises the flag; the pause stays open and the caller
                                // decides what to do.
                                quitFlag = true;
                            }
                        }
                        if (padCtrl.clickB || padCtrl.clickST)
                        {
                            poseFlag = false;
                        }
                    }
                }
                #endregion

                else
                {
                    // The overlay is given the frame count before it is incremented, so it lags
                    // the simulation by one frame.
                    drawInformation.Update(gameSetting, playerStatus, stageFrameCount);
                    stageFrameCount++;

                    // The 3D listener sits at the camera and faces the camera target, so
                    // positioned sounds pan relative to the view.
                    audioCtrl.Update(camera.cameraPosition,
                        Vector3.Up,
                        camera.cameraTargetPosition - camera.cameraPosition);

                    stageData.Update();


                    GetStageHeightAverage();
                    if (autoCameraFlag)
                    {
                        camera.UpdateChase(
                            padCtrl,
                            bacterioPlusCellCtrl.bacterioCells[0].position
                            , 0.01f
                            , 10.0f
                            , 5.0f);
                        camera.UpdateAutoCamera(
                            bacterioPlusCellCtrl.headRay
                            , modelStageBox
                            , stageData.ConvertToVector3()
                        );
                    }
                    else
                    {
                        camera.UpdateChase(
                            padCtrl,
                            bacterioPlusCellCtrl.bacterioCells[0].position
                            , 0.01f
                            , 10.0f
                            , 5.0f);
                    }

                    //メインの豆落とし
                    if (!gameSetting.noFallFlag)
                    {
                        if (!simpleMode)
                        {
                            // Regular feed falls every fallFramePer frames, except on frames that
                            // are multiples of catastropheFramePer. Example with 30 and 600:
                            // frames 30, 60 … 570 spawn, frame 600 is left to the catastrophe, and
                            // 630 spawns again. Either value being zero throws
                            // DivideByZeroException.
                            if (stageFrameCount % gameSetting.fallFramePer == 0
                                && stageFrameCount % gameSetting.catastropheFramePer != 0)
                            {
                                for (int i = 0; i < gameSetting.sameFallCount; i++)
                                {
                                    // Each of sameFallCount attempts asks for a random fall-enable
                                    // position below maxFallHeight; errorVector3 means none was
                                    // found, and the attempt is skipped.
                                    Vector3 pos = stageData.GetRandomFallEnablePosition(gameSetting.maxFallHeight);
                                    if (pos != gameSetting.errorVector3)
                                    {
                                        BacterioPlusFallBox fall
                                            = new BacterioPlusFallBox((int)pos.X,
                                                (int)pos.Z, gameSetting.startFallHeight, Blocks.feed);
                                        fallBoxes.Add(fall);
                                    }
                                }
                                // A separate query checks whether any position is still open. If
                                // none is, the level is flagged as a dead end, a box is dropped on
                                // every position GetAllFallEnablePosition returns, and a warning
                                // sounds.
                                if (stageData.GetRandomFallEnablePosition(gameSetting.maxFallHeight) == gameSetting.errorVector3)
                                {
                                    gs.deadEndFlag = true;
                                    List<Vector3> fallEnables = stageData.GetAllFallEnablePosition();
                                    for (int i = 0; i < fallEnables.Count; i++)
                                    {
                                        BacterioPlusFallBox fall
                                            = new BacterioPlusFallBox((int)fallEnables[i].X,
                                                (int)fallEnables[i].Z, gameSetting.startFallHeight, Blocks.feed);
                                        fallBoxes.Add(fall);
                                    }
                                    audioCtrl.SoundPlay("se_warning");
                                }
                            }
                        }
                    }

                    // Catastrophes sit outside the noFallFlag and simpleMode checks, so they fire
                    // on their own cadence in every mode and drop a box on each position returned
                    // for catastropheFillRate.
                    if (stageFrameCount % gameSetting.catastropheFramePer == 0)
                    {
                        List<Vector3> catastrophePosition
                            = stageData.GetCatastrophePositions(gameSetting.maxFallHeight, gameSetting.catastropheFillRate);

                        for (int i = 0; i < catastrophePosition.Count; i++)
                        {
                            BacterioPlusFallBox fall
                                = new BacterioPlusFallBox((int)catastrophePosition[i].X,
                                    (int)catastrophePosition[i].Z, gameSetting.startFallHeight, Blocks.feed);
                            fallBoxes.Add(fall);
                        }
                        audioCtrl.SoundPlay("se_warning");
                    }
                    // A collapse starts only when the stage has more blocks than
                    // regularCollapseNum × regularCollapseNumVar; for example, with 10 and 3 it
                    // needs more than 30. The collapse sound is placed below the stage centre by
                    // regularCollapseNumVar.
                    if (!gameSetting.regularCollapseNow && gameSetting.regularCollapseFlag)
                    {
                        if (stageData.stageBlocks.Count > gameSetting.regularCollapseNum * gameSetting.regularCollapseNumVar)
                        {
                            stageData.StartCollapse(gameSetting.regularCollapseNum);
                            gameSetting.regularCollapseNow = true;
                            gameSetting.regularCollapseCount = 0;
                            stageData.ChangeBottomBlocks();
                            audioCtrl.SoundPlay("se_collapse",
                                new Vector3(centerPosition.X, centerPosition.Y - gameSetting.regularCollapseNumVar, centerPosition.Z),
                                Vector3.Up, Vector3.Forward, new Vector3(0, gameSetting.fallSpeed, 0));
                        }
                    }
                    // The collapse plays for regularCollapseCountMax frames; DrawCollapse fades
                    // the collapsing blocks by the same counter, and reaching the maximum ends the
                    // collapse.
                    if (gameSetting.regularCollapseNow && gameSetting.regularCollapseFlag
                        && gameSetting.regularCollapseCount < gameSetting.regularCollapseCountMax)
                    {
                        gameSetting.regularCollapseCount++;
                        stageData.UpdateCollapse(gameSetting.fallSpeed);
                        if (gameSetting.regularCollapseCount >= gameSetting.regularCollapseCountMax)
                        {
                            gameSetting.regularCollapseNow = false;
                        }

                    }



                    // Each box moves down by fallSpeed and its height above the floor is measured;
                    // at 1 or less it becomes a feed block plus a feedReserve effect block at its
                    // current position.
                    for (int i = 0; i < fallBoxes.Count; i++)
                    {
                        fallBoxes[i].UpdatePosition(gameSetting.fallSpeed);
                        fallBoxes[i].heightFromFloor = stageData.GetHeightRapid(fallBoxes[i].position);
                        if (fallBoxes[i].heightFromFloor <= 1)
                        {
                            //落ちて停まった箱
                            stageData.SetBlock(fallBoxes[i].position, Blocks.feed);
                            stageData.SetFXBlock(fallBoxes[i].position, Blocks.feedReserve);
                            // dirsel picks the sound variant: (|X| + |Z|) % 10 + |Y| % 6 + 1,
                            // which lies in 1–15. Example: position (3, 4, −7) gives (3 + 7) % 10
                            // = 0, plus 4 % 6 = 4, plus 1, so 5, formatted as "05".
                            int dirsel
                                = (Math.Abs((int)fallBoxes[i].position.X) + Math.Abs((int)fallBoxes[i].position.Z)) % 10
                                + (Math.Abs((int)fallBoxes[i].position.Y) % 6) + 1;
                            Vector3 viboPosition = fallBoxes[i].position;
                            // After RemoveAt the next box slides into index i, so i-- makes the
                            // loop look at it next.
                            fallBoxes.RemoveAt(i);
                            i--;
                            // Level, stage and the ID's numeric tail modulo 10 choose one of ten
                            // sound letters, A to J, so each level gets its own set of landing
                            // sounds.
                            int typeNum = (playerStatus.levelNow + playerStatus.stageNow
                                + Convert.ToInt32(playerStatus.ID.Substring(1))) % 10;
                            string seID = string.Empty;
                            if (typeNum == 0)
                            {
                                seID = "se_fall_A" + string.Format("{0:00}", dirsel);
                            }
                            else if (typeNum == 1)
                            {
                                seID = "se_fall_B" + string.Format("{0:00}", dirsel);
                            }
                            else if (typeNum == 2)
                            {
                                seID = "se_fall_C" + string.Format("{0:00}", dirsel);
                            }
                            else if (typeNum == 3)
                            {
                                seID = "se_fall_D" + string.Format("{0:00}", dirsel);
                            }
                            else if (typeNum == 4)
                            {
                                seID = "se_fall_E" + string.Format("{0:00}", dirsel);
                            }
                            else if (typeNum == 5)
                            {
                                seID = "se_fall_F" + string.Format("{0:00}", dirsel);
                            }
                            else if (typeNum == 6)
                            {
                                seID = "se_fall_G" + string.Format("{0:00}", dirsel);
                            }
                            else if (typeNum == 7)
                            {
                                seID = "se_fall_H" + string.Format("{0:00}", dirsel);
                            }
                            else if (typeNum == 8)
                            {
                                seID = "se_fall_I" + string.Format("{0:00}", dirsel);
                            }
                            else if (typeNum == 9)
                            {
                                seID = "se_fall_J" + string.Format("{0:00}", dirsel);
                            }
                            audioCtrl.SoundPlay(seID,
                                viboPosition,
                                Vector3.Up, Vector3.Forward, new Vector3(0, gameSetting.fallSpeed, 0));
                        }
                    }

                    // Heights are refreshed after the landings so the cell controller sees the new
                    // grid. It receives stageData and fallBoxes by ref and may change or replace
                    // them.
                    stageData.UpdateHeightRapid(fallBoxes);
                    bacterioPlusCellCtrl.Update(ref stageData, ref fallBoxes, padCtrl, camera, playerStatus);

                    // A cell is hit when a falling box shares its X and Z and sits between 0 and 1
                    // above it. KillCells returns boxes that are added to the falling list, their
                    // count becomes eatCount for scoring, and the break ends the scan of boxes for
                    // that cell only.
                    int eatCount = 0;
                    Vector3 killPosition = Vector3.Zero;
                    for (int i = 0; i < bacterioPlusCellCtrl.bacterioCells.Count; i++)
                    {
                        for (int j = 0; j < fallBoxes.Count; j++)
                        {
                            if (bacterioPlusCellCtrl.bacterioCells[i].position.X == fallBoxes[j].position.X
                                && bacterioPlusCellCtrl.bacterioCells[i].position.Z == fallBoxes[j].position.Z)
                            {
                                //体に豆が落ちてきた
                                float dis = fallBoxes[j].position.Y - bacterioPlusCellCtrl.bacterioCells[i].position.Y;
                                if (dis >= 0 && dis <= 1)
                                {
                                    BacterioPlusFallBox[] foods = bacterioPlusCellCtrl.KillCells(i);
                                    eatCount = foods.Length;
                                    for (int k = 0; k < foods.Length; k++)
                                    {
                                        fallBoxes.Add(foods[k]);
                                    }
                                    // The pain sound plays only if the creature survives with two
                                    // or more cells; otherwise the death sound below plays.
                                    if (bacterioPlusCellCtrl.bacterioCells.Count >= 2)
                                    {
                                        audioCtrl.SoundPlay(
                                            "se_pain",
                                            foods[0].position,
                                            Vector3.Up, Vector3.Forward, Vector3.Zero
                                            );
                                    }

                                    killPosition = foods[0].position;
                                    
                                    break;
                                }
                            }
                        }
                    }
                    // The score is updated every play frame from the cell count, the frame count
                    // and the cells lost this frame.
                    ps.CalculateScore(bacterioPlusCellCtrl.bacterioCells.Count, stageFrameCount, eatCount, false);
                    // survivalTime goes up once every 60 play frames.
                    if (stageFrameCount % (1 * 60) == 0)
                    {
                        ps.survivalTime++;
                    }

                    //死んだ
                    if (bacterioPlusCellCtrl.bacterioCells.Count < 2)
                    {
                        gameOverCount = 0;
                        stageState = StageState.gameOver;
                        
                        audioCtrl.SoundPlay(
                            "se_killed",
                            killPosition,
                            Vector3.Up, Vector3.Forward, Vector3.Zero
                            );
                        return;
                    }

                    //落ちて死んだ
                    if (bacterioPlusCellCtrl.bacterioCells[0].position.Y < -50)
                    {
                        gameOverCount = 0;
                        stageState = StageState.gameOver;
                        audioCtrl.SoundPlay(
                            "se_killed",
                            killPosition,
                            Vector3.Up, Vector3.Forward, Vector3.Zero
                            );
                        return;
                    }

                    //クリア
                    if (ClearCheck())
                    {
                        levelClearCount = 0;
                        stageState = StageState.levelClear;

                        if (!simpleMode)
                        {
                            audioCtrl.SoundPlay("se_clearLevel");
                        }
                    }
                }
            }
            #endregion
            #region GameOver
            else if (stageState == StageState.gameOver)
            {
                // After 121 frames of the death caption, the score screen is built: the time of
                // death, survival time and score lines, plus the dead-end music.
                gameOverCount++;
                if (gameOverCount > gameOverCountMax)
                {
                    stageState = StageState.showScore;
                    DateTime dt = DateTime.Now;
                    typeWriterFXCtrl.Initialize();
                    // The date is month/day/year with two-digit zero-padded fields and a year four
                    // wide, for example 03/07/2024 09:05:00.
                    typeWriterFXCtrl.MakeText(
                        "The Bacterio " + ps.ID + " died in " + gs.stageName + " at "
                        + String.Format("{0:00}/{1:00}/{2,4} {3:00}:{4:00}:{5:00}",
                        dt.Month, dt.Day, dt.Year, dt.Hour, dt.Minute, dt.Second)
                        , "", "_",
                        Color.White, 100, 5, 600,
                        new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, (graphics.PresentationParameters.BackBufferHeight / 2)
                            - 50), true, true);
                    typeWriterFXCtrl.MakeText(
                        "Life Time " + playerStatus.survivalTime, "", "_",
                        Color.White, 50, 200, 450,
                        new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, (graphics.PresentationParameters.BackBufferHeight / 2)), true, true);
                    typeWriterFXCtrl.MakeText(
                        "Score " + playerStatus.totalScore, "", "_",
                        Color.White, 50, 300, 350,
                        new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, (graphics.PresentationParameters.BackBufferHeight / 2)
                            + 50), true, true);
                    showScoreCount = 0;
                    audioCtrl.MusicPlay((int)Bgm.deadEnd);
                }
            }
            #endregion
            #region ShowScore
            else if (stageState == StageState.showScore)
            {
                // The score screen ends after 600 frames or on any face button; the end state does
                // nothing here, so the caller has to react to it.
                typeWriterFXCtrl.Update();
                audioCtrl.Update();
                showScoreCount++;
                if (showScoreCount > showScoreCountMax)
                {
                    stageState = StageState.end;
                }
                if (padCtrl.clickA || padCtrl.clickB || padCtrl.clickX || padCtrl.clickY)
                {
                    stageState = StageState.end;
                }
            }
            #endregion
            #region LevelClear
            else if (stageState == StageState.levelClear)
            {
                // After the clear delay the level advances. If levels remain, the goal moves, the
                // level score is added and the stage resets. Otherwise levelNow is stepped back so
                // it stays on the last valid level, the stage score is added and the stage clear
                // begins.
                levelClearCount++;
                if (levelClearCount > levelClearCountMax)
                {
                    ps.levelNow++;
                    //レベルをクリア
                    if (ps.levelNow < gs.selectStageLevelSum)
                    {
                        //次のレベル
                        stageData.UpdateGoalPosition(1);
                        stageState = StageState.levelStart;

                        if (!simpleMode)
                        {
                            audioCtrl.SoundPlay("se_text");
                        }
                        levelStartCount = 0;

                        ps.CalculateScoreForLevelClear(bacterioPlusCellCtrl.bacterioCells.Count);

                        StartNewGame();
                    }
                    else
                    {
                        //ステージをクリア
                        ps.levelNow--;

                        // The second assignment below overrides this one, so the stage-clear timer
                        // always starts from 0.
                        stageClearCount = stageClearCountMax;
                        stageState = StageState.stageClear;
                        if (!simpleMode)
                        {
                            audioCtrl.SoundPlay("se_text");
                        }
                        stageClearCount = 0;

                        ps.CalculateScoreForStageClear(bacterioPlusCellCtrl.bacterioCells.Count);

                        StartNewGame();
                    }
                }
            }
            #endregion
            #region StageClear
            else if (stageState == StageState.stageClear)
            {
                // After the stage-clear delay, the level resets and the stage index advances. With
                // more stages left, control goes to stageClearAndNext for the caller to handle;
                // past the last stage of the selected difficulty, the ending text is built.
                stageClearCount++;
                if (stageClearCount > stageClearCountMax)
                {
                    ps.levelNow = 0;
                    ps.stageNow++;
                    if (ps.stageNow < gs.stageStructure[(int)gs.difficultSelect].stageStructureList.Count)
                    {
                        //次のステージ
                        stageState = StageState.stageClearAndNext;
                        if (!simpleMode)
                        {
                            audioCtrl.SoundPlay("se_text");
                        }
                        stageStartCount = 0;
                    }
                    else
                    {
                        //ゲームをクリア
                        stageState = StageState.showEnding;
                        DateTime dt = DateTime.Now;
                        typeWriterFXCtrl.Initialize();
                        // This format pads with spaces, width 2, where the game-over text pads
                        // with zeros, so single digits show a leading blank.
                        typeWriterFXCtrl.MakeText(
                            "Bacterio " + ps.ID + " escapes from the experiment division at " + String.Format("{0,2}/{1,2}/{2,4} {3,2}:{4,2}:{5,2}",
                            dt.Month, dt.Day, dt.Year, dt.Hour, dt.Minute, dt.Second)
                            , "", "_",
                            Color.White, 100, 5, 600,
                            new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, (graphics.PresentationParameters.BackBufferHeight / 2)
                                - 50), true, true);
                        typeWriterFXCtrl.MakeText(
                            "Living Time " + playerStatus.survivalTime, "", "_",
                            Color.White, 50, 200, 450,
                            new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, (graphics.PresentationParameters.BackBufferHeight / 2)), true, true);
                        typeWriterFXCtrl.MakeText(
                            "Score " + playerStatus.totalScore, "", "_",
                            Color.White, 50, 300, 350,
                            new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, (graphics.PresentationParameters.BackBufferHeight / 2)
                                + 50), true, true);

                    }
                }
            }
            #endregion
            #region StageClearAndNext
            else if (stageState == StageState.stageClearAndNext)
            {
            }
            #endregion
            #region End
            else if (stageState == StageState.end)
            {
            }
            #endregion
            #region ShowEnding
            else if (stageState == StageState.showEnding)
            {
                //スタッフロール
                typeWriterFXCtrl.Update();
                // Reuses showScoreCount, which only the game-over path resets; the ending also
                // stops after 600 frames or on any face button.
                showScoreCount++;
                if (showScoreCount > showScoreCountMax)
                {
                    stageState = StageState.ending;
                }
                if (padCtrl.clickA || padCtrl.clickB || padCtrl.clickX || padCtrl.clickY)
                {
                    stageState = StageState.ending;
                }
            }
            #endregion
            #region Ending
            else if (stageState == StageState.ending)
            {
            }
            #endregion
        }

        /// <summary>
        /// Empty here; the pause menu calls it only in simple mode on a tutorial demo stage, so a
        /// derived class can take over the return.
        /// </summary>
        public virtual void GoBack()
        {
        }

        /// <summary>
        /// Stores the stage's average block height into cameraTargetHeight.
        /// </summary>
        private void GetStageHeightAverage()
        {
            cameraTargetHeight = stageData.GetAverageHeight();
        }

        /// <summary>
        /// Only when the cell controller reports the stay state does the stage check the head
        /// position for a clear; the result is false while the cells are moving.
        /// </summary>
        private bool ClearCheck()
        {
            if (bacterioPlusCellCtrl.cellState == CellState.stay)
            {

                return stageData.CheckClear(bacterioPlusCellCtrl.bacterioCells[0].position);
            }
            return false;
        }

        /// <summary>
        /// The order matters. Old boxes go first, the grid reloads, the cells are placed at the
        /// start, and the grid updates before the initial feed is placed, because SetInitialBoxes
        /// reads the cell positions. Then the camera snaps toward the goal, 50 units above it
        /// outside simple mode, and the music restarts for the current stage.
        /// </summary>
        private void StartNewGame()
        {
            fallBoxes.Clear();
            stageData.Load();
            bacterioPlusCellCtrl.Initialize(stageData.startPosition);
            stageData.Update();

            SetInitialBoxes();

            if (!simpleMode)
            {
                camera.ForceLookTarget(stageData.goalBlockPosition + new Vector3(0, 50, 0), 1, 10, 5);
            }
            else
            {
                camera.ForceLookTarget(stageData.goalBlockPosition, 1, 10, 5);
            }

            if (!simpleMode)
            {
                bgmNum = (playerStatus.stageNow + playerStatus.difficult + Convert.ToInt32(playerStatus.ID.Substring(1)))%4;
                audioCtrl.MusicPlay((int)Bgm.stage01 + bgmNum);
            }
        }

        /// <summary>
        /// Draws only what the current state needs; the initialize state and any unlisted state
        /// draw nothing. In play, cells are drawn before the semi-transparent stage so the blocks
        /// blend over them.
        /// </summary>
        public virtual void Draw()
        {

            #region StartNewGame
            if (stageState == StageState.initializeStartScreen)
            {
                typeWriterFXCtrl.Draw();
            }
            #endregion
            #region StageStart
            else if (stageState == StageState.stageStart)
            {
                bacterioPlusCellCtrl.Draw(camera.view, camera.projection);

                DrawStageBox();

                DrawBackGround();

                if (!simpleMode)
                {
                    DrawHugeText("Stage " + (playerStatus.stageNow + 1)
                        + " : " + gameSetting.stageName, 1.0f, 0.5f);
                }
            }
            #endregion
            #region LevelStart
            else if (stageState == StageState.levelStart)
            {
                bacterioPlusCellCtrl.Draw(camera.view, camera.projection);

                DrawStageBox();
                DrawFallBox();

                DrawBackGround();

                if (!simpleMode)
                {
                    string str = "";
                    // The caption depends on levelNow modulo the level count: 0 gives "Good
                    // Luck!", 1 gives "Keep Alive!!" and anything else gives "Survive!!!". With a
                    // single level it is always "Good Luck!".
                    if (playerStatus.levelNow % gameSetting.selectStageLevelSum == 0)
                    {
                        str = "Good Luck!";
                    }
                    else if (playerStatus.levelNow % gameSetting.selectStageLevelSum == 1)
                    {
                        str = "Keep Alive!!";
                    }
                    else
                    {
                        str = "Survive!!!";
                    }

                    // Fade-in phase. At count 10 of 20 the alpha is 0.5 and the size is 0.5 + 0.1
                    // × 10 / 20 = 0.55, shrinking to 0.5.
                    if (levelStartCount < levelStartCountStepA)
                    {
                        DrawHugeText(str,
                            (float)levelStartCount / levelStartCountStepA,
                            (0.5f + (0.1f * (levelStartCountStepA - levelStartCount) / levelStartCountStepA)));
                    }
                    else if (levelStartCount < levelStartCountStepB)
                    {
                        DrawHugeText(str,
                            1.0f,
                            0.5f);
                    }
                    else
                    {
                        // Split phase. At count 150 of 180 the alpha is 1 − 30 / 60 = 0.5, and
                        // shadow and text are each pushed 50 × 30 / 60 = 25 pixels apart.
                        DrawHugeTextSeparate(str,
                            1.0f - ((float)(levelStartCount - levelStartCountStepB) / (levelStartCountMax - levelStartCountStepB))
                            , 0.5f, (50f * (levelStartCount - levelStartCountStepB)) / (levelStartCountMax - levelStartCountStepB));
                    }
                }
            }
            #endregion
            #region Play
            else if (stageState == StageState.play)
            {
                //移動カメラで見る分Culableだと消える面がいくつか生まれる
                bacterioPlusCellCtrl.Draw(camera.view, camera.projection);

                DrawStageBoxAlpha();
                DrawFallBox();
                if (gameSetting.regularCollapseNow)
                {
                    DrawCollapse();
                }

                //おまけ
                DrawBackGround();

                if (!simpleMode)
                {
                    drawInformation.Draw();
                }

                if (poseFlag)
                {
                    spBatch.Begin();
                    // A full-screen dark texture is drawn at 70% alpha to dim the frozen game
                    // behind the menu.
                    spBatch.Draw(poseBlackBack, Vector2.Zero, new Color(1f, 1f, 1f, 0.7f));
                    spBatch.End();
                    // SpriteBatch leaves alpha blending on and depth testing off; these two lines
                    // restore the state the later 3D passes expect. Every sprite block in this
                    // class ends this way.
                    graphics.RenderState.AlphaBlendEnable = false;
                    graphics.RenderState.DepthBufferEnable = true;

                    if (optionFlag)
                    {
                        settingBoxOption.Draw();
                    }
                    else
                    {
                        if (simpleMode)
                        {
                            if (!tutorialDemoStage)
                            {
                                spBatch.Begin();
                                // In simple mode outside the tutorial demo, the cross is drawn
                                // centred 105 pixels below the menu position, over the item that
                                // is refused in Update.
                                spBatch.Draw(texBatsu, 
                                    poseMenu.position
                                    + new Vector2(0, 105f),
                                    null, Color.White, 0f,
                                    new Vector2(texBatsu.Width / 2, texBatsu.Height / 2), 1.0f, SpriteEffects.None, 1.0f);
                                spBatch.End();
                                graphics.RenderState.AlphaBlendEnable = false;
                                graphics.RenderState.DepthBufferEnable = true;
                            }
                        }
                        poseMenu.Draw(true);
                        drawInformation.DrawHelp();


                    }
                }
            }

            #endregion // Playここまで
            #region GameOver
            else if (stageState == StageState.gameOver)
            {
                DrawStageBox();
                bacterioPlusCellCtrl.Draw(camera.view, camera.projection);
                DrawFallBox();

                //おまけ
                DrawBackGround();

                if (!simpleMode)
                {
                    DrawHugeText("You died!", 1.0f, 0.5f);
                }
            }
            #endregion
            #region LevelClear
            else if (stageState == StageState.levelClear)
            {
                DrawStageBox();
                bacterioPlusCellCtrl.Draw(camera.view, camera.projection);
                DrawFallBox();

                //おまけ
                DrawBackGround();

                if (!simpleMode)
                {
                    DrawHugeText("Congratulations!", 1.0f, 0.5f);
                }
            }
            #endregion
            #region StageClear
            else if (stageState == StageState.stageClear)
            {
                if (!simpleMode)
                {
                    DrawHugeText("You are still alive.", 1.0f, 0.5f);
                }
            }
            #endregion
            #region showScore
            else if (stageState == StageState.showScore)
            {
                if (!simpleMode)
                {
                    typeWriterFXCtrl.Draw();
                }
            }
            #endregion
            #region showEnding
            else if (stageState == StageState.showEnding)
            {
                if (!simpleMode)
                {
                    typeWriterFXCtrl.Draw();
                }
            }
            #endregion
            #region Ending
            else if (stageState == StageState.ending)
            {
            }
            #endregion
            #region default
            else
            {
            }
            #endregion

        }

        ///------------------------
        ///------------------------描画メソッド-------------------
        ///------------------------
        void DrawHugeText(string str, float alpha, float size)
        {
            // Draws the string twice, centred on the screen: first a grey copy 3 pixels down and
            // right as a shadow, then the white text. The origin is the string's centre, so
            // scaling stays centred.
            spBatch.Begin();
            
            spBatch.DrawString(spFontHuge, str,
                    new Vector2(
                        graphics.PresentationParameters.BackBufferWidth / 2 + 3,
                        graphics.PresentationParameters.BackBufferHeight / 2 + 3),
                        new Color(0.5f, 0.5f, 0.5f,
                    alpha), 0.0f,
                    new Vector2(spFontHuge.MeasureString(str).X / 2,
                        spFontHuge.MeasureString(str).Y / 2),
                    size, SpriteEffects.None, 0.0f);
            spBatch.DrawString(spFontHuge, str,
                    new Vector2(
                        graphics.PresentationParameters.BackBufferWidth / 2,
                        graphics.PresentationParameters.BackBufferHeight / 2),
                        new Color(1.0f, 1.0f, 1.0f,
                    alpha), 0.0f,
                    new Vector2(spFontHuge.MeasureString(str).X / 2,
                        spFontHuge.MeasureString(str).Y / 2),
                    size, SpriteEffects.None, 0.0f);
            spBatch.End();
            graphics.RenderState.AlphaBlendEnable = false;
            graphics.RenderState.DepthBufferEnable = true;
        }
        /// <summary>
        /// Same as DrawHugeText, but the shadow moves down-right and the text up-left by move
        /// pixels, so they drift apart as move grows.
        /// </summary>
        void DrawHugeTextSeparate(string str, float alpha, float size,float move)
        {
            spBatch.Begin();
            spBatch.DrawString(spFontHuge, str,
                    new Vector2(
                        graphics.PresentationParameters.BackBufferWidth / 2 +
                        3 + move,
                        graphics.PresentationParameters.BackBufferHeight / 2 +
                        3 + move),
                        new Color(0.5f, 0.5f, 0.5f,
                    alpha), 0.0f,
                    new Vector2(spFontHuge.MeasureString(str).X / 2,
                        spFontHuge.MeasureString(str).Y / 2),
                    size, SpriteEffects.None, 0.0f);
            spBatch.DrawString(spFontHuge, str,
                    new Vector2(
                        graphics.PresentationParameters.BackBufferWidth / 2 - move,
                        graphics.PresentationParameters.BackBufferHeight / 2 - move),
                        new Color(1.0f, 1.0f, 1.0f,
                    alpha), 0.0f,
                    new Vector2(spFontHuge.MeasureString(str).X / 2,
                        spFontHuge.MeasureString(str).Y / 2),
                    size, SpriteEffects.None, 0.0f);
            spBatch.End();
            graphics.RenderState.AlphaBlendEnable = false;
            graphics.RenderState.DepthBufferEnable = true;
        }
        /// <summary>
        /// Lists the head ID, head candidates, head position, camera X rotation and each cell's
        /// parent and child IDs at fixed pixel positions.
        /// </summary>
        void DrawText()
        {
            spBatch.Begin();
            spBatch.DrawString(spFont, "HeadID :" + bacterioPlusCellCtrl.headID, new Vector2(400, 0), Color.White);
            spBatch.DrawString(spFont, "HeadCan1 :" + bacterioPlusCellCtrl.headIDCandidate[0], new Vector2(400, 20), Color.White);
            spBatch.DrawString(spFont, "HeadCan2 :" + bacterioPlusCellCtrl.headIDCandidate[1], new Vector2(400, 40), Color.White);
            spBatch.DrawString(spFont, "HeadPos  :" + bacterioPlusCellCtrl.bacterioCells[0].position, new Vector2(400, 60), Color.White);
            spBatch.DrawString(spFont, "CameraRX :" + camera.cameraRotation.X, new Vector2(400, 80), Color.White);
            for (int i = 0; i < bacterioPlusCellCtrl.bacterioCells.Count; i++)
            {
                spBatch.DrawString(spFont, "ID:" + bacterioPlusCellCtrl.bacterioCells[i].ID + "parentID:" + bacterioPlusCellCtrl.bacterioCells[i].parentID + "childID:" + bacterioPlusCellCtrl.bacterioCells[i].childID,
                    new Vector2(10, 20 * i), Color.White);
            }
            spBatch.End();
            graphics.RenderState.AlphaBlendEnable = false;
            graphics.RenderState.DepthBufferEnable = true;
        }
        /// <summary>
        /// Draws one string centred on the screen in the small font.
        /// </summary>
        void DrawText(string str)
        {
            spBatch.Begin();
            spBatch.DrawString(spFont, str,
                new Vector2(graphics.PresentationParameters.BackBufferWidth / 2,
                    graphics.PresentationParameters.BackBufferHeight / 2),
                Color.White, 0.0f,
                new Vector2(spFont.MeasureString(str).X / 2, spFont.MeasureString(str).Y / 2),
                1.0f, SpriteEffects.None, 0.0f);
            spBatch.End();
            graphics.RenderState.AlphaBlendEnable = false;
            graphics.RenderState.DepthBufferEnable = true;
        }
        /// <summary>
        /// Collapsing blocks are drawn rotated by their own rotateSpeed and fade with collapse
        /// progress; at count 30 of 60 the alpha is 0.5.
        /// </summary>
        void DrawCollapse()
        {
            for (int i = 0; i < stageData.collapseBlocks.Count; i++)
            {
                if(
                    stageData.collapseBlocks[i].classify == Blocks.feed
                    || stageData.collapseBlocks[i].classify == Blocks.eatableStage 
                    || stageData.collapseBlocks[i].classify == Blocks.eatableStageFallDisable)
                {
                    RenderBasicAlpha(modelStageBoxFeed, stageData.collapseBlocks[i].position, 
                        stageData.collapseBlocks[i].rotateSpeed,
                        1 - (float)gameSetting.regularCollapseCount / gameSetting.regularCollapseCountMax,
                        camera.view, camera.projection);
                }
                else if (stageData.collapseBlocks[i].classify == Blocks.stage || stageData.collapseBlocks[i].classify == Blocks.stageFallDisable || stageData.collapseBlocks[i].classify == Blocks.hiddenGoal)
                {
                    RenderBasicAlpha(modelStageBox, stageData.collapseBlocks[i].position,
                        stageData.collapseBlocks[i].rotateSpeed,
                        1 - (float)gameSetting.regularCollapseCount / gameSetting.regularCollapseCountMax,
                        camera.view, camera.projection);
                }
            }
        }
        /// <summary>
        /// Opaque stage pass. Feed-like blocks use the feed model and plain stage blocks the stage
        /// model; top blocks are darkened by their distance from a fall box, and goals use their
        /// own models without tint.
        /// </summary>
        void DrawStageBox()
        {
            graphics.RenderState.AlphaBlendEnable = false;
            for (int i = 0; i < stageData.stageBlocks.Count; i++)
            {
                if (stageData.stageBlocks[i].classify == Blocks.feed
                    || stageData.stageBlocks[i].classify == Blocks.eatableStage
                    || stageData.stageBlocks[i].classify == Blocks.eatableStageFallDisable)
                {
                    if (usedangerSignForFallBoxes)
                    {
                        if (stageData.stageBlocks[i].topBlock)
                        {
                            RenderBasicdanger(modelStageBoxFeed, stageData.stageBlocks[i].position,
                                stageData.stageBlocks[i].distanceFromFallBox,
                                camera.view, camera.projection);
                        }
                        else
                        {
                            RenderBasic(modelStageBoxFeed, stageData.stageBlocks[i].position,
                                camera.view, camera.projection);
                        }
                    }
                    else
                    {
                        RenderBasic(modelStageBoxFeed, stageData.stageBlocks[i].position,
                            camera.view, camera.projection);
                    }
                }
                else if (stageData.stageBlocks[i].classify == Blocks.stage || stageData.stageBlocks[i].classify == Blocks.stageFallDisable || stageData.stageBlocks[i].classify == Blocks.hiddenGoal)
                {
                    if (usedangerSignForFallBoxes)
                    {
                        if (stageData.stageBlocks[i].topBlock)
                        {
                            RenderBasicdanger(modelStageBox, stageData.stageBlocks[i].position,
                                stageData.stageBlocks[i].distanceFromFallBox,
                                camera.view, camera.projection);
                        }
                        else
                        {
                            RenderBasic(modelStageBox, stageData.stageBlocks[i].position,
                                camera.view, camera.projection);
                        }
                    }
                    else
                    {
                        RenderBasic(modelStageBox, stageData.stageBlocks[i].position,
                            camera.view, camera.projection);
                    }
                }
                else if (stageData.stageBlocks[i].classify == Blocks.goal)
                {
                    RenderBasic(modelStageBoxGoal, stageData.stageBlocks[i].position, camera.view, camera.projection);
                }
                else if (stageData.stageBlocks[i].classify == Blocks.goalFinal)
                {
                    RenderBasic(modelStageBoxGoalFinal, stageData.stageBlocks[i].position, camera.view, camera.projection);
                }
            }
        }
        /// <summary>
        /// Any block hit by one of the cell controller's rays is drawn at half alpha so it does not
        /// hide the cells. This pass does not set AlphaBlendEnable itself.
        /// </summary>
        void DrawStageBoxAlpha()
        {
            for (int i = 0; i < stageData.stageBlocks.Count; i++)
            {
                float alpha = 1.0f;
                if (impactCtrl.RayIntersectsBoundingBox(bacterioPlusCellCtrl.rays, modelStageBox, stageData.stageBlocks[i].position))
                {
                    alpha = 0.5f;
                }
                if (stageData.stageBlocks[i].classify == Blocks.feed
                    || stageData.stageBlocks[i].classify == Blocks.eatableStage
                    || stageData.stageBlocks[i].classify == Blocks.eatableStageFallDisable)
                {
                    if (usedangerSignForFallBoxes)
                    {
                        if (stageData.stageBlocks[i].topBlock)
                        {
                            RenderBasicdangerAlpha(modelStageBoxFeed, stageData.stageBlocks[i].position,
                                alpha,
                                stageData.stageBlocks[i].distanceFromFallBox,
                                camera.view, camera.projection);
                        }
                        else
                        {
                            RenderBasicAlpha(modelStageBoxFeed, stageData.stageBlocks[i].position,
                                alpha,
                                camera.view, camera.projection);
                        }
                    }
                    else
                    {
                        RenderBasicAlpha(modelStageBoxFeed, stageData.stageBlocks[i].position,
                            alpha,
                            camera.view, camera.projection);
                    }
                }
                else if (stageData.stageBlocks[i].classify == Blocks.stage
                    || stageData.stageBlocks[i].classify == Blocks.stageFallDisable
                    || stageData.stageBlocks[i].classify == Blocks.hiddenGoal)
                {
                    if (usedangerSignForFallBoxes)
                    {
                        if (stageData.stageBlocks[i].topBlock)
                        {
                            RenderBasicdangerAlpha(modelStageBox, stageData.stageBlocks[i].position,
                                alpha,
                                stageData.stageBlocks[i].distanceFromFallBox,
                                camera.view, camera.projection);
                        }
                        else
                        {
                            RenderBasicAlpha(modelStageBox, stageData.stageBlocks[i].position,
                                alpha,
                                camera.view, camera.projection);
                        }
                    }
                    else
                    {
                        RenderBasicAlpha(modelStageBox, stageData.stageBlocks[i].position,
                            alpha,
                            camera.view, camera.projection);
                    }
                }
                else if (stageData.stageBlocks[i].classify == Blocks.goal)
                {
                    RenderBasicAlpha(modelStageBoxGoal, stageData.stageBlocks[i].position, alpha, camera.view, camera.projection);
                }
                else if (stageData.stageBlocks[i].classify == Blocks.goalFinal)
                {
                    RenderBasicAlpha(modelStageBoxGoalFinal, stageData.stageBlocks[i].position, alpha, camera.view, camera.projection);
                }
            }


            // Reserve blocks are redrawn at 1.1 scale with clockwise faces culled, which shows the
            // enlarged copy's back faces around the block; the default counter-clockwise culling
            // is restored after each.
            for (int i = 0; i < stageData.fxBlocks.Count; i++)
            {
                graphics.RenderState.CullMode = CullMode.CullClockwiseFace;
                graphics.RenderState.DepthBufferEnable = true;
                if (stageData.fxBlocks[i].classify == Blocks.feedReserve)
                {
                    RenderBasicScale(modelStageBoxFeed, stageData.fxBlocks[i].position, 1.1f, camera.view, camera.projection);
                }
                graphics.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            }
        }
        /// <summary>
        /// Boxes in flight are always drawn half-transparent; with danger signs their red tint
        /// grows as heightFromFloor shrinks, and otherwise they are lifted 0.1 units.
        /// </summary>
        void DrawFallBox()
        {
            graphics.RenderState.AlphaBlendEnable = true;
            for (int i = 0; i < fallBoxes.Count; i++)
            {
                if (usedangerSignForFallBoxes)
                {
                    RenderBasicdangerAlphaRed(modelStageBoxFall, fallBoxes[i].position, 0.5f, fallBoxes[i].heightFromFloor, camera.view, camera.projection);
                }
                else
                {
                    RenderBasicAlpha(modelStageBoxFall, fallBoxes[i].position + new Vector3(0, 0.1f, 0), 0.5f, camera.view, camera.projection);
                }
            }
        }
        /// <summary>
        /// Draws the background at bgNum, 10 units above the stage centre, and only outside simple
        /// mode.
        /// </summary>
        void DrawBackGround()
        {
            if (!simpleMode)
            {
                RenderBasic(modelBackGround[bgNum], centerPosition + new Vector3(0, 10, 0), camera.view, camera.projection);
            }
        }

        /// <summary>
        /// Sets view, projection, lighting and a translation on every effect of every mesh, then
        /// draws the mesh. Effects are shared by every draw of the model, and Alpha is not set
        /// here, so the model keeps the last alpha an alpha helper gave it.
        /// </summary>
        void RenderBasic(Model model, Vector3 pos, Matrix view, Matrix projection)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.View = view;
                    effect.Projection = projection;
                    effect.EnableDefaultLighting();
                    effect.World = Matrix.Identity
                        * Matrix.CreateTranslation(pos);
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Same as RenderBasic but also sets the effect alpha; blending depends on the render state
        /// the caller has set.
        /// </summary>
        void RenderBasicAlpha(Model model, Vector3 pos, float alpha, Matrix view, Matrix projection)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.View = view;
                    effect.Projection = projection;
                    effect.EnableDefaultLighting();
                    effect.Alpha = alpha;
                    effect.World = Matrix.Identity
                        * Matrix.CreateTranslation(pos);
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// This overload rotates about X, then Y, then Z, then translates, which the collapse
        /// animation needs for its spinning blocks.
        /// </summary>
        void RenderBasicAlpha(Model model, Vector3 pos, Vector3 rot, float alpha, Matrix view, Matrix projection)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.View = view;
                    effect.Projection = projection;
                    effect.EnableDefaultLighting();
                    effect.Alpha = alpha;

                    effect.World = Matrix.Identity * Matrix.CreateRotationX(rot.X) * Matrix.CreateRotationY(rot.Y) * Matrix.CreateRotationZ(rot.Z)
                        * Matrix.CreateTranslation(pos);
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Uniform scale, then translation; used for the enlarged reserve copy.
        /// </summary>
        void RenderBasicScale(Model model, Vector3 pos, float scale, Matrix view, Matrix projection)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.View = view;
                    effect.Projection = projection;
                    effect.EnableDefaultLighting();
                    effect.World = Matrix.Identity * Matrix.CreateScale(scale)
                        * Matrix.CreateTranslation(pos);
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// EnableDefaultLighting resets the ambient colour, so the += tint below does not build up
        /// over frames.
        /// </summary>
        void RenderBasicdanger(Model model, Vector3 pos, float danger, Matrix view, Matrix projection)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.View = view;
                    effect.Projection = projection;
                    effect.EnableDefaultLighting();
                    // Darkens only for distances strictly between 0 and dangerDistance. Example:
                    // distance 5, danger 2, max colour 0.5 gives −(3 / 5) × 0.5 = −0.3 on each
                    // channel; nearer boxes darken more.
                    if (danger < gameSetting.dangerDistance && danger > 0)
                    {
                        float f = -(gameSetting.dangerDistance - danger) / gameSetting.dangerDistance * gameSetting.dangerDistanceMaxColor;
                        effect.AmbientLightColor += new Vector3(f, f, f);
                    }
                    effect.World =
                        Matrix.CreateTranslation(pos);
                }
                mesh.Draw();
            }
        }
        void RenderBasicdangerAlpha(Model model, Vector3 pos, float alpha, float danger, Matrix view, Matrix projection)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.View = view;
                    effect.Projection = projection;
                    effect.EnableDefaultLighting();
                    // Unlike RenderBasicdanger, this has no lower bound, so a distance of 0 gets
                    // the full darkening of −dangerDistanceMaxColor.
                    if (danger < gameSetting.dangerDistance)
                    {
                        float f = -(gameSetting.dangerDistance - danger) / gameSetting.dangerDistance * gameSetting.dangerDistanceMaxColor;
                        effect.AmbientLightColor += new Vector3(f, f, f);
                    }
                    effect.Alpha = alpha;
                    effect.World =
                        Matrix.CreateTranslation(pos);
                }
                mesh.Draw();
            }
        }
        void RenderBasicdangerAlphaRed(Model model, Vector3 pos, float alpha, float danger, Matrix view, Matrix projection)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.View = view;
                    effect.Projection = projection;
                    effect.EnableDefaultLighting();
                    if (danger < gameSetting.dangerDistance)
                    {
                        // Adds red in proportion to closeness: distance 5 and height 1 give (5 −
                        // 1) / 5 = 0.8 on the red ambient channel.
                        effect.AmbientLightColor += new Vector3((gameSetting.dangerDistance - danger) / gameSetting.dangerDistance, 0, 0);
                    }
                    effect.Alpha = alpha;
                    effect.World = Matrix.Identity * Matrix.CreateTranslation(pos);
                }
                mesh.Draw();
            }
        }
    }
}
