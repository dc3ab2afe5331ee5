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
			// Relative paths the game opens resolve against the test output folder, whatever
			// folder the runner started in.
			Directory.SetCurrentDirectory(AppContext.BaseDirectory);
			// This is set before the game is built, so every folder derived from HOME during the
			// run, Container included, lies under Home.
			Environment.SetEnvironmentVariable("HOME", Home);
			Game = new Game1();
			// With the fixed step off, each RunOneFrame runs its update at once rather than
			// waiting on the step's timer.
			Game.IsFixedTimeStep = false;
			// The pad is attached after the constructor and before the first frame, which loads
			// the content every test uses.
			VirtualPad.Attach();
			Game.RunOneFrame();
		}

		// a field of the game's that nothing public shows, searched up the class chain
		public static T Field<T>(object o, string name)
		{
			// A name that no class in the chain declares walks past object to a null type and
			// throws NullReferenceException.
			for (Type t = o.GetType(); ; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (field != null)
				{
					return (T)field.GetValue(o);
				}
			}
		}

		public GameSelectorFlow Flow => (GameSelectorFlow)typeof(Game1).GetField("gameSelectorFlow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);

		public string Container => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify), "SavedGames", "Bacterio");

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

		/// <summary>
		/// This starts at zero, and each Run adds 1/60 s: after three frames TotalGameTime is 0.05
		/// s.
		/// </summary>
		GameTime gameTime = new GameTime(TimeSpan.Zero, TimeSpan.Zero);

		// a flow of its own for a test, started as Game1.LoadContent starts it; Run steps it a frame at a time
		public GameSelectorFlow NewFlow()
		{
			GameSelectorFlow flow = new GameSelectorFlow(Game.GraphicsDevice, Game.Content, Game.Services);
			// The constructor takes no game, so the flow gets it here, before its first Update.
			flow.game = Game;
			return flow;
		}

		public void Run(GameSelectorFlow flow, int frames = 1)
		{
			for (int i = 0; i < frames; i++)
			{
				gameTime = new GameTime(gameTime.TotalGameTime + TimeSpan.FromSeconds(1.0 / 60), TimeSpan.FromSeconds(1.0 / 60));
				flow.Update(gameTime);
				flow.Draw();
			}
		}

		public void Click(GameSelectorFlow flow, Buttons button)
		{
			VirtualPad.Set(button, true);
			Run(flow);
			VirtualPad.Set(button, false);
			Run(flow);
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
