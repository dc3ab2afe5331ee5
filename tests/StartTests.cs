/*
 * Checks the game's first start with no container: from controller selection, a Start press opens
 * the title and writes the player record and game setting files into the container.
 */
using System.IO;
using Bacterio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
	[Collection("Game")]
	public class StartTests
	{
		readonly GameFixture fixture;
		public StartTests(GameFixture f) { fixture = f; }

		[Fact]
		public void PushStartOnAPadLoadsTheContainerAndOpensTheTitle()
		{
			// Removing the container first means both files asserted below must be written by this
			// start.
			if (Directory.Exists(fixture.Container))
			{
				Directory.Delete(fixture.Container, true);
			}
			fixture.Step(3);
			Assert.Equal(GameSelect.selectController, fixture.Flow.gameSelect);
			fixture.Click(Buttons.Start);
			fixture.Step(2);
			Assert.Equal(GameSelect.title, fixture.Flow.gameSelect);
			Assert.True(File.Exists(Path.Combine(fixture.Container, "playerRecordData2.xml")));
			Assert.True(File.Exists(Path.Combine(fixture.Container, "playerGameSetting4.xml")));
		}
	}
}
