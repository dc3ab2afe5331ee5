/*
 * Tests the GardeTor classes one at a time: pad reading, cameras, land height, a yes/no box,
 * network sessions, audio and typed text. Pad input is built as GamePadState values and passed
 * straight to PadCtrl.Update, so no real or virtual pad is read. The camera and box tests then
 * hand that PadCtrl on. Anything that needs a GraphicsDevice, content or the Game borrows the
 * fixture's one Game, and private state is read by reflection.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using GardeTor;
using GardeTor.AudioCtrl;
using GardeTor.CameraCtrl;
using GardeTor.ModelCtrl;
using GardeTor.TextFX;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Receives the shared GameFixture through the "Game" collection instead of making a Game of
	/// its own.
	/// </summary>
	[Collection("Game")]
	public class GardeTorTests
	{
		readonly GameFixture fixture;
		public GardeTorTests(GameFixture f) { fixture = f; }

		static GamePadState State(Vector2 left, Vector2 right, float triggerLeft, float triggerRight, params Buttons[] buttons)
		{
			return new GamePadState(left, right, triggerLeft, triggerRight, buttons);
		}

		[Fact]
		public void PadCtrlClicksOnPressRepeatsHeldDPadAndReadsSticksAndTriggers()
		{
			PadCtrl pad = new PadCtrl();
			// A and DPadLeft go from released to held here, so each gives a click this frame; the
			// same state again gives neither.
			pad.Update(State(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.A, Buttons.DPadLeft));
			Assert.True(pad.clickA);
			Assert.True(pad.clickL);
			pad.Update(State(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.A, Buttons.DPadLeft));
			Assert.False(pad.clickA);
			Assert.False(pad.clickL);
			// a held direction repeats after pressLCountMax frames, a held button never does
			int clicks = 0;
			// The expected 2 over these 22 held frames is set by PadCtrl's repeat timing, and A
			// must stay silent throughout.
			for (int i = 0; i < 22; i++)
			{
				pad.Update(State(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.A, Buttons.DPadLeft));
				clicks += pad.clickL ? 1 : 0;
				Assert.False(pad.clickA);
			}
			Assert.Equal(2, clicks);

			// the stick's direction is the larger axis, given once a rest count has run out
			pad = new PadCtrl();
			// The left stick is (0.3, 0.9): Y is larger, so it reads as up. The right stick is
			// (-0.9, 0.2): X is larger and negative, so it reads as left. The right trigger at 0.9
			// counts as on.
			pad.Update(State(new Vector2(0.3f, 0.9f), new Vector2(-0.9f, 0.2f), 0, 0.9f));
			pad.Update(State(new Vector2(0.3f, 0.9f), new Vector2(-0.9f, 0.2f), 0, 0.9f));
			Assert.True(pad.stickLU);
			Assert.False(pad.stickLR);
			Assert.True(pad.stickRL);
			Assert.True(pad.triggerROn);
			Assert.False(pad.triggerLOn);
			// A third identical frame clears stickLU and triggerROn, so they mark a single frame,
			// not a held state.
			pad.Update(State(new Vector2(0.3f, 0.9f), new Vector2(-0.9f, 0.2f), 0, 0.9f));
			Assert.False(pad.stickLU);
			Assert.False(pad.triggerROn);
		}

		[Fact]
		public void PadCtrlModifyInvertsTheCameraStickAndSumsTiltsAndTriggers()
		{
			PadCtrl pad = new PadCtrl();
			int tilts = 0, presses = 0;
			for (int i = 0; i < 20; i++)
			{
				pad.Update(State(new Vector2(1, 0), new Vector2(0.5f, 0), 0, 1));
				pad.Modify(true, false, 9, 4, 5);
				// The 0.5 given on the right stick reads -0.5 after Modify on every one of the 20
				// frames.
				Assert.Equal(-0.5f, pad.stickR.X, 3);
				Assert.False(pad.stickLLTilt);
				tilts += pad.stickLRTilt ? 1 : 0;
				presses += pad.triggerRPress ? 1 : 0;
			}
			// 0.5 a frame toward a limit of 5: a tilt every eleventh frame; the trigger sums 1.0 a frame toward 10
			Assert.Equal(1, tilts);
			Assert.Equal(1, presses);
		}

		[Fact]
		public void SimpleCameraOrbitsOnTheRightStickAndZoomsOnTriggers()
		{
			SimpleCamera camera = new SimpleCamera(fixture.Game.GraphicsDevice, 10f);
			PadCtrl pad = new PadCtrl();
			pad.Update(State(Vector2.Zero, new Vector2(1, 0), 0, 0));
			// One frame of the right stick fully right yaws the camera by 0.02, and the orbit
			// keeps it 10 from the target.
			camera.Update(pad, Vector3.Zero);
			Assert.Equal(0.02f, camera.cameraRotation.Y, 4);
			Assert.Equal(10f, camera.cameraPosition.Length(), 3);

			// Stick up with the right trigger pitches by 0.05 and takes the distance from 10 to
			// 10.5. The camera follows the new target (1, 2, 3) and ends above its Y of 2.
			pad.Update(State(Vector2.Zero, new Vector2(0, 1), 0, 1));
			camera.Update(pad, new Vector3(1, 2, 3));
			Assert.Equal(0.05f, camera.cameraRotation.X, 4);
			Assert.Equal(10.5f, camera.cameraDistance, 4);
			Assert.Equal(10.5f, Vector3.Distance(camera.cameraPosition, new Vector3(1, 2, 3)), 3);
			Assert.True(camera.cameraPosition.Y > 2);

			pad.Update(State(Vector2.Zero, Vector2.Zero, 1, 0));
			camera.Update(pad, new Vector3(1, 2, 3));
			Assert.Equal(10f, camera.cameraDistance, 4);
		}

		[Fact]
		public void CamerasTurnTowardTheCandidateWithFewestBoxesInTheWay()
		{
			Model box = fixture.Game.Content.Load<Model>("BacStageBox");
			Camera camera = new Camera(fixture.Game.GraphicsDevice, viewPosition.RIGHT, 10f);
			camera.UpdateChase(new PadCtrl(), Vector3.Zero, 1f, 10f, 5f);
			camera.UpdateCandidate(Vector3.Zero, MathHelper.PiOver4);
			// Rays run from the target toward each candidate position set up by UpdateChase and
			// UpdateCandidate.
			Ray[] rays = camera.cameraCanPosition.Select(p => new Ray(Vector3.Zero, p)).ToArray();
			// nothing in the way: no turn
			camera.UpdateAutoCamera(rays, box, new[] { new Vector3(0, -50, 0) });
			Assert.Equal(Vector3.Zero, camera.cameraRotation);
			// a box halfway to the camera, and one behind the target that must not count
			Vector3[] boxes = { camera.cameraCanPosition[0] * 0.5f, -camera.cameraCanPosition[0] * 0.5f };
			camera.UpdateAutoCamera(rays, box, boxes);
			Assert.Equal(new Vector3(0, camera.autoRotationSpeed, 0), camera.cameraRotation);
			// the static camera pitches on the stick's vertical axis
			PadCtrl up = new PadCtrl();
			up.Update(State(Vector2.Zero, new Vector2(0, 1), 0, 0));
			camera.UpdateStaticCamera(up, Vector3.Zero);
			// Stick up gives -0.02 pitch here, the opposite sign to SimpleCamera's pitch for the
			// same input.
			Assert.Equal(-0.02f, camera.cameraRotation.X, 4);

			AutoCamera auto = new AutoCamera(fixture.Game.GraphicsDevice, viewPosition.top, 10f);
			Assert.Equal(fixture.Game.GraphicsDevice.Viewport.Height / 2, auto.viewport.Height);
			auto.UpdateChase(new PadCtrl(), Vector3.Zero, 1f, 10f, 5f);
			auto.UpdateCandidate(Vector3.Zero, MathHelper.PiOver4);
			rays = auto.cameraCanPosition.Select(p => new Ray(Vector3.Zero, p)).ToArray();
			// cameraDirection returns the turn without applying it: one yaw step when candidate 0
			// is half blocked, and zero when the only box is far below.
			Assert.Equal(new Vector3(0, auto.autoRotationSpeed, 0), auto.cameraDirection(rays, box, new[] { auto.cameraCanPosition[0] * 0.5f }));
			Assert.Equal(Vector3.Zero, auto.cameraDirection(rays, box, new[] { new Vector3(0, -50, 0) }));
			auto.UpdateAutoCamera(rays, box, new[] { new Vector3(0, -50, 0) });
			Assert.Equal(Vector3.Zero, auto.cameraRotation);
		}

		[Fact]
		public void ParallaxLandGivesTheHeightOfItsGrid()
		{
			ParallaxLand land = new ParallaxLand(1f, 20f, fixture.Game.Content, "land", Matrix.Identity);
			Model model = fixture.Game.Content.Load<Model>("land");
			// The expected index reads as row 20, column 25 of a table 41 entries wide, which
			// matches z = 0 and x = 5 each offset by 20.
			float[] table = (float[])model.Tag;
			// on a grid point the land's height is the table's, below it the code's own sign
			Assert.Equal(-table[20 * 41 + 25], land.GetLandHeight(new Vector3(5, 0, 0)), 4);
			// between grid points it lies between the corners
			float a = land.GetLandHeight(new Vector3(5, 0, 0)), b = land.GetLandHeight(new Vector3(6, 0, 0));
			float middle = land.GetLandHeight(new Vector3(5.5f, 0, 0));
			Assert.InRange(middle, System.Math.Min(a, b) - 0.01f, System.Math.Max(a, b) + 0.01f);
			land.Draw(Matrix.Identity, Matrix.CreateLookAt(new Vector3(0, 20, 30), Vector3.Zero, Vector3.Up), Matrix.CreatePerspectiveFieldOfView(1f, 16f / 9, 0.1f, 100f));
		}

		[Fact]
		public void SelectBoxAnswersTheSideChosenWhenAIsPressed()
		{
			SelectBox box = new SelectBox(fixture.Game.GraphicsDevice, fixture.Game.Content.Load<SpriteFont>("Arial"), new Vector2(640, 360), "Open?", "Yes", "No");
			PadCtrl pad = new PadCtrl();
			// A before any side is chosen answers none; DPadLeft then chooses Yes without
			// answering.
			pad.Update(State(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.A));
			Assert.Equal(Selection.none, box.Update(pad));
			pad.Update(State(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.DPadLeft));
			Assert.Equal(Selection.none, box.Update(pad));
			// A was released in the previous frame, so this is a fresh click and it answers Yes.
			pad.Update(State(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.A));
			Assert.Equal(Selection.yes, box.Update(pad));
			pad.Update(State(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.DPadRight));
			Assert.Equal(Selection.none, box.Update(pad));
			// DPadRight was already held, so only A is a new click here; it answers No, the side
			// chosen in the frame before.
			pad.Update(State(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.DPadRight, Buttons.A));
			Assert.Equal(Selection.no, box.Update(pad));
			box.Draw();
		}

		[Fact]
		public void CliantServerOrdersCreateJoinAndExchangeTheHostsGamerIds()
		{
			FieldInfo sessionField = typeof(CliantServerModel).GetField("networkSession", BindingFlags.NonPublic | BindingFlags.Instance);
			FieldInfo readerField = typeof(CliantServerModel).GetField("packetReader", BindingFlags.NonPublic | BindingFlags.Instance);
			CliantServerOrder host = new CliantServerOrder(fixture.Game, null, null, 16, 4);
			CliantServerOrder client = new CliantServerOrder(fixture.Game, null, null, 16, 4);
			// the game's own gamer services component serves them all
			Assert.Single(fixture.Game.Components.OfType<GamerServicesComponent>());
			// Before any session exists, joining gives this message; null from CreateSession and
			// JoinSession means success.
			Assert.Equal("No Network Session.", client.JoinSession());
			Assert.Null(host.CreateSession());
			Assert.Null(client.JoinSession());
			// One Update each is enough for the session state and the client's reader checked
			// below.
			host.Update(new GameTime());
			client.Update(new GameTime());

			NetworkSession hostSession = (NetworkSession)sessionField.GetValue(host);
			NetworkSession clientSession = (NetworkSession)sessionField.GetValue(client);
			Assert.True(hostSession.IsHost);
			Assert.False(clientSession.IsHost);
			Assert.Equal(2, clientSession.AllGamers.Count);
			Assert.Equal(hostSession.LocalGamers[0].Id, clientSession.Host.Id);
			Assert.NotEqual(hostSession.LocalGamers[0].Id, clientSession.LocalGamers[0].Id);
			PacketReader reader = (PacketReader)readerField.GetValue(client);
			// Exactly two bytes: the Ids of the host session's two gamers, in AllGamers order.
			Assert.Equal(new byte[] { hostSession.AllGamers[0].Id, hostSession.AllGamers[1].Id }, ((MemoryStream)reader.BaseStream).ToArray());

			// the host leaving ends the session for the client
			hostSession.Dispose();
			// One client Update after the host's session is disposed drops the client's session to
			// null.
			client.Update(new GameTime());
			Assert.Null(sessionField.GetValue(client));
			Assert.Equal("No Network Session.", client.JoinSession());
		}

		[Fact]
		public void Audio3DCtrlPlaysOneMusicCueAtATimeFromTheProjectItIsGiven()
		{
			Audio3DCtrl audio = new Audio3DCtrl("Content\\BacterioPlusSound.xgs");
			audio.SetMusicList(new[] { "bgm_title", "bgm_stage01" });
			audio.MusicPlay(0);
			// The first cue is kept so the test can see that switching, after one Update, stopped
			// it.
			Cue title = GameFixture.Field<Cue>(audio, "musicCue");
			audio.MusicPlay(1);
			audio.Update();
			Assert.False(title.IsPlaying);
			Assert.Equal("bgm_stage01", GameFixture.Field<Cue>(audio, "musicCue").Name);
			Assert.True(GameFixture.Field<Cue>(audio, "musicCue").IsPlaying);
			audio.SoundPlay("se_menuOK");
			// The positioned overload and the listener update are checked only for not throwing;
			// an unknown cue name throws ArgumentException.
			audio.SoundPlay("se_fall_J15", Vector3.One, Vector3.Up, Vector3.Forward, Vector3.Zero);
			audio.Update(Vector3.Zero, Vector3.Up, new Vector3(0, -1, -2));
			Assert.Throws<System.ArgumentException>(() => audio.SoundPlay("no_such_cue"));
		}

		[Fact]
		public void TypeWriterTypesALineFromItsStartFrameAndClearsItAfterItsStay()
		{
			GraphicsDevice device = fixture.Game.GraphicsDevice;
			TypeWriterFXCtrl typeWriter = new TypeWriterFXCtrl(device, fixture.Game.Content, "HGKyoukasyo", "Content\\BacterioPlusSound.xgs", "se_type1", "se_type2", "se_type3", 0.5f);
			typeWriter.Initialize();
			typeWriter.MakeText("Case : E00000", "", "_", Color.White, 50, 5, 100, new Vector2(640, 360), true, true);
			RenderTarget2D target = new RenderTarget2D(device, 1280, 720);
			Color[] pixels = new Color[1280 * 720];
			// Runs the given frames, renders to a black 1280x720 target and counts pixels with red
			// above 128, which only the white text lights. Frames add up across calls.
			int Lit(int frames)
			{
				for (int i = 0; i < frames; i++)
				{
					typeWriter.Update();
				}
				device.SetRenderTarget(target);
				device.Clear(Color.Black);
				typeWriter.Draw();
				device.SetRenderTarget(null);
				target.GetData(pixels);
				return pixels.Count(p => p.R > 128);
			}
			// Cumulative frames 3, 30, 70, 130 and 170 give, in turn: nothing yet, part of the
			// line, the whole line, still whole, and cleared.
			Assert.Equal(0, Lit(3));
			int half = Lit(27);
			int whole = Lit(40);
			Assert.InRange(half, 1, whole - 1);
			Assert.Equal(whole, Lit(60));
			Assert.Equal(0, Lit(40));
		}
	}
}
