/*
 * Declares a class with only an empty constructor, holding no state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GardeTor;

namespace Bacterio{
	class BacterioPlusStageCollapse{
		public BacterioPlusStageCollapse()
		{
		}
	}
}
