/*
 * Typewriter text: each added text is revealed character by character over its frames, then held
 * for a while and hidden. A random one of three key sounds plays as new characters appear. One
 * frame counter, advanced by Update and reset by Initialize, times every text, so Update should
 * run once per frame before Draw.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using GardeTor.AudioCtrl;
#endregion

namespace GardeTor.TextFX
{
  public class TypeWriterFXCtrl
  {
    class TypeText
    {
      public string text, endMark, cursor;
      public Color color;
      /// <summary>
      /// length is the count of characters shown; Update sets it and Draw reads it.
      /// </summary>
      public int typeFrame, startFrame, stayFrame, length;
      public Vector2 position;
      public bool center, sound;
    }

    SpriteBatch spBatch;
    SpriteFont spFont;
    Audio3DCtrl audioCtrl;
    string[] typeSounds;
    Random rnd = new Random();
    List<TypeText> texts = new List<TypeText>();
    int frame;

    public TypeWriterFXCtrl(GraphicsDevice g, ContentManager content, string fontName, string xgsPath,
      string se1, string se2, string se3, float volume)
    {
      spBatch = new SpriteBatch(g);
      spFont = content.Load<SpriteFont>(fontName);
      audioCtrl = new Audio3DCtrl(xgsPath);
      typeSounds = new string[] { se1, se2, se3 };
      ChangeVolume(volume);
    }

    public void Initialize()
    {
      texts.Clear();
      frame = 0;
    }

    //startFrameから打ち始めtypeFrameで打ち終え、その後stayFrameの間表示する
    public void MakeText(string text, string endMark, string cursor, Color color,
      int typeFrame, int startFrame, int stayFrame, Vector2 position, bool center, bool sound)
    {
      texts.Add(new TypeText
      {
        text = text, endMark = endMark, cursor = cursor, color = color,
        typeFrame = typeFrame, startFrame = startFrame, stayFrame = stayFrame,
        position = position, center = center, sound = sound
      });
    }

    public void Update()
    {
      frame++;
      foreach (TypeText t in texts)
      {
        // Grows linearly. For 10 characters with typeFrame 20 and startFrame 5, frame 15 shows
        // (15−5)·10/20 = 5. typeFrame must not be 0.
        int length = Math.Clamp((frame - t.startFrame) * t.text.Length / t.typeFrame, 0, t.text.Length);
        // At most one sound per text per frame, and none when the newest shown character is a
        // space.
        if (t.sound && length > t.length && t.text[length - 1] != ' ')
        {
          audioCtrl.SoundPlay(typeSounds[rnd.Next(typeSounds.Length)]);
        }
        t.length = length;
      }
      audioCtrl.Update();
    }

    public void Draw()
    {
      spBatch.Begin();
      foreach (TypeText t in texts)
      {
        // Visible from startFrame until typeFrame plus stayFrame have passed: start 5, type 20 and
        // stay 30 show the text for frames 5 to 54.
        if (frame < t.startFrame || frame >= t.startFrame + t.typeFrame + t.stayFrame)
        {
          continue;
        }
        // The cursor trails the text while it is typing; endMark replaces it once the text is
        // complete.
        string str = t.text.Substring(0, t.length) + (t.length < t.text.Length ? t.cursor : t.endMark);
        //全文の幅で中央揃えにして、打っている途中でも文字が動かないようにする
        Vector2 pos = t.center ? t.position - spFont.MeasureString(t.text) / 2 : t.position;
        spBatch.DrawString(spFont, str, pos + Vector2.One, Color.Black);
        spBatch.DrawString(spFont, str, pos, t.color);
      }
      spBatch.End();
    }

    public void ChangeVolume(float volume)
    {
      // One volume for both the Default and Music categories.
      audioCtrl.ChangeVolume(volume, volume);
    }
  }
}
