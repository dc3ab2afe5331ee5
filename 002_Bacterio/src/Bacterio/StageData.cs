/*
 * Holds a stage's blocks as a flat list of grid positions and answers column, height and neighbour
 * queries over it by exact coordinate matching. Update recomputes each block's topBlock flag and
 * rebuilds the topBlocks snapshot, but only when the block count has changed since its last run.
 * Methods that add or remove blocks without calling Update (SetBlock, SetBlockTop, FeedBlock,
 * StartCollapse) therefore need a later Update before the top-flag and Rapid queries see the
 * change. Fall-box distances are written into blocks by UpdateHeight, or by UpdateHeightRapid
 * through GetLowestFallBoxes and UpdateDistanceFromFallBox. A collapse is started by
 * StartCollapse, which moves blocks into collapseBlocks, and is then advanced by UpdateCollapse on
 * each step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Bacterio
{
    public class StageData
    {
        /// <summary>
        /// Queries match X, Y and Z with exact float equality, so they only find blocks whose
        /// coordinates equal the probe exactly; SortByHeight and StartCollapse reorder this list.
        /// </summary>
        public List<PositionPlus> stageBlocks;
        public Vector3 goalBlockPosition;
        /// <summary>
        /// Within this class it is read and written only by Save, Load and GetSpecialBlock.
        /// </summary>
        public List<PositionPlus> specialBlocks;
        /// <summary>
        /// Every Update call drops the entries whose classify is feedReserve, whether or not the
        /// stage changed.
        /// </summary>
        public List<PositionPlus> fxBlocks;
        /// <summary>
        /// Snapshots filled by Save and copied back by Load. They hold the same PositionPlus
        /// objects as the live lists, not copies, so field changes made to a block after Save also
        /// show in the snapshot.
        /// </summary>
        List<PositionPlus> saveStageBlocks;
        List<PositionPlus> saveSpecialBlocks;
        /// <summary>
        /// One entry per topBlock-flagged block, rebuilt by UpdateTopBlocks. Each entry stores a
        /// copied Vector3, so moving a block in stageBlocks does not move its entry here until the
        /// next rebuild.
        /// </summary>
        public List<PositionPlusRapid> topBlocks;
        public Vector3 startPosition;
        public GameSetting gameSetting;
        /// <summary>
        /// Seeded from the tick count, so random picks differ between runs.
        /// </summary>
        Random rnd;
        /// <summary>
        /// Two separate change detectors: lastStageBlockNum gates the flag recomputation in Update,
        /// and lastStageBlocksCount gates the sort in SortByHeight. Both start at -1 so the first
        /// call always does the work. Both compare counts only, so a block moved in place without a
        /// count change goes unnoticed.
        /// </summary>
        int lastStageBlocksCount,lastStageBlockNum=-1;
        /// <summary>
        /// Stays null until StartCollapse creates it, so UpdateCollapse needs that call first.
        /// </summary>
        public List<PositionCollapse> collapseBlocks;

        public StageData()
        {
            stageBlocks = new List<PositionPlus>();
            specialBlocks = new List<PositionPlus>();
            fxBlocks = new List<PositionPlus>();
            saveStageBlocks = new List<PositionPlus>();
            saveSpecialBlocks = new List<PositionPlus>();
            topBlocks = new List<PositionPlusRapid>();
            rnd = new Random(Environment.TickCount);
            gameSetting = new GameSetting();
            lastStageBlocksCount = -1;
        }

        /// <summary>
        /// Replaces the snapshot with the current stage and special lists; fxBlocks, topBlocks and
        /// collapseBlocks are not part of it.
        /// </summary>
        public void Save()
        {
            saveStageBlocks.Clear();
            for (int i = 0; i < stageBlocks.Count; i++)
            {
                saveStageBlocks.Add(stageBlocks[i]);
            }
            saveSpecialBlocks.Clear();
            for (int i = 0; i < specialBlocks.Count; i++)
            {
                saveSpecialBlocks.Add(specialBlocks[i]);
            }
         }

        /// <summary>
        /// Restores both lists from the last Save. The top flags and topBlocks are refreshed by the
        /// next Update only if the restored count differs from the count Update last saw.
        /// </summary>
        public void Load()
        {
            stageBlocks.Clear();
            for (int i = 0; i < saveStageBlocks.Count; i++)
            {
                stageBlocks.Add(saveStageBlocks[i]);
            }
            specialBlocks.Clear();
            for (int i = 0; i < saveSpecialBlocks.Count; i++)
            {
                specialBlocks.Add(saveSpecialBlocks[i]);
            }
        }

        /// <summary>
        /// Maps stored integer codes to block kinds: 0 to 8 are the regular kinds and -1 is start.
        /// Every other value, including 9, becomes special. ConvertToInt writes special as 9, so
        /// any code above 8 or below -1 comes back as 9 after a round trip.
        /// </summary>
        public Blocks ConvertToBlocks(int i)
        {
            if (i == 0)
            {
                return Blocks.feed;
            }
            else if (i == 1)
            {
                return Blocks.stage;
            }
            else if (i == 2)
            {
                return Blocks.goal;
            }
            else if (i == 3)
            {
                return Blocks.goalFinal;
            }
            else if (i == 4)
            {
                return Blocks.stageFallDisable;
            }
            else if (i == 5)
            {
                return Blocks.eatableStage;
            }
            else if (i == 6)
            {
                return Blocks.eatableStageFallDisable;
            }
            else if (i == 7)
            {
                return Blocks.hiddenGoal;
            }
            else if (i == 8)
            {
                return Blocks.feedReserve;
            }
            else if (i == -1)
            {
                return Blocks.start;
            }
            else
            {
                return Blocks.special;
            }
        }

        /// <summary>
        /// Inverse of ConvertToBlocks; any kind not listed, such as special, yields 9.
        /// </summary>
        public int ConvertToInt(Blocks b)
        {
            if (b == Blocks.feed)
            {
                return 0;
            }
            else if (b == Blocks.stage)
            {
                return 1;
            }
            else if (b == Blocks.goal)
            {
                return 2;
            }
            else if (b == Blocks.goalFinal)
            {
                return 3;
            }
            else if (b == Blocks.stageFallDisable)
            {
                return 4;
            }
            else if (b == Blocks.eatableStage)
            {
                return 5;
            }
            else if (b == Blocks.eatableStageFallDisable)
            {
                return 6;
            }
            else if (b == Blocks.hiddenGoal)
            {
                return 7;
            }
            else if (b == Blocks.feedReserve)
            {
                return 8;
            }
            else if (b == Blocks.start)
            {
                return -1;
            }
            else
            {
                return 9;
            }
        }

        /// <summary>
        /// Removes every feed block. Stepping j back after each RemoveAt makes sure the element
        /// that shifts into the freed slot is still checked. Update follows so the top flags match
        /// the smaller list.
        /// </summary>
        public void Clear()
        {
            for (int j = 0; j < stageBlocks.Count; j++)
            {
                if (stageBlocks[j].classify == Blocks.feed)
                {
                    stageBlocks.RemoveAt(j);
                    j--;
                }
            }
            Update();
        }

        /// <summary>
        /// Positions come out in current list order, so array indices match stageBlocks only until
        /// the next sort or removal.
        /// </summary>
        public Vector3[] ConvertToVector3()
        {
            Vector3[] v3 = new Vector3[stageBlocks.Count];
            for (int i = 0; i < v3.Length; i++)
            {
                v3[i] = stageBlocks[i].position;
            }
            return v3;
        }
      
        public void Update()
        {
            // For each block: it stays top unless another block in the same X/Z column sits
            // higher. Example: blocks at (2,0,3) and (2,1,3) leave only the Y=1 block flagged. The
            // double loop is quadratic in the block count and runs only when that count has
            // changed.
            if (lastStageBlockNum != stageBlocks.Count)
            {
                lastStageBlockNum = stageBlocks.Count;
                for (int i = 0; i < stageBlocks.Count; i++)
                {
                    stageBlocks[i].topBlock = true;
                    for (int j = 0; j < stageBlocks.Count; j++)
                    {
                        if (i != j && stageBlocks[i].position.X == stageBlocks[j].position.X && stageBlocks[i].position.Z == stageBlocks[j].position.Z && stageBlocks[i].position.Y < stageBlocks[j].position.Y)
                        {
                            stageBlocks[i].topBlock = false;
                            break;
                        }
                    }
                }
                // Rebuilds topBlocks from the new flags, so it must come after the loop above.
                UpdateTopBlocks();
            }

            // Runs on every call. The i-- keeps the element that shifts down after a removal from
            // being skipped.
            for (int i = 0; i < fxBlocks.Count; i++)
            {
                if (fxBlocks[i].classify == Blocks.feedReserve)
                {
                    fxBlocks.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Turns some of the lowest blocks into falling pieces. num must not exceed
        /// stageBlocks.Count, because the loop indexes the list without a bounds check.
        /// </summary>
        public void StartCollapse(int num)
        {
            // The comparison truncates the Y difference to int, so blocks less than one unit apart
            // compare equal and this sort gives them no defined order.
            stageBlocks.Sort(delegate(PositionPlus y1, PositionPlus y2) { return (int)(y1.position.Y - y2.position.Y); });
            collapseBlocks = new List<PositionCollapse>();
            // Scans the first num entries of the sorted list, i.e. the num lowest blocks. Each
            // removal shifts the rest down, so both i and num step back to keep the window on the
            // same original entries. Only non-top blocks other than goal, goalFinal and start
            // leave stageBlocks.
            for (int i = 0; i < num; i++)
            {
                if (stageBlocks[i].topBlock == false && stageBlocks[i].classify != Blocks.goal && stageBlocks[i].classify != Blocks.goalFinal && stageBlocks[i].classify != Blocks.start)
                {
                    // Each piece gets a random X and Z speed and a random per-step spin increment,
                    // each component in [-0.25, 0.25). Its Y speed starts at 0 and is built up by
                    // gravity in UpdateCollapse.
                    collapseBlocks.Add(new PositionCollapse(stageBlocks[i].position, new Vector3((float)(rnd.NextDouble() - 0.5) * 0.5f, 0, (float)(rnd.NextDouble() - 0.5) * 0.5f),new Vector3((float)(rnd.NextDouble() - 0.5) * 0.5f, (float)(rnd.NextDouble() - 0.5) * 0.5f, (float)(rnd.NextDouble() - 0.5) * 0.5f), stageBlocks[i].classify));
                    stageBlocks.RemoveAt(i);
                    i--;
                    num--;
                }
            }
        }

        /// <summary>
        /// Advances each piece by one step, adding gravity to the Y speed before moving the
        /// position. Example: a piece at Y=5 with speed 0 and gravity -0.1 is at 4.9 after one call
        /// and 4.7 after two. rotateSpeed accumulates rotateSpeedPer and is not applied to the
        /// position here.
        /// </summary>
        public void UpdateCollapse(float gravity)
        {
            for (int i = 0; i < collapseBlocks.Count; i++)
            {
                collapseBlocks[i].speed.Y += gravity;
                collapseBlocks[i].rotateSpeed += collapseBlocks[i].rotateSpeedPer;
                collapseBlocks[i].position += collapseBlocks[i].speed;
            }
        }

        /// <summary>
        /// True if any block shares vec's X and Z, at any height, so a block far below still
        /// counts.
        /// </summary>
        public bool CheckStageBlockFootHold(Vector3 vec)
        {
            for (int j = 0; j < stageBlocks.Count; j++)
            {
                
                if (vec.X == stageBlocks[j].position.X&&vec.Z==stageBlocks[j].position.Z)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Requires an exact match of all three coordinates.
        /// </summary>
        public bool CheckStageBlock(Vector3 vec)
        {
            for (int j = 0; j < stageBlocks.Count; j++)
            {
                if (vec.X == stageBlocks[j].position.X && vec.Y == stageBlocks[j].position.Y && vec.Z == stageBlocks[j].position.Z)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the first exact match, or -1. That index stays valid only until the
        /// list is next reordered or shrunk (SortByHeight, StartCollapse, FeedBlock, Clear).
        /// </summary>
        public int GetStageBlock(Vector3 vec)
        {
            for (int j = 0; j < stageBlocks.Count; j++)
            {
                if (vec.X == stageBlocks[j].position.X && vec.Y == stageBlocks[j].position.Y && vec.Z == stageBlocks[j].position.Z)
                {
                    return j;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same exact-match lookup, over specialBlocks.
        /// </summary>
        public int GetSpecialBlock(Vector3 vec)
        {
            for(int j=0;j<specialBlocks.Count;j++){
                if (vec.X == specialBlocks[j].position.X && vec.Y == specialBlocks[j].position.Y && vec.Z == specialBlocks[j].position.Z)
                {
                    return j;
                }
            }
            return -1;
        }

        /// <summary>
        /// Stacks a new block on the highest topBlock-flagged block in column (pos.X, pos.Y); pos.Y
        /// carries the Z coordinate. Example: flagged blocks at Y=2 and Y=4 in column (1,3) give a
        /// new block at (1,5,3). Nothing is added when the column has no flagged block. maxY is an
        /// int, so a fractional Y is truncated before the +1.
        /// </summary>
        public void SetBlockTop(Vector2 pos, Blocks classify)
        {
            int maxY = int.MinValue;
            int num = -1;
            for (int j = 0; j < stageBlocks.Count; j++)
            {
                if (stageBlocks[j].topBlock && stageBlocks[j].position.X == pos.X && stageBlocks[j].position.Z == pos.Y && maxY < stageBlocks[j].position.Y)
                {
                    maxY = (int)stageBlocks[j].position.Y;
                    num = j;
                }
            }

            if (num != -1)
            {
                // The new block is fall-enabled and flagged top; the block under it keeps its flag
                // until Update recomputes.
                stageBlocks.Add(new PositionPlus(new Vector3(pos.X, maxY + 1, pos.Y), classify,0,true));
            }
        }
        /// <summary>
        /// Adds a non-falling effect block. A feedReserve block added here is discarded by the next
        /// Update.
        /// </summary>
        public void SetFXBlock(Vector3 pos, Blocks classify)
        {
            this.fxBlocks.Add(new PositionPlus(pos, classify,0,false));
        }
        public void SetBlock(Vector3 pos, Blocks classify)
        {
            List<Vector3> top = new List<Vector3>();
            for (int i = 0; i < stageBlocks.Count; i++)
            {
                if (stageBlocks[i].position.X == pos.X && stageBlocks[i].position.Z == pos.Z)
                {
                    top.Add(stageBlocks[i].position);
                }
            }
            // When the column holds a single block, the new block goes directly on top of it,
            // whatever pos.Y says.
            if (top.Count == 1)
            {
                stageBlocks.Add(new PositionPlus(new Vector3(top[0].X, top[0].Y + 1, top[0].Z), classify,0,true));
            }
            else if (top.Count > 1)
            {
                // With several blocks, picks the one with the smallest positive pos.Y + 1 - Y,
                // i.e. the highest block not above pos.Y. Example: blocks at Y=0, 1 and 5 with
                // pos.Y=3 give gaps 4, 3 and -1, so Y=1 wins and the new block goes to Y=2. If
                // every block is above pos.Y, nothing is added; an empty column also adds nothing.
                float dis = float.MaxValue;
                int num = -1;
                for (int i = 0; i < top.Count; i++)
                {
                    float nextDis = pos.Y + 1 - top[i].Y;
                    if (nextDis > 0 && dis > nextDis)
                    {
                        dis = nextDis;
                        num = i;
                    }
                }
                if (num != -1)
                {
                    stageBlocks.Add(new PositionPlus(new Vector3(pos.X, top[num].Y + 1, pos.Z), classify,0,true));
                }
            }

        }

        public Vector3 GetRandomPosition()
        {
            return GetRandomPosition(int.MaxValue);
        }

        /// <summary>
        /// Picks uniformly among all blocks below maxY, top or not, and returns Vector3.Zero when
        /// none qualifies.
        /// </summary>
        public Vector3 GetRandomPosition(int maxY)
        {
            List<Vector3> vec = new List<Vector3>();
            for (int i = 0; i < stageBlocks.Count; i++)
            {
                if (stageBlocks[i].position.Y < maxY)
                {
                    vec.Add(stageBlocks[i].position);
                }
            }

            if (vec.Count != 0)
            {
                return vec[rnd.Next(0, vec.Count)];
            }
            else
            {
                return Vector3.Zero;
            }
        }

        public Vector3 GetRandomFallEnablePosition()
        {
            return GetRandomFallEnablePosition(int.MaxValue);
        }


        /// <summary>
        /// Finds the candidate columns from scratch instead of trusting the topBlock flags.
        /// </summary>
        public Vector3 GetRandomFallEnablePositionSlow(int maxY)
        {
            List<Vector3> enable = new List<Vector3>();
            List<Vector3> disable = new List<Vector3>();

            for (int i = 0; i < stageBlocks.Count; i++)
            {
                if (stageBlocks[i].fallEnable == true)
                {
                    enable.Add(stageBlocks[i].position);
                }
                else
                {
                    disable.Add(stageBlocks[i].position);
                }
            }

            // Drops fall-enabled positions that have a non-falling block above them in the same
            // column.
            for (int i = 0; i < enable.Count; i++)
            {
                for (int j = 0; j < disable.Count; j++)
                {
                    if (enable[i].X == disable[j].X && enable[i].Y < disable[j].Y && enable[i].Z == disable[j].Z)
                    {
                        enable.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }

            // Drops an entry when a later entry in the list lies higher in the same column.
            // Because j starts at i, an entry is also compared with itself, which never matches
            // since Y < Y is false.
            for (int i = 0; i < enable.Count; i++)
            {
                for (int j = i; j < enable.Count; j++)
                {
                    if (enable[i].X == enable[j].X && enable[i].Y < enable[j].Y && enable[i].Z == enable[j].Z)
                    {
                        enable.RemoveAt(i);
                        i--;
                        break;
                    }
                }

            }

            // The limit is inclusive here: Y equal to maxY is kept. In
            // GetRandomFallEnablePosition, Y must be strictly below maxY.
            for (int i = 0; i < enable.Count; i++)
            {
                if (enable[i].Y > maxY)
                {
                    enable.RemoveAt(i);
                    i--;
                }
            }

            if (enable.Count != 0)
            {
                return enable[rnd.Next(0, enable.Count)];
            }
            else
            {
                return Vector3.Zero;
            }
        }

        /// <summary>
        /// Relies on the cached topBlock flags, so it is only as current as the last Update. Picks
        /// among top, fall-enabled blocks below maxY, and returns gameSetting.errorVector3 rather
        /// than Vector3.Zero when none qualifies.
        /// </summary>
        public Vector3 GetRandomFallEnablePosition(int maxY)
        {
            List<Vector3> vec = new List<Vector3>();

            for (int i = 0; i < stageBlocks.Count; i++)
            {
                if (stageBlocks[i].topBlock == true && stageBlocks[i].fallEnable == true && stageBlocks[i].position.Y < maxY)
                {
                    vec.Add(stageBlocks[i].position);
                }

            }

            if (vec.Count != 0)
            {
                return vec[rnd.Next(0, vec.Count)];
            }
            else
            {
                return gameSetting.errorVector3;
            }

        }
        /// <summary>
        /// Returns null, not an empty list, when no top block is fall-enabled, so callers must
        /// check for null.
        /// </summary>
        public List<Vector3> GetAllFallEnablePosition()
        {
            List<Vector3> vec = new List<Vector3>();

            for (int i = 0; i < stageBlocks.Count; i++)
            {
                if (stageBlocks[i].topBlock == true && stageBlocks[i].fallEnable == true)
                {
                    vec.Add(stageBlocks[i].position);
                }

            }

            if (vec.Count != 0)
            {
                return vec;
            }
            else
            {
                return null;
            }
        }
        public List<Vector3> GetCatastrophePositions(int maxY, float fillRate)
        {
            // Works on a new list over topBlocks' entries, so removing candidates leaves topBlocks
            // itself unchanged.
            List<PositionPlusRapid> vec = new List<PositionPlusRapid>(topBlocks);

            for (int i = 0; i < vec.Count; i++)
            {
                if (vec[i].position.Y > maxY || vec[i].fallEnable == false)
                {
                    vec.RemoveAt(i);
                    i--;
                }
            }

            // The count is truncated: 10 candidates with fillRate 0.35 give 3 positions, and
            // fillRate 0.05 gives 0.
            int blockNum = (int)(vec.Count * fillRate);
            List<Vector3> backVec = new List<Vector3>();
            List<int> nums = new List<int>();
            // Draws random indices and keeps only ones not seen before, so the result holds
            // blockNum distinct positions. The loop ends only once that many distinct indices
            // exist, which needs blockNum no larger than vec.Count, i.e. fillRate at most 1.
            while (backVec.Count < blockNum)
            {
                int num = rnd.Next(0, vec.Count);
                bool nfExist = true;
                for (int i = 0; i < nums.Count; i++)
                {
                    if (nums[i] == num)
                    {
                        nfExist = false;
                        break;
                    }
                }
                if (nfExist)
                {
                    nums.Add(num);
                    backVec.Add(vec[num].position);
                }
            }
            return backVec;
        }
        /// <summary>
        /// True when a fall-enabled block lies strictly below maxY after the same
        /// later-higher-in-column filter used by GetRandomFallEnablePositionSlow. Non-falling
        /// blocks are never candidates.
        /// </summary>
        public bool ExistUnderHeight(int maxY)
        {
            List<Vector3> enable = new List<Vector3>();

            for (int i = 0; i < stageBlocks.Count; i++)
            {
                if (stageBlocks[i].fallEnable == true)
                {
                    enable.Add(stageBlocks[i].position);
                }
            }

            for (int i = 0; i < enable.Count; i++)
            {
                for (int j = i; j < enable.Count; j++)
                {
                    if (enable[i].X == enable[j].X && enable[i].Y < enable[j].Y && enable[i].Z == enable[j].Z)
                    {
                        enable.RemoveAt(i);
                        i--;
                        break;
                    }
                }

            }

            for (int i = 0; i < enable.Count; i++)
            {
                if (enable[i].Y < maxY)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds topBlocks from the topBlock flags, so those flags must be current; Update calls
        /// this right after recomputing them.
        /// </summary>
        public void UpdateTopBlocks()
        {
            topBlocks = new List<PositionPlusRapid>();
            for (int i = 0; i < stageBlocks.Count; i++)
            {
                if (stageBlocks[i].topBlock == true)
                {
                    topBlocks.Add(new PositionPlusRapid(stageBlocks[i].position,stageBlocks[i].fallEnable));
                }
            }

            // Drops an entry when a later entry in the same column lies higher, the same filter as
            // in the Slow lookup.
            for (int i = 0; i < topBlocks.Count; i++)
            {
                for (int j = i; j < topBlocks.Count; j++)
                {
                    if (topBlocks[i].position.X == topBlocks[j].position.X && topBlocks[i].position.Y < topBlocks[j].position.Y && topBlocks[i].position.Z == topBlocks[j].position.Z)
                    {
                        topBlocks.RemoveAt(i);
                        i--;
                        break;
                    }
                }

            }

        }

        /// <summary>
        /// Counts the fall-enabled entries in topBlocks, and returns 0 when topBlocks is null.
        /// </summary>
        public int GetTopFallableBlocksNum()
        {
            int num = 0;
            if (topBlocks != null)
            {
                for (int i = 0; i < topBlocks.Count; i++)
                {
                    if (topBlocks[i].fallEnable == true)
                    {
                        num++;
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Returns the vertical gap from pos down to its column's entry in topBlocks; pos.Y=5 over
        /// an entry at Y=2 gives 3. The result is negative when pos is below that entry and
        /// float.MaxValue when the column has none. With several entries in a column, the last one
        /// in the list wins.
        /// </summary>
        public float GetHeightRapid(Vector3 pos)
        {
            float height = float.MaxValue;
            for (int i = 0; i < topBlocks.Count; i++)
            {
                if (topBlocks[i].position.X == pos.X && topBlocks[i].position.Z == pos.Z)
                {
                    height = pos.Y - topBlocks[i].position.Y;
                }
            }
            return height;
        }

        /// <summary>
        /// Same result read from stageBlocks' topBlock flags. It does not need topBlocks rebuilt,
        /// but it scans every block.
        /// </summary>
        public float GetHeight(Vector3 pos)
        {
            float height = float.MaxValue;
            for (int i = 0; i < stageBlocks.Count; i++)
            {
                if (stageBlocks[i].topBlock == true && stageBlocks[i].position.X == pos.X && stageBlocks[i].position.Z == pos.Z)
                {
                    height = pos.Y - stageBlocks[i].position.Y;
                }
            }
            return height;
        }

        /// <summary>
        /// For every block, top or not, stores the smallest strictly positive distance up to a fall
        /// box in its column, or float.MaxValue if none is above. Example: a block at Y=1 with
        /// boxes at Y=4 and Y=6 gets 3; a box at Y=1 or below is ignored.
        /// </summary>
        public void UpdateHeight(List<BacterioPlusFallBox> bpBox)
        {
            float smallest = float.MaxValue;
            for (int i = 0; i < stageBlocks.Count; i++)
            {
                smallest = float.MaxValue;
                for (int j = 0; j < bpBox.Count; j++)
                {
                    if (stageBlocks[i].position.X == bpBox[j].position.X &&
                        stageBlocks[i].position.Z == bpBox[j].position.Z &&
                        smallest > bpBox[j].position.Y - stageBlocks[i].position.Y &&
                        bpBox[j].position.Y - stageBlocks[i].position.Y > 0)
                    {
                        smallest = bpBox[j].position.Y - stageBlocks[i].position.Y;
                    }
                }
                stageBlocks[i].distanceFromFallBox = smallest;

            }
        }
        /// <summary>
        /// Covers top blocks only: first reduces the boxes to the lowest one per column, then
        /// measures each top block against it.
        /// </summary>
        public void UpdateHeightRapid(List<BacterioPlusFallBox> bpBox)
        {
            UpdateDistanceFromFallBox(GetLowestFallBoxes(bpBox));
        }

        /// <summary>
        /// Keeps one position per column: the lowest box. A lower box replaces the stored one by
        /// removal and append, so the output order is not the input order. Example: boxes (1,5,2)
        /// then (1,3,2) leave only (1,3,2).
        /// </summary>
        public List<Vector3> GetLowestFallBoxes(List<BacterioPlusFallBox> bpBox)
        {
            List<Vector3> fbBlock = new List<Vector3>();
            for (int i = 0; i < bpBox.Count; i++)
            {
                bool next = false;
                for (int j = 0; j < fbBlock.Count; j++)
                {
                    if (fbBlock[j].X == bpBox[i].position.X && fbBlock[j].Z == bpBox[i].position.Z)
                    {
                        if (fbBlock[j].Y > bpBox[i].position.Y)
                        {
                            fbBlock.RemoveAt(j);
                            fbBlock.Add(bpBox[i].position);
                        }
                        next = true;
                        break;
                    }
                }
                if (!next)
                {
                    fbBlock.Add(bpBox[i].position);
                }
            }
            return fbBlock;
        }

        /// <summary>
        /// Only top-flagged blocks are reset and updated; other blocks keep whatever distance they
        /// had. A top block gets the gap up to the first fb entry in its column that lies above it.
        /// With input from GetLowestFallBoxes there is at most one entry per column, so a lowest
        /// box at or below the block leaves float.MaxValue.
        /// </summary>
        public void UpdateDistanceFromFallBox(List<Vector3> fb)
        {

            for (int i = 0; i < stageBlocks.Count; i++)
            {
                if (stageBlocks[i].topBlock == true)
                {
                    stageBlocks[i].distanceFromFallBox = float.MaxValue;
                    for (int j = 0; j < fb.Count; j++)
                    {
                        if (fb[j].X == stageBlocks[i].position.X && fb[j].Z == stageBlocks[i].position.Z)
                        {
                            if (fb[j].Y > stageBlocks[i].position.Y)
                            {
                                stageBlocks[i].distanceFromFallBox = fb[j].Y - stageBlocks[i].position.Y;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mean Y of all blocks. With no blocks, the float division 0/0 gives NaN.
        /// </summary>
        public float GetAverageHeight()
        {
            float ave = 0;
            for (int i = 0; i < stageBlocks.Count; i++)
            {
                ave+= stageBlocks[i].position.Y ;
            }
            return ave / stageBlocks.Count;
        }

        /// <summary>
        /// True when pos sits exactly one unit above a goalFinal or hiddenGoal block; plain goal
        /// blocks do not count.
        /// </summary>
        public bool CheckClear(Vector3 pos)
        {
            for (int i = 0; i < stageBlocks.Count; i++)
            {
                if (stageBlocks[i].classify == Blocks.goalFinal||stageBlocks[i].classify==Blocks.hiddenGoal)
                {
                    if (pos.X == stageBlocks[i].position.X && pos.Z == stageBlocks[i].position.Z && pos.Y == stageBlocks[i].position.Y + 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Moves goal and goalFinal blocks up by up units in place; hiddenGoal blocks stay where
        /// they are. The count does not change, so Update will not recompute the top flags or
        /// topBlocks afterwards.
        /// </summary>
        public void UpdateGoalPosition(int up)
        {
            for (int i = 0; i < stageBlocks.Count; i++)
            {
                if (stageBlocks[i].classify == Blocks.goal  || stageBlocks[i].classify == Blocks.goalFinal )
                {
                    stageBlocks[i].position.Y += up;
                }
            }
        }

        /// <summary>
        /// Checks blocks in list order and returns at the first match. Climb: a block sits exactly
        /// at pos and no other block is at pos.Y + 1 in that column. Down: a block sits at pos.Y -
        /// 2 and no other block occupies pos.Y - 1 or pos.Y there. Example: with blocks at (3,0,4)
        /// and (3,2,4), pos (3,2,4) fails the down test and yields climb, in either list order.
        /// </summary>
        public ClimbOrDown CheckClimbDown(Vector3 pos)
        {
            // up and down start true and are cleared by any blocking block; they are not reset
            // between iterations of the outer loop.
            bool up = true, down = true;
            for (int j = 0; j < stageBlocks.Count; j++)
            {
                if (pos.X == stageBlocks[j].position.X && pos.Y == stageBlocks[j].position.Y && pos.Z == stageBlocks[j].position.Z)
                {
                    for (int k = 0; k < stageBlocks.Count; k++)
                    {
                        if (j != k)
                        {
                            if (pos.X == stageBlocks[k].position.X && pos.Y + 1 == stageBlocks[k].position.Y && pos.Z == stageBlocks[k].position.Z)
                            {
                                up = false;
                                break;
                            }
                        }
                    }
                    if (up)
                    {
                        return ClimbOrDown.climb;
                    }
                }
                if (pos.X == stageBlocks[j].position.X && pos.Y - 2 == stageBlocks[j].position.Y && pos.Z == stageBlocks[j].position.Z)
                {
                    for (int k = 0; k < stageBlocks.Count; k++)
                    {
                        if (j != k)
                        {
                            if (pos.X == stageBlocks[k].position.X && (pos.Y - 1 == stageBlocks[k].position.Y || pos.Y == stageBlocks[k].position.Y) && pos.Z == stageBlocks[k].position.Z)
                            {
                                down = false;
                                break;
                            }
                        }
                    }
                    if (down)
                    {
                        return ClimbOrDown.down;
                    }
                }
            }
            return ClimbOrDown.disable;
        }

        /// <summary>
        /// Eats the block at pos when it is feed, eatableStage or eatableStageFallDisable, no
        /// edible block sits directly on it, and some block sits directly under it. Example: an
        /// edible block at (0,1,0) over a block at (0,0,0) is removed even with a stage block at
        /// (0,2,0), since only edible blocks above prevent it. Returns true only after a removal,
        /// which shifts held indices and makes the next Update recompute the flags.
        /// </summary>
        public bool FeedBlock(Vector3 pos)
        {
            for (int j = 0; j < stageBlocks.Count; j++)
            {
                if (pos.X == stageBlocks[j].position.X && pos.Y == stageBlocks[j].position.Y && pos.Z == stageBlocks[j].position.Z)
                {
                    if (stageBlocks[j].classify == Blocks.feed||stageBlocks[j].classify==Blocks.eatableStage||stageBlocks[j].classify==Blocks.eatableStageFallDisable)
                    {
                        bool up = false, down = false;
                        for (int k = 0; k < stageBlocks.Count; k++)
                        {
                            if (j != k)
                            {
                                if (pos.X == stageBlocks[k].position.X && pos.Y + 1 == stageBlocks[k].position.Y && pos.Z == stageBlocks[k].position.Z && (stageBlocks[k].classify == Blocks.feed || stageBlocks[k].classify == Blocks.eatableStage || stageBlocks[k].classify == Blocks.eatableStageFallDisable))
                                {
                                    up = true;
                                }
                                // Any block kind directly below counts as support; this lookup
                                // does not depend on k.
                                if (CheckStageBlock(new Vector3(pos.X, pos.Y - 1, pos.Z)))
                                {
                                    down = true;
                                }
                            }
                        }
                        if (!up)
                        {
                            if (down)
                            {
                                stageBlocks.RemoveAt(j);
                                return true;
                            }
                        }
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Turns a feed block at the very bottom of a column into a stage block.
        /// </summary>
        public void ChangeBottomBlocks()
        {
            // Works on copies, so topBlocks keeps its values while these positions are lowered.
            List<PositionPlusRapid> toProcess = topBlocks.ConvertAll(t => new PositionPlusRapid(t.position, t.fallEnable));

            // Each block lowers the first column entry above it, so every entry ends at the lowest
            // Y in its column. Example: a column with blocks at Y=0, 1 and 2 starts at 2 and drops
            // to 0.
            for (int i = 0; i < stageBlocks.Count; i++)
            {
                for (int j = 0; j < toProcess.Count; j++)
                {
                    if (toProcess[j].position.X == stageBlocks[i].position.X &&
                        toProcess[j].position.Z == stageBlocks[i].position.Z &&
                        toProcess[j].position.Y > stageBlocks[i].position.Y)
                    {
                        toProcess[j].position.Y = stageBlocks[i].position.Y;
                        break;
                    }
                }
            }

            // The first feed block found exactly at each column's bottom becomes stage; any other
            // kind at the bottom is left unchanged.
            for (int j = 0; j < toProcess.Count; j++)
            {
                for (int i = 0; i < stageBlocks.Count; i++)
                {
                    if (stageBlocks[i].classify == Blocks.feed && stageBlocks[i].position == toProcess[j].position)
                    {
                        stageBlocks[i].classify = Blocks.stage;
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Sorts by ascending Y, but only when the count has changed since the last call. Y is
        /// scaled by 10 before the difference is truncated to int, so heights less than 0.1 apart
        /// compare equal. List.Sort is not stable, so such ties have no fixed order. Sorting
        /// invalidates indices obtained from GetStageBlock.
        /// </summary>
        public void SortByHeight()
        {
            if (stageBlocks.Count != lastStageBlocksCount)
            {
                stageBlocks.Sort(delegate(PositionPlus pp1, PositionPlus pp2) {
                   float p1 = pp1.position.Y * 10;
                   float p2=pp2.position.Y * 10;
                   return (int)(p1 - p2); 
                });
                    
            }
            lastStageBlocksCount = stageBlocks.Count;
        }

    }

    /// <summary>
    /// Mutable block record shared by reference across the lists. The constructor always sets
    /// topBlock true, so a new block counts as top until Update recomputes the flags.
    /// </summary>
    public class PositionPlus
    {
        public Vector3 position;
        public Blocks classify;
        public float distanceFromFallBox;
        public bool topBlock;
        public bool fallEnable;
        public PositionPlus(Vector3 pos, Blocks inC,float dis,bool fEnable)
        {
            position = pos;
            classify = inC;
            distanceFromFallBox = dis;
            topBlock = true;
            fallEnable = fEnable;
        }
    }

    /// <summary>
    /// A block falling out of the stage. rotateSpeed starts as the zero vector and grows by
    /// rotateSpeedPer on each UpdateCollapse.
    /// </summary>
    public class PositionCollapse
    {
        public Vector3 position;
        public Vector3 speed;
        public Vector3 rotateSpeed;
        public Vector3 rotateSpeedPer;
        public Blocks classify;
        public PositionCollapse(Vector3 position,Vector3 speed,Vector3 rotateSpeedPer, Blocks classify)
        {
            this.position = position;
            this.classify = classify;
            this.speed = speed;
            this.rotateSpeedPer = rotateSpeedPer;
        }
    }

    /// <summary>
    /// Position and fall flag copied out of a block for topBlocks. Because this is a class, its
    /// position can be changed in place, as ChangeBottomBlocks does on its own copies.
    /// </summary>
    public class PositionPlusRapid
    {
        public Vector3 position;
        public bool fallEnable;
        public PositionPlusRapid(Vector3 position, bool fallEnable)
        {
            this.position = position;
            this.fallEnable = fallEnable;
        }
    }
}
