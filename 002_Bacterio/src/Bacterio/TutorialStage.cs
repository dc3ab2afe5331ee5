/*
 * Lists the tutorial steps in order, from move through to demoStage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GardeTor;

namespace Bacterio{
	public enum TutorialStage { move, up, upGoal, down, downGoal, eat, put, change, neck, fall, damage, death, demoStage }
}
