/*
 * Tracks one gamepad and turns its raw state into per-frame events. Initialize binds the player
 * holding Start. Update(GamePadState) moves the previous state aside and derives several signals:
 * one-frame button clicks, auto-repeating D-pad clicks, four-way stick and trigger pulses
 * throttled by countdowns, and a decaying vibration. Modify works on the values Update just
 * produced. It inverts and scales the right stick, and it accumulates trigger pull and left-stick
 * tilt into sums that fire pulses at their limits. Results are public fields rewritten each frame,
 * so Update must run once per frame before Modify or DisableWithoutA.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion
namespace GardeTor
{
  public class PadCtrl
  {
    /// <summary>
    /// Every click is a transition between these two snapshots, so each frame's state must be fed
    /// to Update exactly once.
    /// </summary>
    GamePadState currentState, lastState;
    //左クリックフラグ
    public bool clickL;
    //右クリックフラグ
    public bool clickR;
    //上クリックフラグ
    public bool clickU;
    //下クリックフラグ
    public bool clickD;
    //左カウント
    public int pressLCount;
    //右カウント
    public int pressRCount;
    //上カウント
    public int pressUCount;
    //下カウント
    public int pressDCount;
    /// <summary>
    /// While a direction is held, its count rises by one each frame, and a repeat click fires when
    /// the count reaches this value.
    /// </summary>
    public int pressLCountMax = 10;
    public int pressRCountMax = 10;
    public int pressUCountMax = 10;
    public int pressDCountMax = 10;

    //Aフラグ
    public bool clickA;
    //Bフラグ
    public bool clickB;
    //Xフラグ
    public bool clickX;
    //Yフラグ
    public bool clickY;
    //LBフラグ
    public bool clickLB;
    //RBフラグ
    public bool clickRB;
    //Startフラグ
    public bool clickST;
    //Backフラグ
    public bool clickBK;
    //右スティック押込フラグ
    public bool clickRTS;
    //左スティック押込フラグ
    public bool clickLTS;

    //右スティック入力
    public Vector2 stickR;
    //左スティック入力
    public Vector2 stickL;
    //右トリガー入力
    public float triggerR;
    //左トリガー入力
    public float triggerL;
    //プレイヤー
    public PlayerIndex playerIndex;
    //右スティックが戻ってない時間
    public int stickRRestCount;
    /// <summary>
    /// A right-stick pulse sets the countdown to this value, and it must drop below zero before the
    /// next check. With 10, a held stick pulses every 12 frames.
    /// </summary>
    public int stickRRestCountMax = 10;
    //左スティックが戻ってない時間
    public int stickLRestCount;
    public int stickLRestCountMax = 10;

    //右スティックの右
    public bool stickRR;
    //右スティックの左
    public bool stickRL;
    //右スティックの上
    public bool stickRU;
    //右スティックの下
    public bool stickRD;

    //左スティックの右
    public bool stickLR;
    //左スティックの左
    public bool stickLL;
    //左スティックの上
    public bool stickLU;
    //左スティックの下
    public bool stickLD;

    //スティックリミット
    public float stickRLimit = 0.5f;
    /// <summary>
    /// Minimum stick length for a direction pulse: the right stick needs half tilt, while the left
    /// reacts to almost any movement.
    /// </summary>
    public float stickLLimit = 0.01f;

    //左スティック傾き記録
    public Vector2 stickLTiltSum = Vector2.Zero;
    /// <summary>
    /// Per-axis tilt that Modify must accumulate to fire one left-stick pulse. Only this amount is
    /// removed, so any excess carries over.
    /// </summary>
    public Vector2 stickLTiltSumLimit = new Vector2(5, 5);

    //左スティック傾いた
    public bool stickLRTilt;        //右

    //左スティック傾いた
    public bool stickLLTilt;        //左

    //左スティック傾いた
    public bool stickLUTilt;        //上

    //左スティック傾いた
    public bool stickLDTilt;        //下

    //右スティック傾き記録
    public Vector2 stickRTiltSum = Vector2.Zero;
    public Vector2 stickRTiltSumLimit = new Vector2(5, 5);

    //右スティック傾いた
    public bool stickRRTilt;        //右

    //右スティック傾いた
    public bool stickRLTilt;        //左

    //右スティック傾いた
    public bool stickRUTilt;        //上

    //右スティック傾いた
    public bool stickRDTilt;        //下

    //左スティック変化無し
    public bool stickLStatic;

    //右スティック変化無し
    public bool stickRStatic;

    //左スティックX変化無し
    public bool stickLXStatic;

    //左スティックY変化無し
    public bool stickLYStatic;

    //右スティックX変化無し
    public bool stickRXStacic;

    //右スティックY変化無し
    public bool stickRYStacic;

    //左スティックX変化無しカウント
    public int stickLXStaticCount;
    public int stickLXStaticCountLimit = 60;

    //左スティックY変化無しカウント
    public int stickLYStaticCount;
    public int stickLYStaticCountLimit = 60;

    //右スティックX変化無しカウント
    public int stickRXStaticCount;
    public int stickRXStaticCountLimit = 60;

    //右スティックY変化無しカウント
    public int stickRYStaticCount;
    public int stickRYStaticCountLimit = 60;

    //左スティックX変化無し判定
    public int stickLXStaticValue = 5;

    //左スティックY変化無し判定
    public int stickLYStaticValue = 5;

    //右スティックX変化無し判定
    public int stickRXStaticValue = 5;

    //右スティックY変化無し判定
    public int stickRYStaticValue = 5;

    //振動左
    public float vibrateL;

    //振動右
    public float vibrateR;

    //振動減算
    public float vibrateLDif;

    //振動減算
    public float vibrateRDif;

    //右トリガーのリミッター
    public int triggerRResetCount;
    /// <summary>
    /// Trigger cooldowns work like the stick countdowns: set on a pulse, decremented each frame,
    /// and checked again only once negative.
    /// </summary>
    public int triggerRResetCountMax = 10;
    //左トリガーのリミッター
    public int triggerLResetCount;
    public int triggerLResetCountMax = 10;

    //右トリガー
    public float triggerRLimit = 0.8f;
    //左トリガー
    public float triggerLLimit = 0.8f;

    //右トリガー加算値
    public float triggerRPressSum;
    //左トリガー加算値
    public float triggerLPressSum;

    /// <summary>
    /// Thresholds for the trigger pull accumulated in Modify. Each pulse subtracts this value, so
    /// leftover pull carries over.
    /// </summary>
    public float triggerRPressSumLimit = 10.0f;
    public float triggerLPressSumLimit = 10.0f;

    public bool triggerRPress;
    public bool triggerLPress;

    public bool triggerROn;
    public bool triggerLOn;

    public bool pressOK;
    public bool pressCancel;

    public bool pressX;
    public bool pressY;

    /// <summary>
    /// Both snapshots start with every button released, so a button already held at the first
    /// Update registers as a click.
    /// </summary>
    public PadCtrl()
    {
      currentState = new GamePadState();
      lastState = new GamePadState();
    }

    /// <summary>
    /// Checks players One to Four in that order and binds the first one holding Start. If none is,
    /// it returns false and leaves playerIndex unchanged, so it can simply be called again on later
    /// frames.
    /// </summary>
    public bool Initialize()
    {
      GamePadState gp1 = GamePad.GetState(PlayerIndex.One);
      GamePadState gp2 = GamePad.GetState(PlayerIndex.Two);
      GamePadState gp3 = GamePad.GetState(PlayerIndex.Three);
      GamePadState gp4 = GamePad.GetState(PlayerIndex.Four);

      int padSelector = 0;

      if (CheckState(gp1))
      {
        padSelector = 1;
        playerIndex = PlayerIndex.One;
      }
      else if (CheckState(gp2))
      {
        padSelector = 2;
        playerIndex = PlayerIndex.Two;
      }
      else if (CheckState(gp3))
      {
        padSelector = 3;
        playerIndex = PlayerIndex.Three;
      }
      else if (CheckState(gp4))
      {
        padSelector = 4;
        playerIndex = PlayerIndex.Four;
      }
      if (padSelector == 0)
      {
        return false;
      }
      return true;
    }

    bool CheckState(GamePadState gps)
    {
      if (gps.Buttons.Start == ButtonState.Pressed)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Reads the pad bound by Initialize. Until Initialize succeeds, this is the field's default
    /// player index.
    /// </summary>
    public void Update()
    {
      Update(playerIndex);
    }

    public void Update(PlayerIndex pIndex)
    {
      GamePadState gpState = GamePad.GetState(pIndex);
      Update(gpState);
    }

    //無効化
    public void DisableWithoutA()
    {
      // Clears this frame's clicks except clickA and zeroes the analog values. Direction and
      // trigger pulse flags stay as Update set them. Because stickL is zeroed, a following Modify
      // treats the left stick as at rest.
      clickL = false;
      clickR = false;
      clickU = false;
      clickD = false;
      clickB = false;
      clickX = false;
      clickY = false;
      clickLB = false;
      clickRB = false;
      clickST = false;
      clickBK = false;
      clickRTS = false;
      clickLTS = false;
      stickR = Vector2.Zero;
      stickL = Vector2.Zero;
      triggerL = 0;
      triggerR = 0;
    }

    /// <summary>
    /// Starts both motors at once and stores the amounts Update subtracts each frame. For example,
    /// l = 1 with lDif = 0.1 reaches about zero after ten Updates.
    /// </summary>
    public void SetVibrate(float l, float r, float lDif, float rDif)
    {
      GamePad.SetVibration(playerIndex, l, r);
      vibrateL = l;
      vibrateR = r;
      vibrateLDif = lDif;
      vibrateRDif = rDif;
    }

    public void Update(GamePadState gpState)
    {
      // Shifting the snapshots first makes every edge test below compare this frame with the
      // previous one.
      lastState = currentState;
      currentState = gpState;

      // Each motor only decreases while positive, so the last step can land slightly below zero.
      // The levels are re-sent every frame.
      if( vibrateL > 0 )
      {
        vibrateL -= vibrateLDif;
      }
      if(vibrateR > 0)
      {
        vibrateR -= vibrateRDif;
      }
      GamePad.SetVibration(playerIndex, vibrateL, vibrateR);

      clickL = false;
      // A fresh press clicks at once and restarts the count. With a max of 10, a held press clicks
      // on its first frame, counts 1 to 10 over the next ten frames and clicks again on the
      // eleventh. Releasing leaves the count untouched.
      if (lastState.DPad.Left == ButtonState.Released && currentState.DPad.Left == ButtonState.Pressed)
      {
        clickL = true;
        pressLCount = 0;
      }
      else if (lastState.DPad.Left == ButtonState.Pressed && currentState.DPad.Left == ButtonState.Pressed)
      {
        if (pressLCount >= pressLCountMax)
        {
          clickL = true;
          pressLCount = 0;
        }
        else
        {
          clickL = false;
          pressLCount++;
        }
      }

      clickR = false;
      // Right, up and down follow the same press-then-repeat scheme; down only nests its held test
      // differently.
      if (lastState.DPad.Right == ButtonState.Released && currentState.DPad.Right == ButtonState.Pressed)
      {
        clickR = true;
        pressRCount = 0;
      }
      else if (lastState.DPad.Right == ButtonState.Pressed && currentState.DPad.Right == ButtonState.Pressed)
      {
        if (pressRCount >= pressRCountMax)
        {
          clickR = true;
          pressRCount = 0;
        }
        else
        {
          clickR = false;
          pressRCount++;
        }
      }

      clickU = false;
      if (lastState.DPad.Up == ButtonState.Released && currentState.DPad.Up == ButtonState.Pressed)
      {
        clickU = true;
        pressUCount = 0;
      }
      else if (lastState.DPad.Up == ButtonState.Pressed && currentState.DPad.Up == ButtonState.Pressed)
      {
        if (pressUCount >= pressUCountMax)
        {
          clickU = true;
          pressUCount = 0;
        }
        else
        {
          clickU = false;
          pressUCount++;
        }
      }

      clickD = false;
      if (lastState.DPad.Down == ButtonState.Released && currentState.DPad.Down == ButtonState.Pressed)
      {
        clickD = true;
        pressDCount = 0;
      }
      else if (lastState.DPad.Down == ButtonState.Pressed)
      {
        if (currentState.DPad.Down == ButtonState.Pressed)
        {
          if (pressDCount >= pressDCountMax)
          {
            clickD = true;
            pressDCount = 0;
          }
          else
          {
            clickD = false;
            pressDCount++;
          }
        }
      }

      // The remaining buttons click only on the released-to-pressed frame and never repeat while
      // held.
      if (lastState.Buttons.A == ButtonState.Released)
      {
        if (currentState.Buttons.A == ButtonState.Pressed)
        {
          clickA = true;
        }
        else
        {
          clickA = false;
        }
      }
      else
      {
        clickA = false;
      }

      if (lastState.Buttons.B == ButtonState.Released)
      {
        if (currentState.Buttons.B == ButtonState.Pressed)
        {
          clickB = true;
        }
        else
        {
          clickB = false;
        }
      }
      else
      {
        clickB = false;
      }

      if (lastState.Buttons.X == ButtonState.Released)
      {
        if (currentState.Buttons.X == ButtonState.Pressed)
        {
          clickX = true;
        }
        else
        {
          clickX = false;
        }
      }
      else
      {
        clickX = false;
      }


      if (lastState.Buttons.Y == ButtonState.Released)
      {
        if (currentState.Buttons.Y == ButtonState.Pressed)
        {
          clickY = true;
        }
        else
        {
          clickY = false;
        }
      }
      else
      {
        clickY = false;
      }


      if (lastState.Buttons.LeftShoulder == ButtonState.Released)
      {
        if (currentState.Buttons.LeftShoulder == ButtonState.Pressed)
        {
          clickLB = true;
        }
        else
        {
          clickLB = false;
        }
      }
      else
      {
        clickLB = false;
      }

      if (lastState.Buttons.RightShoulder == ButtonState.Released)
      {
        if (currentState.Buttons.RightShoulder == ButtonState.Pressed)
        {
          clickRB = true;
        }
        else
        {
          clickRB = false;
        }
      }
      else
      {
        clickRB = false;
      }

      if (lastState.Buttons.Start == ButtonState.Released)
      {
        if (currentState.Buttons.Start == ButtonState.Pressed)
        {
          clickST = true;
        }
        else
        {
          clickST = false;
        }
      }
      else
      {
        clickST = false;
      }

      if (lastState.Buttons.Back == ButtonState.Released)
      {
        if (currentState.Buttons.Back == ButtonState.Pressed)
        {
          clickBK = true;
        }
        else
        {
          clickBK = false;
        }
      }
      else
      {
        clickBK = false;
      }

      if (lastState.Buttons.RightStick == ButtonState.Released)
      {
        if (currentState.Buttons.RightStick == ButtonState.Pressed)
        {
          clickRTS = true;
        }
        else
        {
          clickRTS = false;
        }
      }
      else
      {
        clickRTS = false;
      }

      if (lastState.Buttons.LeftStick == ButtonState.Released)
      {
        if (currentState.Buttons.LeftStick == ButtonState.Pressed)
        {
          clickLTS = true;
        }
        else
        {
          clickLTS = false;
        }
      }
      else
      {
        clickLTS = false;
      }

      // Analog values are copied raw here; Modify may later invert or scale them.
      triggerL = currentState.Triggers.Left;

      triggerR = currentState.Triggers.Right;

      stickR = new Vector2(currentState.ThumbSticks.Right.X, currentState.ThumbSticks.Right.Y);

      stickL = new Vector2(currentState.ThumbSticks.Left.X, currentState.ThumbSticks.Left.Y);

      // Direction flags last one frame, and the countdown starts at 0, so the first check happens
      // on the second Update. Past the limit, the diagonals split the stick into four 90-degree
      // sectors: (0.6, 0.7) is up and (0.7, -0.6) is right. A point exactly on a diagonal goes to
      // the horizontal side, and X = 0 gives up or down.
      stickRU = false;
      stickRD = false;
      stickRR = false;
      stickRL = false;
      if (stickRRestCount < 0)
      {
        if (stickR.Length() > stickRLimit)    //スティックがある程度セッティングされているか？
        {
          if (stickR.X > 0)  //X右
          {
            if (stickR.Y > stickR.X) //Y上
            {
              stickRU = true;
            }
            else if (stickR.Y < -stickR.X)    //Y下
            {
              stickRD = true;
            }
            else      //X右
            {
              stickRR = true;
            }
          }
          else		//X左
          {
            if (stickR.Y > -stickR.X)   //Y上
            {
              stickRU = true;
            }
            else if (stickR.Y < stickR.X) //Y下
            {
              stickRD = true;
            }
            else      //X左
            {
              stickRL = true;
            }
          }
          // Only a pulse restarts the countdown. While the stick rests below the limit the count
          // stays negative, so a new tilt fires on its first frame.
          stickRRestCount = stickRRestCountMax;
        }
      }
      else
      {
        stickRRestCount--;
      }

      stickLU = false;
      stickLD = false;
      stickLR = false;
      stickLL = false;
      // Works the same as the right stick, only with the lower length limit.
      if (stickLRestCount < 0)
      {
        if (stickL.Length() > stickLLimit)    //スティックがある程度セッティングされているか？
        {
          if (stickL.X > 0)  //X右
          {
            if (stickL.Y > stickL.X) //Y上
            {
              stickLU = true;
            }
            else if (stickL.Y < -stickL.X)    //Y下
            {
              stickLD = true;
            }
            else      //X右
            {
              stickLR = true;
            }
          }
          else		//X左
          {
            if (stickL.Y > -stickL.X)   //Y上
            {
              stickLU = true;
            }
            else if (stickL.Y < stickL.X) //Y下
            {
              stickLD = true;
            }
            else      //X左
            {
              stickLL = true;
            }
          }
          stickLRestCount = stickLRestCountMax;
        }
      }
      else
      {
        stickLRestCount--;
      }

      // A pull past 0.8 fires once, then fires again every 12 frames while held, using the same
      // countdown as the sticks.
      triggerLOn = false;
      triggerROn = false;
      if (triggerRResetCount < 0)
      {
        if (triggerR > triggerRLimit)
        {
          triggerROn = true;
          triggerRResetCount = triggerRResetCountMax;
        }
      }
      else
      {
        triggerRResetCount--;
      }
      if (triggerLResetCount < 0)
      {
        if (triggerL > triggerLLimit)
        {
          triggerLOn = true;
          triggerLResetCount = triggerLResetCountMax;
        }
      }
      else
      {
        triggerLResetCount--;
      }
    }


    /// <summary>
    /// Must follow Update in the same frame, and calling it twice compounds the stick scaling. A
    /// sensitivity of 9 gives factor 1.0 for the sticks, and 5 gives 1.0 for the triggers. For
    /// example, senRTS = 4 halves the right stick, and senT = 0 halves trigger accumulation.
    /// </summary>
    public void Modify(bool revRX, bool revRY, int senRTS, int senLTS, int senT)
    {
      if (revRX)
      {
        stickR.X *= -1.0f;
      }
      if (revRY)
      {
        stickR.Y *= -1.0f;
      }
      stickR *= (float)(1 + senRTS) * 0.1f;
      float senTrigger = (float)(5 + senT) * 0.1f;

      triggerLPress = false;
      triggerRPress = false;

      // While a trigger is pulled, each call either fires a pulse by removing one limit or adds
      // pull times sensitivity, never both. At full pull and factor 1.0, the sum reaches 10 after
      // ten calls and the pulse fires on the eleventh. The sum is kept across releases.
      if (triggerL > 0)
      {
        if (triggerLPressSum >= triggerLPressSumLimit)
        {
          triggerLPressSum -= triggerLPressSumLimit;
          triggerLPress = true;
        }
        else if (triggerLPressSum < triggerLPressSumLimit)
        {
          triggerLPressSum += triggerL * senTrigger;
        }
      }

      if (triggerR > 0)
      {
        if (triggerRPressSum >= triggerRPressSumLimit)
        {
          triggerRPressSum -= triggerRPressSumLimit;
          triggerRPress = true;
        }
        else if (triggerRPressSum < triggerRPressSumLimit)
        {
          triggerRPressSum += triggerR * senTrigger;
        }
      }

      stickLLTilt = false;
      stickLRTilt = false;
      stickLUTilt = false;
      stickLDTilt = false;

      float sen = (float)(1 + senLTS) * 0.1f;

      // At most one pulse fires per call, tested in the order right, left, up, down. Tilt
      // accumulates only on calls that fire nothing.
      if (stickL != Vector2.Zero)
      {
        if (stickLTiltSum.X >= stickLTiltSumLimit.X)
        {
          stickLTiltSum.X -= stickLTiltSumLimit.X;
          stickLRTilt = true;
          stickLStatic = false;
        }
        else if (stickLTiltSum.X <= -stickLTiltSumLimit.X)
        {
          stickLTiltSum.X += stickLTiltSumLimit.X;
          stickLLTilt = true;
          stickLStatic = false;
        }
        else if (stickLTiltSum.Y >= stickLTiltSumLimit.Y)
        {
          stickLTiltSum.Y -= stickLTiltSumLimit.Y;
          stickLUTilt = true;
          stickLStatic = false;
        }
        else if (stickLTiltSum.Y <= -stickLTiltSumLimit.Y)
        {
          stickLTiltSum.Y += stickLTiltSumLimit.Y;
          stickLDTilt = true;
          stickLStatic = false;
        }
        else
        {
          // After a frame with the stick at exactly zero, accumulation runs five times faster
          // until the next pulse. For example, with senLTS = 9 and full right tilt from rest, the
          // sum jumps to 5 and the next call pulses. After that, five calls of +1 each are needed
          // before the next pulse.
          if (stickLStatic)
          {
            stickLTiltSum += stickL * sen * 5;
          }
          else
          {
            stickLTiltSum += stickL * sen;
          }
        }
      }
      else if (stickL == Vector2.Zero)
      {
        // Only an exact zero counts as rest, and the sums are not cleared, so leftover tilt
        // carries into the next movement.
        stickLStatic = true;
      }
    }

  }
}
