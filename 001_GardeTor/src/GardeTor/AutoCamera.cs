/*
 * Keeps the view and projection matrices for one camera, whose viewport can be the whole screen or
 * its top or bottom half. UpdateChase is the per-frame path: it turns the right stick into
 * rotation, eases a smoothed target toward the followed position and places the camera on an orbit
 * around it. UpdateCandidate builds five candidate rotations around the current one, with their
 * positions. cameraDirection and UpdateAutoCamera pick among five rays by their hit counts from
 * ImpactCtrl, in that same candidate order.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GardeTor
{
    public class AutoCamera
    {
        GraphicsDevice graphics;
        public Matrix projection;
        public Matrix view;
        public Viewport viewport;
        //ビュー座標
        public Vector3 cameraPosition = new Vector3(10f, 2, 10f);
        public Vector3 cameraTargetPosition = new Vector3(3f, 0, 3f);
        /// <summary>
        /// Index 0 is the current rotation, 1 and 2 add and subtract yaw, 3 and 4 add and subtract
        /// pitch, matching the ray order read by cameraDirection and UpdateAutoCamera.
        /// </summary>
        public Vector3[] cameraCanPosition = new Vector3[5];
        public Vector3[] cameraCanRotation = new Vector3[5];
        public float autoRotationSpeed = 0.1f;
        //基準ベン
        Vector3 cameraReference = new Vector3(0, 0, 1f);
        //カメラの距離
        public float cameraDistance = 6;
        //カメラの高さ
        public float cameraHeight;
        public float defaultCameraDistance = 6;
        public Vector3 cameraRotation = Vector3.Zero;
        public Vector3 defaultCameraRotation = new Vector3 (MathHelper.ToRadians(60f), 0f, 0f);
        Vector3 goalDirection, nowDirection;        
        /// <summary>
        /// nowTargetPosition starts at the origin, so the first UpdateChase calls drift in from
        /// there.
        /// </summary>
        Vector3 goalTargetPosition, nowTargetPosition;
        ImpactCtrl impactCtrl;

        public AutoCamera(GraphicsDevice g, viewPosition vPosition, float camDis)
        {
            graphics = g;
            defaultCameraDistance = camDis;
            // Viewport is a struct, so this is a copy and resizing it below leaves the device's
            // viewport unchanged.
            viewport = graphics.Viewport;
            impactCtrl = new ImpactCtrl();

            for (int i = 0; i < cameraCanRotation.Length; i++)
            {
                cameraCanRotation[i] = new Vector3();
                cameraCanPosition[i] = new Vector3();
            }

            //ビューポートのサイズを調整
            if (vPosition == viewPosition.top)
            {
                viewport.Height = viewport.Height / 2;
            }
            else if (vPosition == viewPosition.bottom)
            {
                viewport.Height = viewport.Height / 2;
                // Height has already been halved here, so a 720-pixel screen gives a 360-pixel
                // viewport starting at Y = 360.
                viewport.Y = viewport.Height;
            }

            view = Matrix.CreateLookAt(cameraPosition, cameraTargetPosition, Vector3.Up);
            // The aspect ratio uses the halved height, so split views get a wider ratio than full
            // screen.
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, (float)viewport.Width / (float)viewport.Height, 0.1f, 1000f);
        }

        public void UpdateCameraInfo(float camDis,float camHeight)
        {
        }
        //カメラの向くべき
        public Vector3 cameraDirection(Ray[] ray, Model model, Vector3[] pos)
        {
            // Expects at least five rays, in the same order as the candidate arrays.
            int[] impact = new int[ray.Length];
            for (int i = 0; i < impact.Length; i++)
            {
                impact[i] = impactCtrl.CountRayIntersectsBoundingBox(ray[i], model, pos);
            }
            // The checks below go in index order, so on a tie the lower index wins: with counts
            // {3,1,1,2,4} the minimum 1 first matches index 1, giving a positive yaw step.
            int hit = impact.Min();
            //レイが何処にもあたらなかったとき
            if (hit == impact[0])
            {
                return Vector3.Zero;
            }
            //右に向ける
            if (hit == impact[1])
            {
                return new Vector3(0f, autoRotationSpeed, 0f);
            }
            //左に向ける
            if (hit == impact[2])
            {
                return new Vector3(0, -autoRotationSpeed, 0f);
            }
            //下に向ける
            if (hit == impact[3])
            {
                return new Vector3(autoRotationSpeed, 0f, 0f);
            }
            //上に向ける
            if (hit == impact[4])
            {
                return new Vector3(-autoRotationSpeed, 0f, 0f);
            }
            return Vector3.Zero;
        }
        //カラメの向きを自動で調整
        public void UpdateAutoCamera(Ray[] ray, Model model, Vector3[] pos)
        {
            // Same selection as cameraDirection, but the chosen step is added to cameraRotation
            // instead of returned.
            int[] impact = new int[ray.Length];
            for (int i = 0; i < impact.Length; i++)
            {
                impact[i] = impactCtrl.CountRayIntersectsBoundingBox(ray[i], model, pos);
            }
            int hit = impact.Min();
            //レイが何処にもあたらなかったとき
            if (hit == impact[0])
            {
                cameraRotation += Vector3.Zero;
            }
            //右に向ける
            else if (hit == impact[1])
            {
                cameraRotation += new Vector3(0f, autoRotationSpeed, 0f);
            }
            //左に向ける
            else if (hit == impact[2])
            {
                cameraRotation += new Vector3(0, -autoRotationSpeed, 0f);
            }
            //下に向ける
            else if (hit == impact[3])
            {
                cameraRotation += new Vector3(autoRotationSpeed, 0f, 0f);
            }
            //上に向ける
            else if (hit == impact[4])
            {
                cameraRotation += new Vector3(-autoRotationSpeed, 0f, 0f);
            }
            else
            {
                cameraRotation += Vector3.Zero;
            }
        }

        public void ConvertFromCamera(Camera cam)
        {
            cameraDistance = cam.cameraDistance;
            cameraRotation = cam.cameraRotation;
        }

        public void UpdateChase(PadCtrl padCtrl, Vector3 pos, float adaptSpeed, float camDis,float camHeight)
        {
            cameraDistance = camDis;
            cameraHeight = camHeight;
            //cameraRotation.X は Y軸、cameraRotation.Y はX軸
            if (padCtrl.stickR.X > 0.8f)
            {
                // Input past 0.8 is a dead zone edge; a full stick of 1.0 gives (1.0 - 0.8) / 10 =
                // 0.02 radians per call.
                cameraRotation.Y += (-0.8f + padCtrl.stickR.X) / 10;
            }
            if (padCtrl.stickR.X < -0.8f)
            {
                cameraRotation.Y -= (-0.8f - padCtrl.stickR.X) / 10;
            }
            if (padCtrl.stickR.Y > 0.5f)
            {
                // The bound is checked before the step, so pitch can pass 60 degrees (or 0 below)
                // by up to one step; a full stick adds (1.0 - 0.5) / 20 = 0.025.
                if(cameraRotation.X < MathHelper.ToRadians(60))
                cameraRotation.X += (-0.5f + padCtrl.stickR.Y) / 20;
            }
            else if(padCtrl.stickR.Y < -0.5f)
            {
                if (cameraRotation.X > 0)
                    cameraRotation.X -= (-0.5f - padCtrl.stickR.Y) / 20;
            }
            goalTargetPosition = pos;
            // Exponential smoothing: adaptSpeed 1 snaps to pos, 0 never moves; with 0.2 and a jump
            // from 0 to 10 the target goes 2, then 3.6.
            nowTargetPosition = (goalTargetPosition * adaptSpeed) + (nowTargetPosition * (1 - adaptSpeed));
            cameraTargetPosition = nowTargetPosition;
            // Multiplying the rotation by camDis scales the reference to length camDis, so with
            // zero rotation the camera sits at target - (0, 0, camDis) raised by camHeight.
            cameraPosition = cameraTargetPosition - Vector3.Transform(cameraReference, Matrix.CreateRotationX(cameraRotation.X) * Matrix.CreateRotationY(cameraRotation.Y) * camDis) + new Vector3 (0f, camHeight,0f);
            view = Matrix.CreateLookAt(cameraPosition, cameraTargetPosition, Vector3.Up);
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, (float)viewport.Width / (float)viewport.Height, 0.1f, 1000f);
        }

        /// <summary>
        /// Uses cameraTargetPosition, cameraDistance and cameraHeight as left by the last
        /// UpdateChase call.
        /// </summary>
        public void UpdateCandidate(Vector3 pos,float rot)
        {
            cameraCanRotation[0] = cameraRotation;

            cameraCanRotation[1] = cameraRotation;
            cameraCanRotation[1].Y += rot;
            cameraCanRotation[2] = cameraRotation;
            cameraCanRotation[2].Y -= rot;

            cameraCanRotation[3] = cameraRotation;
            cameraCanRotation[3].X += rot;
            cameraCanRotation[4] = cameraRotation;
            cameraCanRotation[4].X -= rot;

            for (int i = 0; i < cameraCanRotation.Length; i++)
            {
                // Pitch is clamped to 0 through 90 degrees, a wider range than the 60-degree stick
                // limit in UpdateChase.
                if (cameraCanRotation[i].X<0f)
                {
                    cameraCanRotation[i].X = 0f;
                }
                else if (cameraCanRotation[i].X > MathHelper.ToRadians(90))
                {
                    cameraCanRotation[i].X = MathHelper.ToRadians(90);
                }
            }

            for (int i = 0; i < cameraCanPosition.Length; i++)
            {
                cameraCanPosition[i] = cameraTargetPosition - Vector3.Transform(cameraReference, Matrix.CreateRotationX(cameraCanRotation[i].X) * Matrix.CreateRotationY(cameraCanRotation[i].Y) * cameraDistance) + new Vector3(0f, cameraHeight, 0f);
            }
        }
    }


}
