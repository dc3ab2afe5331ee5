/*
 * Loads a terrain model drawn with a custom effect and answers height queries against a grid of
 * height samples stored in the model's Tag. The constructor loads the model and seeds the effect
 * parameters. Draw pushes the world, view and projection matrices, plus matrices derived from
 * them, to every effect before drawing each mesh. GetLandHeight finds the grid cell under a point
 * and splits it into two triangles. It casts a vertical ray with IntersectTriangle and
 * interpolates the height inside whichever triangle is hit.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace GardeTor.ModelCtrl
{
  public class ParallaxLand
  {
    private float gridSize;
    private float fieldSize;
    Model landModel;

    public ParallaxLand(float _gridSize, float _fieldSize, ContentManager content, string Path, Matrix wvp)
    {
      gridSize = _gridSize;
      fieldSize = _fieldSize;
      // GetLandHeight later requires this model's Tag to hold a float[] of heights laid out in
      // rows of 41.
      landModel = content.Load<Model>(Path);
      foreach (ModelMesh mesh in landModel.Meshes)
      {
        foreach (Effect effect in mesh.Effects)
        {
          //worldViewProjectionMatrix
          effect.Parameters["worldViewProjectionMatrix"].SetValue(wvp);
          effect.Parameters["scaleBiasX"].SetValue(0.025f);
          effect.Parameters["scaleBiasY"].SetValue(-0.3f);
          effect.Parameters["lightDir"].SetValue(
            Vector3.Normalize(new Vector3(-1, -1, 0)));

        }
      }
    }

    public float GetLandHeight(Vector3 pos)
    {
      float[] heightTable = (float[])landModel.Tag;
      // Shifting by fieldSize maps the field's negative edge to index 0. With fieldSize 20 and
      // gridSize 1, X = 3.5 gives index 23 and a cell starting at minX = 3.
      int indexX = (int)((pos.X + fieldSize) / gridSize);
      int indexZ = (int)((pos.Z + fieldSize) / gridSize);

      float minX = (indexX * gridSize) - fieldSize;
      float minZ = (indexZ * gridSize) - fieldSize;



      // The four corners are the cell's corners. One triangle covers the -X/+Z half and the other
      // the +X/-Z half, sharing the diagonal from (minX + gridSize, minZ + gridSize) to (minX,
      // minZ).
      Vector3 upperTriP0 = new Vector3(minX, heightTable[(indexZ + 1) * 41 + indexX],
        minZ + gridSize);
      Vector3 upperTriP1 = new Vector3(minX + gridSize, heightTable[(indexZ + 1) * 41 + (indexX + 1)], minZ + gridSize);
      Vector3 upperTriP2 = new Vector3(minX, heightTable[indexZ * 41 + indexX], minZ);
      Vector3 lowerTriP1 = new Vector3(minX + gridSize, heightTable[indexZ * 41 + (indexX + 1)], minZ);

      float t, u, v;


      // The ray starts at Y = 1000 pointing up. IntersectTriangle never rejects a negative t, so
      // only X and Z decide the hit.
      Vector3 dir = Vector3.Up;
      pos.Y = 1000.0f;
      float height = 0.0f;
      if (IntersectTriangle(ref pos, ref dir, ref upperTriP0, ref upperTriP1,
          ref upperTriP2, out t, out u, out v))
      {
        // u and v weight the edges from the first vertex, so P is the triangle point under pos.
        // Its height is returned negated, and 0 is returned if neither triangle reports a hit.
        Vector3 P = upperTriP0 +
            (upperTriP1 - upperTriP0) * u +
            (upperTriP2 - upperTriP0) * v;
        height = -P.Y;
      }
      else if (IntersectTriangle(ref pos, ref dir, ref upperTriP1,
          ref lowerTriP1, ref upperTriP2, out t, out u, out v))
      {
        Vector3 P = upperTriP1 +
            (lowerTriP1 - upperTriP1) * u +
            (upperTriP2 - upperTriP1) * v;
        height = -P.Y;
      }
      return height;

    }
    /// <summary>
    /// Ray-triangle test that returns t along dir and weights u toward v1 and v toward v2. Flipping
    /// the origin offset keeps det positive for either winding, and det below 0.0001 means the ray
    /// is parallel to the triangle. u and v are divided by det only after every check passes.
    /// </summary>
    private bool IntersectTriangle(
      ref Vector3 orig, ref Vector3 dir, ref Vector3 v0, ref Vector3 v1, 
      ref Vector3 v2, out float t, out float u, out float v)
    {
      t = float.PositiveInfinity;
      u = 0;
      v = 0;

      Vector3 edge1 = v1 - v0;
      Vector3 edge2 = v2 - v0;

      Vector3 norm = Vector3.Cross(dir, edge2);
      float det = Vector3.Dot(edge1, norm);
      Vector3 tric;
      if (det > 0)
      {
        tric = orig - v0;
      }
      else
      {
        tric = v0 - orig;
        det = -det;
      }

      if (det < 0.0001f)
      {
        return false;
      }
      u = Vector3.Dot(tric, norm);
      // Before the division, 0 <= u <= det, v >= 0 and u + v <= det place the hit inside the
      // triangle, edges included.
      if (u < 0 || u > det)
      {
        return false;
      }
      Vector3 qvec = Vector3.Cross(tric, edge1);
      v = Vector3.Dot(dir, qvec);
      if (v < 0 || u + v > det)
      {
        return false;
      }
      t = Vector3.Dot(edge2, qvec);
      float inv_det = 1.0f / det;
      t *= inv_det;
      u *= inv_det;
      v *= inv_det;
      return true;
    }

    /// <summary>
    /// The inverses of world and view are recomputed on every call and sent along with the combined
    /// matrices.
    /// </summary>
    public void Draw(Matrix world, Matrix view, Matrix projection)
    {
      foreach (ModelMesh mesh in landModel.Meshes)
      {
        foreach (Effect effect in mesh.Effects)
        {
          effect.Parameters["worldViewProjectionMatrix"].SetValue(world * view * projection);
          effect.Parameters["worldMatrix"].SetValue(world);
          effect.Parameters["worldInverseTransposeMatrix"].SetValue(Matrix.Transpose(Matrix.Invert(world)));
          effect.Parameters["viewInverse"].SetValue(Matrix.Invert(view));
          effect.Parameters["worldView"].SetValue(world * view);
        }
        mesh.Draw();
      }
    }

  }

}
