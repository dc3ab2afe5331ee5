/*
 * Drives a fresh GameSelectorFlow by pad clicks through the tutorial and the stage editor, then
 * checks the result through private fields read by reflection or by reading the saved stage file
 * back with StageReader. Title, Editor and Save are the shared paths: Title takes a new flow past
 * Start to the title, Editor goes on to the first user stage in the editor, and Save answers the
 * editor's save prompt. Every test that can write Content/UserStageDataXML.xml first copies its
 * text and writes it back in finally, so each test and each run starts from the same user stages.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Bacterio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
	[Collection("Game")]
	public class TutorialEditTests
	{
		const string UserStages = "Content/UserStageDataXML.xml";
		readonly GameFixture fixture;
		public TutorialEditTests(GameFixture f) { fixture = f; }

		/// <summary>
		/// Every test gets its own flow, so no menu cursor or stage is carried over from another
		/// test.
		/// </summary>
		GameSelectorFlow Title()
		{
			GameSelectorFlow flow = fixture.NewFlow();
			fixture.Click(flow, Buttons.Start);
			fixture.Run(flow, 3);
			Assert.Equal(GameSelect.title, flow.gameSelect);
			return flow;
		}

		// a click, then frames enough for a move (5), a fall (5) or an eat (10 + 1 a cell) to end
		void Press(GameSelectorFlow flow, Buttons button, int times = 1)
		{
			// A times of zero clicks nothing, which the block loop below uses to place its first
			// kind without changing it.
			for (int i = 0; i < times; i++)
			{
				fixture.Click(flow, button);
				// For example, an eat by a three-cell bacterio takes 10 + 3 = 13 frames, inside
				// the 14.
				fixture.Run(flow, 14);
			}
		}

		/// <summary>
		/// The tutorial object is read only through its private fields, so its type is taken as
		/// object; both its current step and the levelClear state must match.
		/// </summary>
		void Cleared(GameSelectorFlow flow, TutorialStage step)
		{
			object tutorial = GameFixture.Field<object>(flow, "bacterioStageTutorial");
			Assert.Equal(step, GameFixture.Field<TutorialStage>(tutorial, "tutorialStageNow"));
			Assert.Equal(StageState.levelClear, GameFixture.Field<StageState>(tutorial, "tutorialStageState"));
		}

		// Title > Edit > the first user stage (User1); the editor's camera looks along +z: D-pad left is +x, up is +z
		GameSelectorFlow Editor()
		{
			// From the title's first entry, four downs and A open edit select, and a second A
			// opens the first stage there.
			GameSelectorFlow flow = Title();
			Press(flow, Buttons.DPadDown, 4);
			Press(flow, Buttons.A);
			Assert.Equal(GameSelect.editSelect, flow.gameSelect);
			Press(flow, Buttons.A);
			Assert.Equal(GameSelect.edit, flow.gameSelect);
			return flow;
		}

		void Save(GameSelectorFlow flow)
		{
			// Y then A alone writes nothing, as the prompt test shows, so the left press picks the
			// answer that saves.
			Press(flow, Buttons.Y);
			Press(flow, Buttons.DPadLeft);
			Press(flow, Buttons.A);
		}

		/// <summary>
		/// Single also fails when two blocks share the position, so each check proves that exactly
		/// one block is there.
		/// </summary>
		static PositionPlus BlockAt(StageData stage, float x, float y, float z)
		{
			return stage.stageBlocks.Single(b => b.position == new Vector3(x, y, z));
		}

		// the settings a new container holds: simple move, no climb button (the tutorial's texts then say: walk to climb or step down);
		// the stage camera looks along -z, so D-pad left walks +x
		[Fact]
		public void TutorialIsClearedStepByStepWithThePadAsItsTextsSayAndEndsAtTheTitle()
		{
			GameSelectorFlow flow = Title();
			Press(flow, Buttons.DPadDown);
			Press(flow, Buttons.A);
			Assert.Equal(GameSelect.tutorial, flow.gameSelect);

			// Each step is entered with one or two As before its pad moves.
			Press(flow, Buttons.A);
			Press(flow, Buttons.DPadLeft, 4);
			Cleared(flow, TutorialStage.move);
			Press(flow, Buttons.A, 2);
			Press(flow, Buttons.DPadLeft, 3);
			Cleared(flow, TutorialStage.up);
			Press(flow, Buttons.A);
			Press(flow, Buttons.DPadLeft, 3);
			Cleared(flow, TutorialStage.upGoal);
			Press(flow, Buttons.A, 2);
			Press(flow, Buttons.DPadLeft, 2);
			Cleared(flow, TutorialStage.down);
			Press(flow, Buttons.A);
			Press(flow, Buttons.DPadLeft, 3);
			Cleared(flow, TutorialStage.downGoal);
			Press(flow, Buttons.A, 2);
			Press(flow, Buttons.B);
			Cleared(flow, TutorialStage.change);

			// the swapped head faces +x from (1,1,2): round to (4,1,1) before the green block and eat it
			Press(flow, Buttons.A);
			Press(flow, Buttons.DPadLeft);
			Press(flow, Buttons.DPadDown);
			Press(flow, Buttons.DPadLeft, 2);
			Press(flow, Buttons.X);
			Cleared(flow, TutorialStage.eat);
			Press(flow, Buttons.A);
			Press(flow, Buttons.A);
			Cleared(flow, TutorialStage.put);
			Press(flow, Buttons.A, 2);
			Press(flow, Buttons.LeftShoulder);
			Press(flow, Buttons.X);
			Cleared(flow, TutorialStage.neck);

			// the falling blocks kill the bacterio; its game over moves the tutorial on
			Press(flow, Buttons.A, 2);
			// No pad input for these frames: only the falling blocks act on the bacterio.
			fixture.Run(flow, 200);
			Cleared(flow, TutorialStage.fall);

			// climb the ridge, step down, eat through the wall, walk onto the goal
			Press(flow, Buttons.A, 2);
			Press(flow, Buttons.DPadLeft, 4);
			Press(flow, Buttons.X);
			Press(flow, Buttons.DPadLeft);
			Cleared(flow, TutorialStage.demoStage);
			Press(flow, Buttons.A);
			Assert.Equal(GameSelect.title, flow.gameSelect);
		}

		[Fact]
		public void EditorPlacesABlockSetsTheNumbersSavesQuitsAndTheStageOpensAgainWithThem()
		{
			// The text is written back in finally even when an assert fails.
			string saved = File.ReadAllText(UserStages);
			try
			{
				GameSelectorFlow flow = Editor();
				Press(flow, Buttons.RightShoulder);
				Press(flow, Buttons.DPadLeft);
				// One B turns the kind from feed to goal, the order checked in the block cycle
				// test.
				Press(flow, Buttons.B);
				Press(flow, Buttons.A);
				Press(flow, Buttons.Start);
				Press(flow, Buttons.DPadUp);
				Press(flow, Buttons.A);
				Press(flow, Buttons.DPadDown);
				Press(flow, Buttons.A);
				Press(flow, Buttons.DPadUp, 2);
				Press(flow, Buttons.A);
				Save(flow);
				// Back then A leaves the editor for the title, as asserted.
				Press(flow, Buttons.Back);
				Press(flow, Buttons.A);
				Assert.Equal(GameSelect.title, flow.gameSelect);

				// No downs are pressed this time, yet two As reach edit again, as asserted.
				Press(flow, Buttons.A, 2);
				Assert.Equal(GameSelect.edit, flow.gameSelect);
				// The reopened editor's stage is read through two private fields, so these numbers
				// come from the saved file and not from the earlier editor.
				StageData stage = GameFixture.Field<StageData>(GameFixture.Field<object>(flow, "bacterioStageEdit"), "stageData");
				Assert.Equal(Blocks.goal, BlockAt(stage, 1, 1, 0).classify);
				Assert.Equal(4, stage.gameSetting.initialBoxes);
				Assert.Equal(7, stage.gameSetting.maxFallHeight);
				Assert.Equal(16, stage.gameSetting.startFallHeight);
			}
			finally
			{
				File.WriteAllText(UserStages, saved);
			}
		}

		[Fact]
		public void EditorBCyclesThroughEveryBlockKindAndEachIsSavedAsPlaced()
		{
			// Feed comes again last: nine Bs take the kind round the whole cycle back to feed.
			// Each kind goes to x equal to its index, since every placement is followed by a left,
			// which moves +x.
			Blocks[] kinds = { Blocks.feed, Blocks.goal, Blocks.goalFinal, Blocks.hiddenGoal, Blocks.stage, Blocks.stageFallDisable,
				Blocks.start, Blocks.eatableStage, Blocks.eatableStageFallDisable, Blocks.feed };
			string saved = File.ReadAllText(UserStages);
			try
			{
				GameSelectorFlow flow = Editor();
				Press(flow, Buttons.RightShoulder);
				// User1's own start at (1,1,1) goes first: a stage takes one start
				Press(flow, Buttons.DPadLeft);
				Press(flow, Buttons.DPadUp);
				Press(flow, Buttons.X);
				// Down and right bring the cursor back to (0,1,0), where the first kind is placed.
				Press(flow, Buttons.DPadDown);
				Press(flow, Buttons.DPadRight);
				for (int i = 0; i < kinds.Length; i++)
				{
					Press(flow, Buttons.B, i == 0 ? 0 : 1);
					Press(flow, Buttons.A);
					Press(flow, Buttons.DPadLeft);
				}
				Save(flow);

				// Reading the file back checks what was written, not the editor's memory.
				StageData stage = new StageReader().ReadStage(UserStages, "User1");
				for (int i = 0; i < kinds.Length; i++)
				{
					if (kinds[i] == Blocks.start)
					{
						// A start is not kept in stageBlocks: it is a special block and also sets
						// startPosition.
						Assert.Contains(stage.specialBlocks, b => b.position == new Vector3(i, 1, 0) && b.classify == Blocks.start);
						Assert.Equal(new Vector3(i, 1, 0), stage.startPosition);
					}
					else
					{
						Assert.Equal(kinds[i], BlockAt(stage, i, 1, 0).classify);
					}
				}
			}
			finally
			{
				File.WriteAllText(UserStages, saved);
			}
		}

		[Fact]
		public void EditorRefusesAnOccupiedPlaceAndASecondStartRemovesBlocksAndAStartRemovedCanBePlacedElsewhere()
		{
			string saved = File.ReadAllText(UserStages);
			try
			{
				GameSelectorFlow flow = Editor();
				// (0,0,0) holds a floor block: A adds nothing there, X takes it away
				Press(flow, Buttons.A);
				Press(flow, Buttons.X);
				// From feed, six Bs reach start, the seventh kind in the cycle.
				Press(flow, Buttons.B, 6);
				Press(flow, Buttons.RightShoulder);
				// User1's own start at (1,1,1) refuses a second one at (2,1,0); once removed, a start goes to (3,1,0)
				Press(flow, Buttons.DPadLeft, 2);
				// Refused here because User1's start at (1,1,1) is still in place.
				Press(flow, Buttons.A);
				Press(flow, Buttons.DPadRight);
				Press(flow, Buttons.DPadUp);
				Press(flow, Buttons.X);
				// From (1,1,1), down and two lefts reach (3,1,0).
				Press(flow, Buttons.DPadDown);
				Press(flow, Buttons.DPadLeft, 2);
				Press(flow, Buttons.A);
				Save(flow);

				StageData stage = new StageReader().ReadStage(UserStages, "User1");
				Assert.DoesNotContain(stage.stageBlocks, b => b.position == Vector3.Zero);
				// Single shows the refused start at (2,1,0) was never stored, and the removed one
				// is gone.
				Assert.Equal(new Vector3(3, 1, 0), stage.specialBlocks.Single().position);
				Assert.Equal(new Vector3(3, 1, 0), stage.startPosition);
			}
			finally
			{
				File.WriteAllText(UserStages, saved);
			}
		}

		[Fact]
		public void EditorPromptsAnsweredNoOrCancelledNeitherSaveNorQuit()
		{
			string saved = File.ReadAllText(UserStages);
			try
			{
				GameSelectorFlow flow = Editor();
				Press(flow, Buttons.RightShoulder);
				// The block placed first makes the editor's stage differ from the file, so an
				// unchanged file shows that no answer saved. Y then A, and Y then B, answer the
				// save prompt; Back then A, and Back then B, answer the quit prompt.
				Press(flow, Buttons.A);
				Press(flow, Buttons.Y);
				Press(flow, Buttons.A);
				Press(flow, Buttons.Y);
				Press(flow, Buttons.B);
				Press(flow, Buttons.Back);
				Press(flow, Buttons.A);
				Press(flow, Buttons.Back);
				Press(flow, Buttons.B);
				Assert.Equal(GameSelect.edit, flow.gameSelect);
				Assert.Equal(saved, File.ReadAllText(UserStages));
			}
			finally
			{
				File.WriteAllText(UserStages, saved);
			}
		}

		[Fact]
		public void StageWriterWritesAStageThatStageReaderReadsBackTheSameAndRenewRemovesIt()
		{
			string saved = File.ReadAllText(UserStages);
			try
			{
				// The tutorial's demo stage is written into the user stage file under the name
				// Copy.
				StageData demo = new StageReader().ReadStage("Content/TutorialStageData.xml", "demoStage");
				StageWriter.WriteStage(demo, "Copy");
				Assert.Contains("Copy", new StageReader().ReadStageName(UserStages));
				StageData copy = new StageReader().ReadStage(UserStages, "Copy");

				Func<PositionPlus, string> text = b => b.position + " " + b.classify + " " + b.fallEnable;
				// Sorting makes the check ignore the order of stageBlocks in the file, while
				// specialBlocks must also keep their order.
				Assert.Equal(demo.stageBlocks.Select(text).OrderBy(s => s), copy.stageBlocks.Select(text).OrderBy(s => s));
				Assert.Equal(demo.specialBlocks.Select(text), copy.specialBlocks.Select(text));
				Assert.Equal(demo.startPosition, copy.startPosition);
				Assert.Equal(demo.goalBlockPosition, copy.goalBlockPosition);
				Assert.Equal(demo.gameSetting.initialBoxes, copy.gameSetting.initialBoxes);
				Assert.Equal(demo.gameSetting.maxFallHeight, copy.gameSetting.maxFallHeight);
				Assert.Equal(demo.gameSetting.startFallHeight, copy.gameSetting.startFallHeight);
				Assert.Equal(demo.gameSetting.stageName, copy.gameSetting.stageName);

				// ReadStageName then lists no Copy, so Renew removed the named stage from the user
				// file.
				StageWriter.Renew("Copy");
				Assert.DoesNotContain("Copy", new StageReader().ReadStageName(UserStages));
			}
			finally
			{
				File.WriteAllText(UserStages, saved);
			}
		}
	}
}
