// Runs Bacterio with the keyboard-driven virtual game pad (Xna31.VirtualPad) in place of a real pad.
using Xna31;

namespace KeyboardPad
{
	static class Program
	{
		static void Main(string[] args)
		{
			using (Bacterio.Game1 game = new Bacterio.Game1())
			{
				VirtualPad.Attach();
				game.Components.Add(new VirtualPad(game));
				game.Run();
			}
		}
	}
}
