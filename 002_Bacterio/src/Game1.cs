/*
 * Sets up a 1280x720 window with the highest multisampling level the adapter supports, then hands
 * each frame's update and draw to a GameSelectorFlow. The flow is built in LoadContent, once the
 * graphics device exists. The game runs Update, checks the flow's quitFlag and exits when it is
 * set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Bacterio
{
	public class Game1 : Microsoft.Xna.Framework.Game
	{
		GraphicsDeviceManager graphics;
		GameSelectorFlow gameSelectorFlow;
		public Game1()
		{
			graphics = new GraphicsDeviceManager(this);
			graphics.PreferredBackBufferWidth = 1280;
			graphics.PreferredBackBufferHeight = 720;
			Content.RootDirectory = "Content";
			graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_PreparingDeviceSettings);

			Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
		}



		/// <summary>
		/// Tries eight, four, then two samples in that order against the current display format.
		/// The first level the hardware supports is kept, with quality forced to 0, and the
		/// reported quality is not used. If none is supported, the presentation parameters stay as
		/// they were.
		/// </summary>
		void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
		{
			PresentationParameters pp = e.GraphicsDeviceInformation.PresentationParameters;
			GraphicsAdapter adapter = e.GraphicsDeviceInformation.Adapter;
			SurfaceFormat format = adapter.CurrentDisplayMode.Format;
			MultiSampleType[] types = new MultiSampleType[] {
				MultiSampleType.EightSamples, MultiSampleType.FourSamples,
				MultiSampleType.TwoSamples
			};
			foreach (MultiSampleType type in types)
			{
				int quality;
				if (adapter.CheckDeviceMultiSampleType(DeviceType.Hardware, format, false, type, out quality))
				{
					pp.MultiSampleQuality = 0;
					pp.MultiSampleType = type;
					return;
				}
			}
		}



		protected override void Initialize()
		{
			base.Initialize();
		}
		protected override void LoadContent()
		{
			// Built here rather than in the constructor because graphics.GraphicsDevice is only
			// available once the device has been created.
			gameSelectorFlow = new GameSelectorFlow(graphics.GraphicsDevice, Content, Services);
			gameSelectorFlow.game = this;	
		}

		protected override void UnloadContent()
		{

		}

		protected override void Update(GameTime gameTime)
		{
			gameSelectorFlow.Update(gameTime);
			// Checked right after the flow's update, so a quit request takes effect in the same
			// frame.
			if (gameSelectorFlow.quitFlag)
			{
				this.Exit();
			}

			base.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			// Clears to black before the flow draws, so each frame starts from an empty back
			// buffer.
			graphics.GraphicsDevice.Clear(Color.Black);
			gameSelectorFlow.Draw();//ゲームシーン描画はここで片付け

			base.Draw(gameTime);
		}
	}
}
