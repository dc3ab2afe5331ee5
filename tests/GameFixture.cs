// One Game for every test: MonoGame allows one Game a process. The storage container goes to a fresh home folder.
using System;
using System.IO;
using System.Reflection;
using Bacterio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xna31;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class GameFixture : IDisposable
	{
		public readonly Game1 Game;
		public readonly string Home = Path.Combine(Path.GetTempPath(), "bacterio-tests-" + Guid.NewGuid().ToString("N"));

		public GameFixture()
		{
			Directory.SetCurrentDirectory(AppContext.BaseDirectory);
			Environment.SetEnvironmentVariable("HOME", Home);
			Game = new Game1();
			Game.IsFixedTimeStep = false;
			VirtualPad.Attach();
			Game.RunOneFrame();
		}

		public GameSelectorFlow Flow => (GameSelectorFlow)typeof(Game1).GetField("gameSelectorFlow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);

		public string Container => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "SavedGames", "Bacterio");

		public void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
			{
				Game.RunOneFrame();
			}
		}

		// press and release, one frame each: PadCtrl sees one click
		public void Click(Buttons button)
		{
			VirtualPad.Set(button, true);
			Step();
			VirtualPad.Set(button, false);
			Step();
		}

		public void Dispose()
		{
			Game.Dispose();
		}
	}

	[CollectionDefinition("Game")]
	public class GameCollection : ICollectionFixture<GameFixture>
	{
	}
}
