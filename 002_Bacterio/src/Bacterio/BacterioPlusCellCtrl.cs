/*
 * Drives a chain of grid cells that the player steers over a block stage. It loads the models and
 * keeps the chain in bacterioCells with the leading cell at index 0. It turns pad input into
 * turning, one-cell moves, climbing, falling, eating a feed block to grow, dropping the tail as a
 * feed box, and swapping which end leads. Update applies these rules and sets cellState and a
 * frame counter, and Draw reads them to pick a still or animated rendering, so Update should run
 * before Draw each frame. The two chain ends are tracked in headIDCandidate, one of which is
 * headID, and every method that adds, removes or reverses cells keeps those IDs in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GardeTor;
using GardeTor.AudioCtrl;

namespace Bacterio
{
    public class BacterioPlusCellCtrl : IDisposable
    {
        #region [field]
        private GraphicsDevice graphics;
        private ContentManager content;
        private Camera camera;
        public Model bacterioHead;
        public Model bacterioHeart;
        public Model bacterioBody;
        private Model bacterioEatTop;
        private Model bacterioEatBottom;
        private SpriteBatch spBatch;
        private SpriteFont spFont;
        public int selectedHeadIDIndex;
        private int bacterioCellNum;
        /// <summary>
        /// Order matters: index 0 is the cell that moves and eats, each later cell follows the one
        /// before it, and ChangeHead reverses the list so the new head lands at index 0.
        /// </summary>
        public List<BacterioPlusCell> bacterioCells;
        /// <summary>
        /// cellState decides both whether Update accepts new commands and which render path Draw
        /// takes.
        /// </summary>
        public CellState cellState;
        /// <summary>
        /// animationCount counts Update calls since the current timed state began; the state
        /// returns to stay once it reaches animationCountMax.
        /// </summary>
        public int animationCount;
        public int animationCountMax;
        /// <summary>
        /// headID is the ID of the leading cell and is kept equal to one of the two values in
        /// headIDCandidate.
        /// </summary>
        public int headID;
        /// <summary>
        /// nextID is the ID given to the next cell grown by PreyCell; it only increases, so IDs are
        /// not reused.
        /// </summary>
        public int nextID;
        private GameSetting gameSetting;
        private PlayerStatus playerStatus;
        private Audio3DCtrl audioCtrl;
        /// <summary>
        /// One ray per cell, aimed from the cell toward the camera position, rebuilt by UpdateRay
        /// only when one of its inputs changes.
        /// </summary>
        public Ray[] rays;
        /// <summary>
        /// These three fields cache the inputs of the last ray build so UpdateRay can skip frames
        /// where nothing changed.
        /// </summary>
        private Vector3 lastCellPosition;
        private int lastCellCount;
        private Vector3 lastCameraPosition;
        public bool headRayForAutoCamera;
        private ImpactCtrl impactCtrl;
        /// <summary>
        /// Frame budgets: a change spends 2 frames per cell, an eat spends 10 frames on the jaw and
        /// then 1 per cell, and a fall or move takes 5 frames.
        /// </summary>
        private int animationCountPerChange = 2;
        private int animationCountPerEatFirst = 10;
        private int animationCountPerEatSecond = 1;
        private int animationCountPerFall = 5;
        private int animationCountPerMove = 5;
        /// <summary>
        /// IDs of the two chain ends; both get headFlag set, and the one not equal to headID
        /// follows the tail whenever the tail changes.
        /// </summary>
        public int[] headIDCandidate = new int[2];
        /// <summary>
        /// Five rays from the head toward the camera's candidate positions, rebuilt every Update;
        /// the array length sets how many candidates are read.
        /// </summary>
        public Ray[] headRay = new Ray[5];
        #endregion [field]

        #region [constructor]
        /// <summary>
        /// Loads the five cell models and the font through the content manager, then builds the
        /// starting two-cell chain at the stage start position. The PlayerStatus created here is
        /// replaced by the one passed to each Update.
        /// </summary>
        public BacterioPlusCellCtrl(GraphicsDevice g, ContentManager c, Camera cam, 
            GameSetting gSetting, Audio3DCtrl ac, StageData stData)
        {
            graphics = g;
            content = c;
            camera = cam;
            impactCtrl = new ImpactCtrl();
            gameSetting = gSetting;
            audioCtrl = ac;
            bacterioCells = new List<BacterioPlusCell>();

            bacterioHead = content.Load<Model>("bacterioHead2");
            bacterioBody = content.Load<Model>("bacDotSevenTex");
            bacterioHeart = content.Load<Model>("bacHeart");
            bacterioEatTop = content.Load<Model>("bacHeadEatTop");
            bacterioEatBottom = content.Load<Model>("bacHeadEatBottom");

            spFont = content.Load<SpriteFont>("Arial");
            spBatch = new SpriteBatch(graphics);

            playerStatus = new PlayerStatus();

            Initialize(stData.startPosition);
        }
        #endregion [constructor]


        #region [Dispose]
        /// <summary>
        /// Only the SpriteBatch is created by this class; the models and the font belong to the
        /// ContentManager and are not disposed here.
        /// </summary>
        public void Dispose()
        {
            spBatch.Dispose();
        }
        #endregion [Dispose]


        #region [Initialize]
        /// <summary>
        /// Resets to a two-cell chain: cell 0 at startPos and cell 1 one unit along +Z, both
        /// flagged as ends, with cell 0 as head and nextID starting after the two IDs in use.
        /// </summary>
        public void Initialize(Vector3 startPos)
        {
            bacterioCells.Clear();
            bacterioCells.Add(
                new BacterioPlusCell(0, new Vector3(startPos.X, startPos.Y, startPos.Z), 
                    0, true, 1, -1));
            bacterioCells.Add(
                new BacterioPlusCell(1, new Vector3(startPos.X, startPos.Y, startPos.Z+1), 
                    0, true, -1, 0));

            headIDCandidate[0] = 0;
            headIDCandidate[1] = 1;
            headID = 0;
            nextID = 2;

            // A lastCellCount of -1 never matches a real count, so the first UpdateRay after a
            // reset always rebuilds rays.
            rays = new Ray[2];
            lastCellPosition = Vector3.Zero;
            lastCellCount = -1;
            lastCameraPosition = Vector3.Zero;

            cellState = CellState.stay;
        }
        #endregion [Initialize]


        #region [Update]
        /// <summary>
        /// One frame of game logic. New commands are accepted only in the listed states, which
        /// leave out fall, so a command can cut short a running move, eat or change animation.
        /// Whatever state is set this frame is advanced one tick by the block at the end, so Draw
        /// first sees animationCount as 1.
        /// </summary>
        public void Update(ref StageData stData, ref List<BacterioPlusFallBox> fallBoxes, PadCtrl padCtrl, Camera cam, PlayerStatus ps)
        {
            // The caller's PlayerStatus replaces the stored one on every call.
            playerStatus = ps;

            // Both ray sets are built before any step, so they reflect where the chain stood at
            // the start of this frame.
            UpdateRay(cam);
            UpdateHeadRay(cam);

            if((cellState == CellState.stay) || (cellState == CellState.change) || 
                (cellState == CellState.eat) || (cellState == CellState.eatFail) || (cellState == CellState.born) ||
                (cellState == CellState.move)){

                Vector3 moveVec = new Vector3(0f,0f,0f);

                // Falling comes before any movement input: when nothing holds the head up, the
                // chain goes one unit down and the turn or move input is skipped this frame.
                // Because moveVec is then non-zero, the move block below also runs; it does the
                // actual shift through MoveCells and leaves the state as move, which has the same
                // five-frame length.
                if(CheckFreeFall(stData)){
                    moveVec = new Vector3(0f,-1f,0f);
                    audioCtrl.SoundPlay("se_fall");
                    cellState = CellState.fall;
                    SetFallAnimation(moveVec);
                    animationCount = 0;
                    animationCountMax = animationCountPerFall;

                    padCtrl.SetVibrate(1.0f, 1.0f, 0.1f, 0.5f);
                }
                else{

                    // Input priority: a shoulder button only turns the head. Otherwise, in
                    // non-simple mode with no trigger held, the pad or stick only turns the head.
                    // In every other case UpdatePadAndMove may return a step.
                    if(padCtrl.clickLB || padCtrl.clickRB)
                    {
                        SkillMoveHeadLR(padCtrl);
                    }
                    else if ((gameSetting.moveSimple == false) && 
                        (padCtrl.triggerRPress == false) && (padCtrl.triggerLPress == false)) 
                    {
                        SkillMoveHeadStickAndTrigger(padCtrl, cam);
                    }
                    else
                    {
                        moveVec = UpdatePadAndMove(stData, padCtrl, cam, fallBoxes);
                    }
                    
                    // With the climb-down option on, pressing Y asks ClimbDown for a step, and a
                    // non-zero result replaces any move chosen above.
                    if (gameSetting.useClimbDownButton && padCtrl.clickY)
                    {
                        Vector3 movec = ClimbDown(stData);
                        if (movec != Vector3.Zero) {
                            moveVec = movec;
                        }
                    }
                }

                

                // SetMoveAnimation must see the positions before MoveCells shifts them, because it
                // stores the current cells as start points and each predecessor's place as the
                // goal.
                if(moveVec != Vector3.Zero){
                    cellState = CellState.move;
                    SetMoveAnimation(moveVec);
                    animationCount = 0;
                    animationCountMax = animationCountPerMove;
                    MoveCells(moveVec);
                }

                // Action buttons are read after movement, so eating, dropping or swapping acts on
                // the chain after this frame's step. Only one of X, A and B is handled per frame,
                // in that order.
                if (padCtrl.clickX)
                {
                    if (PreyCell(ref stData))
                    {
                        cellState = CellState.eat;
                        animationCount = 0;
                        // The eat length covers the 10-frame jaw phase plus one frame per cell
                        // except the new tail. For example, growing from 3 to 4 cells gives
                        // (4-1)*1+10 = 13 frames.
                        animationCountMax = (bacterioCells.Count-1) * animationCountPerEatSecond + animationCountPerEatFirst;
                    }
                    else {
                        cellState = CellState.eatFail;
                        animationCount = 0;
                        animationCountMax = animationCountPerEatFirst;
                    }
                }
                else if (padCtrl.clickA)
                {
                    // BornFloor does not change cellState, so no timed animation follows a drop.
                    BornFloor(stData, ref fallBoxes);
                }
                else if (padCtrl.clickB)
                {
                    ChangeHead();
                    cellState = CellState.change;
                    animationCount = 0;
                    // A change lasts two frames per cell, so 4 cells give 8 frames, during which
                    // Draw slides the head model along the chain.
                    animationCountMax = bacterioCells.Count * animationCountPerChange;
                }
            }
            else if(cellState == CellState.fall){
                // This counter advances only for a state that was already fall when Update began.
                animationCount++;
                if(animationCount >= animationCountMax){
                    cellState = CellState.stay;
                }
            }
            

            

            // Each timed state ends the same way: one tick per Update, and back to stay once the
            // count reaches its maximum.
            if(cellState == CellState.change){
                animationCount++;
                if(animationCount >= animationCountMax){
                    cellState = CellState.stay;
                }
            }
            else if((cellState == CellState.eat) || (cellState == CellState.eatFail)){
                animationCount++;
                if(animationCount >= animationCountMax){
                    cellState = CellState.stay;
                }
            }
            else if(cellState == CellState.born){
                animationCount++;
                if(animationCount >= animationCountMax){
                    cellState = CellState.stay;
                }
            }
            else if(cellState == CellState.move){
                animationCount++;
                if(animationCount >= animationCountMax){
                    cellState = CellState.stay;
                }
            }
        }
        /// <summary>
        /// Asks the camera to refresh its candidate positions around the head using a quarter-pi
        /// angle, then aims each headRay from the head toward the matching candidate. The camera
        /// must expose at least as many candidates as headRay has entries.
        /// </summary>
        private void UpdateHeadRay(Camera cam)
        {
            cam.UpdateCandidate(bacterioCells[0].position, (float)(Math.PI / 4.0));
            for (int i = 0; i < headRay.Length; i++) {
                headRay[i] = new Ray(bacterioCells[0].position, cam.cameraCanPosition[i] - bacterioCells[0].position);
            }
        }
        /// <summary>
        /// Rebuilds the per-cell camera rays only when the head position, the cell count or the
        /// camera position differs from the previous call; otherwise the existing array is kept.
        /// </summary>
        private void UpdateRay(Camera camera)
        {
            if (bacterioCells[0].position != lastCellPosition || bacterioCells.Count != lastCellCount || camera.cameraPosition!=lastCameraPosition)
            {
                rays = new Ray[bacterioCells.Count];
                for (int i = 0; i < bacterioCells.Count; i++)
                {
                    rays[i] = new Ray(bacterioCells[i].position, camera.cameraPosition - bacterioCells[i].position);
                }
            }

            // The cache is refreshed on every call, whether or not a rebuild happened.
            lastCellPosition = bacterioCells[0].position;
            lastCellCount = bacterioCells.Count;
            lastCameraPosition = camera.cameraPosition;
        }

        /// <summary>
        /// Removes every cell from deathIDIndex to the tail and returns one feed fall box per
        /// removed cell, built from the cell's integer X, Z and Y in that argument order.
        /// deathIDIndex must lie between 0 and the cell count, because a larger value gives a
        /// negative array size and throws. With 5 cells and deathIDIndex 3, cells 3 and 4 become
        /// boxes and 3 cells remain.
        /// </summary>
        public BacterioPlusFallBox[] KillCells(int deathIDIndex)
        {
            int killNumOld = bacterioCells.Count - deathIDIndex;
            BacterioPlusFallBox[] fb = new BacterioPlusFallBox[killNumOld];
            for (int i = 0; i < killNumOld; i++)
            {
                fb[i] = new BacterioPlusFallBox((int)bacterioCells[i + deathIDIndex].position.X, 
                    (int)bacterioCells[i + deathIDIndex].position.Z, (int)bacterioCells[i + deathIDIndex].position.Y, 
                    Blocks.feed);
            }
            // Removing from the end each time works because the removed cells are exactly the last
            // killNumOld entries.
            for (int i = 0; i < killNumOld; i++)
            {
                bacterioCells.RemoveAt(bacterioCells.Count - 1);
            }
            // The candidate slot that is not the head moves to the new tail's ID; with fewer than
            // two cells left, the candidates are not touched.
            if (bacterioCells.Count >= 2)
            {
                if (headID != headIDCandidate[0])
                {
                    headIDCandidate[0] = bacterioCells[bacterioCells.Count - 1].ID;
                }
                else
                {
                    headIDCandidate[1] = bacterioCells[bacterioCells.Count - 1].ID;
                }
            }

            return fb;
        }

        /// <summary>
        /// Drops the tail cell as a feed fall box and shortens the chain by one, but only when more
        /// than two cells remain. It refuses with the se_noSuiside sound when a three-cell chain
        /// has its tail directly on top of cell 1, and when the tail is in the same column as, and
        /// higher than, the head or cell 1.
        /// </summary>
        private void BornFloor(StageData stData, ref List<BacterioPlusFallBox> fallBoxes)
        {
            if (bacterioCells.Count > 2)
            {
                    if(bacterioCells.Count == 3 && 
                        bacterioCells[1].position.X == bacterioCells[2].position.X &&
                        bacterioCells[1].position.Z == bacterioCells[2].position.Z &&
                        bacterioCells[1].position.Y + 1.0f == bacterioCells[2].position.Y)
                    {
                        audioCtrl.SoundPlay("se_noSuiside");
                        return;
                    }
                    if ((bacterioCells[bacterioCells.Count - 1].position.X == bacterioCells[0].position.X &&
                          bacterioCells[bacterioCells.Count - 1].position.Z == bacterioCells[0].position.Z &&
                          bacterioCells[bacterioCells.Count - 1].position.Y > bacterioCells[0].position.Y) ||
                        (bacterioCells[bacterioCells.Count - 1].position.X == bacterioCells[1].position.X &&
                        bacterioCells[bacterioCells.Count - 1].position.Z == bacterioCells[1].position.Z &&
                        bacterioCells[bacterioCells.Count - 1].position.Y > bacterioCells[1].position.Y))
                        {
                        audioCtrl.SoundPlay("se_noSuiside");
                        return;
                    }
                    //入れ替えた後もHeadCandidateである方か入れ替える方か
                    int hCIndex = 0;
                    // The slot that does not hold headID is the one tracking the tail; if both
                    // slots equal headID, the first slot is used.
                    if (headID != headIDCandidate[0]){ hCIndex = 0; }
                    else if (headID != headIDCandidate[1]) { hCIndex = 1; }
                    // The box takes the tail's integer X, Z and Y in that order, the same as
                    // KillCells.
                    fallBoxes.Add(new BacterioPlusFallBox((int)bacterioCells[bacterioCells.Count - 1].position.X, 
                        (int)bacterioCells[bacterioCells.Count - 1].position.Z, (int)bacterioCells[bacterioCells.Count - 1].position.Y, 
                        Blocks.feed));
                    bacterioCells.RemoveAt(bacterioCells.Count - 1);
                    // The cell that is now last becomes an end: it loses its child link and gets
                    // headFlag set, like the other end.
                    bacterioCells[bacterioCells.Count - 1].childID = -1;
                    bacterioCells[bacterioCells.Count - 1].headFlag = true;
                    if (hCIndex == 0)
                    {
                        headIDCandidate[0] = bacterioCells[bacterioCells.Count - 1].ID;
                    }
                    else
                    {
                        headIDCandidate[1] = bacterioCells[bacterioCells.Count - 1].ID;
                    }
                    // The put sound is placed at the new tail's position.
                    audioCtrl.SoundPlay("se_put", bacterioCells[bacterioCells.Count - 1].position, Vector3.Up, Vector3.Forward, Vector3.Zero);
            }
        }

        /// <summary>
        /// Makes the other end the head. headID switches to the candidate it does not equal, every
        /// cell's parent and child links are swapped, and the list is reversed. For IDs [0,1,2]
        /// with head 0 and candidates {0,2}, the result is head 2 and order [2,1,0].
        /// </summary>
        private void ChangeHead()
        {
            if (headID != headIDCandidate[0])
            {
                headID = headIDCandidate[0];
            }
            else if (headID != headIDCandidate[1])
            {
                headID = headIDCandidate[1];
            }
            for (int i = 0; i < bacterioCells.Count; i++)
            {
                int wk = bacterioCells[i].parentID;
                bacterioCells[i].parentID = bacterioCells[i].childID;
                bacterioCells[i].childID = wk;
            }
            // Without the reverse, movement would still lead from index 0, the old end, while the
            // head model would be drawn at the cell named by the new headID.
            bacterioCells.Reverse();

            audioCtrl.SoundPlay("se_changeHead3");
        }

        /// <summary>
        /// Eats the feed block directly in front of the head when stData.FeedBlock reports true for
        /// that cell. The cell in front is chosen from rotateY, where 0 is +X, 3 is +Z, 2 is -X and
        /// 1 is -Z. On success the head steps into that cell and the chain grows by one at the
        /// tail. Either way, a sound plays at the head's position.
        /// </summary>
        private bool PreyCell(ref StageData stData)
        {
            int rotY = bacterioCells[0].rotateY;
            bool preyFlag = false;
            Vector3 newPos = Vector3.Zero;
            if (rotY == 0)
            {
                if (stData.FeedBlock(new Vector3(bacterioCells[0].position.X + 1.0f, bacterioCells[0].position.Y, bacterioCells[0].position.Z)))
                {
                    newPos = new Vector3(bacterioCells[0].position.X + 1.0f, bacterioCells[0].position.Y, bacterioCells[0].position.Z);
                    preyFlag = true;
                }
            }
            else if (rotY == 3)
            {
                if (stData.FeedBlock(new Vector3(bacterioCells[0].position.X, bacterioCells[0].position.Y, bacterioCells[0].position.Z + 1.0f)))
                {
                    newPos = new Vector3(bacterioCells[0].position.X, bacterioCells[0].position.Y, bacterioCells[0].position.Z + 1.0f);
                    preyFlag = true;
                }
            }
            else if (rotY == 2)
            {
                if (stData.FeedBlock(new Vector3(bacterioCells[0].position.X - 1.0f, bacterioCells[0].position.Y, bacterioCells[0].position.Z)))
                {
                    newPos = new Vector3(bacterioCells[0].position.X - 1.0f, bacterioCells[0].position.Y, bacterioCells[0].position.Z);
                    preyFlag = true;
                }
            }
            else if (rotY == 1)
            {
                if (stData.FeedBlock(new Vector3(bacterioCells[0].position.X, bacterioCells[0].position.Y, bacterioCells[0].position.Z - 1.0f)))
                {
                    newPos = new Vector3(bacterioCells[0].position.X, bacterioCells[0].position.Y, bacterioCells[0].position.Z - 1.0f);
                    preyFlag = true;
                }
            }
            if (preyFlag)
            {
                // The new cell starts on the old tail's position and facing and takes over the
                // tail role.
                bacterioCells.Add(new BacterioPlusCell(nextID, bacterioCells[bacterioCells.Count - 1].position,
                    bacterioCells[bacterioCells.Count - 1].rotateY, true, -1, bacterioCells[bacterioCells.Count - 1].ID));
                // Each middle cell takes its predecessor's position, walking backward so no value
                // is read after it has been overwritten. Tracing [A,B,C] eating at F: the append
                // gives [A,B,C,C], the loop gives [A,A,B,C], and setting the head gives [F,A,B,C].
                // Facings are not shifted.
                for (int i = bacterioCells.Count - 2; i > 0; i--)
                {
                    bacterioCells[i].position =  bacterioCells[i-1].position;
                }
                bacterioCells[bacterioCells.Count - 2].childID = nextID;
                bacterioCells[bacterioCells.Count - 2].headFlag = false;
                bacterioCells[0].position = newPos;
                bacterioCells[0].rotateY = rotY;
                // The candidate slot that does not hold headID now points at the new tail.
                if (headID != headIDCandidate[0])
                {
                    headIDCandidate[0] = nextID;
                }
                else if (headID != headIDCandidate[1])
                {
                    headIDCandidate[1] = nextID;
                }
                nextID++;

                audioCtrl.SoundPlay("se_eat", bacterioCells[0].position, Vector3.Up, Vector3.Forward, Vector3.Zero);
            }
            else
            {
                audioCtrl.SoundPlay("se_noSuiside", bacterioCells[0].position, Vector3.Up, Vector3.Forward, Vector3.Zero);
            }

            return preyFlag;
        }

        /// <summary>
        /// Works with the climb-down button: it checks the cell in front of the head through
        /// stData.CheckClimbDown and returns the step to take. A climb result gives a straight-up
        /// step, a down result gives one horizontal step in the facing direction, and anything else
        /// gives zero, which Update treats as no move.
        /// </summary>
        private Vector3 ClimbDown(StageData stData)
        {
            int rotY = bacterioCells[0].rotateY;
            bool upFlag = false;
            Vector3 newPos = Vector3.Zero;

            bool downFlag = false;
            Vector3 newPosDown = Vector3.Zero;

            ClimbOrDown check;
            if (rotY == 0)
            {
                check = stData.CheckClimbDown(new Vector3(bacterioCells[0].position.X + 1, bacterioCells[0].position.Y, bacterioCells[0].position.Z));
                if (check == ClimbOrDown.climb)
                {
                    newPos = new Vector3(0, 1, 0);
                    upFlag = true;
                }
                else if (check == ClimbOrDown.down)
                {
                    newPosDown = new Vector3(1, 0, 0);
                    downFlag = true;
                }
                
            }
            else if (rotY == 3)
            {
                check = stData.CheckClimbDown(new Vector3(bacterioCells[0].position.X, bacterioCells[0].position.Y, bacterioCells[0].position.Z + 1));
                if (check == ClimbOrDown.climb)
                {
                    newPos = new Vector3(0, 1, 0);
                    upFlag = true;
                }
                else if (check == ClimbOrDown.down)
                {
                    newPosDown = new Vector3(0, 0, 1);
                    downFlag = true;
                }
                
            }
            else if (rotY == 2)
            {
                check = stData.CheckClimbDown(new Vector3(bacterioCells[0].position.X - 1, bacterioCells[0].position.Y, bacterioCells[0].position.Z));
                if (check == ClimbOrDown.climb)
                {
                    newPos = new Vector3(0, 1, 0);
                    upFlag = true;
                }
                else if (check == ClimbOrDown.down)
                {
                    newPosDown = new Vector3(-1, 0, 0);
                    downFlag = true;
                }
            }
            else if (rotY == 1)
            {
                check = stData.CheckClimbDown(new Vector3(bacterioCells[0].position.X, bacterioCells[0].position.Y, bacterioCells[0].position.Z - 1));
                if (check == ClimbOrDown.climb)
                {
                    newPos = new Vector3(0, 1, 0);
                    upFlag = true;
                }
                else if (check == ClimbOrDown.down)
                {
                    newPosDown = new Vector3(0, 0, -1);
                    downFlag = true;
                }
            }

            // The climb is refused when the head already sits exactly one unit above cell 1, as it
            // does right after a previous upward step, so two rises in a row are not allowed.
            if(upFlag){
                if (bacterioCells[0].position.Y == bacterioCells[1].position.Y + 1)
                {
                    return Vector3.Zero;
                }
                return newPos;
            }else if (downFlag)
            {
                // No downward part is returned; if nothing supports the new head position,
                // CheckFreeFall starts a fall on a later Update.
                return newPosDown;
            }else{
                return Vector3.Zero;
            }
        }

        /// <summary>
        /// Copies every logical field, the ID included, from the cell at index2 onto the cell at
        /// index1; the draw positions are left as they are.
        /// </summary>
        private void CopyBacterioCellsInfo(int index1, int index2)
        {
            bacterioCells[index1].childID = bacterioCells[index2].childID;
            bacterioCells[index1].headFlag = bacterioCells[index2].headFlag;
            bacterioCells[index1].ID = bacterioCells[index2].ID;
            bacterioCells[index1].parentID = bacterioCells[index2].parentID;
            bacterioCells[index1].position = bacterioCells[index2].position;
            bacterioCells[index1].rotateY = bacterioCells[index2].rotateY;
        }

        /// <summary>
        /// Snake-style step: from the tail forward, each cell takes its predecessor's position and
        /// facing, then the head moves by moveVec. For [A,B,C] and +X, the result is [A+X,A,B] with
        /// the head facing 0.
        /// </summary>
        private void MoveCells(Vector3 moveVec)
        {
            for (int i = bacterioCells.Count - 1; i > 0; i--)
            {
                bacterioCells[i].position = bacterioCells[i - 1].position;
                bacterioCells[i].rotateY = bacterioCells[i - 1].rotateY;
            }
            bacterioCells[0].position = bacterioCells[0].position + moveVec;


            // The head's facing follows the horizontal part of moveVec using the same codes as
            // PreyCell; a purely vertical step keeps the head's current facing.
            if (moveVec.X > 0)
            {
                bacterioCells[0].rotateY = 0;
            }
            else if (moveVec.X < 0)
            {
                bacterioCells[0].rotateY = 2;
            }
            else if (moveVec.Z > 0)
            {
                bacterioCells[0].rotateY = 3;
            }
            else if (moveVec.Z < 0)
            {
                bacterioCells[0].rotateY = 1;
            }
        }

        /// <summary>
        /// Records each cell's current position as its animation start and the place it will have
        /// after MoveCells as its goal: the predecessor's position for body cells and position plus
        /// moveVec for the head. It must run before MoveCells.
        /// </summary>
        private void SetFallAnimation(Vector3 moveVec)
        {
            for (int i = 0; i < bacterioCells.Count; i++)
            {
                bacterioCells[i].drawPositionStart = bacterioCells[i].position;
            }
            for (int i = 1; i < bacterioCells.Count; i++)
            {
                bacterioCells[i].drawPositionGoal = bacterioCells[i - 1].position;
            }
            bacterioCells[0].drawPositionGoal = bacterioCells[0].position + moveVec;
        }
        /// <summary>
        /// Same start and goal rule as SetFallAnimation; Update calls it for every step it takes,
        /// falls included.
        /// </summary>
        private void SetMoveAnimation(Vector3 moveVec)
        {
            for (int i = 0; i < bacterioCells.Count; i++)
            {
                bacterioCells[i].drawPositionStart = bacterioCells[i].position;
            }
            for (int i = 1; i < bacterioCells.Count; i++)
            {
                bacterioCells[i].drawPositionGoal = bacterioCells[i - 1].position;
            }
            bacterioCells[0].drawPositionGoal = bacterioCells[0].position + moveVec;
        }

        /// <summary>
        /// Returns false when a stage block lies under the head, or when any body cell is in the
        /// head's column at least one unit lower, so the chain can rest on itself; otherwise it
        /// returns true. Only the head's support is checked.
        /// </summary>
        private bool CheckFreeFall(StageData stData)
        {
            if (stData.CheckStageBlock(new Vector3(bacterioCells[0].position.X, bacterioCells[0].position.Y - 1, bacterioCells[0].position.Z)))
            {
                return false;
            }
            else
            {
                for (int i = 1; i < bacterioCells.Count; i++)
                {
                    // Any body cell lower in the column counts as support, not only the one
                    // directly beneath the head.
                    if (bacterioCells[0].position.X == bacterioCells[i].position.X &&
                        bacterioCells[0].position.Z == bacterioCells[i].position.Z &&
                        bacterioCells[0].position.Y >= bacterioCells[i].position.Y + 1)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Turns the head a quarter step without moving it: LB adds one, RB subtracts one, and the
        /// value wraps into 0..3. For example, 0 with RB becomes -1 and then 3.
        /// </summary>
        private void SkillMoveHeadLR(PadCtrl padCtrl)
        {
            if (padCtrl.clickLB || padCtrl.clickRB)
            {
                if (padCtrl.clickLB)
                {
                    bacterioCells[0].rotateY += 1;
                }
                else if (padCtrl.clickRB)
                {
                    bacterioCells[0].rotateY -= 1;
                }
                while (bacterioCells[0].rotateY < 0)
                {
                    bacterioCells[0].rotateY += 4;
                }
                // The modulo handles the 4 that LB produces from 3.
                bacterioCells[0].rotateY = bacterioCells[0].rotateY % 4;
            }
        }

        /// <summary>
        /// Turns the head toward the pad or stick direction without moving it; only cell 0's
        /// rotateY changes. Pad directions are taken relative to the camera's dominant horizontal
        /// axis, and the stick is matched against the camera's flattened forward and right vectors.
        /// With no direction input, headDir stays -1 and the facing is kept.
        /// </summary>
        private void SkillMoveHeadStickAndTrigger(PadCtrl padCtrl, Camera cam)
        {
            Vector3 moveVec = Vector3.Zero;


            #region [3d]
            int camDir = -1;
            int headDir = -1;

            Vector3 cameraForward = cam.view.Forward;
            // Forward's X is negated before use, and the right vector below gets the same sign
            // flip, so both are compared in the same frame.
            cameraForward.X = -cameraForward.X;

            int cameraLoop = 0;
            // The loop body runs once and always breaks, so it serves only as a block.
            while (cameraLoop == 0)
            {
                // camDir snaps the camera forward to its larger horizontal component: 0 for +X, 2
                // for -X, 1 for +Z and 3 for -Z. headDir uses this numbering, which differs from
                // rotateY; the conversion happens through moveVec below.
                if (Math.Abs(cameraForward.X) > Math.Abs(cameraForward.Z))
                {
                    if (cameraForward.X > 0)
                    {
                        camDir = 0;
                    }
                    else
                    {
                        camDir = 2;
                    }
                }
                else
                {
                    if (cameraForward.Z > 0)
                    {
                        camDir = 1;
                    }
                    else
                    {
                        camDir = 3;
                    }
                }
                // Up maps to camDir, and right, down and left add one, two and three modulo 4.
                // With camDir 3, right gives 0, down gives 1 and left gives 2.
                if (padCtrl.clickU)
                {
                    headDir = camDir;
                }
                else if (padCtrl.clickR)
                {
                    headDir = (camDir + 1) % 4;
                }
                else if (padCtrl.clickD)
                {
                    headDir = (camDir + 2) % 4;
                }
                else if (padCtrl.clickL)
                {
                    headDir = (camDir + 3) % 4;
                }
                else if (padCtrl.stickLU || padCtrl.stickLR || padCtrl.stickLD || padCtrl.stickLL)
                {
                    Vector2 v1 = new Vector2(padCtrl.stickL.X, padCtrl.stickL.Y);
                    Vector2 v2 = new Vector2(cameraForward.X, cameraForward.Z);
                    Vector3 v3wk = cam.view.Right;
                    Vector2 v3 = new Vector2(-v3wk.X, v3wk.Z); //-x,y

                    // These are cosines against forward and right. 0.7071 is cos 45 degrees, so a
                    // stick within 45 degrees of forward gives 1 and within 45 degrees of backward
                    // gives 3; the rest is split by the sign against right. If a vector has zero
                    // length, the cosines are NaN, every comparison fails and headDir becomes 0.
                    float cosTheta = Vector2.Dot(v1, v2) / v1.Length() / v2.Length();
                    float cos2Theta = Vector2.Dot(v1, v3) / v1.Length() / v3.Length();

                    float lineB = 0.7071f;
                    if (cosTheta >= lineB)
                    {
                        headDir = 1;
                    }
                    else if (cosTheta <= -lineB)
                    {
                        headDir = 3;
                    }else if (cos2Theta >= 0.0f)
                    {
                        headDir = 2;
                    }else{
                        headDir = 0;
                    }
                }
                break;
            }

            Vector3 moveHeadVec = bacterioCells[0].position;
            if (headDir == 0)
            {
                moveHeadVec.X += 1.0f;
                moveVec += new Vector3(1f, 0f, 0f);
            }
            else if (headDir == 1)
            {
                moveHeadVec.Z += 1.0f;
                moveVec += new Vector3(0f, 0f, 1f);
            }
            else if (headDir == 2)
            {
                moveHeadVec.X -= 1.0f;
                moveVec += new Vector3(-1f, 0f, 0f);
            }
            else if (headDir == 3)
            {
                moveHeadVec.Z -= 1.0f;
                moveVec += new Vector3(0f, 0f, -1f);
            }
            #endregion
            

            // headDir values 0, 1, 2 and 3 become rotateY 0, 3, 2 and 1 through the sign of
            // moveVec.
            if (moveVec.X > 0)
            {
                bacterioCells[0].rotateY = 0;
            }
            else if (moveVec.X < 0)
            {
                bacterioCells[0].rotateY = 2;
            }
            else if (moveVec.Z > 0)
            {
                bacterioCells[0].rotateY = 3;
            }
            else if (moveVec.Z < 0)
            {
                bacterioCells[0].rotateY = 1;
            }
        }

        /// <summary>
        /// Turns this frame's input into a one-cell step for the head, or zero when there is no
        /// input or the step is refused; most refusals play a sound. In simple mode the pad or
        /// stick picks the direction; otherwise a held trigger steps along the head's facing. The
        /// checks after that run in order, and the first one that fails decides the result.
        /// </summary>
        private Vector3 UpdatePadAndMove(StageData stData, PadCtrl padCtrl, Camera cam, List<BacterioPlusFallBox> fallBoxes)
        {
            Vector3 moveVec = new Vector3(0, 0, 0);

            #region [3d]
            int camDir = -1;
            int headDir = -1; 

            Vector3 cameraForward = cam.view.Forward;
            cameraForward.X = -cameraForward.X;

            int cameraLoop = 0;
            while (cameraLoop == 0)
            {
                if (Math.Abs(cameraForward.X) > Math.Abs(cameraForward.Z))
                {
                    if (cameraForward.X > 0)
                    {
                        camDir = 0;
                    }
                    else
                    {
                        camDir = 2;
                    }
                }
                else
                {
                    if (cameraForward.Z > 0)
                    {
                        camDir = 1;
                    }
                    else
                    {
                        camDir = 3;
                    }
                }

                if (padCtrl.clickU)
                {
                    headDir = camDir;
                }
                else if (padCtrl.clickR)
                {
                    headDir = (camDir + 1) % 4;
                }
                else if (padCtrl.clickD)
                {
                    headDir = (camDir + 2) % 4;
                }
                else if (padCtrl.clickL)
                {
                    headDir = (camDir + 3) % 4;
                }
                else if (padCtrl.stickLUTilt || padCtrl.stickLRTilt || padCtrl.stickLDTilt || padCtrl.stickLLTilt)
                {
                    Vector2 v1 = new Vector2(padCtrl.stickL.X, padCtrl.stickL.Y);
                    Vector2 v2 = new Vector2(cameraForward.X, cameraForward.Z);
                    Vector3 v3wk = cam.view.Right;
                    Vector2 v3 = new Vector2(-v3wk.X, v3wk.Z); //-x,y

                    float cosTheta = Vector2.Dot(v1, v2) / v1.Length() / v2.Length();
                    float cos2Theta = Vector2.Dot(v1, v3) / v1.Length() / v3.Length();

                    float lineB = 0.7071f;
                    // Unlike SkillMoveHeadStickAndTrigger, these comparisons are strict, and
                    // headDir 2 needs a cosine above 0.7071 against right rather than just zero or
                    // more; every other case falls to 0.
                    if (cosTheta > lineB)
                    {
                        headDir = 1;
                    }
                    else if (cosTheta < -lineB)
                    {
                        headDir = 3;
                    }
                    else if (cos2Theta > lineB)
                    {
                        headDir = 2;
                    }else{
                        headDir = 0;
                    }
                }
                break;
            }
            Vector3 moveHeadVec = bacterioCells[0].position;
            #endregion
            

            #region [moveSimple]
            if (gameSetting.moveSimple)
            {
                if (headDir == 0)
                {
                    moveHeadVec.X += 1.0f;
                    moveVec += new Vector3(1f, 0f, 0f);
                }
                else if (headDir == 1)
                {
                    moveHeadVec.Z += 1.0f;
                    moveVec += new Vector3(0f, 0f, 1f);
                }
                else if (headDir == 2)
                {
                    moveHeadVec.X -= 1.0f;
                    moveVec += new Vector3(-1f, 0f, 0f);
                }
                else if (headDir == 3)
                {
                    moveHeadVec.Z -= 1.0f;
                    moveVec += new Vector3(0f, 0f, -1f);
                }
            }
            else
            {
                // Non-simple mode: a held trigger steps one unit along the head's current facing,
                // using the rotateY codes 0 = +X, 1 = -Z, 2 = -X, 3 = +Z.
                int bvNow = bacterioCells[0].rotateY;
                if (padCtrl.triggerLPress || padCtrl.triggerRPress)
                {
                    if (bvNow == 0)
                    {
                        moveHeadVec.X += 1.0f;
                        moveVec += new Vector3(1f, 0f, 0f);
                    }
                    else if (bvNow == 1)
                    {
                        moveHeadVec.Z -= 1.0f;
                        moveVec += new Vector3(0f, 0f, -1f);
                    }
                    else if (bvNow == 2)
                    {
                        moveHeadVec.X -= 1.0f;
                        moveVec += new Vector3(-1f, 0f, 0f);
                    }
                    else if (bvNow == 3)
                    {
                        moveHeadVec.Z += 1.0f;
                        moveVec += new Vector3(0f, 0f, 1f);
                    }
                }
            }
            #endregion

            // No step happens unless the mode's own inputs are active: a pad direction or a tilted
            // stick in simple mode, a trigger otherwise.
            if ((gameSetting.moveSimple &&!padCtrl.clickR && !padCtrl.clickL && !padCtrl.clickU && !padCtrl.clickD &&
                    !padCtrl.stickLDTilt && !padCtrl.stickLUTilt && !padCtrl.stickLLTilt && !padCtrl.stickLRTilt)
                || (!gameSetting.moveSimple && !padCtrl.triggerLPress && !padCtrl.triggerRPress))
            {
                return Vector3.Zero;
            }

            // The target must first pass the stage's foothold check.
            if (stData.CheckStageBlockFootHold(moveHeadVec) == false) 
            {
                return Vector3.Zero;
            }

            // Refuses when a fall box stands in the target column at the target height or one
            // above. GetDistanceFromFallboxes returns float.MaxValue when no such box exists,
            // which passes this test.
            float distWk = GetDistanceFromFallboxes(fallBoxes, moveHeadVec);
            if (distWk <= 1 && distWk >= -1)
            {
                audioCtrl.SoundPlay("se_noGo");
                return Vector3.Zero;
            }
            // Also refuses any target column that has a fall box below the target height.
            if (CheckExistUnderFallboxes(fallBoxes, moveHeadVec))
            {
                audioCtrl.SoundPlay("se_noGo");
                return Vector3.Zero;
            }
            // Refuses when the target cell and the two cells below it are all empty.
            if ((stData.CheckStageBlock(new Vector3(moveHeadVec.X, bacterioCells[0].position.Y - 0, moveHeadVec.Z)) == false) &&
                (stData.CheckStageBlock(new Vector3(moveHeadVec.X, bacterioCells[0].position.Y - 1, moveHeadVec.Z)) == false) &&
                (stData.CheckStageBlock(new Vector3(moveHeadVec.X, bacterioCells[0].position.Y - 2, moveHeadVec.Z)) == false))
            {
                audioCtrl.SoundPlay("se_noDown");
                return new Vector3(0, 0, 0);
            }
            // Refuses a wall two blocks high at the target.
            if ((stData.CheckStageBlock(new Vector3(moveHeadVec.X, bacterioCells[0].position.Y, moveHeadVec.Z)) == true) &&
                (stData.CheckStageBlock(new Vector3(moveHeadVec.X, bacterioCells[0].position.Y + 1, moveHeadVec.Z)) == true))
            {
                audioCtrl.SoundPlay("se_noUp");
                return new Vector3(0, 0, 0);
            }
            // With the climb-down option on, a target with no block at head height or just below
            // is left to the Y button and ClimbDown, so the step is dropped silently unless Y is
            // pressed.
            if (stData.CheckStageBlock(new Vector3(moveHeadVec.X, bacterioCells[0].position.Y, moveHeadVec.Z)) == false &&
                stData.CheckStageBlock(new Vector3(moveHeadVec.X, bacterioCells[0].position.Y - 1, moveHeadVec.Z)) == false &&
                gameSetting.useClimbDownButton && padCtrl.clickY == false)
            {
                return new Vector3(0, 0, 0);
            }

            // A single block at head height with free space above it is a step up. With the
            // climb-down option on, this case is left to ClimbDown. Otherwise the head must stand
            // on a block and have no block above it; the step then becomes a straight rise of one
            // unit, and moveHeadVec is retargeted for the occupancy test below.
            if (stData.CheckStageBlock(new Vector3(moveHeadVec.X, bacterioCells[0].position.Y, moveHeadVec.Z)) == true &&
                stData.CheckStageBlock(new Vector3(moveHeadVec.X, bacterioCells[0].position.Y + 1, moveHeadVec.Z)) == false)
            {
                if (gameSetting.useClimbDownButton)
                {
                    return new Vector3(0, 0, 0);
                }
                else {
                    if (stData.CheckStageBlock(
                        new Vector3(bacterioCells[0].position.X, bacterioCells[0].position.Y - 1, bacterioCells[0].position.Z))
                        == false) {
                        audioCtrl.SoundPlay("se_noUp");
                        return new Vector3(0, 0, 0);
                    }
                    else {
                        if (stData.CheckStageBlock(
                            new Vector3(bacterioCells[0].position.X, bacterioCells[0].position.Y + 1, bacterioCells[0].position.Z))
                            == true) {
                            audioCtrl.SoundPlay("se_noUp");
                            return new Vector3(0, 0, 0);
                        }
                        moveVec = new Vector3(0, 1, 0);
                        moveHeadVec = bacterioCells[0].position + moveVec;
                    }
                }
            }
            // Finally, no step may enter a cell the chain already occupies.
            for (int i = 0; i < bacterioCells.Count; i++)
            {
                if (moveHeadVec == bacterioCells[i].position)
                {
                    audioCtrl.SoundPlay("se_noBack");
                    return new Vector3(0, 0, 0);
                }
            }

            return moveVec;
        }
        #region [Update] fallBoxes

        /// <summary>
        /// Returns the smallest height by which a fall box in the target's column sits at or above
        /// the target, or float.MaxValue if there is none. With boxes at y 5 and 7 over a target at
        /// y 4, it returns 1.
        /// </summary>
        float GetDistanceFromFallboxes(List<BacterioPlusFallBox> fallBoxes, Vector3 hopePos)
        {
            float minWk = float.MaxValue;
            for (int i = 0; i < fallBoxes.Count; i++)
            {
                if (hopePos.X == fallBoxes[i].position.X &&
                    hopePos.Z == fallBoxes[i].position.Z &&
                    hopePos.Y <= fallBoxes[i].position.Y &&
                    minWk > fallBoxes[i].position.Y - hopePos.Y)
                {
                    minWk = fallBoxes[i].position.Y - hopePos.Y;
                }
            }
            return minWk;
        }

        /// <summary>
        /// True when any fall box in the target's column lies strictly below the target height.
        /// </summary>
        bool CheckExistUnderFallboxes(List<BacterioPlusFallBox> fallBoxes, Vector3 hopePos)
        {
            for (int i = 0; i < fallBoxes.Count; i++)
            {
                if (hopePos.X == fallBoxes[i].position.X &&
                    hopePos.Z == fallBoxes[i].position.Z &&
                    hopePos.Y > fallBoxes[i].position.Y)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Linear search for a cell's list index by ID; it returns -2 when the ID is absent, a
        /// value distinct from the -1 the chain uses for a missing child link.
        /// </summary>
        private int FindIDIndex(int id)
        {
            for (int i = 0; i < bacterioCells.Count; i++)
            {
                if (bacterioCells[i].ID == id)
                {
                    return i;
                }
            }
            return -2;
        }
        #endregion [Update] fallBoxes


        #endregion [Update]


        #region [Draw]
        /// <summary>
        /// Renders the chain according to cellState; a state with no case here, such as born, draws
        /// no cells.
        /// </summary>
        public void Draw(Matrix view, Matrix projection)
        {
            if (cellState == CellState.stay)
            {
                // At rest, the head cell uses the head model, the cell whose parentID is headID
                // uses the heart model, and every other cell uses the body model.
                for (int i = 0; i < bacterioCells.Count; i++)
                {
                    if (bacterioCells[i].ID == headID)
                    {
                        RenderBasic(bacterioHead, bacterioCells[i].position, 
                            bacterioCells[i].rotateY, view, projection);
                    }
                    else if (bacterioCells[i].parentID == headID)
                    {
                        RenderBasic(bacterioHeart, bacterioCells[i].position, 
                            bacterioCells[i].rotateY, view, projection);
                    }
                    else
                    {
                        RenderBasic(bacterioBody, bacterioCells[i].position, 
                            bacterioCells[i].rotateY, view, projection);
                    }
                }
            }
            else if (cellState == CellState.move)
            {
                RenderMoveAnimation(view, projection);
            }
            else if (cellState == CellState.fall)
            {
                RenderFallAnimation(view, projection);
            }
            else if (cellState == CellState.change)
            {
                // During a change the head model walks the chain from the last index toward index
                // 0. Cell i shows it while animationCount lies in [(n-i-1)*2, (n-i)*2), where n is
                // the cell count. For 4 cells, counts 0-1 mark cell 3 and counts 6-7 mark cell 0;
                // because the list was already reversed, the marker travels from the old head to
                // the new one.
                for (int i = 0; i < bacterioCells.Count; i++)
                {
                    if(((animationCountMax / animationCountPerChange - i - 1) * animationCountPerChange <= animationCount) &&
                        ((animationCountMax / animationCountPerChange - i ) * animationCountPerChange > animationCount))
                    {
                        RenderBasic(bacterioHead, bacterioCells[i].position, 
                            bacterioCells[i].rotateY, view, projection);
                    }
                    else
                    {
                        RenderBasic(bacterioBody, bacterioCells[i].position, 
                            bacterioCells[i].rotateY, view, projection);
                    }
                }
            }
            else if (cellState == CellState.eat)
            {
                RenderEatAnimation(view, projection);
            }
            else if (cellState == CellState.eatFail)
            {
                RenderEatFailAnimation(view, projection);
            }

            // The sprite batch pass is followed by re-enabling the depth buffer, which SpriteBatch
            // can switch off, so later 3D drawing keeps depth testing.
            spBatch.Begin();
            spBatch.End();

            graphics.RenderState.DepthBufferEnable = true;
        }

        /// <summary>
        /// Linear interpolation from drawPositionStart to drawPositionGoal over
        /// animationCountPerMove frames: at count 2 of 5, a cell is 40 percent of the way there. No
        /// heart model is used while moving.
        /// </summary>
        private void RenderMoveAnimation(Matrix view, Matrix projection)
        {
                for (int i = 0; i < bacterioCells.Count; i++)
                {
                    bacterioCells[i].drawPositionNow =
                        (bacterioCells[i].drawPositionGoal - bacterioCells[i].drawPositionStart) *
                            (float)animationCount / (float)animationCountPerMove +
                        bacterioCells[i].drawPositionStart;
                    if (bacterioCells[i].ID == headID)
                    {
                        RenderBasic(bacterioHead, bacterioCells[i].drawPositionNow, bacterioCells[i].rotateY, view, projection);
                    }
                    else {
                        RenderBasic(bacterioBody, bacterioCells[i].drawPositionNow, bacterioCells[i].rotateY, view, projection);
                    }
                }
        }

        /// <summary>
        /// Same interpolation as the move animation, timed by animationCountPerFall.
        /// </summary>
        private void RenderFallAnimation(Matrix view, Matrix projection)
        {
            for (int i = 0; i < bacterioCells.Count; i++)
            {
                bacterioCells[i].drawPositionNow =
                    (bacterioCells[i].drawPositionGoal - bacterioCells[i].drawPositionStart) *
                        (float)animationCount / (float)animationCountPerFall +
                    bacterioCells[i].drawPositionStart;
                if (bacterioCells[i].ID == headID)
                {
                    RenderBasic(bacterioHead, bacterioCells[i].drawPositionNow, 
                        bacterioCells[i].rotateY, view, projection);
                }
                else
                {
                    RenderBasic(bacterioBody, bacterioCells[i].drawPositionNow, 
                        bacterioCells[i].rotateY, view, projection);
                }
            }
        }

        /// <summary>
        /// Runs in two phases. For the first 10 frames the head opens and closes as two jaw halves
        /// while body cells are drawn in place; after that, a swelling passes down the chain one
        /// cell per frame. The last cell, the one just grown, is not drawn until the state returns
        /// to stay.
        /// </summary>
        private void RenderEatAnimation(Matrix view, Matrix projection)
        {
            if (animationCount < animationCountPerEatFirst)
            {
                for (int i = 0; i < bacterioCells.Count - 1; i++)
                {
                    Vector3 vec = bacterioCells[i].position;
                    float rotWk = ((float)bacterioCells[i].rotateY * (float)Math.PI / 2.0f);
                    if (bacterioCells[i].ID == headID)
                    {
                        // With t = 1 - count/10, the top half is scaled by 1 + 0.5t, raised by t
                        // and turned about Z by pi*t; at count 5 that means scale 1.25, raised 0.5
                        // and turned pi/2.
                        float sizeWk = 1.0f + (1.0f - (float)animationCount / (float)animationCountPerEatFirst) * 0.5f;
                        vec.Y += (1.0f - (float)animationCount / (float)animationCountPerEatFirst);
                        foreach (ModelMesh mesh in bacterioEatTop.Meshes)
                        {
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                effect.View = view;
                                effect.Projection = projection;
                                effect.EnableDefaultLighting();
                                effect.World = Matrix.Identity *
                                    Matrix.CreateScale(sizeWk) *
                                    Matrix.CreateRotationZ((animationCountPerEatFirst - animationCount) * ((float)Math.PI) / animationCountPerEatFirst) *
                                    Matrix.CreateRotationY(rotWk) *
                                    Matrix.CreateTranslation(vec);
                            }
                            mesh.Draw();
                        }
                        // The bottom half is drawn 1.5t below the top half, which puts it net 0.5t
                        // below the cell, and it turns the opposite way about Z.
                        vec.Y -= (1.0f - (float)animationCount / (float)animationCountPerEatFirst) * 1.5f;
                        foreach (ModelMesh mesh in bacterioEatBottom.Meshes)
                        {
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                effect.View = view;
                                effect.Projection = projection;
                                effect.EnableDefaultLighting();
                                effect.World = Matrix.Identity *
                                    Matrix.CreateScale(sizeWk) *
                                    Matrix.CreateRotationZ(-1 * ((float)Math.PI) * (float)(animationCountPerEatFirst - animationCount) / (float)animationCountPerEatFirst) *
                                    Matrix.CreateRotationY(rotWk) *
                                    Matrix.CreateTranslation(vec);
                            }
                            mesh.Draw();
                        }
                    }
                    else
                    {
                        foreach (ModelMesh mesh in bacterioBody.Meshes)
                        {
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                effect.View = view;
                                effect.Projection = projection;
                                effect.EnableDefaultLighting();
                                effect.World = Matrix.Identity *
                                    Matrix.CreateRotationY(rotWk) *
                                    Matrix.CreateTranslation(vec);
                            }
                            mesh.Draw();
                        }
                    }
                }
            }
            else
            {
                if (animationCount < animationCountMax)
                {
                    for (int i = 0; i < bacterioCells.Count - 1; i++)
                    {
                        Vector3 vec = bacterioCells[i].position;
                        float rotWk = ((float)bacterioCells[i].rotateY * (float)Math.PI / 2.0f);
                        float sizeWk;
                        // Cell i swells to scale 1.5 and rises 0.25 during frame 10 + i; the head
                        // gets only the rise, because its model is drawn without the scale.
                        if ((((float)i * animationCountPerEatSecond + animationCountPerEatFirst) <= animationCount) &&
                            (((float)(i + 1) * animationCountPerEatSecond + animationCountPerEatFirst) > animationCount))
                        {
                            sizeWk = 1.5f;
                            vec.Y += 0.25f;
                        }
                        else
                        {
                            sizeWk = 1.0f;
                        }
                        if (bacterioCells[i].ID == headID)
                        {
                            foreach (ModelMesh mesh in bacterioHead.Meshes)
                            {
                                foreach (BasicEffect effect in mesh.Effects)
                                {
                                    effect.View = view;
                                    effect.Projection = projection;
                                    effect.EnableDefaultLighting();
                                    effect.World = Matrix.Identity *
                                        Matrix.CreateRotationY(rotWk) *
                                        Matrix.CreateTranslation(vec);
                                }
                                mesh.Draw();
                            }
                        }
                        else
                        {
                            foreach (ModelMesh mesh in bacterioBody.Meshes)
                            {
                                foreach (BasicEffect effect in mesh.Effects)
                                {
                                    effect.View = view;
                                    effect.Projection = projection;
                                    effect.EnableDefaultLighting();
                                    effect.World = Matrix.Identity *
                                        Matrix.CreateScale(sizeWk) *
                                        Matrix.CreateRotationY(rotWk) *
                                        Matrix.CreateTranslation(vec);
                                }
                                mesh.Draw();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same jaw motion as the first phase of the eat animation over the whole
        /// animationCountPerEatFirst span, and every cell, the last one included, is drawn in place
        /// because the chain did not grow.
        /// </summary>
        private void RenderEatFailAnimation(Matrix view, Matrix projection)
        {
            for (int i = 0; i < bacterioCells.Count; i++)
            {
                Vector3 vec = bacterioCells[i].position;
                float rotWk = ((float)bacterioCells[i].rotateY * (float)Math.PI / 2.0f);
                if (bacterioCells[i].ID == headID)
                {
                    float sizeWk = 1.0f + (1.0f - (float)animationCount / (float)animationCountPerEatFirst) * 0.5f;
                    vec.Y += (1.0f - (float)animationCount / (float)animationCountPerEatFirst);
                    foreach (ModelMesh mesh in bacterioEatTop.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            effect.View = view;
                            effect.Projection = projection;
                            effect.EnableDefaultLighting();
                            effect.World = Matrix.Identity *
                                Matrix.CreateScale(sizeWk) *
                                Matrix.CreateRotationZ((animationCountPerEatFirst - animationCount) * ((float)Math.PI) / animationCountPerEatFirst) *
                                Matrix.CreateRotationY(rotWk) *
                                Matrix.CreateTranslation(vec);
                        }
                        mesh.Draw();
                    }
                    vec.Y -= (1.0f - (float)animationCount / (float)animationCountPerEatFirst) * 1.5f;
                    foreach (ModelMesh mesh in bacterioEatBottom.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            effect.View = view;
                            effect.Projection = projection;
                            effect.EnableDefaultLighting();
                            effect.World = Matrix.Identity *
                                Matrix.CreateScale(sizeWk) *
                                Matrix.CreateRotationZ(-1 * ((float)Math.PI) * (float)(animationCountPerEatFirst - animationCount) / (float)animationCountPerEatFirst) *
                                Matrix.CreateRotationY(rotWk) *
                                Matrix.CreateTranslation(vec);
                        }
                        mesh.Draw();
                    }
                }
                else
                {
                    foreach (ModelMesh mesh in bacterioBody.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            effect.View = view;
                            effect.Projection = projection;
                            effect.EnableDefaultLighting();
                            effect.World = Matrix.Identity *
                                Matrix.CreateRotationY(rotWk) *
                                Matrix.CreateTranslation(vec);
                        }
                        mesh.Draw();
                    }
                }
            }
        }

        /// <summary>
        /// Draws a model at pos, turned rot quarter turns about Y, so the facing codes 0 to 3 map
        /// to 0, 90, 180 and 270 degrees.
        /// </summary>
        private void RenderBasic(Model model, Vector3 pos, float rot, Matrix view, Matrix projection)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.View = view;
                    effect.Projection = projection;
                    effect.EnableDefaultLighting();
                    effect.World = Matrix.Identity *
                        Matrix.CreateRotationY(rot * (float)Math.PI / 2.0f) *
                        Matrix.CreateTranslation(pos);
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Draws a model with an identity world matrix, so it appears at its own model-space
        /// placement.
        /// </summary>
        private void Render(Model model, Matrix view, Matrix projection)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.View = view;
                    effect.Projection = projection;
                    effect.EnableDefaultLighting();
                    effect.World = Matrix.Identity;
                }
                mesh.Draw();
            }
        }
        #endregion [Draw]
    }
}
