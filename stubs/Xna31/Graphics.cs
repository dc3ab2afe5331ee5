// Stand-in for the XNA 3.1 graphics members that MonoGame (XNA 4.0) lacks: the device's RenderState and the
// multisample types. Each member does its work through MonoGame's state objects and PresentationParameters.
namespace Microsoft.Xna.Framework.Graphics
{
	public enum DeviceType { Hardware }
	public enum MultiSampleType { None = 0, TwoSamples = 2, FourSamples = 4, EightSamples = 8 }

	public class RenderState
	{
		readonly GraphicsDevice device;
		public RenderState(GraphicsDevice device) { this.device = device; }

		public bool DepthBufferEnable
		{
			get { return device.DepthStencilState.DepthBufferEnable; }
			set { device.DepthStencilState = value ? DepthStencilState.Default : DepthStencilState.None; }
		}
		public bool AlphaBlendEnable
		{
			get { return device.BlendState != BlendState.Opaque; }
			set { device.BlendState = value ? BlendState.AlphaBlend : BlendState.Opaque; }
		}
		public CullMode CullMode
		{
			get { return device.RasterizerState.CullMode; }
			set { device.RasterizerState = value == CullMode.None ? RasterizerState.CullNone : value == CullMode.CullClockwiseFace ? RasterizerState.CullClockwise : RasterizerState.CullCounterClockwise; }
		}
	}

	public static class Xna31GraphicsExtensions
	{
		extension(GraphicsDevice device)
		{
			public RenderState RenderState => new RenderState(device);
		}

		extension(GraphicsAdapter adapter)
		{
			public bool CheckDeviceMultiSampleType(DeviceType deviceType, SurfaceFormat format, bool isFullScreen, MultiSampleType type, out int quality)
			{
				quality = 0;
				return adapter.QueryRenderTargetFormat(GraphicsProfile.HiDef, format, DepthFormat.Depth24, (int)type, out _, out _, out _);
			}
		}

		extension(PresentationParameters pp)
		{
			public MultiSampleType MultiSampleType
			{
				get { return (MultiSampleType)pp.MultiSampleCount; }
				set { pp.MultiSampleCount = (int)value; }
			}
			// MonoGame has no multisample quality levels: XNA's quality 0 is the only one there is.
			public int MultiSampleQuality { get { return 0; } set { } }
		}
	}
}
