// Stand-in for the XNA 3.1 graphics members that MonoGame (XNA 4.0) lacks: the device's RenderState and the
// multisample types. Each member does its work through MonoGame's state objects and PresentationParameters; the
// multisample check asks SDL whether a GL window with that many samples can be made.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
	public enum DeviceType { Hardware }
	public enum MultiSampleType { TwoSamples = 2, FourSamples = 4, EightSamples = 8 }

	public class RenderState
	{
		readonly GraphicsDevice device;
		public RenderState(GraphicsDevice device) { this.device = device; }

		public bool DepthBufferEnable
		{
			set { device.DepthStencilState = value ? DepthStencilState.Default : DepthStencilState.None; }
		}
		public bool AlphaBlendEnable
		{
			set { device.BlendState = value ? BlendState.AlphaBlend : BlendState.Opaque; }
		}
		public CullMode CullMode
		{
			set { device.RasterizerState = value == CullMode.CullClockwiseFace ? RasterizerState.CullClockwise : RasterizerState.CullCounterClockwise; }
		}
	}

	public static class Xna31GraphicsExtensions
	{
		[DllImport("SDL2")] static extern int SDL_GL_SetAttribute(int attribute, int value);
		[DllImport("SDL2")] static extern IntPtr SDL_CreateWindow(string title, int x, int y, int w, int h, uint flags);
		[DllImport("SDL2")] static extern IntPtr SDL_GL_CreateContext(IntPtr window);
		[DllImport("SDL2")] static extern void SDL_GL_DeleteContext(IntPtr context);
		[DllImport("SDL2")] static extern void SDL_DestroyWindow(IntPtr window);
		const int SDL_GL_MULTISAMPLEBUFFERS = 13, SDL_GL_MULTISAMPLESAMPLES = 14;
		const uint SDL_WINDOW_OPENGL = 0x2, SDL_WINDOW_HIDDEN = 0x8;

		extension(GraphicsDevice device)
		{
			public RenderState RenderState => new RenderState(device);
		}

		extension(GraphicsAdapter adapter)
		{
			public bool CheckDeviceMultiSampleType(DeviceType deviceType, SurfaceFormat format, bool isFullScreen, MultiSampleType type, out int quality)
			{
				quality = 0;
				SDL_GL_SetAttribute(SDL_GL_MULTISAMPLEBUFFERS, 1);
				SDL_GL_SetAttribute(SDL_GL_MULTISAMPLESAMPLES, (int)type);
				IntPtr window = SDL_CreateWindow("", 0, 0, 1, 1, SDL_WINDOW_OPENGL | SDL_WINDOW_HIDDEN);
				IntPtr context = window == IntPtr.Zero ? IntPtr.Zero : SDL_GL_CreateContext(window);
				if (context != IntPtr.Zero)
				{
					SDL_GL_DeleteContext(context);
				}
				if (window != IntPtr.Zero)
				{
					SDL_DestroyWindow(window);
				}
				SDL_GL_SetAttribute(SDL_GL_MULTISAMPLEBUFFERS, 0);
				SDL_GL_SetAttribute(SDL_GL_MULTISAMPLESAMPLES, 0);
				return context != IntPtr.Zero;
			}
		}

		extension(PresentationParameters pp)
		{
			public MultiSampleType MultiSampleType
			{
				set { pp.MultiSampleCount = (int)value; }
			}
			// MonoGame has no multisample quality levels: XNA's quality 0 is the only one there is.
			public int MultiSampleQuality { set { } }
		}
	}
}
