/*
 * Declares a storage controller whose constructor, Update taking a PadCtrl, and Draw all have
 * empty bodies, so calling them has no effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

using GardeTor;
using System.Xml.Serialization;

namespace Bacterio{
	public class StorageCtrl {
		
		public StorageCtrl() {

		}

		

		public void Update(PadCtrl padCtrl) {

		}

		public void Draw() {
			
		}
	}
}
