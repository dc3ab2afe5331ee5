/*
 * Runs the game's front end as a state machine: one gameSelect value picks which screen Update
 * advances and which screen Draw renders. The flow goes from controller selection to loading the
 * player's record and settings through StageFlowIO, and then to the title menu. From the title the
 * player can branch to mode, difficulty and stage selection, options, the score board, the
 * tutorial, the stage editor or the purchase prompt. The shared gameSetting and playerStatus
 * objects are filled in by the menus, passed by ref into each stage object, and written back
 * through StageFlowIO when play ends. stageFlowIO exists only after the initialize state has run,
 * and the public game field must be set by the owner before the play state is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using GardeTor;

namespace Bacterio
{
    /// <summary>
    /// Both Update and Draw branch on gameSelect. Each menu or stage object is built either in the
    /// constructor or on the transition into the state that uses it.
    /// </summary>
    public class GameSelectorFlow
    {
        /// <summary>
        /// Only the play state reads this, through game.IsActive. The constructor never assigns it,
        /// so the owner must set it before a stage starts.
        /// </summary>
        public Game game;
        /// <summary>
        /// Number of seconds the purchase error image stays up. For example, if it is shown at
        /// 100.0 s of total game time, it clears once the total passes 103.0 s, or earlier if A is
        /// pressed.
        /// </summary>
        double purchaseErrorCountMax = 3;
        /// <summary>
        /// Holds gameTime.TotalGameTime.TotalSeconds from the frame the purchase error was raised.
        /// It is set back to 0 when the error clears.
        /// </summary>
        double purchaseErrorCountStart = 0;

        /// <summary>
        /// The screen currently active; it starts at selectController. Update may change it at most
        /// a few times per call, and Draw reads it as is.
        /// </summary>
        public GameSelect gameSelect;
        GraphicsDevice graphics;
        ContentManager content;
        SpriteBatch spBatch;
        SpriteFont spFont;
        SpriteFont spFontArialLarge;
        SpriteFont spFontHGKyo;
        SpriteFont spFontHGKyoBold;
        SpriteFont spFontHGKyoMini;
        SpriteFont spFontLarge;
        GameSetting gameSetting;
        PlayerStatus playerStatus;
        Texture2D imageTitle;
        public PadCtrl padCtrl;
        ListBox stageNameBox;
        StageReader stageReader;
        ListBox configBox;
        Texture2D texBack;
        Texture2D leftArrow;
        Texture2D rightArrow;
        GameServiceContainer services;
        ListBox listBoxDeadError;
        ListBox listBoxTitle;
        ListBox listBoxMode;
        ListBox listBoxDifficult;
        ListBoxGrid listBoxStage;
        /// <summary>
        /// Index of the last stage started from the stage grid. It lets the grid reopen on that
        /// stage the next time the difficulty is confirmed, and it is 0 before any stage has been
        /// played.
        /// </summary>
        int selectStageNum;
        ListBoxFix listBoxFixStage;
        ListBox listBoxLanguage;
        ListBox listBoxScoreBoard;
        SettingBox settingBoxOption;
        StageFlowIO stageFlowIO;
        Vector2 centerPosition;
        GardeTor.AudioCtrl.Audio3DCtrl audioCtrl;

        /// <summary>
        /// Set by the Quit entries on the title and dead-error screens. This class never clears it,
        /// so the owner decides what happens next.
        /// </summary>
        public bool quitFlag;

        /// <summary>
        /// Settings read from storage once loading completes. They are copied field by field into
        /// gameSetting.
        /// </summary>
        PlayerGameSetting pGameSetting;

        /// <summary>
        /// While true, the title screen draws texPurchaseError on top and swallows the A, Up and
        /// Down presses.
        /// </summary>
        bool purchaseError;
        Texture2D texPurchaseError;

        SkillSelect skillSelect;

        /// <summary>
        /// bacterioStage and bacterioStageTutorial are created on entry to their states, then
        /// disposed and set to null on leaving them. bacterioStageEdit is replaced each time a
        /// stage is chosen in editSelect.
        /// </summary>
        BacterioPlusStage bacterioStage;
        BacterioPlusEdit bacterioStageEdit;
        BacterioPlusStageTutorial bacterioStageTutorial;

        /// <summary>
        /// Loads every font and texture, builds the fixed menus, opens the audio engine and fills
        /// the option box, so later states only build the objects that depend on loaded data.
        /// </summary>
        public GameSelectorFlow(GraphicsDevice g, ContentManager c, GameServiceContainer s)
        {
            graphics = g;
            content = c;
            services = s;
            padCtrl = new PadCtrl();
            gameSetting = new GameSetting();
            playerStatus = new PlayerStatus();
            gameSelect=GameSelect.selectController;
            spBatch = new SpriteBatch(graphics);
            spFont = content.Load<SpriteFont>("jpFont");
            spFontArialLarge = content.Load<SpriteFont>("ArialLarge");
            spFontLarge = content.Load<SpriteFont>("Copperplate Gothic Bold");
            spFontHGKyo = content.Load<SpriteFont>("HGKyoukasyo");
            spFontHGKyoBold = content.Load<SpriteFont>("HGKyoukasyoBold");
            spFontHGKyoMini = content.Load<SpriteFont>("HGKyoukasyoMini");
            imageTitle = content.Load<Texture2D>("bgTitle");
            leftArrow = content.Load<Texture2D>("lArrow");
            rightArrow = content.Load<Texture2D>("rArrow");
            stageReader = new StageReader("StageDataXML.xml", "0");
            // Integer halves of the back buffer. For example, a 1280x720 buffer gives (640, 360).
            centerPosition = new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, graphics.PresentationParameters.BackBufferHeight / 2);
            stageNameBox = new ListBox(graphics, content, 10, new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, graphics.PresentationParameters.BackBufferHeight / 2), leftArrow, rightArrow);
            configBox = new ListBox(graphics, content, 10, new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, graphics.PresentationParameters.BackBufferHeight / 2), leftArrow, rightArrow);
            configBox.Set("Get new stage from network");
            listBoxTitle = new ListBox(graphics, content, 10, centerPosition,spFontHGKyo);
            // The trial build adds "Get Full Game", giving 7 title entries instead of 6.
            // CheckTitleMenu tells the two lists apart by exactly these counts.
            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                listBoxTitle.InitialSet(new List<string> { "Start Game", "Tutorial", "Score Board", "Option", "Edit", "Quit" });
            }
            else
            {
                listBoxTitle.InitialSet(new List<string> { "Start Game", "Tutorial", "Score Board", "Option", "Edit", "Get Full Game", "Quit" });
            }
            listBoxMode = new ListBox(graphics, content, 10, centerPosition,spFontHGKyo);
            listBoxMode.InitialSet(new List<string> { "Mode 1", "Mode 3","Endless" });
            listBoxMode.SetName("Select Playing Mode");
            listBoxDifficult = new ListBox(graphics, content, 10, centerPosition,spFontHGKyo);
            listBoxDifficult.InitialSet(new List<string> { "Easy", "Normal", "Hard","Lunatic" });
            listBoxDifficult.SetName("Select Difficult");
            listBoxLanguage= new ListBox(graphics, content, 10, centerPosition,spFontHGKyo);
            listBoxLanguage.InitialSet(new List<string> { "Japanese", "English"});
            listBoxLanguage.SetName("Select Language");
            listBoxDeadError= new ListBox(graphics, content, 10, centerPosition,spFontHGKyo);
            listBoxDeadError.InitialSet(new List<string> { "Retry","Quit" });
            audioCtrl = new GardeTor.AudioCtrl.Audio3DCtrl("Content\\BacterioPlusSound.xgs");
            // Later code calls MusicPlay with (int)Bgm.title, so a track is chosen by its position
            // in this array.
            audioCtrl.SetMusicList(new string[] { "bgm_title", "bgm_deadEnd", "bgm_ending", "bgm_tutorial", "bgm_stage01", "bgm_stage02", "bgm_stage03", "bgm_stage04"});
            quitFlag = false;

            // Row order here is the row index used by AdaptGameSettingToOption and by the
            // selectOption save code, rows 0 to 8. Moving a row means updating both. Sensitivity
            // rows offer "1" to "9", which map to index + 1, while the volume rows offer "0" to
            // "8", which map to the index itself.
            List<SettingLine> listSetting = new List<SettingLine>();
            listSetting.Add(new SettingLine("Move", new string[] { "Simple", "Stick + Trigger" }));
            listSetting.Add(new SettingLine("Use Climb/Down Button", new string[] { "On", "Off" }));
            listSetting.Add(new SettingLine("Camera Invert X", new string[] { "On", "Off" }));
            listSetting.Add(new SettingLine("Camera Invert Y", new string[] { "On", "Off" }));
            listSetting.Add(new SettingLine("Camera Control Sensitivity", new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9" }));
            listSetting.Add(new SettingLine("Left Thumb Stick Sensitivity", new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9" }));
            listSetting.Add(new SettingLine("Trigger Sensitivity", new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9" }));
            listSetting.Add(new SettingLine("Music Volume", new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8" }));
            listSetting.Add(new SettingLine("Sound Volume", new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8" }));

            // The box sits at 10% of the width and at 90% of the height minus 450. On a
            // 720-pixel-high buffer that is y = 648 - 450 = 198.
            settingBoxOption = new SettingBox(graphics, content, spFontHGKyo, spFontHGKyoBold, new Vector2(graphics.PresentationParameters.BackBufferWidth * 0.1f, graphics.PresentationParameters.BackBufferHeight * 0.9f - 450), 500, 500, 100, 50, true, content.Load<Texture2D>("cursor"));
            settingBoxOption.InitialSet(listSetting);

            texBack = content.Load<Texture2D>("blackOnePoint");
            // Within this class only this line assigns jpMode. The Japanese strings in Draw appear
            // only if something else sets it to true.
            gameSetting.jpMode = false;
            
            texPurchaseError = content.Load<Texture2D>("pError");
        }

        /// <summary>
        /// Builds a fresh StageFlowIO every time the initialize state runs, including after Retry.
        /// gameSetting and playerStatus are handed over by ref so the loaded data lands in the
        /// shared objects.
        /// </summary>
        void InitializeStageSetting()
        {
            stageFlowIO = new StageFlowIO(ref gameSetting, ref playerStatus);
        }

        /// <summary>
        /// Trial status can change while the game is running, for example after a purchase. The
        /// list length tells which list is loaded, and the menu is rebuilt only on a mismatch: a
        /// full game still showing 7 entries gets the 6-entry list, and a trial showing 6 gets the
        /// 7-entry list.
        /// </summary>
        void CheckTitleMenu()
        {
            if (Guide.IsTrialMode==false&&listBoxTitle.GetLength() == 7)
            {
                listBoxTitle.InitialSet(new List<string> { "Start Game", "Tutorial", "Score Board", "Option", "Edit", "Quit" });
            }
            else if (Guide.IsTrialMode == true && listBoxTitle.GetLength() == 6)
            {
                listBoxTitle.InitialSet(new List<string> { "Start Game", "Tutorial", "Score Board", "Option", "Edit", "Get Full Game", "Quit" });
            }
        }

        /// <summary>
        /// Clears the purchase error when more than purchaseErrorCountMax seconds have passed since
        /// purchaseErrorCountStart, or when flag is true. The title state passes the A press as
        /// flag, so A dismisses the error at once.
        /// </summary>
        void UpdatePurchaseError(GameTime gameTime,bool flag)
        {
            if (gameTime.TotalGameTime.TotalSeconds-purchaseErrorCountStart>purchaseErrorCountMax||flag)
            {
                purchaseError = false;
                purchaseErrorCountStart = 0;
            }
        }

        /// <summary>
        /// Inverse of the save code in the selectOption state. A true boolean maps to index 0
        /// ("Simple" or "On"), sensitivities 1 to 9 map to indexes 0 to 8 (5 becomes 4), and
        /// volumes 0 to 8 are used as the index directly. Calling it before the option screen opens
        /// makes the box show the current settings.
        /// </summary>
        void AdaptGameSettingToOption()
        {
            //Move
            if (gameSetting.moveSimple == true)
            {
                settingBoxOption.SetIndex(0, 0);
            }
            else
            {
                settingBoxOption.SetIndex(0, 1);
            }
            //Climb
            if (gameSetting.useClimbDownButton == true)
            {
                settingBoxOption.SetIndex(1, 0);
            }
            else
            {
                settingBoxOption.SetIndex(1, 1);
            }
            //Camera Reverse
            if (gameSetting.reverseThumbStickRX == true)
            {
                settingBoxOption.SetIndex(2, 0);
            }
            else
            {
                settingBoxOption.SetIndex(2, 1);
            }
            if (gameSetting.reverseThumbStickRY == true)
            {
                settingBoxOption.SetIndex(3, 0);
            }
            else
            {
                settingBoxOption.SetIndex(3, 1);
            }

            settingBoxOption.SetIndex(4, gameSetting.sensitivityRThumbStick-1);
            settingBoxOption.SetIndex(5, gameSetting.sensitivityLThumbStick - 1);
            settingBoxOption.SetIndex(6, gameSetting.sensitivityTrigger - 1);
            settingBoxOption.SetIndex(7, gameSetting.bgmVolume);
            settingBoxOption.SetIndex(8, gameSetting.seVolume);
        }

        /// <summary>
        /// Reads the pad once, applies the player's camera and sensitivity settings to it, then
        /// runs only the branch for the current gameSelect.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            padCtrl.Update();
            // Modify runs after Update on every frame, so every screen sees input already adjusted
            // by the current inversion and sensitivity settings.
            padCtrl.Modify(gameSetting.reverseThumbStickRX,gameSetting.reverseThumbStickRY,gameSetting.sensitivityRThumbStick,gameSetting.sensitivityLThumbStick,gameSetting.sensitivityTrigger);

            // stageFlowIO is null until the first initialize state runs. Once it exists, a raised
            // deadFlag overrides whatever screen is active and switches to deadError.
            if(stageFlowIO!=null&&stageFlowIO.deadFlag==true)
            {
                gameSelect = GameSelect.deadError;
            }

            if (gameSelect == GameSelect.deadError)
            {
                listBoxDeadError.Update(padCtrl);
                if (padCtrl.clickA == true)
                {
                    // Retry clears the old object's deadFlag. Without this, the check above would
                    // throw the flow straight back to deadError on the next frame, before
                    // initialize could build a new StageFlowIO.
                    if (listBoxDeadError.GetSelectName()=="Retry")
                    {
                        gameSelect = GameSelect.initialize;
                        stageFlowIO.deadFlag = false;
                    }
                    else if(listBoxDeadError.GetSelectName()=="Quit")
                    {
                        quitFlag = true;
                    }
                }
            }
            else if (gameSelect == GameSelect.selectController)
            {
                // Stays on the "Push Start" screen until padCtrl.Initialize returns true.
                if (padCtrl.Initialize())
                {
                    gameSelect = GameSelect.initialize;
                }
            }
            else if (gameSelect == GameSelect.initialize)
            {
                InitializeStageSetting();
                // Cleared before loading so that only a failure raised by this load counts.
                stageFlowIO.deadFlag = false;
                stageFlowIO.LoadPlayerRecordStart();
                // A failure raised during LoadPlayerRecordStart ends the frame here, so the title
                // music does not start and the flow never waits on a load that has failed.
                if (stageFlowIO.deadFlag)
                {
                    gameSelect = GameSelect.deadError;
                    return;
                }
                gameSelect = GameSelect.initializeWaiting;
                // Title music starts while loading is still in progress, under the "Loading..."
                // screen.
                audioCtrl.MusicPlay((int)Bgm.title);
            }
            else if (gameSelect == GameSelect.initializeWaiting)
            {
                // Polled on every frame until stageFlowIO reports the load complete. Nothing else
                // on this screen reacts to input.
                if (stageFlowIO.completeLoad)
                {
                    pGameSetting = stageFlowIO.GetPlayerGameSetting();
                    // The stored moveDPad value is what drives moveSimple.
                    gameSetting.moveSimple = pGameSetting.moveDPad;
                    gameSetting.useClimbDownButton = pGameSetting.useClimbDownButton;
                    gameSetting.reverseThumbStickRX = pGameSetting.reverseThumbStickRX;
                    gameSetting.reverseThumbStickRY = pGameSetting.reverseThumbStickRY;
                    gameSetting.sensitivityRThumbStick = pGameSetting.sensitivityRThumbStick;
                    gameSetting.sensitivityLThumbStick = pGameSetting.sensitivityLThumbStick;
                    gameSetting.sensitivityTrigger = pGameSetting.sensitivityTrigger;
                    gameSetting.bgmVolume = pGameSetting.bgmVolume;
                    gameSetting.seVolume = pGameSetting.seVolume;
                    // Volume steps 0 to 8 are scaled by 0.125 into the range 0.0 to 1.0, so step 4
                    // gives 0.5. The sound-effect volume is passed first and the music volume
                    // second.
                    audioCtrl.ChangeVolume((float)gameSetting.seVolume * 0.125f, (float)gameSetting.bgmVolume * 0.125f);
                    // Syncs the option box with the loaded values before the title appears.
                    AdaptGameSettingToOption();
                   gameSelect = GameSelect.title;
                }
            }
            else if (gameSelect == GameSelect.title)
            {

                // Clearing A, Up and Down after handing A to UpdatePurchaseError means the press
                // that dismisses the error neither moves the cursor nor picks a menu entry.
                if (purchaseError==true)
                {
                    UpdatePurchaseError(gameTime,padCtrl.clickA);
                    padCtrl.clickA = false;
                    padCtrl.clickU = false;
                    padCtrl.clickD = false;
                }
                listBoxTitle.Update(padCtrl);
                audioCtrl.Update();
                // Runs after the list box update, so a change in trial status rebuilds the menu
                // before the selected name is read below.
                CheckTitleMenu();
                if (padCtrl.clickA == true)
                {
                    if (listBoxTitle.GetSelectName() == "Start Game")
                    {
                        audioCtrl.SoundPlay("se_menuOK");
                        gameSelect = GameSelect.selectMode;
                    }
                    else if (listBoxTitle.GetSelectName() == "Tutorial")
                    {
                        audioCtrl.SoundPlay("se_menuOK");
                        // The tutorial uses fixed fall and catastrophe parameters and the Easy
                        // difficulty, whatever the player chose earlier. It also turns
                        // regularCollapseFlag off, which the normal stage path turns back on.
                        gameSetting.sameFallCount = 1;
                        gameSetting.fallFramePer = 120;
                        gameSetting.fallSpeed = 0.01f;
                        gameSetting.catastropheFillRate = 0.1f;
                        gameSetting.catastropheFramePer = 60000;
                        gameSetting.stageName = "tutorial";
                        gameSetting.difficultSelect = DifficultSelect.Easy;
                        // Requires stageFlowIO to have finished loading, because the ID comes from
                        // it.
                        playerStatus.Initialize(stageFlowIO.GetID(), gameSetting);
                        bacterioStageTutorial = new BacterioPlusStageTutorial(graphics, services, ref gameSetting, playerStatus, audioCtrl, false);
                        if (gameSetting.jpMode == true)
                        {
                            bacterioStageTutorial.jpMode = true;
                        }
                        else
                        {
                            bacterioStageTutorial.jpMode = false;
                        }
                        gameSetting.regularCollapseFlag = false;
                        gameSelect = GameSelect.tutorial;
                    }
                    else if(listBoxTitle.GetSelectName() == "Edit")
                    {
                        // Stage names for the editor are reread from the user stage file on every
                        // visit.
                        stageNameBox.InitialSet(stageReader.ReadStageName("Content/UserStageDataXML.xml"));
                        gameSelect = GameSelect.editSelect;
                    }
                    else if (listBoxTitle.GetSelectName() == "Score Board")
                    {
                        audioCtrl.SoundPlay("se_menuOK");
                        // Rebuilt on every visit, so the list reflects scores saved since the last
                        // time. The header text lays out the columns of each score row.
                        listBoxScoreBoard = new ListBox(graphics, content, 15, new Vector2(graphics.PresentationParameters.BackBufferWidth / 10, graphics.PresentationParameters.BackBufferHeight / 10), leftArrow, rightArrow, spFontHGKyoMini, new Color(0.8f, 0.9f, 0.9f), new Color(0.8f, 0.9f, 0.9f));
                        listBoxScoreBoard.SetName("Rank   ID       Score   LifeTime   Date                 Detail");
                        listBoxScoreBoard.InitialSet(stageFlowIO.GetScore());
                        listBoxScoreBoard.SetArrowPosition(new Vector2((graphics.PresentationParameters.BackBufferWidth / 2), graphics.PresentationParameters.BackBufferHeight / 20 * 16));
                        gameSelect = GameSelect.scoreBoard;
                    }
                    else if (listBoxTitle.GetSelectName() == "Option")
                    {
                        AdaptGameSettingToOption();
                        audioCtrl.SoundPlay("se_menuOK");
                        gameSelect = GameSelect.selectOption;
                    }
                    else if(listBoxTitle.GetSelectName() == "Get Full Game")
                    {
                        gameSelect = GameSelect.purchase;
                    }
                    else if(listBoxTitle.GetSelectName() == "Quit")
                    {
                        quitFlag = true;
                    }
                }
            }
            else if (gameSelect == GameSelect.selectMode)
            {
                // Mode entries map to GameMode by name. B returns to the title without changing
                // gameMode.
                listBoxMode.Update(padCtrl);
                if (padCtrl.clickA == true)
                {
                    if (listBoxMode.GetSelectName() == "Mode 1")
                    {
                        gameSetting.gameMode = GameMode.mode1;
                    }
                    else if (listBoxMode.GetSelectName() == "Mode 3")
                    {
                        gameSetting.gameMode = GameMode.mode3;
                    }
                    else if (listBoxMode.GetSelectName() == "Endless")
                    {
                        gameSetting.gameMode = GameMode.endless;
                    }
                    gameSelect = GameSelect.selectDifficult;
                }
                else if (padCtrl.clickB == true)
                {
                    gameSelect = GameSelect.title;
                }
            }
            else if (gameSelect == GameSelect.selectDifficult)
            {
                listBoxDifficult.Update(padCtrl);
                audioCtrl.Update();
                if (padCtrl.clickA == true)
                {
                    audioCtrl.SoundPlay("se_menuOK");
                    // The selected index is cast straight to DifficultSelect, so index n becomes
                    // the enum value n. The order Easy, Normal, Hard, Lunatic is therefore tied to
                    // the enum.
                    gameSetting.difficultSelect = (DifficultSelect)listBoxDifficult.GetSelectIndex();
                    listBoxStage = new ListBoxGrid(graphics, content, spFontHGKyo, "Select Stage", 5, 150, 50, new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, graphics.PresentationParameters.BackBufferHeight / 2));
                    // The grid is built on each confirm because the stage names returned depend on
                    // the difficulty, gameSetting and playerStatus.
                    listBoxStage.InitialSet(stageFlowIO.GetStagesName(listBoxDifficult.GetSelectIndex(), gameSetting, playerStatus));
                    // Reopens the grid on the stage played last time.
                    listBoxStage.SetSelectIndex(selectStageNum);
                    // playerStatus is reset here, before any stage is picked. Backing out with B
                    // and confirming a difficulty again resets it once more.
                    playerStatus.Initialize(stageFlowIO.GetID(), gameSetting);
                    // Regular collapse is on for normal play. The tutorial path turns it off.
                    gameSetting.regularCollapseFlag = true;
                    gameSelect = GameSelect.selectStage;
                }
                else if (padCtrl.clickB == true)
                {
                    gameSelect = GameSelect.title;
                    audioCtrl.SoundPlay("se_menuBack");
                }
            }
            else if (gameSelect == GameSelect.selectStage)
            {
                listBoxStage.Update(padCtrl);
                audioCtrl.Update();
                if (padCtrl.clickA == true)
                {
                    // Entries named "????" cannot be started; they only play the "no" sound.
                    if (listBoxStage.GetSelectName() != "????")
                    {
                        audioCtrl.SoundPlay("se_menuOK");
                        // Both selectStageNum and playerStatus.stageNow take the chosen index. The
                        // first one is remembered for the grid and the second one is read again
                        // when the next stage is looked up.
                        selectStageNum = listBoxStage.GetSelectIndex();
                        playerStatus.levelNow = 0;
                        playerStatus.stageNow=listBoxStage.GetSelectIndex();
                        // The first skill slot is reset to moveHead, with zero charge and count
                        // maxima, for every new run.
                        playerStatus.skill[0] = SkillSelect.moveHead;
                        playerStatus.skillChargeMax[0] = 0;
                        playerStatus.skillCountMax[0] = 0;
                        gameSetting.stageName = listBoxStage.GetSelectName();
                        bacterioStage = new BacterioPlusStage(graphics, services, ref gameSetting, playerStatus, audioCtrl, true);
                        // Set only when a stage is started from the menu. Stages built after a
                        // clear, below, are not given this flag.
                        bacterioStage.startNewStageFlag = true;
                        gameSelect = GameSelect.play;
                    }
                    else
                    {
                        audioCtrl.SoundPlay("se_menuNo");
                    }
                }
                else if (padCtrl.clickB == true)
                {
                    gameSelect = GameSelect.selectDifficult;
                    audioCtrl.SoundPlay("se_menuBack");
                }
            }
            else if (gameSelect == GameSelect.selectOption)
            {
                audioCtrl.Update();
                settingBoxOption.Update(padCtrl);
                // A on this screen only plays a sound. Only B commits the box values and leaves.
                if (padCtrl.clickA == true)
                {
                    audioCtrl.SoundPlay("se_menuOK");
                }
                // Reads each row back in the same order AdaptGameSettingToOption writes them,
                // applies the inverse mapping, saves the settings and applies the new volumes
                // before returning to the title.
                if (padCtrl.clickB == true)
                {
                    int index;
                    //Move
                    index = settingBoxOption.GetSelectIndex(0);
                    if (index == 0)
                    {
                        gameSetting.moveSimple = true;
                    }
                    else
                    {
                        gameSetting.moveSimple = false;
                    }
                    //Climb
                    index = settingBoxOption.GetSelectIndex(1);
                    if (index == 0)
                    {
                        gameSetting.useClimbDownButton = true;
                    }
                    else
                    {
                        gameSetting.useClimbDownButton = false;
                    }
                    //Camera Reverse
                    index = settingBoxOption.GetSelectIndex(2);
                    if (index == 0)
                    {
                        gameSetting.reverseThumbStickRX = true;
                    }
                    else
                    {
                        gameSetting.reverseThumbStickRX = false;
                    }
                    index = settingBoxOption.GetSelectIndex(3);
                    if (index == 0)
                    {
                        gameSetting.reverseThumbStickRY = true;
                    }
                    else
                    {
                        gameSetting.reverseThumbStickRY = false;
                    }
                    //Sensitivity
                    index = settingBoxOption.GetSelectIndex(4);
                    gameSetting.sensitivityRThumbStick = index + 1;
                    index = settingBoxOption.GetSelectIndex(5);
                    gameSetting.sensitivityLThumbStick = index + 1;
                    index = settingBoxOption.GetSelectIndex(6);
                    gameSetting.sensitivityTrigger = index + 1;
                    //Sound
                    index = settingBoxOption.GetSelectIndex(7);
                    gameSetting.bgmVolume = index;
                    index = settingBoxOption.GetSelectIndex(8);
                    gameSetting.seVolume = index;
                    stageFlowIO.SavePlayerGameSettingStart(new PlayerGameSetting(gameSetting.moveSimple, gameSetting.useClimbDownButton, gameSetting.reverseThumbStickRX,
                                                                gameSetting.reverseThumbStickRY, gameSetting.sensitivityRThumbStick, gameSetting.sensitivityLThumbStick,
                                                                gameSetting.sensitivityTrigger, gameSetting.bgmVolume, gameSetting.seVolume));
                    audioCtrl.ChangeVolume((float)gameSetting.seVolume * 0.125f, (float)gameSetting.bgmVolume * 0.125f);
                    audioCtrl.SoundPlay("se_menuBack");
                    gameSelect = GameSelect.title;
                }
            }
            else if (gameSelect == GameSelect.play)
            {
                // While the game window is inactive nothing in the play state runs, so the stage
                // neither updates nor ends.
                if (game.IsActive)
                {
                    // Game over records the result, saves both the record and the settings,
                    // restarts the title music and disposes the stage before the next frame draws
                    // the title.
                    if (bacterioStage.stageState == StageState.end)
                    {
                        stageFlowIO.UpdatePlayerRecordForGameOver(playerStatus, gameSetting);
                        stageFlowIO.SavePlayerRecordStart();
                        stageFlowIO.SavePlayerGameSettingStart(new PlayerGameSetting(gameSetting.moveSimple, gameSetting.useClimbDownButton, gameSetting.reverseThumbStickRX, 
                                                                    gameSetting.reverseThumbStickRY, gameSetting.sensitivityRThumbStick, gameSetting.sensitivityLThumbStick, 
                                                                    gameSetting.sensitivityTrigger, gameSetting.bgmVolume, gameSetting.seVolume));
                        gameSelect = GameSelect.title;
                        audioCtrl.MusicPlay((int)Bgm.title);
                        if (bacterioStage != null)
                        {
                            bacterioStage.Dispose();
                            bacterioStage = null;
                        }
                    }
                    else if(bacterioStage.stageState==StageState.ending)
                    {
                        stageFlowIO.UpdatePlayerRecordForEnding(playerStatus);
                        stageFlowIO.SavePlayerRecordStart();
                        stageFlowIO.SavePlayerGameSettingStart(new PlayerGameSetting(gameSetting.moveSimple, gameSetting.useClimbDownButton, gameSetting.reverseThumbStickRX,
                                                                gameSetting.reverseThumbStickRY, gameSetting.sensitivityRThumbStick, gameSetting.sensitivityLThumbStick,
                                                                gameSetting.sensitivityTrigger, gameSetting.bgmVolume, gameSetting.seVolume));

                        gameSelect = GameSelect.title;
                        audioCtrl.MusicPlay((int)Bgm.title);
                        if (bacterioStage != null)
                        {
                            bacterioStage.Dispose();
                            bacterioStage = null;
                        }
                    }
                    else if (bacterioStage.stageState == StageState.stageClearAndNext)
                    {
                        stageFlowIO.UpdateClearRecord(playerStatus);
                        gameSetting.stageName = gameSetting.stageStructure[(int)gameSetting.difficultSelect].stageStructureList[playerStatus.stageNow].stageName;
                        if (bacterioStage != null)
                        {
                            bacterioStage.Dispose();
                            bacterioStage = null;
                        }
                        bacterioStage = new BacterioPlusStage(graphics, services, ref gameSetting, playerStatus, audioCtrl, true);
                    }
                    else if (bacterioStage.quitFlag)
                    {
                        stageFlowIO.UpdatePlayerRecordForSuicide(playerStatus);
                        stageFlowIO.SavePlayerRecordStart();
                        stageFlowIO.SavePlayerGameSettingStart(new PlayerGameSetting(gameSetting.moveSimple, gameSetting.useClimbDownButton, gameSetting.reverseThumbStickRX,
                                                                    gameSetting.reverseThumbStickRY, gameSetting.sensitivityRThumbStick, gameSetting.sensitivityLThumbStick,
                                                                    gameSetting.sensitivityTrigger, gameSetting.bgmVolume, gameSetting.seVolume));
                        audioCtrl.MusicPlay((int)Bgm.title);
                        gameSelect = GameSelect.title;
                        if (bacterioStage != null)
                        {
                            bacterioStage.Dispose();
                            bacterioStage = null;
                        }
                    }
                    else
                    {
                        // The stage is updated only on frames where none of the end conditions
                        // above matched, so a frame that leaves the stage does not also advance
                        // it.
                        bacterioStage.Update(padCtrl, ref gameSetting, ref playerStatus);
                    }
                }
            }
            else if (gameSelect == GameSelect.tutorial)
            {
                // The tutorial is updated before its quit flag is checked. Leaving it saves no
                // record or settings.
                bacterioStageTutorial.Update(padCtrl, ref gameSetting, ref playerStatus);
                if (bacterioStageTutorial.quitFlag)
                {
                    audioCtrl.MusicPlay((int)Bgm.title);
                    gameSelect = GameSelect.title;
                    if (bacterioStageTutorial != null)
                    {
                        bacterioStageTutorial.Dispose();
                        bacterioStageTutorial = null;
                    }
                }
            }
            else if (gameSelect == GameSelect.editSelect)
            {
                stageNameBox.Update(padCtrl);
                if (padCtrl.clickA == true)
                {
                    gameSelect = GameSelect.edit;
                    // Each confirm builds a new editor for the chosen stage name, using the
                    // current gameSetting and playerStatus.
                    bacterioStageEdit = new BacterioPlusEdit(graphics, content, gameSetting, playerStatus,stageNameBox.GetSelectName());
                }
                else if (padCtrl.clickB == true)
                {
                    gameSelect = GameSelect.title;
                }
            }
            else if (gameSelect == GameSelect.edit)
            {
                bacterioStageEdit.Update(padCtrl);
                // Leaving the editor only changes the screen. This class does not dispose or save
                // anything here.
                if (bacterioStageEdit.quitFlag)
                {
                    gameSelect = GameSelect.title;
                }
            }
            else if (gameSelect == GameSelect.purchase)
            {
                // The purchase state lasts one frame and always returns to the title. If the game
                // is not in trial mode, nothing happens.
                if (Guide.IsTrialMode)
                {
                    // The signed-in gamer is looked up by the pad chosen at start and can be null
                    // when nobody is signed in on that pad.
                    SignedInGamer tmpgamer = Gamer.SignedInGamers[padCtrl.playerIndex];

                    if (tmpgamer != null && tmpgamer.IsSignedInToLive)
                    {
                        // The marketplace opens only for a signed-in gamer whose IsSignedInToLive
                        // is true. In every other trial case the timed purchase error is raised
                        // instead.
                        Guide.ShowMarketplace(padCtrl.playerIndex);
                    }
                    else
                    {
                        purchaseError = true;
                        purchaseErrorCountStart = gameTime.TotalGameTime.TotalSeconds;
                    }
                    gameSelect = GameSelect.title;
                }
                else
                {
                    gameSelect = GameSelect.title;
                }
            }
            else if (gameSelect == GameSelect.scoreBoard)
            {
                audioCtrl.Update();

                // Up and Down are cleared before the list box sees them, so they cannot move its
                // selection.
                padCtrl.clickU = false;
                padCtrl.clickD = false;
                listBoxScoreBoard.Update(padCtrl);

                if (padCtrl.clickB == true)
                {
                    gameSelect = GameSelect.title;
                    audioCtrl.SoundPlay("se_menuBack");
                }
            }
        }

        /// <summary>
        /// Mirrors the states in Update. initialize and purchase have no branch here, so nothing is
        /// drawn by this class on frames that end in those states.
        /// </summary>
        public void Draw()
        {
            if (gameSelect == GameSelect.deadError)
            {
                listBoxDeadError.Draw();
                spBatch.Begin();
                string deadMes = String.Empty;
                // The message is picked by jpMode: the Japanese string when it is true, the
                // English one otherwise.
                if (gameSetting.jpMode == true)
                {
                    deadMes = "ガイドを閉じて、保存デバイスを正しく接続してください。";
                }
                else
                {
                    deadMes = "Close Guide or connect selected storage device.";
                }
                // The origin is half of the measured string size, so the text is centered on
                // (width / 2, height * 2 / 3). On a 720-pixel-high buffer that is y = 480.
                spBatch.DrawString(spFont, deadMes, new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, graphics.PresentationParameters.BackBufferHeight*2/3),
                    Color.White, 0f, new Vector2(spFont.MeasureString(deadMes).X / 2, spFont.MeasureString(deadMes).Y / 2), 1f, SpriteEffects.None, 0f);
                spBatch.End();
            }
            else if (gameSelect == GameSelect.selectController)
            {
                spBatch.Begin();
                string tmpstr = "Push Start";
                spBatch.DrawString(spFont, tmpstr,                    new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, graphics.PresentationParameters.BackBufferHeight*2/3),
                    Color.White, 0f, new Vector2(spFont.MeasureString(tmpstr).X / 2, spFont.MeasureString(tmpstr).Y / 2), 1f, SpriteEffects.None, 0f);
                // In trial mode a second line, placed at one third of the height, warns that
                // records are not saved.
                if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                {
                    if (gameSetting.jpMode == true)
                    {
                        tmpstr = "トライアルモードでは設定は保存されますが、クリア記録は保存されません。";
                    }
                    else
                    {
                        tmpstr = "This is Trial Mode, so the game setting is saved but your record is not saved.";
                    }
                    spBatch.DrawString(spFont, tmpstr, new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, graphics.PresentationParameters.BackBufferHeight  / 3),
                        Color.White, 0f, new Vector2(spFont.MeasureString(tmpstr).X / 2, spFont.MeasureString(tmpstr).Y / 2), 1f, SpriteEffects.None, 0f);
                }
                spBatch.End();
            }
            else if (gameSelect == GameSelect.initializeWaiting)
            {
                spBatch.Begin();
                string tmpstr = "Loading...";
                spBatch.DrawString(spFont, tmpstr, new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, graphics.PresentationParameters.BackBufferHeight * 2 / 3),
                    Color.White, 0f, new Vector2(spFont.MeasureString(tmpstr).X / 2, spFont.MeasureString(tmpstr).Y / 2), 1f, SpriteEffects.None, 0f);
                spBatch.End();
            }
            else if (gameSelect == GameSelect.title)
            {
                DrawTitle();
                listBoxTitle.Draw();
                // The error image is drawn after the menu, centered on the screen, so it covers
                // the menu until it clears.
                if (purchaseError)
                {
                    spBatch.Begin();
                    spBatch.Draw(texPurchaseError, new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, graphics.PresentationParameters.BackBufferHeight / 2), null, Color.White, 0, new Vector2(texPurchaseError.Width / 2, texPurchaseError.Height / 2), 1, SpriteEffects.None, 1);
                    spBatch.End();
                }
            }
            else if (gameSelect == GameSelect.selectMode)
            {
                DrawTitle();
                listBoxMode.Draw();
            }
            else if (gameSelect == GameSelect.selectDifficult)
            {
                DrawTitle();
                listBoxDifficult.Draw();
            }
            else if (gameSelect == GameSelect.selectStage)
            {
                DrawTitle();
                listBoxStage.Draw();
            }
            else if (gameSelect == GameSelect.selectOption)
            {
                DrawTitle();
                // The title image is drawn first and then darkened by the half-transparent layer,
                // so the option box stands out.
                DrawBlackBack();
                settingBoxOption.Draw();
            }
            else if (gameSelect == GameSelect.play)
            {
                bacterioStage.Draw();
            }
            else if (gameSelect == GameSelect.tutorial)
            {
                bacterioStageTutorial.Draw();
            }
            else if (gameSelect == GameSelect.edit)
            {
                bacterioStageEdit.Draw();
            }
            else if (gameSelect == GameSelect.editSelect)
            {
                DrawTitle();
                stageNameBox.Draw();
            }
            else if (gameSelect == GameSelect.scoreBoard)
            {
                // The score board is drawn without the title image behind it.
                listBoxScoreBoard.Draw(false);
            }
        }

        /// <summary>
        /// Draws texBack tinted black at half alpha and scaled by the back-buffer size, so a
        /// one-pixel texture covers the whole screen.
        /// </summary>
        void DrawBlackBack()
        {
            spBatch.Begin();
            spBatch.Draw(texBack, Vector2.Zero, null, new Color(0F, 0F, 0F, 0.5F), 0, Vector2.Zero, new Vector2(graphics.PresentationParameters.BackBufferWidth, graphics.PresentationParameters.BackBufferHeight), SpriteEffects.None, 1);
            spBatch.End();
        }

        /**titleのimageを表示*/
        void DrawTitle()
        {
            // Centers the title image horizontally at one third of the back-buffer height by
            // placing its origin at the image's own center.
            spBatch.Begin();
            spBatch.Draw(imageTitle, new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, graphics.PresentationParameters.BackBufferHeight/3),null,
                Color.White, 0f, new Vector2(imageTitle.Width / 2, imageTitle.Height / 2), 1f, SpriteEffects.None, 0f);
            spBatch.End();
        }
    }
}
