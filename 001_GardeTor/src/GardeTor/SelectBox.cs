/*
 * Draws a yes/no prompt with a title and tracks which answer is picked from pad clicks. Update is
 * called each frame and only returns a choice on the confirming click; Draw shows the picked
 * answer in white and the other in gray.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GardeTor
{
    public class SelectBox
    {
        GraphicsDevice graphics;
        SpriteBatch spBatch;
        SpriteFont spFont;
        Vector2 position;
        PresentationParameters pp;

        /// <summary>
        /// Keeps its value after confirmation and is not reset by this class.
        /// </summary>
        public Selection selection;

        string strTitle, strYes, strNo;

        public SelectBox(GraphicsDevice g, SpriteFont spF, Vector2 pos, string strT, string strY, string strN)
        {
            graphics = g;
            spBatch = new SpriteBatch (graphics);
            spFont = spF;
            strTitle = strT;
            strYes = strY;
            strNo = strN;
            position = pos;
            selection = Selection.none;
        }

        public Selection Update(PadCtrl padCtrl)
        {
            if (padCtrl.clickL)
            {
                selection = Selection.yes;
            }
            else if (padCtrl.clickR)
            {
                selection = Selection.no;
            }
            // Checked after the left and right clicks, so a click and a confirm in the same frame
            // return the just-picked answer; confirming before any pick returns none.
            if (padCtrl.clickA)
            {
                return selection;
            }

            return Selection.none;
        }

        public void Draw()
        {
            spBatch.Begin();
            string str = strTitle;
            // Each string is drawn twice, a black copy one pixel down-right as a shadow, then the
            // visible text; the origin is the string's centre, so position marks its centre.
            spBatch.DrawString(spFont, str, position+Vector2.One, Color.Black, 0, new Vector2(spFont.MeasureString(str).X / 2, spFont.MeasureString(str).Y / 2), 1, SpriteEffects.None, 1);
            spBatch.DrawString(spFont, str, position, Color.White, 0, new Vector2(spFont.MeasureString(str).X / 2, spFont.MeasureString(str).Y / 2), 1, SpriteEffects.None, 1);

            // Answers sit half the title width to each side of centre and two title line heights
            // below it.
            Vector2 pos = new Vector2(spFont.MeasureString(str).X / 2, spFont.MeasureString(str).Y * 2);

            str = strYes;
            Color color = Color.Gray;
            if (selection == Selection.yes)
            {
                color = Color.White;
            }
            spBatch.DrawString(spFont, str, position + new Vector2 (-pos.X,pos.Y) + Vector2.One, Color.Black, 0, new Vector2(spFont.MeasureString(str).X / 2, spFont.MeasureString(str).Y / 2), 1, SpriteEffects.None, 1);
            spBatch.DrawString(spFont, str, position + new Vector2(-pos.X, pos.Y) , color, 0, new Vector2(spFont.MeasureString(str).X / 2, spFont.MeasureString(str).Y / 2), 1, SpriteEffects.None, 1);

            str = strNo;
            color = Color.Gray;
            if (selection == Selection.no)
            {
                color = Color.White;
            }
            spBatch.DrawString(spFont, str, position + new Vector2(pos.X, pos.Y) + Vector2.One, Color.Black, 0, new Vector2(spFont.MeasureString(str).X / 2, spFont.MeasureString(str).Y / 2), 1, SpriteEffects.None, 1);
            spBatch.DrawString(spFont, str, position + new Vector2(pos.X, pos.Y) , color , 0, new Vector2(spFont.MeasureString(str).X / 2, spFont.MeasureString(str).Y / 2), 1, SpriteEffects.None, 1);

            spBatch.End();
        }
    }
}
