/*
 * Draws half-transparent message windows holding lines of text, optionally with an image and a
 * press-A prompt. It also draws a help line along the bottom of the title-safe area. Each method
 * runs its own SpriteBatch pass, then turns the depth buffer back on for the 3D drawing that
 * follows.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Bacterio{
	//ウィンドウ付きの文字表示用クラス
	public class WindowText{
		GraphicsDevice graphics;
		ContentManager content;
		SpriteBatch spBatch;
		SpriteFont spFont;
		SpriteFont spFontHGK;
		Texture2D bgImage;
		Texture2D pressAImage;
		float alpha;
		Vector2 underPosition;

		public WindowText(GraphicsDevice g, ContentManager c){
			graphics = g;
			content = c;
			spBatch = new SpriteBatch(graphics);
			spFont = content.Load<SpriteFont>("jpFont");
			bgImage = content.Load<Texture2D>("windowImage");
			pressAImage = content.Load<Texture2D>("pressA");
			// This opacity applies only to the window background; the other sprites are drawn
			// opaque.
			alpha = 0.5f;
			// Computed once from the viewport at construction, so it stays the title-safe bottom
			// centre of that size.
			underPosition = new Vector2(graphics.Viewport.TitleSafeArea.Center.X,graphics.Viewport.TitleSafeArea.Bottom);
		}

		//画像付きのウィンドウ
		public void DrawWindowText(Vector2 windowPos, Vector2 imagePos, Vector2 textPos, Texture2D image, string[] str){
			spBatch.Begin();
			spBatch.Draw(bgImage,windowPos,new Color(new Vector4(1.0f,1.0f,1.0f,alpha)));
			// The prompt's top-left is fixed 670 px right and 302 px down from the window's
			// top-left, however much text there is.
			spBatch.Draw(pressAImage,windowPos + new Vector2(670,302),Color.White);
			spBatch.Draw(image,imagePos,Color.White);
			for(int i = 0;i < str.Length;i++){
				// Line i is drawn i line heights below textPos, each height measured on that
				// line's own text.
				spBatch.DrawString(spFont,str[i],new Vector2(textPos.X,textPos.Y + spFont.MeasureString(str[i]).Y * i),Color.White);
			}
			spBatch.End();
			graphics.RenderState.DepthBufferEnable = true;
		}

		//文字だけのウィンドウ
		public void DrawWindowText(Vector2 windowPos, Vector2 textPos, string[] str){
			spBatch.Begin();
			spBatch.Draw(bgImage,windowPos,new Color(new Vector4(1.0f,1.0f,1.0f,alpha)));
			for(int i = 0;i < str.Length;i++){
				spBatch.DrawString(spFont,str[i],new Vector2(textPos.X,textPos.Y + spFont.MeasureString(str[i]).Y * i),Color.White);
			}
			spBatch.End();
			graphics.RenderState.DepthBufferEnable = true;
		}

		//画面下部にヘルプを表示
		public void HelpMessage(string str){
			spBatch.Begin();
			// The origin is at the bottom centre, so the text sits centred just above the safe
			// area's bottom edge.
			spBatch.DrawString(spFont,str,underPosition,Color.White,0.0f,new Vector2(spFont.MeasureString(str).X / 2.0f,spFont.MeasureString(str).Y),1.0f,SpriteEffects.None,1.0f);
			spBatch.End();
			graphics.RenderState.DepthBufferEnable = true;
		}
	}
}
