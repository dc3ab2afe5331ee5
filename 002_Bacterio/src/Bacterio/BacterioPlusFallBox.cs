
/*
 * Tracks one falling box: its position, the Blocks value it carries, and its height above the
 * floor, which starts at zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bacterio {
    public class BacterioPlusFallBox {
        public Vector3 position;
        public Blocks seed;

        public float heightFromFloor;

        /// <summary>
        /// Grid x and z become the X and Z of the position, and hei becomes its Y.
        /// </summary>
        public BacterioPlusFallBox( int x , int z , float hei , Blocks s ) {
            position = new Vector3( x , hei , z );
            seed = s;
            heightFromFloor = 0;
        }

        /// <summary>
        /// Adds speed to Y, so a negative speed lowers the box: Y 5 with speed -0.5 gives 4.5.
        /// </summary>
        public void UpdatePosition( float speed ) {
            position.Y += speed;
        }
    }
}
