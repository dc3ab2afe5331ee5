/*
 * Names three states: climb, down, or disabled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GardeTor;

namespace Bacterio{
	public enum ClimbOrDown { climb, down, disable };
}
