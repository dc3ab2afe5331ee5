// Stand-in for a game pad: an SDL virtual game controller (PlayerIndex.One), set by tests through the static methods
// or driven by the keyboard through this GameComponent. Call Attach after the Game's constructor, before Run/RunOneFrame.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Xna31
{
	public class VirtualPad : GameComponent
	{
		const string Sdl = "SDL2";
		[DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
		[DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int index);
		[DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
		[DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
		[DllImport(Sdl)] static extern void SDL_JoystickUpdate();
		[DllImport(Sdl)] static extern int SDL_SetHint(string name, string value);

		// in SDL_GameControllerButton order
		static readonly Buttons[] order = {
			Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
			Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
			Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
		};
		static IntPtr pad;

		public static void Attach()
		{
			SDL_SetHint("SDL_JOYSTICK_ALLOW_BACKGROUND_EVENTS", "1");
			pad = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
		}

		// seen by GamePad.GetState at once
		public static void Set(Buttons buttons, bool pressed)
		{
			for (int i = 0; i < order.Length; i++)
			{
				if ((buttons & order[i]) != 0)
				{
					SDL_JoystickSetVirtualButton(pad, i, (byte)(pressed ? 1 : 0));
				}
			}
			SDL_JoystickUpdate();
		}

		public static void SetSticks(Vector2 left, Vector2 right)
		{
			SDL_JoystickSetVirtualAxis(pad, 0, (short)(left.X * 32767));
			SDL_JoystickSetVirtualAxis(pad, 1, (short)(-left.Y * 32767));
			SDL_JoystickSetVirtualAxis(pad, 2, (short)(right.X * 32767));
			SDL_JoystickSetVirtualAxis(pad, 3, (short)(-right.Y * 32767));
			SDL_JoystickUpdate();
		}

		public static void SetTriggers(float left, float right)
		{
			SDL_JoystickSetVirtualAxis(pad, 4, (short)(left * 65535 - 32768));
			SDL_JoystickSetVirtualAxis(pad, 5, (short)(right * 65535 - 32768));
			SDL_JoystickUpdate();
		}

		static readonly (Keys key, Buttons button)[] keyMap = {
			(Keys.Z, Buttons.A), (Keys.X, Buttons.B), (Keys.C, Buttons.X), (Keys.V, Buttons.Y),
			(Keys.Q, Buttons.LeftShoulder), (Keys.E, Buttons.RightShoulder),
			(Keys.Enter, Buttons.Start), (Keys.Back, Buttons.Back), (Keys.F, Buttons.LeftStick), (Keys.H, Buttons.RightStick),
			(Keys.Up, Buttons.DPadUp), (Keys.Down, Buttons.DPadDown), (Keys.Left, Buttons.DPadLeft), (Keys.Right, Buttons.DPadRight)
		};

		public VirtualPad(Game game) : base(game)
		{
		}

		public override void Update(GameTime gameTime)
		{
			KeyboardState k = Keyboard.GetState();
			foreach (var (key, button) in keyMap)
			{
				Set(button, k.IsKeyDown(key));
			}
			SetSticks(Stick(k, Keys.A, Keys.D, Keys.S, Keys.W), Stick(k, Keys.J, Keys.L, Keys.K, Keys.I));
			SetTriggers(k.IsKeyDown(Keys.D1) ? 1 : 0, k.IsKeyDown(Keys.D3) ? 1 : 0);
		}

		static Vector2 Stick(KeyboardState k, Keys left, Keys right, Keys down, Keys up)
		{
			return new Vector2((k.IsKeyDown(right) ? 1 : 0) - (k.IsKeyDown(left) ? 1 : 0), (k.IsKeyDown(up) ? 1 : 0) - (k.IsKeyDown(down) ? 1 : 0));
		}
	}
}
