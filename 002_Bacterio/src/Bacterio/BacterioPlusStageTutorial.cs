/*
 * Runs a scripted tutorial on top of the normal stage game. It walks a fixed chain of short
 * lessons, and each lesson is loaded by section name from one XML file. Update drives a two-level
 * state machine: tutorialStageNow picks the lesson, and tutorialStageState tracks whether its
 * intro window is showing, the game is in play, or the cleared window is waiting for A. The base
 * class's stageState reports when the player reaches a goal or dies. Each Update call may swap
 * stageData and reset both states, and the next Draw reads those same states to choose the message
 * window, picture and help line. The fall and demo lessons use firstFlag to place the body and
 * falling blocks by hand once, on the first Update after they are entered.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;
using GardeTor;
using GardeTor.AudioCtrl;

namespace Bacterio
{
    public class BacterioPlusStageTutorial : BacterioPlusStage
    {
        /// <summary>
        /// Every lesson is read from this one file, and the section name passed to
        /// stageReader.ReadStage selects it: "move", "up", "upGoal", "down", "downGoal", "change",
        /// "eat", "put", "neck", "fall" and "demoStage".
        /// </summary>
        string tutorialStageXMLPath = "Content/TutorialStageData.xml";
        /// <summary>
        /// Current lesson. Update moves it in a fixed order: move, up, upGoal, down, downGoal,
        /// change, eat, put, then neck only when gameSetting.moveSimple is set, then fall, and last
        /// demoStage.
        /// </summary>
        TutorialStage tutorialStageNow;
        /// <summary>
        /// The tutorial's own phase, kept apart from the base game's stageState. Only initialize
        /// (intro window, wait for A), play (game runs, no window) and levelClear (after-text, wait
        /// for A) are ever assigned to it.
        /// </summary>
        StageState tutorialStageState;
        /// <summary>
        /// Ten lesson pictures, all loaded in the constructor. Draw passes one of them to each
        /// message window, and index 0 is shared by most of the after-clear windows.
        /// </summary>
        Texture2D[] images = new Texture2D[10];
        /// <summary>
        /// Draws both the large message window and the one-line help message used by Draw.
        /// </summary>
        WindowText windowText;
        /// <summary>
        /// Window origin. The constructor centres an 820-pixel-wide window horizontally, 100 pixels
        /// from the top.
        /// </summary>
        Vector2 windowPosition;
        /// <summary>
        /// Text origin, inset 10 pixels right and 10 pixels down from the window origin.
        /// </summary>
        Vector2 textPosition;
        /// <summary>
        /// Picture origin, inset 10 pixels right and 210 pixels down from the window origin, so the
        /// picture sits under the text.
        /// </summary>
        Vector2 imagePosition;
        /// <summary>
        /// Set to true whenever the fall or demo lesson is entered or restarted, so the next Update
        /// does that lesson's one-time forced placement and then clears it.
        /// </summary>
        bool firstFlag = true;
        bool oneTimeClickAFlag;
        /// <summary>
        /// While true, Update skips base.Update, so the game is frozen. Only the fall lesson sets
        /// it, so that falling blocks wait until the player has read the intro and pressed A.
        /// </summary>
        bool simplePose;
        /// <summary>
        /// Chooses Japanese (true) or English (false) text in every Draw branch. It is public and
        /// not assigned in this class.
        /// </summary>
        public bool jpMode;

        /// <summary>
        /// Builds the tutorial on a normal stage. It loads the first lesson, positions the window,
        /// loads the pictures and overrides the base timing and background settings so that the
        /// tutorial's own phases decide when lessons start and end.
        /// </summary>
        public BacterioPlusStageTutorial(GraphicsDevice g, GameServiceContainer s, ref GameSetting gs, PlayerStatus ps, Audio3DCtrl ac, bool loadBG)
            : base(g, s, ref gs, ps, ac, loadBG)
        {
            //文字の下地を表示するフラグをたてる
            simpleMode = true;
            //最初に空のブロックは無しとする
            gs.initialBoxes = 0;

            // Starts at the "move" section. The lesson and the phase are set to match, so the
            // first Update shows the move intro.
            stageData = stageReader.ReadStage(tutorialStageXMLPath, "move");
            tutorialStageNow = TutorialStage.move;
            tutorialStageState = StageState.initialize;

            windowText = new WindowText(g, content);
            // The window is centred horizontally on the back buffer. For example, with a width of
            // 1280 the window starts at x = (1280 - 820) / 2 = 230, the text at (240, 110) and the
            // picture at (240, 310).
            windowPosition = new Vector2((g.PresentationParameters.BackBufferWidth - 820) / 2, 100);
            textPosition = windowPosition + new Vector2(10, 10);
            imagePosition = windowPosition + new Vector2(10, 210);

            // The indices are fixed: Draw refers to pictures by these numbers, so reordering the
            // loads changes which picture each lesson shows.
            images[0] = content.Load<Texture2D>("tu_blank");
            images[1] = content.Load<Texture2D>("tu_move");
            images[2] = content.Load<Texture2D>("tu_up");
            images[3] = content.Load<Texture2D>("tu_down");
            images[4] = content.Load<Texture2D>("tu_eat");
            images[5] = content.Load<Texture2D>("tu_put");
            images[6] = content.Load<Texture2D>("tu_exchange");
            images[7] = content.Load<Texture2D>("tu_moveHead");
            images[8] = content.Load<Texture2D>("tu_dead");
            images[9] = content.Load<Texture2D>("tu_camera");
            
            oneTimeClickAFlag = false;
            firstFlag = true;
            // Puts moveHead into the first skill slot. This is the head-only turn that the neck
            // lesson's text asks the player to use.
            playerStatus.skill[0] = SkillSelect.moveHead;
            // Start counts are zero, and both clear counts are int.MaxValue. Update raises
            // levelClearCount by one on each frame that a cleared lesson waits for A, so that
            // count cannot reach the maximum during play, and the tutorial's A press decides when
            // a cleared lesson ends.
            levelStartCountMax = 0;
            stageStartCountMax = 0;
            levelClearCountMax = int.MaxValue;
            stageClearCountMax = int.MaxValue;

            // All four background model slots are emptied for the tutorial.
            modelBackGround[0] = null;
            modelBackGround[1] = null;
            modelBackGround[2] = null;
            modelBackGround[3] = null;
            // The pause menu gets three entries for the tutorial.
            poseMenu.InitialSet(new System.Collections.Generic.List<string>() { "Resume Game", "Retry", "Back to Title" });
        }
        /// <summary>
        /// Called once per frame. It first masks input and runs the base game, then advances the
        /// lesson whose branch matches tutorialStageNow. Reaching a goal (or a B or A press in some
        /// lessons) moves that lesson to levelClear, and A in levelClear loads the next section and
        /// resets the states. The base update runs before the lesson logic, so a stageState change
        /// made by the game this frame is seen immediately.
        /// </summary>
        public void Update(PadCtrl padCtrl, ref GameSetting gs, ref PlayerStatus ps)
        {
            //AボタンでOKとみなす判定はレベルクリア時と、ステージゲーム開始前のみ
            if (tutorialStageState == StageState.initialize || tutorialStageState == StageState.levelClear)
            {
                // During the intro and after-clear windows, every input except A is turned off
                // before the base game sees it, so the player cannot move or act while reading.
                padCtrl.DisableWithoutA();
            }
            //デモステージのとき必ずメッセージはオン
            if (tutorialStageNow == TutorialStage.demoStage)
            {
                // tutorialDemoStage is true only during the final lesson and false in every other
                // lesson.
                tutorialDemoStage = true;
            }
            else
            {
                tutorialDemoStage = false;
            }

            if (tutorialStageState == StageState.initialize)
            {
                // A is hidden from the base game during the intro and restored afterwards. Without
                // this, the A that closes the intro window would also act in the game, and A is
                // the tail-detach button. The lesson logic below still sees the saved press.
                bool spaceFlag = padCtrl.clickA;
                padCtrl.clickA = false;
                // With simplePose set, the base game does not update at all, so nothing moves or
                // falls until the fall intro is dismissed.
                if (!simplePose)
                {
                    base.Update(padCtrl, ref gs, ref ps);
                }
                padCtrl.clickA = spaceFlag;
            }
            else
            {
                if (!simplePose)
                {
                    base.Update(padCtrl, ref gs, ref ps);
                }
            }
            //各ステージ別に判定
            if (tutorialStageNow == TutorialStage.move)//1
            {
                //移動のチュートリアル
                if (tutorialStageState == StageState.initialize)
                {
                    //文字表示や初期配置
                    if (padCtrl.clickA)
                    {
                        // Closing the intro starts play. The base stageState is left unchanged
                        // here.
                        tutorialStageState = StageState.play;
                    }
                }
                else if (tutorialStageState == StageState.play)
                {
                    //プレイ中
                    if (stageState == StageState.levelClear)
                    {
                        // The game's own goal detection ends the lesson.
                        tutorialStageState = StageState.levelClear;
                    }
                }
                else if (tutorialStageState == StageState.levelClear)
                {
                    //クリア後、Aボタンのみ反応して次の状態へ
                    levelClearCount++;
                    // A loads the "up" section. Both the tutorial phase and the base stageState go
                    // back to initialize so the next intro is shown.
                    if (padCtrl.clickA)
                    {
                        tutorialStageState = StageState.initialize;
                        tutorialStageNow = TutorialStage.up;

                        stageState = StageState.initialize;
                        stageData = stageReader.ReadStage(tutorialStageXMLPath, "up");
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.up)//2
            {
                //段上がりのチュートリアル
                if (tutorialStageState == StageState.initialize)
                {
                    if (padCtrl.clickA)
                    {
                        tutorialStageState = StageState.play;
                    }
                }
                else if (tutorialStageState == StageState.play)
                {
                    if (stageState == StageState.levelClear)
                    {
                        tutorialStageState = StageState.levelClear;
                    }
                }
                else if (tutorialStageState == StageState.levelClear)
                {
                    //クリア後、Aボタンのみ反応して次の状態へ
                    levelClearCount++;
                    if (padCtrl.clickA)
                    {
                        // This moves from up to upGoal directly in play, with no intro. The up
                        // lesson's cleared window already explained the next step, and Draw has no
                        // intro text for upGoal.
                        tutorialStageState = StageState.play;
                        tutorialStageNow = TutorialStage.upGoal;

                        stageState = StageState.play;
                        stageData = stageReader.ReadStage(tutorialStageXMLPath, "upGoal");
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.upGoal)//3
            {
                //段上がり後、ゴールするチュートリアル
                if (stageState == StageState.levelClear)
                {
                    // There is no phase check here: any base levelClear in this lesson moves
                    // straight to the cleared phase.
                    tutorialStageState = StageState.levelClear;
                }
                if (tutorialStageState == StageState.levelClear)
                {
                    //クリア後、Aボタンのみ反応して次の状態へ
                    levelClearCount++;
                    if (padCtrl.clickA)
                    {
                        // The next lesson, down, starts with an intro, so both states are reset to
                        // initialize.
                        tutorialStageState = StageState.initialize;
                        tutorialStageNow = TutorialStage.down;
                        stageState = StageState.initialize;
                        stageData = stageReader.ReadStage(tutorialStageXMLPath, "down");
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.down)
            {
                //段下りのチュートリアル
                if (tutorialStageState == StageState.initialize)
                {
                    if (padCtrl.clickA)
                    {
                        tutorialStageState = StageState.play;
                    }
                }
                else if (tutorialStageState == StageState.play)
                {
                    if (stageState == StageState.levelClear)
                    {
                        tutorialStageState = StageState.levelClear;
                    }
                }
                else if (tutorialStageState == StageState.levelClear)
                {
                    //クリア後、Aボタンのみ反応して次の状態へ
                    levelClearCount++;
                    if (padCtrl.clickA)
                    {
                        // Like upGoal, downGoal is entered directly in play without its own intro
                        // window.
                        tutorialStageState = StageState.play;
                        tutorialStageNow = TutorialStage.downGoal;

                        stageState = StageState.play;
                        stageData = stageReader.ReadStage(tutorialStageXMLPath, "downGoal");
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.downGoal)
            {
                //段下がり後、ゴールするチュートリアル
                if (stageState == StageState.levelClear)
                {
                    tutorialStageState = StageState.levelClear;
                }
                if (tutorialStageState == StageState.levelClear)
                {
                    //クリア後、Aボタンのみ反応して次の状態へ
                    levelClearCount++;
                    if (padCtrl.clickA)
                    {
                        tutorialStageState = StageState.initialize;
                        // The change lesson has an intro, so both states return to initialize.
                        tutorialStageNow = TutorialStage.change;

                        stageState = StageState.initialize;
                        stageData = stageReader.ReadStage(tutorialStageXMLPath, "change");
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.change)
            {
                //状態交代のチュートリアル
                if (tutorialStageState == StageState.initialize)
                {
                    if (padCtrl.clickA)
                    {
                        tutorialStageState = StageState.play;
                    }
                }
                else if (tutorialStageState == StageState.play)
                {
                    // No goal is needed here: the first B press during play (B being the head and
                    // tail swap) ends the lesson. The base stageState is also set to levelClear so
                    // that both state machines agree.
                    if (padCtrl.clickB)
                    {
                        stageState = StageState.levelClear;
                        tutorialStageState = StageState.levelClear;
                    }
                }
                else if (tutorialStageState == StageState.levelClear)
                {
                    //クリア後、Aボタンのみ反応して次の状態へ
                    levelClearCount++;
                    if (padCtrl.clickA)
                    {
                        tutorialStageState = StageState.play;
                        // The eat lesson starts in play with no intro. Its explanation is shown as
                        // the change lesson's cleared window.
                        tutorialStageNow = TutorialStage.eat;

                        stageState = StageState.play;
                        stageData = stageReader.ReadStage(tutorialStageXMLPath, "eat");
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.eat)
            {
                //食事のチュートリアル
                if (stageState == StageState.levelClear)
                {
                    tutorialStageState = StageState.levelClear;
                }
                if (tutorialStageState == StageState.levelClear)
                {
                    //クリア後、Aボタンのみ反応して次の状態へ
                    levelClearCount++;
                    if (padCtrl.clickA)
                    {
                        tutorialStageState = StageState.play;
                        // The put lesson also starts directly in play, and its explanation is
                        // shown as the eat lesson's cleared window.
                        tutorialStageNow = TutorialStage.put;

                        stageState = StageState.play;
                        stageData = stageReader.ReadStage(tutorialStageXMLPath, "put");
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.put)
            {
                //緑色ブロック生成のチュートリアル
                if (tutorialStageState == StageState.play)
                {
                    // During play, the first A press ends the lesson. A is not masked in the play
                    // phase, so the base game has already acted on the same press this frame. The
                    // base stageState is not changed here.
                    if (padCtrl.clickA)
                    {
                        tutorialStageState = StageState.levelClear;
                    }
                }
                else if (tutorialStageState == StageState.levelClear)
                {
                    //クリア後、Aボタンのみ反応して次の状態へ
                    levelClearCount++;
                    if (padCtrl.clickA)
                    {
                        tutorialStageState = StageState.initialize;
                        // The neck lesson is shown only with the moveSimple control scheme.
                        // Otherwise the tutorial goes straight to fall and arms firstFlag for its
                        // hand placement.
                        if (gameSetting.moveSimple)
                        {
                            tutorialStageNow = TutorialStage.neck;
                            stageState = StageState.initialize;
                            stageData = stageReader.ReadStage(tutorialStageXMLPath, "neck");
                        }
                        else
                        {
                            tutorialStageNow = TutorialStage.fall;
                            stageState = StageState.initialize;
                            stageData = stageReader.ReadStage(tutorialStageXMLPath, "fall");
                            firstFlag = true;
                        }
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.neck)
            {
                //首のチュートリアル
                if (tutorialStageState == StageState.initialize)
                {
                    if (padCtrl.clickA)
                    {
                        tutorialStageState = StageState.play;
                    }
                }
                else if (tutorialStageState == StageState.play)
                {
                    if (stageState == StageState.levelClear)
                    {
                        tutorialStageState = StageState.levelClear;
                    }
                }
                // This is a plain if rather than an else if, so a clear detected in play is
                // handled as cleared in the same frame, and that frame's A press can already
                // advance the lesson.
                if (tutorialStageState == StageState.levelClear)
                {
                    //クリア後、Aボタンのみ反応して次の状態へ
                    levelClearCount++;
                    if (padCtrl.clickA)
                    {
                        tutorialStageState = StageState.initialize;
                        tutorialStageNow = TutorialStage.fall;

                        stageState = StageState.initialize;
                        stageData = stageReader.ReadStage(tutorialStageXMLPath, "fall");
                        // firstFlag is armed so the fall lesson runs its one-time placement on the
                        // next Update.
                        firstFlag = true;
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.fall)
            {
                // This runs once, on the first Update in the fall lesson. Initialize resets the
                // body, cells 0 and 1 are moved and relinked, and cells 2, 3 and 4 are appended at
                // x = 6, 7 and 8 on the same row, so the body spans x = 4 to 8 with cell 4 as the
                // head.
                if (firstFlag)
                {
                    //どうやってもこの配置にならないため、無理やり配置
                    bacterioPlusCellCtrl.Initialize(new Vector3(4, 1, 0));
                    bacterioPlusCellCtrl.bacterioCells[0].rotateY = 2;
                    bacterioPlusCellCtrl.bacterioCells[0].position = new Vector3(4, 1, 0);
                    // Cell 1 stops being the head, its childID is pointed at cell 2, and
                    // headIDCandidate[1] is set to 4, the head of the rebuilt body.
                    bacterioPlusCellCtrl.bacterioCells[1].position = new Vector3(5, 1, 0); bacterioPlusCellCtrl.bacterioCells[1].headFlag = false; bacterioPlusCellCtrl.bacterioCells[1].childID = 2; bacterioPlusCellCtrl.headIDCandidate[1] = 4;
                    bacterioPlusCellCtrl.bacterioCells.Add(new BacterioPlusCell(2, new Vector3(6, 1, 0), 0, false, 3, 1));
                    bacterioPlusCellCtrl.bacterioCells.Add(new BacterioPlusCell(3, new Vector3(7, 1, 0), 0, false, 4, 2));
                    // Cell 4 is created with true in its fourth argument, and its headFlag is also
                    // set to true after it is added.
                    bacterioPlusCellCtrl.bacterioCells.Add(new BacterioPlusCell(4, new Vector3(8, 1, 0), 0, true, -1, 3)); bacterioPlusCellCtrl.bacterioCells[4].headFlag = true;

                    // Nine falling feed blocks are queued by hand into fallBoxes. Five of them
                    // share the same third argument and take first arguments 4 to 8.
                    fallBoxes.Add(new BacterioPlusFallBox(1, 0, 3, Blocks.feed));
                    fallBoxes.Add(new BacterioPlusFallBox(6, 0, 6, Blocks.feed));
                    fallBoxes.Add(new BacterioPlusFallBox(8, 0, 9, Blocks.feed));
                    fallBoxes.Add(new BacterioPlusFallBox(4, 0, 9, Blocks.feed));

                    fallBoxes.Add(new BacterioPlusFallBox(4, 0, 10, Blocks.feed));
                    fallBoxes.Add(new BacterioPlusFallBox(5, 0, 10, Blocks.feed));
                    fallBoxes.Add(new BacterioPlusFallBox(6, 0, 10, Blocks.feed));
                    fallBoxes.Add(new BacterioPlusFallBox(7, 0, 10, Blocks.feed));
                    fallBoxes.Add(new BacterioPlusFallBox(8, 0, 10, Blocks.feed));
                    // The body now holds cells with ids 0 to 4, so nextID starts at 5 to keep
                    // newly created cells from reusing an id.
                    bacterioPlusCellCtrl.nextID = 5;
                    firstFlag = false;
                    // The game stays frozen behind the intro window until A is pressed.
                    simplePose = true;
                }
                if (tutorialStageState == StageState.initialize)
                {
                    if (padCtrl.clickA)
                    {
                        tutorialStageState = StageState.play;
                        // Dismissing the intro unfreezes the game, and the prepared blocks start
                        // to fall.
                        simplePose = false;
                    }
                }
                else if (tutorialStageState == StageState.play)
                {
                    //ここではゴクアドが呼ばれないためGameOverで次へ
                    if (stageState == StageState.gameOver)
                    {
                        // A game over in this lesson counts as success. The base stageState is
                        // rewritten to levelClear so that both machines show the cleared phase.
                        stageState = StageState.levelClear;
                        tutorialStageState = StageState.levelClear;
                    }
                }
                else if (tutorialStageState == StageState.levelClear)
                {
                    //クリア後、Aボタンのみ反応して次の状態へ
                    levelClearCount++;
                    if (padCtrl.clickA)
                    {
                        tutorialStageState = StageState.initialize;
                        tutorialStageNow = TutorialStage.demoStage;

                        stageState = StageState.initialize;
                        // The body is reset and the demo section is loaded. The demo branch then
                        // places the body again at (2, 2, 2) on its first Update, because
                        // firstFlag is set.
                        bacterioPlusCellCtrl.Initialize(new Vector3(3, 1, 3));
                        stageData = stageReader.ReadStage(tutorialStageXMLPath, "demoStage");
                        firstFlag = true;
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.demoStage)
            {
                //ここでデータのみ変わるので、データ読み直しても同じ位置に配置される。なので強制的に配置しなおし
                if (firstFlag)
                {
                    // Runs on the first Update after entering or restarting the demo, so the body
                    // starts at (2, 2, 2) each time the stage is reloaded.
                    bacterioPlusCellCtrl.Initialize(new Vector3(2, 2, 2));
                    firstFlag = false;
                }

                if (tutorialStageState == StageState.initialize)
                {
                    if (padCtrl.clickA)
                    {
                        tutorialStageState = StageState.play;
                    }
                }
                else if (tutorialStageState == StageState.play)
                {
                    if (stageState == StageState.levelClear)
                    {
                        tutorialStageState = StageState.levelClear;
                    }
                    if (stageState == StageState.gameOver)
                    {
                        // A death in the demo restarts it: the section is reloaded, the intro is
                        // shown again and firstFlag is re-armed for the placement above.
                        tutorialStageState = StageState.initialize;
                        tutorialStageNow = TutorialStage.demoStage;

                        stageState = StageState.initialize;
                        stageData = stageReader.ReadStage(tutorialStageXMLPath, "demoStage");
                        firstFlag = true;
                    }
                }
                else if (tutorialStageState == StageState.levelClear)
                {
                    //クリア後、Aボタンで終了
                    levelClearCount++;
                    if (padCtrl.clickA)
                    {
                        // The final A press sets quitFlag. This is the only place this class sets
                        // it.
                        quitFlag = true;
                    }
                }
            }
        }
        /// <summary>
        /// Restarts the demo exactly as a demo game over does: intro phase, body reset, stage
        /// reloaded and placement re-armed. In every other lesson it does nothing.
        /// </summary>
        public override void GoBack()
        {
            if (tutorialStageNow == TutorialStage.demoStage)
            {
                tutorialStageState = StageState.initialize;
                tutorialStageNow = TutorialStage.demoStage;

                stageState = StageState.initialize;
                bacterioPlusCellCtrl.Initialize(new Vector3(3, 1, 3));
                stageData = stageReader.ReadStage(tutorialStageXMLPath, "demoStage");
                firstFlag = true;
            }
        }
        /// <summary>
        /// Draws the base scene first so the tutorial text appears on top of it. In each lesson it
        /// may draw a one-line help message, shown only while poseFlag is false, and a message
        /// window chosen by tutorialStageState. The play phase draws no window. Text variants are
        /// chosen by jpMode, gameSetting.moveSimple and, for climbing,
        /// gameSetting.useClimbDownButton.
        /// </summary>
        public override void Draw()
        {
            base.Draw();
            //システムメッセージは常時表示。
            #region 文字表示
            if (tutorialStageNow == TutorialStage.move)
            {
                //移動のチュートリアルのメッセージ描画
                if (!poseFlag)
                {
                    // The help line is hidden while the pause menu is open and depends on both
                    // language and control scheme.
                    if (jpMode)
                    {
                        if (gameSetting.moveSimple)
                        {
                            windowText.HelpMessage("方向パッドか左スティックで移動");
                        }
                        else
                        {
                            windowText.HelpMessage("方向バッドか左スティックで方向を決め、左トリガーで前進");
                        }
                    }
                    else
                    {
                        if (gameSetting.moveSimple)
                        {
                            windowText.HelpMessage("Use the D-Pad or the Left thumb stick to move.");
                        }
                        else
                        {
                            windowText.HelpMessage("Use the D-Pad or the Left thumb stick to select direction, use the Left or Right trigger to move.");
                        }
                    }
                }
                // The move intro is the only window that explains both control schemes. It uses
                // picture 1.
                if (tutorialStageState == StageState.initialize)
                {
                    if (jpMode)
                    {
                        if (gameSetting.moveSimple)
                        {
                            windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[1], new string[5] {
                            "チュートリアルへようこそ。",
                            "赤いブロックがあなたの操作するバクテリオです。",
                            "移動は方向パッドか左スティックで行います。",
                            "オプションで方向転換と移動を分けて操作できるように設定も出来ます。",
                            "そして、濃い青のブロックへ到達すればゴールです。"
                            });
                        }
                        else
                        {
                            windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[1], new string[5] {
                            "チュートリアルへようこそ。",
                            "赤いブロックがあなたの操作するバクテリオです。",
                            "方向パッドか左スティックで移動方向を決め、左か右トリガーで前進します。",
                            "オプションで方向転換と移動を同時に操作できるように設定も出来ます。",
                            "そして、濃い青のブロックへ到達すればゴールです。"
                            });
                        }
                    }
                    else
                    {
                        if (gameSetting.moveSimple)
                        {
                            windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[1], new string[5] {
                            "Welcome to the tutorial. ",
                            "The red blocks are your character, Bacterio.",
                            "Use the D-Pad or the Left thumb stick to move Bacterio around.",
                            "If you want to use the trigger, select it in the option.",
                            "The goal is to reach the dark blue block."
                            });
                        }
                        else
                        {
                            // The English trigger variant needs six lines instead of five. Each
                            // array size must match its initializer count, or the code will not
                            // compile.
                            windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[1], new string[6] {
                            "Welcome to the tutorial. ",
                            "The red blocks are your character, Bacterio.",
                            "Use the D-Pad or the Left thumb stick to select Bacterio's direction.",
                            "Use the Left or Right trigger to go ahead.",
                            "If you don't want to use the trigger, select it in the option.",
                            "The goal is to reach the dark blue block."
                            });
                        }
                    }
                }
                else if (tutorialStageState == StageState.play)
                {
                    //別の場所で表示
                }
                else if (tutorialStageState == StageState.levelClear)
                {
                    // The move cleared window uses the camera picture (index 9) because its text
                    // points to the right-stick camera.
                    if (jpMode)
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[9], new string[3] {
                        "おめでとう。",
                        "見難ければ右スティックでカメラを動かしてください。",
                        "さて、次に進みましょう。",
                        });
                    }
                    else
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[9], new string[3] {
                        "Congratulations!",
                        "You can adjust the camera angle with the Right thumb stick.",
                        "Let's go to the next step.",
                        });
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.up)
            {
                //段上りのチュートリアル
                if (tutorialStageState == StageState.initialize)
                {
                    if (jpMode)
                    {
                        // useClimbDownButton is checked before moveSimple. When it is set, the
                        // Y-button text is shown whatever the movement scheme.
                        if (gameSetting.useClimbDownButton)
                        {
                            windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[2], new string[2] {
                            "バクテリオはブロックを登ることができます。",
                            "登りたいブロックの前でYボタンを押してください。",
                            });
                        }
                        else
                        {
                            if (gameSetting.moveSimple)
                            {
                                windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[2], new string[2] {
                                "バクテリオはブロックを登ることができます。",
                                "操作は移動と同じで方向パッドか左スティックです",
                                });
                            }
                            else
                            {
                                windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[2], new string[2] {
                                "バクテリオはブロックを登ることができます。",
                                "操作は移動と同じで方向パッドか左スティックとトリガーです。",
                                });
                            }
                        }
                    }
                    else
                    {
                        if (gameSetting.useClimbDownButton)
                        {
                            windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[2], new string[2] {
                            "Bacterio can only climb up 1 block height.",
                            "Push Y Button",
                            });
                        }
                        else
                        {
                            if (gameSetting.moveSimple)
                            {
                                windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[2], new string[2] {
                                "Bacterio can only climb up 1 block height.",
                                "Use the D-Pad or the Left thumb stick to move.",
                                });
                            }
                            else
                            {
                                windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[2], new string[2] {
                                "Bacterio can only climb up 1 block height.",
                                "Use the D-Pad or the Left thumb stick and the Trigger to move.",
                                });
                            }
                        }
                    }
                }
                else if (tutorialStageState == StageState.play)
                {
                    //別の場所で表示
                }
                else if (tutorialStageState == StageState.levelClear)
                {
                    // The up lesson's cleared window states the one-block limit. After A, upGoal
                    // starts directly in play, so this is the last text before that lesson.
                    if (jpMode)
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[1] {
                        "ただし、登ることのできる高さは1つまでです。" });
                    }
                    else
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[1] {
                        "Bacterio can't climb 2 or more blocks." });
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.upGoal)
            {
                // upGoal is entered in play, so only its cleared window exists.
                if (tutorialStageState == StageState.levelClear)
                {
                    if (jpMode)
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[2] {
                        "おめでとう。",
                        "次に進んでみましょう。"
                        });
                    }
                    else
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[2] {
                        "Congratulations!",
                        "Let's go to the next step."
                        });
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.down)
            {
                if (tutorialStageState == StageState.initialize)
                {
                    // This uses the same three-way choice as the up lesson: Y button, then simple
                    // movement, then stick plus trigger. It uses picture 3.
                    if (jpMode)
                    {
                        if (gameSetting.useClimbDownButton)
                        {
                            windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[3], new string[2] {
                            "バクテリオはブロックから降りることもできます。",
                            "Yボタンを押してください。" });
                        }
                        else
                        {
                            if (gameSetting.moveSimple)
                            {
                                windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[3], new string[2] {
                                "バクテリオはブロックから降りることもできます。",
                                "同様に方向パッドか左スティックを使ってください。" });
                            }
                            else
                            {
                                windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[3], new string[2] {
                                "バクテリオはブロックから降りることもできます。",
                                "同様に方向パッドか左スティックとトリガーを使ってください。" });
                            }
                        }
                    }
                    else
                    {
                        if (gameSetting.useClimbDownButton)
                        {
                            windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[3], new string[2] {
                            "Bacterio can only go down 1 block height at a time.",
                            "Push Y Button.",
                            });
                        }
                        else
                        {
                            if (gameSetting.moveSimple)
                            {
                                windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[3], new string[2] {
                                "Bacterio can only go down 1 block height at a time.",
                                "Use the D-Pad to move.",
                                });
                            }
                            else
                            {
                                windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[3], new string[2] {
                                "Bacterio can only go down 1 block height at a time.",
                                "Use the D-Pad or the Left thumb stick and the Trigger to move.",
                                });
                            }
                        }
                    }
                }
                else if (tutorialStageState == StageState.play)
                {
                    //別の場所で表示
                }
                else if (tutorialStageState == StageState.levelClear)
                {
                    // The down lesson's cleared window is the only text shown before downGoal,
                    // which starts in play.
                    if (jpMode)
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[1] {
                        "そうそう、登るときと同じく1つの高さしか無理です。" }); 
                    }
                    else
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[1] {
                        "Bacterio can't go down 2 or more blocks." });
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.downGoal)
            {
                //ゴールと移動が可能なことを表示
                if (tutorialStageState == StageState.levelClear)
                {
                    // downGoal has no intro either, so only its cleared window is drawn.
                    if (jpMode)
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[2] {
                        "おめでとう。",
                        "さて次です。"
                        });
                    }
                    else
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[2] {
                        "Congratulations!",
                        "Let's go to the next step."
                        });
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.change)
            {
                //前後反転のチュートリアル
                if (!poseFlag)
                {
                    // The help line names the B button that ends this lesson in Update.
                    if (jpMode)
                    {
                        windowText.HelpMessage("Bボタンで入れ替え");
                    }
                    else
                    {
                        windowText.HelpMessage("Press the B button.");
                    }
                }
                // The change intro uses picture 6 and tells the player to press B.
                if (tutorialStageState == StageState.initialize)
                {
                    if (jpMode)
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[6], new string[4] {
                        "バクテリオは後退することはできません。",
                        "かわりに頭の位置と尻尾の位置を交換する能力を持っています。",
                        "この能力を使えば方向転換して後ろ側へすすむこともできます。",
                        "Bボタンを押して見てください。"
                        });
                    }
                    else
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[6], new string[3] {
                        "Bacterio can't move backwards...",
                        "But you can change directions (swap head and tail).",
                        "Use B to change directions.",
                        });
                    }
                }
                else if (tutorialStageState == StageState.levelClear)
                {
                    // The change lesson's cleared window explains eating and uses the eat picture
                    // (index 4). This is the only explanation the eat lesson gets, because Update
                    // enters eat directly in play.
                    if (jpMode)
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[4], new string[4] {
                        "バクテリオは目の前の緑色のブロックを食べることができます。",
                        "しかし、上にブロックが重なっているときは危険なので食べれません。",
                        "たべたブロック数に応じてバクテリオは成長し、伸びていきます。",
                        "Xボタンを押して目の前のブロックを食べてみてください。"
                        });
                    }
                    else
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[4], new string[4] {
                        "Bacterio can eat green blocks in front of him.",
                        "However, Bacterio cannot eat blocks that are stacked 2 or higher.",
                        "Bacterio's body gets longer with each block he eats.",
                        "Use X to eat green blocks.",
                        });
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.eat)
            {
                //食事のチュートリアル
                if (!poseFlag)
                {
                    if (jpMode)
                    {
                        windowText.HelpMessage("ブロックの前でX");
                    }
                    else
                    {
                        windowText.HelpMessage("Press X.");
                    }
                }
                // Likewise, the eat lesson's cleared window explains detaching the tail with
                // picture 5, since put starts in play without an intro.
                if (tutorialStageState == StageState.levelClear)
                {
                    if (jpMode)
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[5], new string[4] {
                        "また、バクテリオは自分の身体を切り離すこともできます。",
                        "切り離すと尻尾の先端から緑のブロックに変化して落下します。",
                        "しかし生命を維持する心臓と頭の二か所は切り離せません。",
                        "Aボタンを押して切り離して見ましょう。"
                        });
                    }
                    else
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[5], new string[4] {
                        "Bacterio can turn his tail back into green blocks by pressing A",
                        "When you press A, the last tail block becomes a green block.",
                        "Bacterio can create green blocks ",
                        "only when his body is 2 blocks or longer.",
                        });
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.put)
            {
                //緑色ブロック生成のチュートリアル
                if (!poseFlag)
                {
                    if (jpMode)
                    {
                        windowText.HelpMessage("Aで尻尾の切り離し。");
                    }
                    else
                    {
                        windowText.HelpMessage("Press A.");
                    }
                }
                // The put lesson's cleared window closes the block lessons. Its next lesson is
                // neck or fall, depending on moveSimple.
                if (tutorialStageState == StageState.levelClear)
                {
                    if (jpMode)
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[4] {
                        "なお、切り離したブロックを再び食べて取り込むこともできます。",
                        "ブロックを食べたり切り離すことを利用し、",
                        "足場を作り、生き延びる道を探してみてください。",
                        "さぁ、次に進みましょう。"
                        });
                    }
                    else
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[3] {
                        "Green blocks can be eaten again, ",
                        "or used to climb up to higher places.",
                        "Let's go to the next step.",
                        });
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.neck)
            {
                #region 首のチュートリアル
                // This help line can appear only with the moveSimple scheme, because Update enters
                // the neck lesson only then.
                if (!poseFlag)
                {
                    if (jpMode)
                    {
                        windowText.HelpMessage("LBボタンかRBを押して頭だけ方向転換して、ブロックを食べろ");
                    }
                    else
                    {
                        windowText.HelpMessage("Press the Left or Right shoulder button. Eat block!");
                    }
                }
                // The neck intro uses picture 7 and describes the shoulder-button turn given by
                // the moveHead skill set in the constructor.
                if (tutorialStageState == StageState.initialize)
                {
                    if (jpMode)
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[7], new string[3] {
                        "バクテリオは前に進まずに頭だけ方向転換することもできます。",
                        "RBボタンで時計回り、LBボタンで反時計回りに回転します。",
                        "実際に動かしてブロックを食べてみましょう。"
                        });
                    }
                    else
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[7], new string[3] {
                        "Press the Left or Right shoulder button",
                        "to turn Bacterio's head without moving.",
                        "Try turning and eating the green block.",
                        });
                    }
                }
                else if (tutorialStageState == StageState.levelClear)
                {
                    if (jpMode)
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[2] {
                        "おめでとう",
                        "さて、次へ行きましょう。"
                        });
                    }
                    else
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[2] {
                        "Congratulations!",
                        "Let's go to the next step."
                        });
                    }
                }
                #endregion
            }
            else if (tutorialStageNow == TutorialStage.fall)
            {
                // The fall intro uses picture 8. It is drawn while simplePose keeps the game
                // frozen, so the blocks placed by hand stay still until A is pressed.
                if (tutorialStageState == StageState.initialize)
                {
                    if (jpMode)
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[8], new string[4] {
                        "バクテリオを殺すためのブロックが天から降ってきます。",
                        "地面に接触すると食べることのできる緑のブロックに変わります。",
                        "落下中に接触すると尻尾までの部分は強制的に切断されます。",
                        "ただし、心臓と頭がやられない限り生命に別条はありません。"
                        });
                    }
                    else
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[8], new string[5] {
                        "Falling blocks are dangerous!",
                        "Falling blocks become edible green blocks when they land.",
                        "If they land on Bacterio's body, ",
                        "his tail will turn into green blocks from that point backward.",
                        "If Bacterio's body is reduced to 1 block, he dies.",
                        });
                    }
                }
                else if (tutorialStageState == StageState.play)
                {
                    //別の場所で表示
                }
                else if (tutorialStageState == StageState.levelClear)
                {
                    // Shown after the game over that Update turns into a clear.
                    if (jpMode)
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[2] {
                        "これは、チュートリアルなので、死にはしませんご安心を。",
                        "さて、最後です。"
                        });
                    }
                    else
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[2] {
                        "Don't mind, this is tutorial.",
                        "Let's go to the next step."
                        });
                    }
                }
            }
            else if (tutorialStageNow == TutorialStage.demoStage)
            {
                // The demo help line points the player to Start, which opens the pause menu.
                if (!poseFlag)
                {
                    if (jpMode)
                    {
                        windowText.HelpMessage("操作方法が分からなければスタートを押して確認。");
                    }
                    else
                    {
                        windowText.HelpMessage("If you want help, press Start");
                    }
                }
                #region デモステージ
                // This intro is shown on first entry and again after each demo game over or
                // GoBack, since both return the phase to initialize.
                if (tutorialStageState == StageState.initialize)
                {
                    if (jpMode)
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[1] {
                        "ここまで使った知識を元にゴールまで辿り着いてください。" });
                    }
                    else
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[1] {
                        "Let's try to clear this stage." });
                    }
                }
                else if (tutorialStageState == StageState.play)
                {
                    //別の場所で表示
                }
                else if (tutorialStageState == StageState.levelClear)
                {
                    // The last window. The A press that closes it sets quitFlag in Update.
                    if (jpMode)
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[2] {
                        "おめでとう。",
                        "これですべて終わりです、一秒でも長生きすることお祈りします。"
                        });
                    }
                    else
                    {
                        windowText.DrawWindowText(windowPosition, imagePosition, textPosition, images[0], new string[2] {
                        "Congratulations!",
                        "This is the end of the tutorial.",
                        });
                    }
                }
                #endregion
            }
            #endregion
        }
    }
}
