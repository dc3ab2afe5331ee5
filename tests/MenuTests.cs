/*
 * Drives GameSelectorFlow's menus through the virtual pad a frame at a time and checks the XML
 * files they write to and read from the storage container. Each test starts its own flow with
 * fixture.NewFlow, so menu state is fresh while the Game and the container folder are shared.
 * Tests that overwrite the records file back it up first and put it back in a finally block. Trial
 * mode is switched through Guide.SimulateTrialMode and set back to true, the state the other tests
 * expect.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Bacterio;
using GardeTor;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
	[Collection("Game")]
	public class MenuTests
	{
		readonly GameFixture fixture;
		public MenuTests(GameFixture f) { fixture = f; }

		string Records => Path.Combine(fixture.Container, "playerRecordData2.xml");
		string Settings => Path.Combine(fixture.Container, "playerGameSetting4.xml");

		static T Read<T>(string path)
		{
			using (FileStream stream = File.OpenRead(path))
			{
				return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
			}
		}

		/// <summary>
		/// FileMode.Create truncates an existing file, so a shorter document leaves no old tail;
		/// the folder is made first because a fresh home may lack it.
		/// </summary>
		void WriteRecords(PlayerRecordData data)
		{
			Directory.CreateDirectory(fixture.Container);
			using (FileStream stream = new FileStream(Records, FileMode.Create))
			{
				new XmlSerializer(typeof(PlayerRecordData)).Serialize(stream, data);
			}
		}

		/// <summary>
		/// Four entries of -1, which the stage names below show as only the first stage open.
		/// </summary>
		static PlayerRecordData NoClears()
		{
			PlayerRecordData data = new PlayerRecordData();
			data.clearedStageNumber.AddRange(new[] { -1, -1, -1, -1 });
			return data;
		}

		byte[] Backup()
		{
			return File.Exists(Records) ? File.ReadAllBytes(Records) : null;
		}

		void Restore(byte[] backup)
		{
			if (backup == null)
			{
				File.Delete(Records);
			}
			else
			{
				File.WriteAllBytes(Records, backup);
			}
		}

		GameSelectorFlow Title()
		{
			GameSelectorFlow flow = fixture.NewFlow();
			fixture.Click(flow, Buttons.Start);
			fixture.Run(flow, 2);
			Assert.Equal(GameSelect.title, flow.gameSelect);
			return flow;
		}

		// down the title menu (its index stays between visits), then A
		void Pick(GameSelectorFlow flow, int downs)
		{
			var sw = System.Diagnostics.Stopwatch.StartNew();
			try {
			for (int i = 0; i < downs; i++)
			{
				fixture.Click(flow, Buttons.DPadDown);
			}
			fixture.Click(flow, Buttons.A);
			} finally { Console.Error.WriteLine("PICK " + downs + " " + flow.gameSelect + " " + sw.ElapsedMilliseconds); }
		}

		// Start Game > Mode 1 > Easy > first stage, past the intro and the starts, then Pause > Back to Title
		void PlayAndGiveUp(GameSelectorFlow flow)
		{
			Pick(flow, 0);
			fixture.Click(flow, Buttons.A);
			fixture.Click(flow, Buttons.A);
			fixture.Click(flow, Buttons.A);
			Assert.Equal(GameSelect.play, flow.gameSelect);
			fixture.Run(flow, 2);
			fixture.Click(flow, Buttons.A);
			fixture.Run(flow, 370);
			// Start opens the pause menu, and its third item returns to the title, as the assert
			// confirms.
			fixture.Click(flow, Buttons.Start);
			Pick(flow, 2);
			Assert.Equal(GameSelect.title, flow.gameSelect);
		}

		int Suicides()
		{
			// Giving up adds a record whose reason is "Suicide", so this count shows whether the
			// run was kept.
			return Read<PlayerRecordData>(Records).playerRecordPlus.Count(r => r.reason == "Suicide");
		}

		static float Volume(GameSelectorFlow flow, string category)
		{
			// Reads a private volume array of the named category; the option test shows volume 8
			// as 1 and volume 0 as 0.
			AudioCategory c = GameFixture.Field<AudioEngine>(GameFixture.Field<object>(flow, "audioCtrl"), "audioEngine").GetCategory(category);
			return GameFixture.Field<float[]>(c, "_volume")[0];
		}

		[Fact]
		public void TitleMenuQuitSetsQuitFlagAndTheListFollowsTheTrialState()
		{
			GameSelectorFlow flow = Title();
			try
			{
				// trial: Quit is the seventh, after Get Full Game
				Pick(flow, 6);
				Assert.True(flow.quitFlag);

				// bought: Get Full Game leaves the list, which starts again at the top; Quit is the sixth and last
				Guide.SimulateTrialMode = false;
				// The flow only ever sets quitFlag, so the test clears it; one frame then lets the
				// list follow the new trial state.
				flow.quitFlag = false;
				fixture.Run(flow);
				Pick(flow, 5);
				Assert.True(flow.quitFlag);
				// From Quit, the last item, one down lands on the top item, Start Game, which
				// opens mode selection.
				Pick(flow, 1);
				Assert.Equal(GameSelect.selectMode, flow.gameSelect);
				fixture.Click(flow, Buttons.B);

				// trial again: the sixth is Get Full Game again
				Guide.SimulateTrialMode = true;
				flow.quitFlag = false;
				fixture.Run(flow);
				// Five downs from Start Game now reach Get Full Game, which neither quits nor
				// leaves the title.
				Pick(flow, 5);
				Assert.False(flow.quitFlag);
				Assert.Equal(GameSelect.title, flow.gameSelect);
			}
			finally
			{
				Guide.SimulateTrialMode = true;
			}
		}

		[Fact]
		public void ScoreBoardShowsTheRecordsBestFirstAndPagesByFifteen()
		{
			byte[] backup = Backup();
			try
			{
				// scores (i * 7 % 17) * 10: E00012 has the best, 160; E00005 the 16th, 10
				PlayerRecordData data = NoClears();
				for (int i = 0; i < 17; i++)
				{
					// 7 and 17 share no factor, so i * 7 % 17 takes each value 0 to 16 once. That
					// gives 17 distinct scores; for example, i = 12 gives 84 % 17 = 16, a score of
					// 160.
					data.playerRecordPlus.Add(new PlayerRecordPlus("E" + i.ToString("D5"), i * 7 % 17 * 10, 60, 2, DateTime.Now, 0, 0, "Suicide"));
				}
				WriteRecords(data);
				GameSelectorFlow flow = Title();
				Pick(flow, 2);
				Assert.Equal(GameSelect.scoreBoard, flow.gameSelect);
				ListBox board = GameFixture.Field<ListBox>(flow, "listBoxScoreBoard");
				Assert.Equal(17, board.GetLength());
				Assert.StartsWith("   1   E00012     160", board.GetSelectName());
				// Right jumps a page of 15, from rank 1 to rank 16. A second Right stays there,
				// and Left returns to rank 1.
				fixture.Click(flow, Buttons.DPadRight);
				Assert.StartsWith("  16   E00005      10", board.GetSelectName());
				fixture.Click(flow, Buttons.DPadRight);
				Assert.StartsWith("  16", board.GetSelectName());
				fixture.Click(flow, Buttons.DPadLeft);
				Assert.StartsWith("   1", board.GetSelectName());
				fixture.Click(flow, Buttons.B);
				Assert.Equal(GameSelect.title, flow.gameSelect);
			}
			finally
			{
				Restore(backup);
			}
		}

		[Fact]
		public void OptionSavesTheSettingsAppliesTheVolumesAndARestartLoadsThem()
		{
			// no settings file: the first load writes Music Volume 3, Sound Volume 5
			Directory.CreateDirectory(fixture.Container);
			// File.Delete throws for a missing folder, though not for a missing file, hence the
			// CreateDirectory first.
			File.Delete(Settings);
			GameSelectorFlow flow = Title();
			Pick(flow, 3);
			Assert.Equal(GameSelect.selectOption, flow.gameSelect);
			for (int i = 0; i < 7; i++)
			{
				fixture.Click(flow, Buttons.DPadDown);
			}
			// values wrap within their range: 3 -> 8, 5 -> 0
			for (int i = 0; i < 4; i++)
			{
				// Four lefts from 3 give 2, 1, 0, 8 and four rights from 5 give 6, 7, 8, 0, so
				// both values wrap over 0 to 8.
				fixture.Click(flow, Buttons.DPadLeft);
			}
			fixture.Click(flow, Buttons.DPadDown);
			for (int i = 0; i < 4; i++)
			{
				fixture.Click(flow, Buttons.DPadRight);
			}
			// B saves; the stick sensitivity was never touched and keeps the first load's 5.
			fixture.Click(flow, Buttons.B);
			Assert.Equal(GameSelect.title, flow.gameSelect);
			PlayerGameSetting saved = Read<PlayerGameSetting>(Settings);
			Assert.Equal(8, saved.bgmVolume);
			Assert.Equal(0, saved.seVolume);
			Assert.Equal(5, saved.sensitivityRThumbStick);
			Assert.Equal(1f, Volume(flow, "Music"));
			Assert.Equal(0f, Volume(flow, "Default"));

			// a restart: the option screen shows what was saved, so leaving it saves the same
			GameSelectorFlow again = Title();
			Assert.Equal(1f, Volume(again, "Music"));
			Pick(again, 3);
			fixture.Click(again, Buttons.B);
			saved = Read<PlayerGameSetting>(Settings);
			Assert.Equal(8, saved.bgmVolume);
			Assert.Equal(0, saved.seVolume);
		}

		[Fact]
		public void TrialKeepsNoRecordBoughtKeepsItAndGetFullGameShowsThePurchaseError()
		{
			GameSelectorFlow trial = Title();
			int before = Suicides();
			PlayAndGiveUp(trial);
			Assert.Equal(before, Suicides());
			try
			{
				Guide.SimulateTrialMode = false;
				PlayAndGiveUp(Title());
				Assert.Equal(before + 1, Suicides());
			}
			finally
			{
				Guide.SimulateTrialMode = true;
			}

			// nobody signed in: the picture shows on the title for 3 s
			Pick(trial, 5);
			Assert.Equal(GameSelect.title, trial.gameSelect);
			Assert.True(GameFixture.Field<bool>(trial, "purchaseError"));
			// 3 s is 180 frames at Run's 1/60 s step. The checks at 170 and 190 frames bracket it,
			// leaving room for the frames that Pick's clicks already ran.
			fixture.Run(trial, 170);
			Assert.True(GameFixture.Field<bool>(trial, "purchaseError"));
			fixture.Run(trial, 20);
			Assert.False(GameFixture.Field<bool>(trial, "purchaseError"));
		}

		[Fact]
		public void UnreadableRecordsGiveTheDeadErrorWithRetryAndQuit()
		{
			byte[] backup = Backup();
			try
			{
				Directory.CreateDirectory(fixture.Container);
				// Overwrites the records with bytes the load cannot read.
				File.WriteAllBytes(Records, new byte[] { 0x00, 0xFF, 0x3C, 0x12, 0x80 });
				GameSelectorFlow flow = fixture.NewFlow();
				fixture.Click(flow, Buttons.Start);
				fixture.Run(flow);
				Assert.Equal(GameSelect.deadError, flow.gameSelect);
				fixture.Click(flow, Buttons.A);
				fixture.Run(flow);
				Assert.Equal(GameSelect.deadError, flow.gameSelect);
				fixture.Click(flow, Buttons.DPadDown);
				fixture.Click(flow, Buttons.A);
				Assert.True(flow.quitFlag);
				fixture.Click(flow, Buttons.DPadUp);
				// With the old records back, or none if there were none, Retry loads and reaches
				// the title.
				Restore(backup);
				fixture.Click(flow, Buttons.A);
				fixture.Run(flow, 2);
				Assert.Equal(GameSelect.title, flow.gameSelect);
			}
			finally
			{
				Restore(backup);
			}
		}

		[Fact]
		public void ClearingAStageOpensTheNextOnItsOwnDifficultyAndNeverLocksAgain()
		{
			byte[] backup = Backup();
			try
			{
				WriteRecords(NoClears());
				GameSetting gs = new GameSetting();
				PlayerStatus ps = new PlayerStatus();
				StageFlowIO io = new StageFlowIO(ref gs, ref ps);
				io.LoadPlayerRecordStart();
				// At all -1, only the first of this list's three stages is named; the others show
				// ????.
				Assert.Equal(new[] { "Basic", "????", "????" }, io.GetStagesName(1, gs, ps));
				gs.difficultSelect = DifficultSelect.Normal;
				ps.Initialize(io.GetID(), gs);
				// the first stage cleared: stageNow has moved on to the second, which opens
				ps.stageNow = 1;
				// With stageNow at 1 the second stage opens. Clearing at 2 opens the third, and
				// clearing stage 1 again keeps it open.
				io.UpdateClearRecord(ps);
				Assert.Equal(new[] { "Basic", "Step", "????" }, io.GetStagesName(1, gs, ps));
				ps.stageNow = 2;
				io.UpdateClearRecord(ps);
				ps.stageNow = 1;
				io.UpdateClearRecord(ps);
				Assert.Equal(new[] { "Basic", "Step", "Stairs" }, io.GetStagesName(1, gs, ps));
				// The list for 0 still shows only its first stage, so the clears made at Normal
				// did not open it.
				Assert.Equal(new[] { "Basic", "????" }, io.GetStagesName(0, gs, ps));
				// saved over the longer file ("-1" became "1") and loaded again
				Guide.SimulateTrialMode = false;
				// Trial mode keeps no record, so saving needs it off; it is set back at once.
				io.SavePlayerRecordStart();
				Guide.SimulateTrialMode = true;
				StageFlowIO again = new StageFlowIO(ref gs, ref ps);
				again.LoadPlayerRecordStart();
				Assert.False(again.deadFlag);
				Assert.Equal(new[] { "Basic", "Step", "Stairs" }, again.GetStagesName(1, gs, ps));
			}
			finally
			{
				Restore(backup);
			}
		}
	}
}
