/*
 * Defines the cell states and the block kinds; stay and feed, as first values, are each enum's
 * default.
 */
using GardeTor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bacterio{
	public enum CellState{stay, fall, move, change, eat, eatFail, born}
	
	public enum Blocks{feed, stage, goal, goalFinal, stageFallDisable, eatableStage, eatableStageFallDisable, hiddenGoal, feedReserve, special, start}
	
}
