/*
 * Pad-driven text menus drawn with SpriteBatch: a paged vertical list, a grid, and a box of named
 * settings whose values step left and right. Each reads PadCtrl click flags in Update and draws
 * with its own SpriteBatch in Draw. All of them draw text through ListBox.DrawText, which puts a
 * black shadow one pixel down-right under the coloured text. ListBoxGrid and SettingBox need
 * InitialSet before Update or Draw, as their lists start null.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GardeTor
{
    public enum Selection { none, yes, no }

    public class ListBox
    {
        SpriteBatch spBatch;
        SpriteFont spFont;
        Texture2D lArrow, rArrow;
        Color color, selectColor;
        /// <summary>
        /// lines is the page size. index is the selected item across the whole list, and the page
        /// shown is the one that contains it.
        /// </summary>
        int lines, index;
        /// <summary>
        /// InitialSet stores the given list itself, not a copy, so Set also adds to the caller's
        /// list.
        /// </summary>
        List<string> items = new List<string>();
        string name;
        Vector2 arrowPosition;

        public Vector2 position;

        public ListBox(GraphicsDevice g, ContentManager c, int l, Vector2 pos, Texture2D la, Texture2D ra)
            : this(g, c, l, pos, la, ra, c.Load<SpriteFont>("HGKyoukasyo"), Color.Gray, Color.White)
        {
        }

        /// <summary>
        /// No arrow textures, so paging with left and right is off and no arrows are drawn.
        /// </summary>
        public ListBox(GraphicsDevice g, ContentManager c, int l, Vector2 pos, SpriteFont spF)
            : this(g, c, l, pos, null, null, spF, Color.Gray, Color.White)
        {
        }

        public ListBox(GraphicsDevice g, ContentManager c, int l, Vector2 pos, Texture2D la, Texture2D ra, SpriteFont spF, Color col, Color selCol)
        {
            spBatch = new SpriteBatch(g);
            lines = l;
            position = pos;
            arrowPosition = pos;
            lArrow = la;
            rArrow = ra;
            spFont = spF;
            color = col;
            selectColor = selCol;
        }

        public void InitialSet(List<string> list)
        {
            items = list;
            index = 0;
        }

        public void Set(string str)
        {
            items.Add(str);
        }

        //見出し
        public void SetName(string str)
        {
            name = str;
        }

        public void SetArrowPosition(Vector2 pos)
        {
            arrowPosition = pos;
        }

        public void Update(PadCtrl padCtrl)
        {
            if (padCtrl.clickU)
            {
                // Wraps: with 5 items, up from 0 gives (0+5-1)%5 = 4. The list needs at least one
                // item, as the modulo is by Count.
                index = (index + items.Count - 1) % items.Count;
            }
            else if (padCtrl.clickD)
            {
                index = (index + 1) % items.Count;
            }
            //ページ送り
            if (lArrow != null)
            {
                if (padCtrl.clickL && index >= lines)
                {
                    index -= lines;
                }
                else if (padCtrl.clickR && index / lines * lines + lines < items.Count)
                {
                    index = System.Math.Min(index + lines, items.Count - 1);
                }
            }
        }

        public string GetSelectName()
        {
            return items[index];
        }

        public int GetSelectIndex()
        {
            return index;
        }

        public int GetLength()
        {
            return items.Count;
        }

        public void Draw()
        {
            Draw(true);
        }

        //center: true はメニュー（中央揃え、行間35）、false は表（左揃え）
        public void Draw(bool center)
        {
            // Centred menus use a fixed 35-pixel step; tables use the font's line spacing.
            float step = center ? 35 : spFont.LineSpacing;
            int first = index / lines * lines;
            spBatch.Begin();
            if (name != null)
            {
                DrawText(spBatch, spFont, name, position, selectColor, center);
            }
            for (int i = first; i < items.Count && i < first + lines; i++)
            {
                // Items start two steps below the heading, leaving one empty row: at step 35 the
                // first item is 70 pixels below position.
                DrawText(spBatch, spFont, items[i], position + new Vector2(0, step * (i - first + 2)), i == index ? selectColor : color, center);
            }
            // Arrows sit 100 pixels either side of arrowPosition, centred on their texture. Each
            // appears only when an earlier or later page exists.
            if (lArrow != null && first > 0)
            {
                spBatch.Draw(lArrow, arrowPosition - new Vector2(100, 0), null, Color.White, 0, new Vector2(lArrow.Width / 2, lArrow.Height / 2), 1, SpriteEffects.None, 1);
            }
            if (rArrow != null && first + lines < items.Count)
            {
                spBatch.Draw(rArrow, arrowPosition + new Vector2(100, 0), null, Color.White, 0, new Vector2(rArrow.Width / 2, rArrow.Height / 2), 1, SpriteEffects.None, 1);
            }
            spBatch.End();
        }

        //影付き文字
        internal static void DrawText(SpriteBatch sb, SpriteFont f, string str, Vector2 pos, Color col, bool center)
        {
            Vector2 size = f.MeasureString(str);
            // The origin puts pos at the text's vertical middle, and also at its horizontal middle
            // when centred.
            Vector2 origin = new Vector2(center ? size.X / 2 : 0, size.Y / 2);
            sb.DrawString(f, str, pos + Vector2.One, Color.Black, 0, origin, 1, SpriteEffects.None, 1);
            sb.DrawString(f, str, pos, col, 0, origin, 1, SpriteEffects.None, 1);
        }
    }

    public class ListBoxGrid
    {
        SpriteBatch spBatch;
        SpriteFont spFont;
        string name;
        int columns, width, height, index;
        List<string> items;
        Vector2 position;

        //columns 列、1マス width x height、position は見出しの中心
        public ListBoxGrid(GraphicsDevice g, ContentManager c, SpriteFont spF, string strName, int col, int w, int h, Vector2 pos)
        {
            spBatch = new SpriteBatch(g);
            spFont = spF;
            name = strName;
            columns = col;
            width = w;
            height = h;
            position = pos;
        }

        public void InitialSet(List<string> list)
        {
            items = list;
            index = 0;
        }

        public void SetSelectIndex(int i)
        {
            index = MathHelper.Clamp(i, 0, items.Count - 1);
        }

        public void Update(PadCtrl padCtrl)
        {
            // Only one direction acts per frame, checked in the order left, right, up, down. Left
            // and right step the flat index, so they cross row ends: left from the first cell of
            // row 2 goes to the last cell of row 1.
            if (padCtrl.clickL && index > 0)
            {
                index--;
            }
            else if (padCtrl.clickR && index < items.Count - 1)
            {
                index++;
            }
            else if (padCtrl.clickU && index >= columns)
            {
                index -= columns;
            }
            else if (padCtrl.clickD && index + columns < items.Count)
            {
                index += columns;
            }
        }

        public string GetSelectName()
        {
            return items[index];
        }

        public int GetSelectIndex()
        {
            return index;
        }

        public void Draw()
        {
            spBatch.Begin();
            ListBox.DrawText(spBatch, spFont, name, position, Color.White, true);
            for (int i = 0; i < items.Count; i++)
            {
                // Columns are centred on position.X: with 3 columns of width 100 they sit at −100,
                // 0 and 100. Row r sits (r+1)·height below the heading. Every item is drawn, with
                // no paging.
                Vector2 pos = position + new Vector2((i % columns - (columns - 1) / 2f) * width, (i / columns + 1) * height);
                ListBox.DrawText(spBatch, spFont, items[i], pos, i == index ? Color.White : Color.Gray, true);
            }
            spBatch.End();
        }
    }

    public class ListBoxFix
    {
    }

    public class SettingLine
    {
        internal string name;
        internal string[] values;
        internal int index;

        public SettingLine(string n, string[] v)
        {
            name = n;
            values = v;
        }
    }

    public class SettingBox
    {
        SpriteBatch spBatch;
        SpriteFont spFont, spFontBold;
        Vector2 position;
        int nameWidth, valueWidth, cursorSpace, lineHeight, line;
        bool loop;
        Texture2D cursor;
        List<SettingLine> settings;

        //position は1行目の名前の左端、名前の欄 nw、値の欄 vw、カーソルは名前の左 cs の中、行の高さ lh、loop で値が一周する
        public SettingBox(GraphicsDevice g, ContentManager c, SpriteFont spF, SpriteFont spFB, Vector2 pos, int nw, int vw, int cs, int lh, bool lp, Texture2D cur)
        {
            spBatch = new SpriteBatch(g);
            spFont = spF;
            spFontBold = spFB;
            position = pos;
            nameWidth = nw;
            valueWidth = vw;
            cursorSpace = cs;
            lineHeight = lh;
            loop = lp;
            cursor = cur;
        }

        public void InitialSet(List<SettingLine> list)
        {
            settings = list;
            line = 0;
        }

        public void SetIndex(int l, int value)
        {
            settings[l].index = value;
        }

        public int GetSelectIndex(int l)
        {
            return settings[l].index;
        }

        public void Update(PadCtrl padCtrl)
        {
            if (padCtrl.clickU)
            {
                line = (line + settings.Count - 1) % settings.Count;
            }
            else if (padCtrl.clickD)
            {
                line = (line + 1) % settings.Count;
            }
            // Left and right act on the line that is selected after this frame's up or down move.
            SettingLine s = settings[line];
            int n = s.values.Length;
            if (padCtrl.clickL)
            {
                // With loop the value wraps; otherwise it stops at the ends. For 3 values at index
                // 0, left gives 2 with loop and 0 without.
                s.index = loop ? (s.index + n - 1) % n : System.Math.Max(s.index - 1, 0);
            }
            else if (padCtrl.clickR)
            {
                s.index = loop ? (s.index + 1) % n : System.Math.Min(s.index + 1, n - 1);
            }
        }

        public void Draw()
        {
            spBatch.Begin();
            for (int i = 0; i < settings.Count; i++)
            {
                // Row i is centred (i+0.5) line heights below position. The value sits nameWidth +
                // valueWidth/2 to the right, using integer division, at the middle of its column.
                Vector2 pos = position + new Vector2(0, lineHeight * (i + 0.5f));
                SpriteFont f = i == line ? spFontBold : spFont;
                Color col = i == line ? Color.White : Color.Gray;
                ListBox.DrawText(spBatch, f, settings[i].name, pos, col, false);
                ListBox.DrawText(spBatch, f, "< " + settings[i].values[settings[i].index] + " >", pos + new Vector2(nameWidth + valueWidth / 2, 0), col, true);
            }
            // The cursor texture is drawn every frame, so it must be set. It is centred
            // cursorSpace/2 pixels left of the selected row.
            spBatch.Draw(cursor, position + new Vector2(-cursorSpace / 2, lineHeight * (line + 0.5f)), null, Color.White, 0, new Vector2(cursor.Width / 2, cursor.Height / 2), 1, SpriteEffects.None, 1);
            spBatch.End();
        }
    }
}
