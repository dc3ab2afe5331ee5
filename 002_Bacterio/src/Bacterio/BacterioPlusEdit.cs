/*
 * Holds the per-player skill timers and score rules, and runs an interactive 3D stage editor over
 * stage data loaded by ID from the user stage XML file. Each editor Update first stores the latest
 * pad state, then acts according to the current editSelect mode. In edit mode it moves a grid
 * selector, places or removes blocks in stageData and makes the camera chase the selector. The
 * save, quit and numeric-setting modes are small dialogs that hand control back to edit mode. Draw
 * uses the same mode to choose between the scene with an info overlay and a centred yes/no prompt.
 * stageData is changed in place as the user edits, and it is written out only when the save dialog
 * is confirmed with yes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GardeTor;

namespace Bacterio
{
    /// <summary>
    /// A bare grid cell that pairs a position with a flag and has no behaviour of its own; the
    /// constructor leaves safe at false.
    /// </summary>
    public class StageBox
    {
        public Vector3 position;
        public bool safe;
        public StageBox(Vector3 pos)
        {
            position = pos;
        }
    }

    /// <summary>
    /// Tracks skill slots and score for one player; the skill arrays are parallel, so index i in
    /// each of them describes the same slot.
    /// </summary>
    public class PlayerStatus
    {
        //スキル
        public SkillSelect[] skill;
        /// <summary>
        /// Update calls left during which the slot counts as in use; UseSkill sets it to
        /// skillCountMax and Update lowers it by one per call.
        /// </summary>
        public int[] skillCount;
        public int[] skillCountMax;
        /// <summary>
        /// Update calls left before the slot can be used again; UseSkill sets it to skillChargeMax
        /// and Update lowers it by one per call.
        /// </summary>
        public int[] skillCharge;
        public int[] skillChargeMax;
        public bool[] skillEnable;
        public bool[] skillUsing;
        public bool[] skillAuto;
        /// <summary>
        /// Gives the length of every skill array, and those arrays are sized once in the
        /// constructor, so changing this value later does not resize them.
        /// </summary>
        public int skillNum = 2;
        //プレイヤースコア
        public int survivalTime;
        public int totalSurvivalTime;
        public int maxTailLength;
        public int score;
        public int totalScore;

        public int stageNow;
        public int levelNow;

        public int bacLength;

        public string ID;
        public int difficult;

        /// <summary>
        /// Only allocates the arrays, so every entry starts at zero, false or the enum default
        /// until Initialize runs.
        /// </summary>
        public PlayerStatus()
        {
            skill = new SkillSelect[skillNum];
            skillCount = new int[skillNum];
            skillCountMax = new int[skillNum];
            skillCharge = new int[skillNum];
            skillChargeMax = new int[skillNum];
            skillEnable = new bool[skillNum];
            skillUsing = new bool[skillNum];
            skillAuto = new bool[skillNum];
        }
        /// <summary>
        /// Resets the skill timers and the scores for a new run; skillCountMax, skillChargeMax,
        /// skillUsing and skillAuto are left as they are.
        /// </summary>
        public void Initialize(int IDNumber, GameSetting gs)
        {
            for (int i = 0; i < skillNum; i++)
            {
                skill[i] = SkillSelect.none;
                skillCount[i] = 0;
                skillCharge[i] = 0;
                skillEnable[i] = true;
            }
            survivalTime = 0;
            totalSurvivalTime = 0;
            score = 0;
            totalScore = 0;
            stageNow = 0;
            levelNow = 0;
            bacLength = 2;
            difficult = (int)gs.difficultSelect;

            // The number is zero-padded to five digits and then prefixed with the difficulty
            // letter; for example, 42 on Normal gives "N00042". A difficulty that matches none of
            // the four cases leaves the ID unprefixed.
            ID = String.Format("{0:D5}", IDNumber);
            if (difficult == (int)DifficultSelect.Easy) ID = "E" + ID;
            else if (difficult == (int)DifficultSelect.Normal) ID = "N" + ID;
            else if (difficult == (int)DifficultSelect.Hard) ID = "H" + ID;
            else if (difficult == (int)DifficultSelect.Lunatic) ID = "L" + ID;
        }
        /// <summary>
        /// Called once per frame with a running frame counter; points are added only on frames
        /// whose count is a multiple of 60, while the tail-damage penalty applies on any frame with
        /// nonzero damage.
        /// </summary>
        public void CalculateScore(int bLength, int frameCount, int tailDamage, bool skillUse)
        {
            // Example: bLength 3, stageNow 0, levelNow 1, difficult 1 gives (3*1+1)*2 = 8 points
            // on that frame.
            if (frameCount%60==0) totalScore += (bLength * (stageNow + 1) + levelNow) * (difficult + 1);
            // The penalty is five times heavier than the gain; with the same values and tailDamage
            // 2 it is (2*1+1)*5*2 = 30 points, and totalScore can drop below zero.
            if (tailDamage != 0) totalScore -= (tailDamage * (stageNow + 1) + levelNow) * 5 * (difficult + 1);
        }
        public void CalculateScoreForLevelClear(int bLength)
        {
            // Example: bLength 4, difficult 0, stage 0, level 0 gives (100+40)*1*2 = 280.
            totalScore += (100 + 10 * bLength) * (difficult + 1) * (stageNow + levelNow + 2);
        }
        public void CalculateScoreForStageClear(int bLength)
        {
            // Unlike the level bonus, this ignores levelNow; with bLength 4, difficult 0 and stage
            // 0 it gives (300+120)*1*4 = 1680.
            totalScore += (300 + 30 * bLength) * (difficult + 1) * (stageNow + 4);
        }
        /// <summary>
        /// Must be called once per frame; each slot's in-use and usable flags are worked out from
        /// whether its counters were still above zero at the start of this call.
        /// </summary>
        public void Update()
        {
            //スキル更新
            for (int i = 0; i < skillNum; i++)
            {
                //カウント中なら発動中
                if (skillCount[i] > 0)
                {
                    // Example: with skillCountMax 3, the next three calls show the slot as in use
                    // (3 to 2, 2 to 1, 1 to 0), and the fourth call clears skillUsing.
                    skillCount[i]--;
                    skillUsing[i] = true;
                }
                else skillUsing[i] = false;

                //チャージ中なら使用不能
                if (skillCharge[i] > 0)
                {
                    // While charge is above zero the slot stays disabled, and it becomes usable
                    // again on the first call that finds the charge at zero.
                    skillCharge[i]--;
                    skillEnable[i] = false;
                }
                else skillEnable[i] = true;
            }
        }
        /// <summary>
        /// Returns whether the skill fired; i must be a valid slot index, otherwise the array
        /// access throws.
        /// </summary>
        public bool UseSkill(int i)
        {
            // skillEnable is cleared only by the next Update, so until then this check still
            // passes after a successful use.
            if (skillEnable[i])
            {
                skillUsing[i] = true;
                skillCount[i] = skillCountMax[i];
                skillCharge[i] = skillChargeMax[i];
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Stage editor screen; the owner calls Update and Draw every frame and watches quitFlag to
    /// know when to leave.
    /// </summary>
    public class BacterioPlusEdit
    {
        /// <summary>
        /// Grid cursor that moves one whole unit per press, starting at the origin; new blocks are
        /// placed here and Remove looks for blocks here.
        /// </summary>
        private Vector3 selectorPosition = Vector3.Zero;
        /// <summary>
        /// Yes/no choice shared by the save and quit dialogs; it starts at no and keeps its last
        /// value from one dialog to the next.
        /// </summary>
        private SelectBool selectBool = SelectBool.no;

        private GraphicsDevice graphics;
        private ContentManager content;
        private SpriteBatch spBatch;
        private SpriteFont spFont;
        private SpriteFont spFontLarge;

        private Camera camera;

        private float cameraTargetHeight;

        private Vector3 centerPosition;

        private Random rnd;

        private Model modelStageBox;
        private Model modelStageBoxFall;
        private Model modelStageBoxFeed;
        private Model modelStageBoxGoal;
        private Model modelStageBoxGoalFinal;
        private Model modelStageBoxShadow;
        private Model modelStageBoxStart;
        private Model modelSelector;
        private Model modelGrid;

        private StageReader stageReader;
        private StageData stageData;

        private int stageFrameCount;

        private GameSetting gameSetting;
        private PlayerStatus playerStatus;

        public StageState stageState;
        private Blocks selectBlock;

        public bool quitFlag;

        /// <summary>
        /// True while a start block exists in specialBlocks; Born relies on it to allow at most one
        /// start, and Remove clears it.
        /// </summary>
        private bool setStartPositionFlag;

        private EditSelect editSelect;
        private NumericSetting numericSetting;

        private PadCtrl padCtrl;

        private DrawInformation drawInfo;

        private string editID;

        /// <summary>
        /// Loads every model and font up front, reads the stage stored under ID, and copies that
        /// stage's four settings into the shared GameSetting.
        /// </summary>
        public BacterioPlusEdit(GraphicsDevice g, ContentManager c, GameSetting gs, PlayerStatus ps, string ID)
        {
            graphics = g;
            content = c;
            gameSetting = gs;
            playerStatus = ps;
            editID = ID;
            modelStageBox = content.Load<Model>("BacStageBox");
            modelStageBoxFall = content.Load<Model>("bacFall");
            modelStageBoxFeed = content.Load<Model>("bacFeed");
            modelStageBoxGoal = content.Load<Model>("bacGoal");
            modelStageBoxGoalFinal = content.Load<Model>("bacGoalFinal");
            modelStageBoxShadow = content.Load<Model>("BacStageBoxShadow");
            modelStageBoxStart = content.Load<Model>("bacStart");
            modelSelector = content.Load<Model>("bacterioSelector");
            modelGrid = content.Load<Model>("bacterioGrid");
            spBatch = new SpriteBatch(graphics);
            spFont = content.Load<SpriteFont>("Arial");
            spFontLarge = content.Load<SpriteFont>("ArialLarge");
            camera = new Camera(graphics, viewPosition.Back, 15);
            // Both the reader and the read call use the same file path and ID, so the editor
            // always opens the stage it later saves under editID.
            stageReader = new StageReader("Content/UserStageDataXML.xml", editID);
            stageData = stageReader.ReadStage("Content/UserStageDataXML.xml", editID);
            // A start block loaded from file counts as already placed, so the user cannot add a
            // second one.
            setStartPositionFlag = stageData.specialBlocks.Exists(b => b.classify == Blocks.start);
            // This copy happens only here; later numeric edits change stageData.gameSetting but
            // not gameSetting.
            gameSetting.initialBoxes = stageData.gameSetting.initialBoxes;
            gameSetting.maxFallHeight = stageData.gameSetting.maxFallHeight;
            gameSetting.startFallHeight = stageData.gameSetting.startFallHeight;
            gameSetting.stageName = stageData.gameSetting.stageName;
            //ステージ位置XY平均割り出し用
            centerPosition = new Vector3(0.0f, 0.0f, 0.0f);
            // Sums the positions of all stage blocks and then divides by their count to get their
            // mean, for example blocks at (0,0,0) and (2,0,4) give (1,0,2).
            for (int i = 0; i < stageData.stageBlocks.Count; i++)
            {
                centerPosition += stageData.stageBlocks[i].position;
            }
            centerPosition /= stageData.stageBlocks.Count;

            rnd = new Random(Environment.TickCount);

            padCtrl = new PadCtrl();

            drawInfo = new DrawInformation(graphics, content);

            quitFlag = false;
        }

        /// <summary>
        /// Mode dispatcher; the pad state passed in replaces the stored one, so every handler below
        /// reads input from this frame.
        /// </summary>
        public void Update(PadCtrl pad)
        {
            padCtrl = pad;
            // In edit mode the mode-switch buttons are checked first, but the rest of the edit
            // frame still runs, so the selector can move on the same frame a dialog opens.
            if (editSelect == EditSelect.edit)
            {
                if (padCtrl.clickY) editSelect = EditSelect.save;
                if (padCtrl.clickBK) editSelect = EditSelect.quit;
                if (padCtrl.clickST) editSelect = EditSelect.setNumeric;
                // Skill timers tick only in edit mode; they are paused while a dialog is open.
                playerStatus.Update();
                UpdateSelector();
                GetStageHeightAverage();
                camera.UpdateChase(padCtrl, selectorPosition, 0.01f, 10.0f, 5.0f);
            }
            else if (editSelect == EditSelect.save)
            {
                CheckSave();
            }
            else if (editSelect == EditSelect.quit)
            {
                CheckQuit();
            }
            else if (editSelect == EditSelect.setNumeric)
            {
                SetNumeric();
            }
        }

        /// <summary>
        /// Steps through three settings with A; after the third it returns to edit mode and resets
        /// the cursor, so the next visit starts at initialBoxNum again.
        /// </summary>
        private void SetNumeric()
        {
            if (padCtrl.clickA)
            {
                if (numericSetting == NumericSetting.initialBoxNum) { numericSetting = NumericSetting.maxFallHeight; }
                else if (numericSetting == NumericSetting.maxFallHeight) { numericSetting = NumericSetting.startFallHeight;}
                else
                {
                    editSelect = EditSelect.edit;
                    numericSetting = NumericSetting.initialBoxNum;
                }
            }
            // Up is checked before down, so pressing both on one frame only raises the value;
            // there is no clamping here, so values can go below zero.
            if (padCtrl.clickU)
            {
                if (numericSetting == NumericSetting.initialBoxNum) stageData.gameSetting.initialBoxes++;
                else if (numericSetting == NumericSetting.maxFallHeight) stageData.gameSetting.maxFallHeight++;
                else if (numericSetting == NumericSetting.startFallHeight) stageData.gameSetting.startFallHeight++;
            }
            else if (padCtrl.clickD)
            {
                if (numericSetting == NumericSetting.initialBoxNum) stageData.gameSetting.initialBoxes--;
                else if (numericSetting == NumericSetting.maxFallHeight) stageData.gameSetting.maxFallHeight--;
                else if (numericSetting == NumericSetting.startFallHeight) stageData.gameSetting.startFallHeight--;
            }
        }
        /// <summary>
        /// A confirms the highlighted choice; yes only raises quitFlag and leaves the mode at quit,
        /// so the owner must react to the flag.
        /// </summary>
        private void CheckQuit()
        {
            if (padCtrl.clickA)
            {
                if (selectBool == SelectBool.yes)
                {
                    quitFlag = true;
                }
                else
                {
                    editSelect = EditSelect.edit;
                }
            }
            else if (padCtrl.clickB)
            {
                editSelect = EditSelect.edit;
            }
            else if (padCtrl.clickL)
            {
                // Left and right do the same thing, toggling between yes and no.
                if (selectBool == SelectBool.yes)
                {
                    selectBool = SelectBool.no;
                }
                else if (selectBool == SelectBool.no)
                {
                    selectBool = SelectBool.yes;
                }
            }
            else if (padCtrl.clickR)
            {
                if (selectBool == SelectBool.yes)
                {
                    selectBool = SelectBool.no;
                }
                else if (selectBool == SelectBool.no)
                {
                    selectBool = SelectBool.yes;
                }
            }
        }
        /// <summary>
        /// Same input handling as CheckQuit, but a yes writes the stage to file and returns to edit
        /// mode.
        /// </summary>
        private void CheckSave()
        {
            if (padCtrl.clickA)
            {
                // The mode is set back to edit before the write, so editing resumes even though
                // the save happens on this frame.
                if (selectBool == SelectBool.yes)
                {
                    editSelect = EditSelect.edit;
                    SaveStage();
                }
                else
                {
                    editSelect = EditSelect.edit;
                }
            }
            else if (padCtrl.clickB)
            {
                editSelect = EditSelect.edit;
            }
            else if (padCtrl.clickL)
            {
                if (selectBool == SelectBool.yes)
                {
                    selectBool = SelectBool.no;
                }
                else if (selectBool == SelectBool.no)
                {
                    selectBool = SelectBool.yes;
                }
            }
            else if (padCtrl.clickR)
            {
                if (selectBool == SelectBool.yes)
                {
                    selectBool = SelectBool.no;
                }
                else if (selectBool == SelectBool.no)
                {
                    selectBool = SelectBool.yes;
                }
            }
        }
        
        /// <summary>
        /// Order matters: Move runs first, so a place or remove on the same frame acts on the cell
        /// the selector has just moved to.
        /// </summary>
        private void UpdateSelector()
        {
            Move();
            Born();
            Remove();
        }

        /// <summary>
        /// Renew is called for editID before WriteStage writes the current stageData under the same
        /// ID.
        /// </summary>
        private void SaveStage()
        {
            StageWriter.Renew(editID);
	
            StageWriter.WriteStage(stageData, editID);
        }

        /// <summary>
        /// B cycles the block kind in a fixed ring of nine kinds, wrapping from
        /// eatableStageFallDisable back to feed; A places the current kind at the selector.
        /// </summary>
        private void Born()
        {
            if (padCtrl.clickB)
            {
                if (selectBlock == Blocks.feed)
                {
                    selectBlock = Blocks.goal;
                }
                else if (selectBlock == Blocks.goal)
                {
                    selectBlock = Blocks.goalFinal;
                }
                else if (selectBlock == Blocks.goalFinal)
                {
                    selectBlock = Blocks.hiddenGoal;
                }
                else if (selectBlock == Blocks.hiddenGoal)
                {
                    selectBlock = Blocks.stage;
                }
                else if (selectBlock == Blocks.stage)
                {
                    selectBlock = Blocks.stageFallDisable;
                }
                else if (selectBlock == Blocks.stageFallDisable)
                {
                    selectBlock = Blocks.start;
                }
                else if (selectBlock == Blocks.start)
                {
                    selectBlock = Blocks.eatableStage;
                }
                else if (selectBlock == Blocks.eatableStage)
                {
                    selectBlock = Blocks.eatableStageFallDisable;
                }
                else if (selectBlock == Blocks.eatableStageFallDisable)
                {
                    selectBlock = Blocks.feed;
                }
            }

            // Because the cycle above runs first, pressing B and A together places the newly
            // chosen kind, and nothing is placed where CheckStageBlock reports a block.
            if ((padCtrl.clickA) && (!stageData.CheckStageBlock(selectorPosition)))
            {
                // Start blocks go into specialBlocks instead of stageBlocks and also set
                // stageData.startPosition; if a start already exists, pressing A with start
                // selected does nothing.
                if(selectBlock == Blocks.start)
                {
                    if(!setStartPositionFlag)
                    {
                        setStartPositionFlag = true;
                        stageData.specialBlocks.Add(new PositionPlus(selectorPosition, selectBlock, 0.0f, true));
                        stageData.startPosition = selectorPosition;
                    }
                }
                else 
                {
                    stageData.stageBlocks.Add(new PositionPlus(selectorPosition, selectBlock, 0.0f, true));
                }
            }
        }
        /// <summary>
        /// X deletes at most one block under the selector per press, looking in stageBlocks first
        /// and in specialBlocks only if nothing was found there.
        /// </summary>
        private void Remove()
        {
            if(padCtrl.clickX)
            {
                int i = stageData.GetStageBlock(selectorPosition);
                if(i != -1)
                {
                    stageData.stageBlocks.RemoveAt(i);
                }
                else
                {
                    i = stageData.GetSpecialBlock(selectorPosition);
                    if(i != -1)
                    {
                        // Removing the start block clears the flag and resets startPosition to
                        // zero, which lets a new start be placed.
                        if(stageData.specialBlocks[i].classify == Blocks.start)
                        {
                            setStartPositionFlag = false;
                            stageData.startPosition = Vector3.Zero;
                        }
                        stageData.specialBlocks.RemoveAt(i);
                    }
                }
            }
        }
        /// <summary>
        /// Turns a d-pad press into a one-unit step along whichever world axis is closest to the
        /// camera's facing, so "up" stays roughly away from the viewer as the camera orbits.
        /// </summary>
        private void Move()
        {
            if (padCtrl.clickLB || padCtrl.clickRB || padCtrl.clickU || padCtrl.clickD || padCtrl.clickL || padCtrl.clickR)
            {
                Vector3 move = Vector3.Zero;
                int cameraValue = -1;
                int direction = -1;
                // The X component is negated before comparing, so the mapping below is built on
                // the mirrored X; for example, forward (1,0,0) becomes X = -1, which gives
                // cameraValue 2 and makes up step along -X.
                Vector3 cameraView = camera.view.Forward;
                cameraView.X = -cameraView.X;
                // Example: forward (0,0,-1) has |0| < |-1| and negative Z, so cameraValue is 3; up
                // then steps (0,0,-1) and right, at (3+1)%4 = 0, steps (1,0,0).
                if (Math.Abs(cameraView.X) > Math.Abs(cameraView.Z))
                {
                    if (cameraView.X > 0) cameraValue = 0;
                    else cameraValue = 2;
                }
                else
                {
                    if (cameraView.Z > 0) cameraValue = 1;
                    else cameraValue = 3;
                }
                // Right, down and left are one, two and three quarter-turns from up; any press
                // that is not up, right or down, such as left or LB/RB alone, falls through to the
                // left branch.
                if (padCtrl.clickU)
                {
                    direction = cameraValue;
                }
                else if (padCtrl.clickR)
                {
                    direction = (cameraValue + 1) % 4;
                }
                else if (padCtrl.clickD)
                {
                    direction = (cameraValue + 2) % 4;
                }
                else
                {
                    direction = (cameraValue + 3) % 4;
                }

                // Directions 0 to 3 map in turn to +X, +Z, -X and -Z, one unit each.
                if (direction == 0) move += new Vector3(1.0f, 0, 0);
                else if (direction == 1) move += new Vector3(0, 0, 1.0f);
                else if (direction == 2) move += new Vector3(-1.0f, 0, 0);
                else if (direction == 3) move += new Vector3(0, 0, -1.0f);
                // LB and RB replace the horizontal step instead of adding to it, so a vertical
                // press on the same frame as a d-pad press moves only up or down.
                if (padCtrl.clickLB) move = new Vector3(0, -1.0f, 0);
                else if (padCtrl.clickRB)
                    move = new Vector3(0, 1.0f, 0);
                selectorPosition += move;
            }
        }

        

        /// <summary>
        /// Stores the stage's average height from stageData in cameraTargetHeight once per edit
        /// frame.
        /// </summary>
        private void GetStageHeightAverage()
        {
            cameraTargetHeight = stageData.GetAverageHeight();
        }

        /// <summary>
        /// Depth testing is switched on every frame before any model is drawn, so boxes hide each
        /// other correctly.
        /// </summary>
        public void Draw()
        {
            // The save and quit dialogs draw only text, so the stage is hidden while they are
            // open; numeric mode keeps the scene visible under the overlay.
            graphics.RenderState.DepthBufferEnable = true;
            if (editSelect == EditSelect.edit || editSelect == EditSelect.setNumeric)
            {
                DrawStageBox();
                DrawSpecialBox();
                DrawSelector();
                DrawGrid();
                DrawInfo();
            }
            else if (editSelect == EditSelect.save)
            {
                // The prompt is placed at the back-buffer centre, and Yes and No sit 50 pixels to
                // the left and right of it and 30 pixels below; for example, at 1280x720 that is
                // (640,360), (590,390) and (690,390).
                drawInfo.DrawStringWithShadow("Save Data?", new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, graphics.PresentationParameters.BackBufferHeight / 2));
                // The highlighted choice is drawn white and the other in the shadow style; nothing
                // is highlighted if selectBool is neither yes nor no.
                if (selectBool == SelectBool.yes)
                {
                    drawInfo.DrawStringWhite("Yes", new Vector2((graphics.PresentationParameters.BackBufferWidth / 2) - 50, (graphics.PresentationParameters.BackBufferHeight / 2) + 30));
                    drawInfo.DrawStringShadow("No", new Vector2((graphics.PresentationParameters.BackBufferWidth / 2) + 50, (graphics.PresentationParameters.BackBufferHeight / 2) + 30));
                }
                else if (selectBool == SelectBool.no)
                {
                    drawInfo.DrawStringShadow("Yes", new Vector2((graphics.PresentationParameters.BackBufferWidth / 2) - 50, (graphics.PresentationParameters.BackBufferHeight / 2) + 30));
                    drawInfo.DrawStringWhite("No", new Vector2((graphics.PresentationParameters.BackBufferWidth / 2) + 50, (graphics.PresentationParameters.BackBufferHeight / 2) + 30));
                }
            }
            else if (editSelect == EditSelect.quit)
            {
                drawInfo.DrawStringWithShadow("Quit?", new Vector2((graphics.PresentationParameters.BackBufferWidth / 2), (graphics.PresentationParameters.BackBufferHeight / 2)));
                if (selectBool == SelectBool.yes)
                {
                    drawInfo.DrawStringWhite("Yes", new Vector2((graphics.PresentationParameters.BackBufferWidth / 2) - 50, (graphics.PresentationParameters.BackBufferHeight / 2) + 30));
                    drawInfo.DrawStringShadow("No", new Vector2((graphics.PresentationParameters.BackBufferWidth / 2) + 50, (graphics.PresentationParameters.BackBufferHeight / 2) + 30));
                }
                else if (selectBool == SelectBool.no)
                {
                    drawInfo.DrawStringShadow("Yes", new Vector2((graphics.PresentationParameters.BackBufferWidth / 2) - 50, (graphics.PresentationParameters.BackBufferHeight / 2) + 30));
                    drawInfo.DrawStringWhite("No", new Vector2((graphics.PresentationParameters.BackBufferWidth / 2) + 50, (graphics.PresentationParameters.BackBufferHeight / 2) + 30));
                }
            }
        }

        /// <summary>
        /// Top rows of text: the selector position and block kind at y 50, then the three stage
        /// settings at a quarter, half and three quarters of the screen width at y 100.
        /// </summary>
        private void DrawInfo()
        {
            drawInfo.DrawStringWhite("Position: " + selectorPosition.ToString(), new Vector2(graphics.PresentationParameters.BackBufferWidth/4, 50));
            drawInfo.DrawStringWhite("Block   : " + selectBlock.ToString(), new Vector2((graphics.PresentationParameters.BackBufferWidth / 4) * 3, 50));
            if (editSelect == EditSelect.setNumeric)
            {
                // In numeric mode the setting being edited is drawn in the large font to show
                // which one up and down will change.
                if (numericSetting == NumericSetting.initialBoxNum) drawInfo.DrawStringWhite(spFontLarge, "InitialBoxes   : " + stageData.gameSetting.initialBoxes, new Vector2(graphics.PresentationParameters.BackBufferWidth / 4, 100));
                else drawInfo.DrawStringWhite(spFont, "InitialBoxes   : " + stageData.gameSetting.initialBoxes, new Vector2(graphics.PresentationParameters.BackBufferWidth / 4, 100));
                if (numericSetting == NumericSetting.maxFallHeight) drawInfo.DrawStringWhite(spFontLarge, "MaxFallHeight  : " + stageData.gameSetting.maxFallHeight, new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, 100));
                else drawInfo.DrawStringWhite(spFont, "MaxFallHeight  : " + stageData.gameSetting.maxFallHeight, new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, 100));
                if (numericSetting == NumericSetting.startFallHeight) drawInfo.DrawStringWhite(spFontLarge, "StartFallHeight: " + stageData.gameSetting.startFallHeight, new Vector2((graphics.PresentationParameters.BackBufferWidth / 4) * 3, 100));
                else drawInfo.DrawStringWhite(spFont, "StartFallHeight: " + stageData.gameSetting.startFallHeight, new Vector2((graphics.PresentationParameters.BackBufferWidth / 4) * 3, 100));
            }
            else
            {
                drawInfo.DrawStringWhite("InitialBoxes   : " + stageData.gameSetting.initialBoxes, new Vector2(graphics.PresentationParameters.BackBufferWidth / 4, 100));
                drawInfo.DrawStringWhite("MaxFallHeight  : " + stageData.gameSetting.maxFallHeight, new Vector2(graphics.PresentationParameters.BackBufferWidth / 2, 100));
                drawInfo.DrawStringWhite("StartFallHeight: " + stageData.gameSetting.startFallHeight, new Vector2((graphics.PresentationParameters.BackBufferWidth / 4) * 3, 100));
            }
        }

        /// <summary>
        /// Draws the cursor model at selectorPosition using the current camera matrices.
        /// </summary>
        private void DrawSelector()
        {
            foreach (ModelMesh mesh in modelSelector.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    BasicEffect basicEffect = (BasicEffect)effect;

                    basicEffect.View = camera.view;
                    basicEffect.Projection = camera.projection;
                    basicEffect.EnableDefaultLighting();
                    basicEffect.World = Matrix.Identity;
                    basicEffect.World *= Matrix.CreateTranslation(selectorPosition);
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// The grid model is drawn once, shifted half a unit on every axis away from the whole-unit
        /// positions the selector moves between.
        /// </summary>
        private void DrawGrid()
        {
            foreach (ModelMesh mesh in modelGrid.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    BasicEffect basicEffect = (BasicEffect)effect;

                    basicEffect.View = camera.view;
                    basicEffect.Projection = camera.projection;
                    basicEffect.EnableDefaultLighting();
                    basicEffect.World = Matrix.Identity;
                    basicEffect.World *= Matrix.CreateTranslation(new Vector3(-0.5f,-0.5f,-0.5f));
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Picks a model by block kind; several kinds share a model, so feed and both eatable kinds
        /// look the same, as do stage, stageFallDisable and hiddenGoal. A kind with no matching
        /// branch is not drawn.
        /// </summary>
        private void DrawStageBox()
        {
            // Alpha blending is turned off so the opaque box models draw without blending with
            // what is behind them.
            graphics.RenderState.AlphaBlendEnable = false;
            for (int i = 0; i < stageData.stageBlocks.Count; i++)
            {
                if (stageData.stageBlocks[i].classify == Blocks.feed)
                {
                    RenderBasic(modelStageBoxFeed, stageData.stageBlocks[i].position, camera.view, camera.projection);
                }
                else if (stageData.stageBlocks[i].classify == Blocks.eatableStage)
                {
                    RenderBasic(modelStageBoxFeed, stageData.stageBlocks[i].position, camera.view, camera.projection);
                }
                else if (stageData.stageBlocks[i].classify == Blocks.eatableStageFallDisable)
                {
                    RenderBasic(modelStageBoxFeed, stageData.stageBlocks[i].position, camera.view, camera.projection);
                }
                else if (stageData.stageBlocks[i].classify == Blocks.stage)
                {
                    RenderBasic(modelStageBox, stageData.stageBlocks[i].position, camera.view, camera.projection);
                }
                else if (stageData.stageBlocks[i].classify == Blocks.stageFallDisable)
                {
                    RenderBasic(modelStageBox, stageData.stageBlocks[i].position, camera.view, camera.projection);
                }
                else if (stageData.stageBlocks[i].classify == Blocks.goal)
                {
                    RenderBasic(modelStageBoxGoal, stageData.stageBlocks[i].position, camera.view, camera.projection);
                }
                else if (stageData.stageBlocks[i].classify == Blocks.goalFinal)
                {
                    RenderBasic(modelStageBoxGoalFinal, stageData.stageBlocks[i].position, camera.view, camera.projection);
                }
                else if (stageData.stageBlocks[i].classify == Blocks.hiddenGoal)
                {
                    RenderBasic(modelStageBox, stageData.stageBlocks[i].position, camera.view, camera.projection);
                }
                else if (stageData.stageBlocks[i].classify == Blocks.start)
                {
                    RenderBasic(modelStageBoxStart, stageData.stageBlocks[i].position, camera.view, camera.projection);
                }
            }
        }

        /// <summary>
        /// Only start blocks are drawn from specialBlocks; any other kind stored there is skipped.
        /// </summary>
        private void DrawSpecialBox()
        {
            graphics.RenderState.AlphaBlendEnable = false;
            for (int i = 0; i < stageData.specialBlocks.Count; i++)
            {
                if (stageData.specialBlocks[i].classify == Blocks.start)
                {
                    RenderBasic(modelStageBoxStart, stageData.specialBlocks[i].position, camera.view, camera.projection);
                }
            }
        }

        /// <summary>
        /// Shared helper that draws a model moved to pos with the given camera matrices and default
        /// lighting; it changes the model's effects in place, so the settings last until the next
        /// draw of that model.
        /// </summary>
        private void RenderBasic(Model model,Vector3 pos,Matrix view,Matrix projection)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    // The cast assumes every mesh effect is a BasicEffect; a model with any other
                    // effect type throws InvalidCastException here.
                    BasicEffect basicEffect = (BasicEffect)effect;

                    basicEffect.View = view;
                    basicEffect.Projection = projection;
                    basicEffect.EnableDefaultLighting();
                    basicEffect.World = Matrix.Identity;
                    basicEffect.World *= Matrix.CreateTranslation(pos);
                }
                mesh.Draw();
            }
        }
    }
}
