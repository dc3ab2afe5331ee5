using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Bacterio;
using GardeTor;
using GardeTor.AudioCtrl;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xna31;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Shares the fixture and the container files with MenuTests, so it never runs alongside them.
	/// </summary>
	[Collection("Game")]
	public class PlayTests : IDisposable
	{
		readonly GameFixture fixture;
		readonly string settingFile;
		readonly byte[] savedSetting;
		GameSelectorFlow flow;
		BacterioPlusStage stage;
		int seed;

		// with the stage's first camera the pad's left moves +X and up +Z
		const Buttons PlusX = Buttons.DPadLeft, PlusZ = Buttons.DPadUp, MinusX = Buttons.DPadRight, MinusZ = Buttons.DPadDown;

		public PlayTests(GameFixture f)
		{
			fixture = f;
			// moves on the D-pad, climb and down on Y; the container's file is put back after the test
			Directory.CreateDirectory(fixture.Container);
			settingFile = Path.Combine(fixture.Container, "playerGameSetting4.xml");
			savedSetting = File.Exists(settingFile) ? File.ReadAllBytes(settingFile) : null;
			using (FileStream s = new FileStream(settingFile, FileMode.Create))
			{
				new XmlSerializer(typeof(PlayerGameSetting)).Serialize(s, new PlayerGameSetting(true, true, false, false, 5, 5, 5, 3, 5));
			}
		}

		/// <summary>
		/// xUnit builds one instance for each test and disposes it afterwards, so every test gets
		/// the container's settings file back.
		/// </summary>
		public void Dispose()
		{
			if (savedSetting != null)
			{
				File.WriteAllBytes(settingFile, savedSetting);
			}
			else
			{
				File.Delete(settingFile);
			}
		}

		BacterioPlusCellCtrl Cells => GameFixture.Field<BacterioPlusCellCtrl>(stage, "bacterioPlusCellCtrl");
		StageData Data => GameFixture.Field<StageData>(stage, "stageData");
		List<BacterioPlusFallBox> FallBoxes => GameFixture.Field<List<BacterioPlusFallBox>>(stage, "fallBoxes");
		Vector3 Head => Cells.bacterioCells[0].position;
		List<string> Records => GameFixture.Field<StageFlowIO>(flow, "stageFlowIO").GetScore();

		// one frame; a stage the flow has just built gets the test's seed before its first update: the same boxes each run
		void Frame()
		{
			fixture.Run(flow);
			BacterioPlusStage now = GameFixture.Field<BacterioPlusStage>(flow, "bacterioStage");
			// The stage is null before play; a new instance means the flow has built the next
			// stage.
			if (now != stage && now != null)
			{
				stage = now;
				// rnd is private, so it is set through reflection before the stage's first update.
				typeof(StageData).GetField("rnd", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Data, new Random(seed));
			}
		}

		void Click(Buttons button)
		{
			// The press and the release each take a frame, because the pad acts on a change in
			// button state.
			VirtualPad.Set(button, true);
			Frame();
			VirtualPad.Set(button, false);
			Frame();
		}

		void RunUntil(Func<bool> done, int max)
		{
			for (int i = 0; !done(); i++)
			{
				// Fails with the stage state instead of looping forever.
				Assert.True(i < max, "no change after " + max + " frames in " + stage?.stageState);
				Frame();
			}
		}

		// pad presses in play, each followed by the cells' animation
		void Move(params Buttons[] buttons)
		{
			foreach (Buttons b in buttons)
			{
				Click(b);
				// Each move waits up to 30 frames for the cells to settle.
				RunUntil(() => Cells.cellState == CellState.stay, 30);
			}
		}

		// title > Start Game > mode > Easy > first stage > intro skipped > play; the seed is one whose random boxes leave the test's path clear
		void StartPlay(int mode, int s)
		{
			seed = s;
			stage = null;
			flow = fixture.NewFlow();
			fixture.Click(flow, Buttons.Start);
			fixture.Run(flow, 3);
			// A on Start Game, the mode downs, then A on the mode, A on Easy, A on the first stage
			// and A to skip the intro.
			Click(Buttons.A);
			for (int i = 0; i < mode; i++)
			{
				Click(Buttons.DPadDown);
			}
			Click(Buttons.A);
			Click(Buttons.A);
			Click(Buttons.A);
			Click(Buttons.A);
			RunUntil(() => stage.stageState == StageState.play, 400);
		}

		[Fact]
		public void NewGameGoesThroughModeDifficultyAndUnlockedStageToPlay()
		{
			seed = 1;
			flow = fixture.NewFlow();
			fixture.Click(flow, Buttons.Start);
			fixture.Run(flow, 3);
			Assert.Equal(GameSelect.title, flow.gameSelect);
			Click(Buttons.A);
			Assert.Equal(GameSelect.selectMode, flow.gameSelect);
			Click(Buttons.DPadDown);
			// Two downs give the third mode, endless.
			Click(Buttons.DPadDown);
			Click(Buttons.A);
			Assert.Equal(GameSelect.selectDifficult, flow.gameSelect);
			Assert.Equal(GameMode.endless, GameFixture.Field<GameSetting>(flow, "gameSetting").gameMode);
			Click(Buttons.A);
			Assert.Equal(GameSelect.selectStage, flow.gameSelect);
			// nothing cleared yet: the second stage is locked
			ListBoxGrid grid = GameFixture.Field<ListBoxGrid>(flow, "listBoxStage");
			Click(Buttons.DPadRight);
			Assert.Equal("????", grid.GetSelectName());
			// A locked stage cannot be picked; the screen stays.
			Click(Buttons.A);
			Assert.Equal(GameSelect.selectStage, flow.gameSelect);
			Click(Buttons.DPadLeft);
			Assert.Equal("Basic", grid.GetSelectName());
			Click(Buttons.A);
			Assert.Equal(GameSelect.play, flow.gameSelect);
			Assert.Equal("Basic", Data.gameSetting.stageName);
			// the intro types on until A
			fixture.Run(flow, 60);
			Assert.Equal(StageState.initializeStartScreen, stage.stageState);
			Click(Buttons.A);
			Assert.Equal(StageState.stageStart, stage.stageState);
			RunUntil(() => stage.stageState == StageState.levelStart, 200);
			RunUntil(() => stage.stageState == StageState.play, 200);
			Assert.Equal(Data.startPosition, Head);
		}

		[Fact]
		public void PadMovesEatCutSwapTurnClimbDownOntoTheGoalAndTheGoalRises()
		{
			StartPlay(1, 1);
			BacterioPlusCellCtrl cells = Cells;
			Move(PlusX, PlusX);
			// Two +X steps from the start at x = 1 reach x = 3.
			Assert.Equal(new Vector3(3, 1, 1), Head);
			// turn the head to the feed block at +Z and eat it: the bacterio grows into its place
			Move(Buttons.RightShoulder);
			// One right-shoulder turn gives rotateY 3.
			Assert.Equal(3, cells.bacterioCells[0].rotateY);
			Move(Buttons.X);
			Assert.Equal(3, cells.bacterioCells.Count);
			Assert.Equal(new Vector3(3, 1, 2), Head);
			Move(PlusZ, PlusZ, PlusZ, PlusZ);
			// the tail cut off falls as a block, landing the next frame
			Move(Buttons.A);
			// One more frame lets the falling block land.
			Frame();
			Assert.Equal(2, cells.bacterioCells.Count);
			Assert.True(Data.CheckStageBlock(new Vector3(3, 1, 4)));
			Move(Buttons.B);
			// B swaps head and tail: the head goes from (3,1,6) to (3,1,5), and the second B swaps
			// them back.
			Assert.Equal(new Vector3(3, 1, 5), Head);
			Assert.Equal(new Vector3(3, 1, 6), cells.bacterioCells[1].position);
			Move(Buttons.B);
			// a step at +X: walking doesn't climb it, Y does; then down onto the goal with Y
			Move(Buttons.LeftShoulder, PlusX);
			Assert.Equal(new Vector3(3, 1, 6), Head);
			// Three Y climbs with a step after each take x from 3 to 6 and y from 1 to 4.
			Move(Buttons.Y, PlusX, Buttons.Y, PlusX, Buttons.Y, PlusX);
			Assert.Equal(new Vector3(6, 4, 6), Head);
			// boxes start falling
			RunUntil(() => FallBoxes.Count > 0, 100);
			float fallY = FallBoxes[0].position.Y;
			Move(Buttons.Y);
			// The head stands on the goal at (7,2,6); the next level raises that block to (7,3,6).
			Assert.Equal(new Vector3(7, 3, 6), Head);
			// Boxes keep falling while the cells move.
			Assert.True(FallBoxes[0].position.Y < fallY);
			Assert.Equal(StageState.levelClear, stage.stageState);
			RunUntil(() => stage.stageState == StageState.levelStart, 200);
			Assert.Equal(new Vector3(7, 3, 6), Data.stageBlocks.Single(b => b.classify == Blocks.goalFinal).position);
			Assert.Equal(Data.startPosition, Head);
			RunUntil(() => stage.stageState == StageState.play, 200);
			// the right stick turns the camera
			Camera camera = GameFixture.Field<Camera>(stage, "camera");
			VirtualPad.SetSticks(Vector2.Zero, new Vector2(1, 0));
			fixture.Run(flow, 10);
			VirtualPad.SetSticks(Vector2.Zero, Vector2.Zero);
			// Ten frames with the right stick at x = 1 turn the camera by more than 0.1.
			Assert.True(camera.cameraRotation.Y > 0.1f);
		}

		/// <summary>
		/// One path for each stage, Basic then Step.
		/// </summary>
		static readonly Buttons[][] toStairsTop =
		{
			new[] { PlusX, PlusZ, PlusZ, PlusZ, PlusZ, PlusZ, PlusX, Buttons.Y, PlusX, Buttons.Y, PlusX, Buttons.Y, PlusX },
			new[] { PlusX, PlusX, Buttons.Y, PlusX, PlusZ, PlusZ, PlusZ, PlusZ, PlusZ, PlusZ, Buttons.LeftShoulder, Buttons.Y, PlusX, Buttons.Y, PlusX },
		};
		// the goal is a block higher each level: step down onto it, walk onto it, climb onto it
		static readonly Buttons[][] ontoGoal = { new[] { Buttons.Y }, new[] { PlusX }, new[] { Buttons.Y, PlusX } };

		// Mode 1 plays one level a stage, Mode 3 the stage's three
		[Theory]
		[InlineData(0, 1)]
		[InlineData(1, 3)]
		public void Mode1AndMode3ClearTheirLevelsAStageThenTheNextStageThenTheEnding(int mode, int levels)
		{
			StartPlay(mode, 49);
			for (int s = 0; s < 2; s++)
			{
				for (int level = 0; level < levels; level++)
				{
					RunUntil(() => stage.stageState == StageState.play, 800);
					Assert.Equal(s == 0 ? "Basic" : "Step", Data.gameSetting.stageName);
					Move(toStairsTop[s]);
					Move(ontoGoal[level]);
					Assert.Equal(StageState.levelClear, stage.stageState);
					// After a clear, the next state is levelStart, or stageClear after the stage's
					// last level.
					RunUntil(() => stage.stageState != StageState.levelClear, 200);
				}
				Assert.Equal(StageState.stageClear, stage.stageState);
			}
			RunUntil(() => stage.stageState == StageState.showEnding, 200);
			Click(Buttons.A);
			Assert.Equal(StageState.ending, stage.stageState);
			Frame();
			Assert.Equal(GameSelect.title, flow.gameSelect);
			Assert.Contains(Records, r => r.EndsWith("Escape"));
		}

		[Fact]
		public void ABoxFallingOnTheHeadKillsShowsTheScoreAndRecordsTheDeath()
		{
			StartPlay(2, 49);
			// walk under the first falling box
			RunUntil(() => FallBoxes.Count > 0, 200);
			Vector3 box = FallBoxes[0].position;
			// At most eight steps on each axis, stopping once the head lines up with the box.
			for (int i = 0; i < 8 && Head.X != box.X; i++)
			{
				Move(Head.X < box.X ? PlusX : MinusX);
			}
			for (int i = 0; i < 8 && Head.Z != box.Z; i++)
			{
				Move(Head.Z < box.Z ? PlusZ : MinusZ);
			}
			RunUntil(() => stage.stageState == StageState.gameOver, 300);
			Assert.True(Cells.bacterioCells.Count < 2);
			RunUntil(() => stage.stageState == StageState.showScore, 200);
			Click(Buttons.A);
			Assert.Equal(StageState.end, stage.stageState);
			Frame();
			Assert.Equal(GameSelect.title, flow.gameSelect);
			Assert.Contains(Records, r => r.EndsWith("Dead in Basic"));
		}

		[Fact]
		public void StartPausesPlayWithResumeOptionAndBackToTitleAsSuicide()
		{
			StartPlay(0, 1);
			Click(Buttons.Start);
			Assert.True(GameFixture.Field<bool>(stage, "poseFlag"));
			Vector3 head = Head;
			// The press is ignored while paused.
			Click(PlusX);
			fixture.Run(flow, 10);
			Assert.Equal(head, Head);
			// Resume
			Click(Buttons.A);
			Assert.False(GameFixture.Field<bool>(stage, "poseFlag"));
			Move(PlusX);
			Assert.NotEqual(head, Head);
			// Option: the climb button turned off, left with B; Start leaves the option and the pause at once
			Click(Buttons.Start);
			// On the pause menu, one down from Resume reaches Option.
			Click(Buttons.DPadDown);
			Click(Buttons.A);
			Assert.True(GameFixture.Field<bool>(stage, "optionFlag"));
			// The second row is the climb button; right switches it off.
			Click(Buttons.DPadDown);
			Click(Buttons.DPadRight);
			Click(Buttons.B);
			Assert.False(GameFixture.Field<bool>(stage, "optionFlag"));
			Assert.True(GameFixture.Field<bool>(stage, "poseFlag"));
			Assert.False(GameFixture.Field<GameSetting>(flow, "gameSetting").useClimbDownButton);
			// The pause index is still on Option, so A opens it again.
			Click(Buttons.A);
			Click(Buttons.Start);
			Assert.False(GameFixture.Field<bool>(stage, "optionFlag"));
			Assert.False(GameFixture.Field<bool>(stage, "poseFlag"));
			// Back to Title
			Click(Buttons.Start);
			// One down from Option reaches Back to Title.
			Click(Buttons.DPadDown);
			Click(Buttons.A);
			Assert.True(stage.quitFlag);
			Frame();
			Assert.Equal(GameSelect.title, flow.gameSelect);
			Assert.Contains(Records, r => r.EndsWith("Suicide"));
		}

		// a 5x5 floor with the bacterio on it at (1,1,1) facing +X, tail at (1,1,2), a camera looking +Z (pad left = +X)
		class Bench
		{
			public StageData data = new StageData();
			public List<BacterioPlusFallBox> falls = new List<BacterioPlusFallBox>();
			public GameSetting setting = new GameSetting();
			public PadCtrl pad = new PadCtrl();
			public Camera camera;
			public BacterioPlusCellCtrl cells;

			public Bench(GameFixture fixture, params (int x, int y, int z, Blocks b)[] blocks)
			{
				// The floor is at y = 0, so the bacterio at y = 1 stands on it.
				for (int x = 0; x < 5; x++)
				{
					for (int z = 0; z < 5; z++)
					{
						data.stageBlocks.Add(new PositionPlus(new Vector3(x, 0, z), Blocks.stage, 0, true));
					}
				}
				foreach (var (x, y, z, b) in blocks)
				{
					data.stageBlocks.Add(new PositionPlus(new Vector3(x, y, z), b, 0, true));
				}
				data.startPosition = new Vector3(1, 1, 1);
				// The heights are read from what Update derives, so it runs after every block is
				// added.
				data.Update();
				camera = new Camera(fixture.Game.GraphicsDevice, viewPosition.RIGHT, 15);
				camera.UpdateChase(pad, Vector3.One, 1, 10, 5);
				cells = new BacterioPlusCellCtrl(fixture.Game.GraphicsDevice, fixture.Game.Content, camera, setting, new Audio3DCtrl("Content\\BacterioPlusSound.xgs"), data);
			}

			public Vector3 Head => cells.bacterioCells[0].position;

			public void Press(Buttons button)
			{
				// The button is pressed on one update and released on the next, with (Buttons)0
				// meaning none.
				foreach (Buttons b in new[] { button, (Buttons)0 })
				{
					pad.Update(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, b));
					cells.Update(ref data, ref falls, pad, camera, new PlayerStatus());
				}
				// Then up to 20 idle updates let the move finish.
				for (int i = 0; i < 20 && cells.cellState != CellState.stay; i++)
				{
					pad.Update(new GamePadState());
					cells.Update(ref data, ref falls, pad, camera, new PlayerStatus());
				}
			}
		}

		[Fact]
		public void CellsClimbAndStepDownOneBlockOnlyWithYAndFallWhereNothingIsUnder()
		{
			// a wall two high at +X, a step at -Z, another at (4,1,0)
			Bench t = new Bench(fixture, (2, 1, 1, Blocks.stage), (2, 2, 1, Blocks.stage), (1, 1, 0, Blocks.stage), (4, 1, 0, Blocks.stage));
			t.Press(PlusX);
			t.Press(Buttons.Y);
			// The wall is two blocks high and Y climbs only one, so the head stays put.
			Assert.Equal(new Vector3(1, 1, 1), t.Head);
			// the step: walking stops at it, Y climbs, then the head walks onto it
			t.Press(MinusZ);
			Assert.Equal(new Vector3(1, 1, 1), t.Head);
			// The head must face -Z before Y climbs the step.
			t.Press(Buttons.LeftShoulder);
			t.Press(Buttons.Y);
			Assert.Equal(new Vector3(1, 2, 1), t.Head);
			t.Press(MinusZ);
			Assert.Equal(new Vector3(1, 2, 0), t.Head);
			// down a block: not by walking but by Y, and the head falls onto the floor
			t.Press(PlusX);
			Assert.Equal(new Vector3(1, 2, 0), t.Head);
			// Walking off the step does nothing; the head turns to +X and Y steps it down.
			t.Press(Buttons.RightShoulder);
			t.Press(Buttons.Y);
			Assert.Equal(new Vector3(2, 1, 0), t.Head);
			// without the climb button a walk climbs a step by itself
			t.Press(PlusX);
			t.setting.useClimbDownButton = false;
			t.Press(PlusX);
			Assert.Equal(new Vector3(3, 2, 0), t.Head);
		}

		[Fact]
		public void CellsEatOnlyAFreeFeedBlockAndCutTheTailOnlyWhenLongerThanTwo()
		{
			// a stage block at +X, a feed under a feed at -X, a feed at -Z
			Bench t = new Bench(fixture, (2, 1, 1, Blocks.stage), (0, 1, 1, Blocks.feed), (0, 2, 1, Blocks.feed), (1, 1, 0, Blocks.feed));
			// With only two cells, A cuts nothing.
			t.Press(Buttons.A);
			Assert.Empty(t.falls);
			// A stage block cannot be eaten.
			t.Press(Buttons.X);
			Assert.Equal(2, t.cells.bacterioCells.Count);
			t.Press(Buttons.LeftShoulder);
			t.Press(Buttons.LeftShoulder);
			// The feed at -X has another feed on top, so it cannot be eaten.
			t.Press(Buttons.X);
			Assert.Equal(2, t.cells.bacterioCells.Count);
			t.Press(Buttons.RightShoulder);
			t.Press(Buttons.X);
			Assert.Equal(3, t.cells.bacterioCells.Count);
			Assert.Equal(new Vector3(1, 1, 0), t.Head);
			Assert.False(t.data.CheckStageBlock(new Vector3(1, 1, 0)));
			t.Press(Buttons.A);
			Assert.Equal(2, t.cells.bacterioCells.Count);
			// The cut tail falls from where it was, (1,1,2).
			Assert.Equal(new Vector3(1, 1, 2), t.falls.Single().position);
		}

		[Fact]
		public void StageBoxesBetweenACellAndTheCameraAreHitByTheCellsRays()
		{
			Bench t = new Bench(fixture);
			// One update fills the cells' rays.
			t.cells.Update(ref t.data, ref t.falls, t.pad, t.camera, new PlayerStatus());
			Model box = fixture.Game.Content.Load<Model>("BacStageBox");
			ImpactCtrl impact = new ImpactCtrl();
			Vector3 cell = t.cells.bacterioCells[1].position, toCamera = t.camera.cameraPosition - cell;
			// The box halfway to the camera is hit; one past the camera, or behind the cell, is
			// not.
			Assert.True(impact.RayIntersectsBoundingBox(t.cells.rays, box, cell + toCamera * 0.5f));
			Assert.False(impact.RayIntersectsBoundingBox(t.cells.rays, box, cell + toCamera * 1.5f));
			Assert.False(impact.RayIntersectsBoundingBox(t.cells.rays, box, cell - toCamera * 0.5f));
		}

		[Fact]
		public void GoalClearsOnlyRightOnTopOfAFinalOrHiddenGoalAndRisesWithTheLevel()
		{
			StageData data = new StageData();
			data.stageBlocks.Add(new PositionPlus(new Vector3(1, 2, 1), Blocks.goalFinal, 0, false));
			data.stageBlocks.Add(new PositionPlus(new Vector3(3, 2, 3), Blocks.goal, 0, false));
			data.stageBlocks.Add(new PositionPlus(new Vector3(5, 0, 5), Blocks.hiddenGoal, 0, false));
			data.stageBlocks.Add(new PositionPlus(new Vector3(1, 0, 1), Blocks.stage, 0, true));
			// Clear counts only one block above a goalFinal or a hiddenGoal, never above a plain
			// goal.
			Assert.True(data.CheckClear(new Vector3(1, 3, 1)));
			Assert.False(data.CheckClear(new Vector3(1, 4, 1)));
			Assert.False(data.CheckClear(new Vector3(3, 3, 3)));
			Assert.True(data.CheckClear(new Vector3(5, 1, 5)));
			// A goal and a goalFinal rise by one; hidden goals and stage blocks stay where they
			// are.
			data.UpdateGoalPosition(1);
			Assert.False(data.CheckClear(new Vector3(1, 3, 1)));
			Assert.True(data.CheckClear(new Vector3(1, 4, 1)));
			Assert.Equal(new Vector3(3, 3, 3), data.stageBlocks[1].position);
			Assert.True(data.CheckClear(new Vector3(5, 1, 5)));
			Assert.Equal(new Vector3(1, 0, 1), data.stageBlocks[3].position);
		}

		[Fact]
		public void CatastrophesAndCollapsesLeaveTheTopBlocksThatTheHeightsAreReadFrom()
		{
			// a column of feed, stage, stage; a low fallable block; a block that can't fall
			StageData data = new StageData();
			data.stageBlocks.Add(new PositionPlus(new Vector3(0, 0, 0), Blocks.feed, 0, true));
			data.stageBlocks.Add(new PositionPlus(new Vector3(0, 1, 0), Blocks.stage, 0, true));
			data.stageBlocks.Add(new PositionPlus(new Vector3(0, 2, 0), Blocks.stage, 0, true));
			data.stageBlocks.Add(new PositionPlus(new Vector3(1, 0, 0), Blocks.stage, 0, true));
			data.stageBlocks.Add(new PositionPlus(new Vector3(2, 0, 0), Blocks.stageFallDisable, 0, false));
			data.Update();
			// a catastrophe falls only on fallable tops under its height
			Assert.Equal(new[] { new Vector3(1, 0, 0) }, data.GetCatastrophePositions(1, 1f));
			Assert.Equal(1f, data.GetHeightRapid(new Vector3(0, 3, 0)));
			// The fallable tops are column 0 and (1,0,0).
			Assert.Equal(2, data.GetTopFallableBlocksNum());
			// a collapse turns the feed at the bottom of a column into stage
			data.ChangeBottomBlocks();
			Assert.Equal(Blocks.stage, data.stageBlocks[0].classify);
			Assert.Equal(1f, data.GetHeightRapid(new Vector3(0, 3, 0)));
		}

		[Fact]
		public void AdaptGameSettingTakesMode3LevelsFromTheStageAndEndlessFromTheLevelNumber()
		{
			GameSetting gs = new GameSetting();
			PlayerStatus ps = new PlayerStatus();
			// Built only for what it sets in gs and ps through the refs; the instance is dropped.
			new StageFlowIO(ref gs, ref ps);
			gs.gameMode = GameMode.mode3;
			gs.difficultSelect = DifficultSelect.Easy;
			gs.AdaptGameSetting(1, 2);
			Assert.Equal((67, -0.077f, "Storm"), (gs.fallFramePer, gs.fallSpeed, gs.stageDiffLevelName));
			gs.AdaptGameSetting(0, 1);
			Assert.Equal((80, "Meteor"), (gs.fallFramePer, gs.stageDiffLevelName));
			// endless: the level plus 2 (Normal) or 4 (Hard), or 10 (Lunatic), at most 10; the second and third of three a kind further
			gs.gameMode = GameMode.endless;
			gs.difficultSelect = DifficultSelect.Normal;
			gs.AdaptGameSetting(0, 4);
			// Normal at level 4 gives 4 + 2 = 6.
			Assert.Equal((56, 2, "Meteor"), (gs.fallFramePer, gs.sameFallCount, gs.stageDiffLevelName));
			gs.difficultSelect = DifficultSelect.Hard;
			gs.AdaptGameSetting(0, 9);
			// Hard at level 9 gives 9 + 4 = 13, which is capped at 10.
			Assert.Equal((40, 3, "Rain"), (gs.fallFramePer, gs.sameFallCount, gs.stageDiffLevelName));
			gs.difficultSelect = DifficultSelect.Lunatic;
			gs.AdaptGameSetting(0, 5);
			Assert.Equal((40, -0.14f, "Storm"), (gs.fallFramePer, gs.fallSpeed, gs.stageDiffLevelName));
			// no box a fall is kept only on the first level
			gs.difficultSelect = DifficultSelect.Easy;
			// Touches entries 0 and 3. Each is read, changed and written back, so the change lands
			// in the list even if Difficult is a struct.
			for (int i = 0; i < 4; i += 3)
			{
				Difficult d = gs.difficultList[i];
				d.SameFallCount = 0;
				gs.difficultList[i] = d;
			}
			gs.AdaptGameSetting(0, 0);
			Assert.Equal(0, gs.sameFallCount);
			gs.AdaptGameSetting(0, 3);
			Assert.Equal(1, gs.sameFallCount);
		}
	}
}
