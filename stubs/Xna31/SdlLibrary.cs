// Binds this assembly's [DllImport("SDL2")] to the SDL library that MonoGame loaded (its own on x64, the system's on arm64).
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;

namespace Xna31
{
	static class SdlLibrary
	{
		[ModuleInitializer]
		internal static void Bind()
		{
			NativeLibrary.SetDllImportResolver(typeof(SdlLibrary).Assembly, (name, asm, path) =>
				name == "SDL2" ? (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null) : IntPtr.Zero);
		}
	}
}
