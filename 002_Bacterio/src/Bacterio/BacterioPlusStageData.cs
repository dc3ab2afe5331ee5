
/*
 * Stores a stage grid of width by depth cells, with an integer height and a float distance from a
 * fall box for each cell.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bacterio {
    public class BacterioPlusStageData {
        public int[,] stageHeight;
        public float[,] distanceFromFallBox;
        /// <summary>
        /// The defaults of 10 are replaced by the constructor's arguments before the arrays are
        /// sized.
        /// </summary>
        public int width = 10;
        public int depth = 10;

        public BacterioPlusStageData( int wid , int dep ) {
            width = wid;
            depth = dep;

            stageHeight = new int[width,depth];
            distanceFromFallBox = new float[width,depth];

            for ( int x = 0 ; x < width ; x++ ) {
                for ( int z = 0 ; z < depth ; z++ ) {
                    stageHeight[x, z] = 0;
                    // Each cell starts at distance -1 instead of the array default 0.
                    distanceFromFallBox[x, z] = -1;
                }
            }

        }

    }
}
