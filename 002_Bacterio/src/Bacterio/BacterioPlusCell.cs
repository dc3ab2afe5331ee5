/*
 * Holds one cell of a chain: its position and Y rotation, whether it is the head, and the IDs of
 * linked child and parent cells, plus start, current and goal copies of position and rotation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GardeTor;

namespace Bacterio{
	public class BacterioPlusCell{
		public int ID;

		public Vector3 position;
		public Vector3 drawPositionStart;
		public Vector3 drawPositionNow;
		public Vector3 drawPositionGoal;

		public int rotateY;
		public float drawRotateYStart;
		public float drawRotateYNow;
		public float drawRotateYGoal;

		public bool headFlag;

		public int childID;
		public int parentID;

		public CellState cellState;

		public int stateCount;

		/// <summary>
		/// Only identity, position, rotation and links are set here; the draw fields start at zero,
		/// cellState at stay (its first value) and stateCount at 0.
		/// </summary>
		public BacterioPlusCell(int id, Vector3 pos, int rotY, bool hFlag, int cID, int pID){
			ID = id;

			position = pos;
			rotateY = rotY;
			headFlag = hFlag;

			childID = cID;
			parentID = pID;
		}
	}
}
