/*
 * Tests rays against an axis-aligned box built from a model's vertex positions and moved to given
 * positions. It can count how many placements one ray meets, or report whether any of several rays
 * meets one placement. The box is cached for the last model asked for.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GardeTor
{
    public enum viewPosition { top, bottom, RIGHT, Back }

    public class ImpactCtrl
    {
        /// <summary>
        /// Cache key compared by reference: a different model rebuilds the box, and switching back
        /// rebuilds it again.
        /// </summary>
        Model boxModel;
        BoundingBox box;

        //モデルの頂点から箱を作る（モデルごとに一度）
        BoundingBox GetBox(Model model)
        {
            if (model != boxModel)
            {
                // Starts inverted, with Min at float max, so the first merge takes the points' own
                // extent.
                box = new BoundingBox(new Vector3(float.MaxValue), new Vector3(float.MinValue));
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        int stride = part.VertexBuffer.VertexDeclaration.VertexStride;
                        int offset = 0;
                        foreach (VertexElement element in part.VertexBuffer.VertexDeclaration.GetVertexElements())
                        {
                            if (element.VertexElementUsage == VertexElementUsage.Position)
                            {
                                // Byte offset of the position inside each vertex; GetData then
                                // reads one Vector3 every stride bytes, starting there.
                                offset = element.Offset;
                            }
                        }
                        Vector3[] points = new Vector3[part.NumVertices];
                        part.VertexBuffer.GetData(part.VertexOffset * stride + offset, points, 0, points.Length, stride);
                        box = BoundingBox.CreateMerged(box, BoundingBox.CreateFromPoints(points));
                    }
                }
                boxModel = model;
            }
            return box;
        }

        //レイはセルからカメラまで：長さの外（カメラの後ろ）の箱は数えない
        bool Hit(Ray ray, BoundingBox b, Vector3 position)
        {
            float? d = ray.Intersects(new BoundingBox(b.Min + position, b.Max + position));
            // The direction is not normalized, so d is measured in direction lengths. A ray from
            // the origin with direction (0,0,10) meets a box at Z 5 at d 0.5 and counts; a box at
            // Z 15 is met at d 1.5 and does not count.
            return d != null && d <= 1;
        }

        public int CountRayIntersectsBoundingBox(Ray ray, Model model, Vector3[] positions)
        {
            BoundingBox b = GetBox(model);
            int count = 0;
            foreach (Vector3 position in positions)
            {
                if (Hit(ray, b, position))
                {
                    count++;
                }
            }
            return count;
        }

        public bool RayIntersectsBoundingBox(Ray[] rays, Model model, Vector3 position)
        {
            BoundingBox b = GetBox(model);
            foreach (Ray ray in rays)
            {
                if (Hit(ray, b, position))
                {
                    // Stops at the first ray that hits.
                    return true;
                }
            }
            return false;
        }
    }
}
