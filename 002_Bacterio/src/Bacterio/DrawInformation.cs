/*
 * Draws the in-game heads-up text and the controller help overlay on top of the 3D scene, using
 * one SpriteBatch plus fonts and controller textures loaded once in the constructor. Each frame
 * the caller hands the current GameSetting, PlayerStatus and frame count to Update, and Draw or
 * DrawHelp then read those stored objects, so Update has to run first for the shown values to be
 * current. Every drawing helper opens and closes its own SpriteBatch pass, so it can be called on
 * its own. Both top-level methods turn the depth buffer back on afterwards for the 3D drawing that
 * follows.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Bacterio{
	//強ぇクラスになってきたよ！？
	//画像描画に文字描画にでにわろたなwwwwつっよwwwwにわろたえる

	public class DrawInformation{
		//全部　あるんやで？
		GraphicsDevice graphics;
		ContentManager content;
		SpriteFont spFont;
		SpriteFont spFontMid;
		Texture2D texX;
		Texture2D texY;
		Texture2D texA;
		Texture2D texB;
		Texture2D texLB;
		Texture2D texRB;
		Texture2D texDPad;
		Texture2D texLT;
		Texture2D texRT;
		Texture2D texTStick;
		Texture2D texCtrl;
		SpriteBatch spBatch;

		/// <summary>
		/// These hold whatever Update last passed in. The constructor fills them with new default
		/// objects, so Draw and DrawHelp have something to read even before the first Update.
		/// </summary>
		GameSetting gameSetting;
		PlayerStatus playerStatus;
		int frameCount;

		public DrawInformation(GraphicsDevice g, ContentManager c){
			graphics = g;
			content = c;
			spBatch = new SpriteBatch(graphics);
			spFont = content.Load<SpriteFont>("jpFont");
			spFontMid = content.Load<SpriteFont>("HGKyoukasyo");
			texA = content.Load<Texture2D>("Controller\\xboxControllerButtonA");
			texB = content.Load<Texture2D>("Controller\\xboxControllerButtonB");
			texX = content.Load<Texture2D>("Controller\\xboxControllerButtonX");
			texY = content.Load<Texture2D>("Controller\\xboxControllerButtonY");
			texLB = content.Load<Texture2D>("Controller\\xboxControllerLeftShoulder");
			texLT = content.Load<Texture2D>("Controller\\xboxControllerLeftTrigger");
			texRB = content.Load<Texture2D>("Controller\\xboxControllerRightShoulder");
			texRT = content.Load<Texture2D>("Controller\\xboxControllerRightTrigger");
			texDPad = content.Load<Texture2D>("Controller\\xboxControllerDPad");
			texTStick = content.Load<Texture2D>("Controller\\xboxControllerLeftThumbstick");
			texCtrl = content.Load<Texture2D>("Controller\\con_top_persp1");
			gameSetting = new GameSetting();
			playerStatus = new PlayerStatus();
			frameCount = 0;
		}

		/// <summary>
		/// GameSetting is a class, so the stored field is the caller's own object, and changes the
		/// caller makes to it show up in the next Draw.
		/// </summary>
		public void Update(GameSetting gs, PlayerStatus ps, int fc){
			gameSetting = gs;
			playerStatus = ps;
			frameCount = fc;
		}

		public void Draw(){
			// The bottom row sits at 18/20 of the back buffer height. With integer division a
			// 1280x720 buffer gives y = 36*18 = 648, and x = 256*4 = 1024 for life time, 256 for
			// score and 640 for the stage label.
			DrawStringWithShadowUnder(spFontMid,"Life Time : " + playerStatus.survivalTime,new Vector2(graphics.PresentationParameters.BackBufferWidth / 5 * 4,graphics.PresentationParameters.BackBufferHeight / 20 * 18));
			DrawStringWithShadowUnder(spFontMid,"Score : " + playerStatus.totalScore,new Vector2(graphics.PresentationParameters.BackBufferWidth / 5 * 1,graphics.PresentationParameters.BackBufferHeight / 20 * 18));
			// levelNow is shown plus one, so a levelNow of 0 reads as level 1.
			DrawStringWithShadowUnder(spFontMid,gameSetting.difficultSelect + " - " + gameSetting.stageName + " - " + (playerStatus.levelNow + 1) + " -" + gameSetting.stageDiffLevelName  ,
			                          new Vector2(graphics.PresentationParameters.BackBufferWidth / 2,graphics.PresentationParameters.BackBufferHeight / 20 * 18));
			// SpriteBatch switches off depth buffering when it begins, so it is switched back on
			// before 3D drawing resumes.
			graphics.RenderState.DepthBufferEnable = true;
		}

		//いろんな文字で共通で使う処理用

		public void DrawHelp(){
			// The anchor is centred horizontally at 72% of the height. Every label below is placed
			// at a fixed pixel offset from it, so labels line up with the controller picture only
			// at its unscaled size.
			Vector2 centerPos = new Vector2(graphics.PresentationParameters.BackBufferWidth / 2,graphics.PresentationParameters.BackBufferHeight * 0.72f);
			DrawTexture(texCtrl,centerPos);
			//boolの値によって表示できることが違う

			if(gameSetting.jpMode){
				DrawStringWithShadow(spFont,"切り離し",centerPos + new Vector2(170,30));
			}else{
				DrawStringWithShadow(spFont,"Cut Tail",centerPos + new Vector2(170,30));
			}
			// The climb/down label appears only when that button is enabled in the settings.
			if(gameSetting.useClimbDownButton){
				if(gameSetting.jpMode){
					DrawStringWithShadow(spFont,"昇降",centerPos + new Vector2(170,-50));
				}else{
					DrawStringWithShadow(spFont,"Climb / Down",centerPos + new Vector2(170,-50));
				}
			}
			if(gameSetting.jpMode){
				DrawStringWithShadow(spFont,"捕食",centerPos + new Vector2(130,-10));
			}else{
				DrawStringWithShadow(spFont,"Eat Box",centerPos + new Vector2(130,-10));
			}
			// The movement labels depend on moveSimple. At the lower spot the English ones sit 20
			// pixels further left than the Japanese ones, to fit the longer text.
			if(gameSetting.jpMode){
				if(gameSetting.moveSimple){
					DrawStringWithShadow(spFont,"移動",centerPos + new Vector2(-100,100));
					DrawStringWithShadow(spFont,"移動",centerPos + new Vector2(-180,20));
				}else{
					DrawStringWithShadow(spFont,"方向選択",centerPos + new Vector2(-100,100));
					DrawStringWithShadow(spFont,"方向選択",centerPos + new Vector2(-180,20));
				}
			}else{
				if(gameSetting.moveSimple){
					DrawStringWithShadow(spFont,"Move Bacterio",centerPos + new Vector2(-120,100));
					DrawStringWithShadow(spFont,"Move Bacterio",centerPos + new Vector2(-180,20));
				}else{
					DrawStringWithShadow(spFont,"Select Direction",centerPos + new Vector2(-120,100));
					DrawStringWithShadow(spFont,"Select Direction",centerPos + new Vector2(-180,20));
				}
			}
			if(gameSetting.jpMode){
				DrawStringWithShadow(spFont,"視点変更",centerPos + new Vector2(100,100));
			}else{
				DrawStringWithShadow(spFont,"Move Camera",centerPos + new Vector2(100,100));
			}
			if(gameSetting.jpMode){
				DrawStringWithShadow(spFont,"頭と尻尾の入れ替え",centerPos + new Vector2(300,-10));
			}else{
				DrawStringWithShadow(spFont,"Swap head and tail",centerPos + new Vector2(320,-10));
			}
			if(gameSetting.jpMode){
				DrawStringWithShadow(spFont,"時計回りに方向転換",centerPos + new Vector2(180,-130));
				DrawStringWithShadow(spFont,"反時計回りに方向転換",centerPos + new Vector2(-180,-130));
			}else{
				DrawStringWithShadow(spFont,"Rotate Clockwise",centerPos + new Vector2(180,-130));
				DrawStringWithShadow(spFont,"Rotate anti-clockwise",centerPos + new Vector2(-180,-130));
			}
			// The Go Ahead labels are drawn only in the non-simple control scheme.
			if(gameSetting.jpMode){
				if(!gameSetting.moveSimple){
					DrawStringWithShadow(spFont,"前進",centerPos + new Vector2(-150,-170));
					DrawStringWithShadow(spFont,"前進",centerPos + new Vector2(150,-170));
				}
			}else{
				if(!gameSetting.moveSimple){
					DrawStringWithShadow(spFont,"Go Ahead",centerPos + new Vector2(150,-170));
					DrawStringWithShadow(spFont,"Go Ahead",centerPos + new Vector2(-150,-170));
				}
			}

			graphics.RenderState.DepthBufferEnable = true;
		}

		/// <summary>
		/// The origin is the text's horizontal middle and bottom edge, so pos marks where the
		/// bottom centre lands. The black copy is drawn one pixel right and down first, so it shows
		/// as a drop shadow behind the white text.
		/// </summary>
		public void DrawStringWithShadowUnder(SpriteFont font,string str,Vector2 pos){
			spBatch.Begin();
			spBatch.DrawString(font,str,new Vector2(pos.X + 1.0f,pos.Y + 1.0f),Color.Black,0.0f,new Vector2(font.MeasureString(str).X / 2.0f,font.MeasureString(str).Y),1.0f,SpriteEffects.None,0.0f);
			spBatch.DrawString(font,str,pos,Color.White,0.0f,new Vector2(font.MeasureString(str).X / 2.0f,font.MeasureString(str).Y),1.0f,SpriteEffects.None,0.0f);
			spBatch.End();
		}

		/// <summary>
		/// Same shadowed text, but the origin is the text's centre, so it is centred on pos both
		/// ways.
		/// </summary>
		public void DrawStringWithShadow(SpriteFont font,string str,Vector2 pos){
			spBatch.Begin();
			spBatch.DrawString(font,str,new Vector2(pos.X + 1.0f,pos.Y + 1.0f),Color.Black,0.0f,new Vector2(font.MeasureString(str).X / 2.0f,font.MeasureString(str).Y / 2.0f),1.0f,SpriteEffects.None,0.0f);
			spBatch.DrawString(font,str,pos,Color.White,0.0f,new Vector2(font.MeasureString(str).X / 2.0f,font.MeasureString(str).Y / 2.0f),1.0f,SpriteEffects.None,0.0f);
			spBatch.End();
		}

		public void DrawStringWithShadow(string str,Vector2 pos){
			DrawStringWithShadow(spFont,str,pos);
		}

		/// <summary>
		/// Draws only a gray centred copy, with no white text over it.
		/// </summary>
		public void DrawStringShadow(string str,Vector2 pos){
			spBatch.Begin();
			spBatch.DrawString(spFont,str,pos,Color.Gray,0.0f,new Vector2(spFont.MeasureString(str).X / 2.0f,spFont.MeasureString(str).Y / 2.0f),1.0f,SpriteEffects.None,0.0f);
			spBatch.End();
		}

		public void DrawStringWhite(string str, Vector2 pos){
			DrawStringWhite(spFont,str,pos);
		}

		/// <summary>
		/// Centred white text without a shadow, in the font the caller chooses.
		/// </summary>
		public void DrawStringWhite(SpriteFont inSpFont, string str, Vector2 pos){
			spBatch.Begin();
			spBatch.DrawString(inSpFont,str,pos,Color.White,0.0f,new Vector2(inSpFont.MeasureString(str).X / 2.0f,inSpFont.MeasureString(str).Y / 2.0f),1.0f,SpriteEffects.None,0.0f);
			spBatch.End();
		}

		/// <summary>
		/// Centres the texture on pos. Width / 2 is integer division, so odd sizes sit half a pixel
		/// off.
		/// </summary>
		public void DrawTexture(Texture2D tex,Vector2 pos){
			spBatch.Begin();
			spBatch.Draw(tex,pos,null,Color.White,0.0f,new Vector2(tex.Width / 2,tex.Height / 2),1.0f,SpriteEffects.None,0.0f);
			spBatch.End();
		}

		public void DrawTextureHalfSize(Texture2D tex,Vector2 pos){
			spBatch.Begin();
			// Scale 0.5 shrinks the image around its centre origin, so it stays centred on pos.
			spBatch.Draw(tex,pos,null,Color.White,0.0f,new Vector2(tex.Width / 2,tex.Height / 2),0.5f,SpriteEffects.None,0.0f);
			spBatch.End();
		}
	}
}
