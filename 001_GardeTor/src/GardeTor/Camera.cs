/*
 * Keeps one view and projection matrix pair for a 3D scene and rebuilds them each frame from a
 * target point, a yaw/pitch rotation and a distance, using one of several orbit, chase and
 * fixed-angle modes. Most modes place the eye by rotating a unit forward vector, scaling it to the
 * distance and subtracting it from the target. Several modes read the right stick of the passed
 * PadCtrl to change the rotation or a zoom fraction, and the rotation, distance and zoom persist
 * between calls, so switching modes carries them over. A set of five candidate eye positions and
 * per-ray hit counts let the yaw or pitch step toward the ray with the fewest hits. The
 * constructor can split the screen into a top or bottom half, and every projection uses that
 * viewport's aspect ratio.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;

namespace GardeTor
{
    public class Camera
    {
        //メンバー
        GraphicsDevice graphics;

        /// <summary>
        /// Projection and view are rebuilt by every update mode and read from outside; they hold
        /// the last computed camera.
        /// </summary>
        public Matrix projection;
        public Matrix view;

        /// <summary>
        /// Supplies per-ray hit counts for cameraDirection and UpdateAutoCamera.
        /// </summary>
        ImpactCtrl impactCtrl;

        //	カメラの位置
        public Vector3 cameraPosition = new Vector3(10, 2, 10);
        //	カメラのターゲットの位置
        public Vector3 cameraTargetPosition = new Vector3(3, 0, 3);

        //カメラの可動位置
        public Vector3[] cameraCanPosition = new Vector3[5];
        //カメラの可動轢
        public Vector3[] cameraCanRotation = new Vector3[5];

        //カメラの自動回転の速さ
        public float autoRotationSpeed = 0.02f;

        // カメラの視点
        private Vector3 cameraReference = new Vector3(0, 0, 1);
        //	カメラとターゲットの直線の距離
        public float cameraDistance = 6;

        /// <summary>
        /// Overwritten by the constructor; the zoom modes scale this base by (1 +
        /// cameraDistancePer), so the distance runs from this value up to twice it.
        /// </summary>
        public float defaultCameraDistance = 6;

        public float defaultCameraDistanceMax = 15.0f;

        //カメラの回転
        public Vector3 cameraRotation = new Vector3(0, 0, 0);

        //各方向から見たときのデフォルトの状態の差
        public float defaultCameraRotation = MathHelper.ToRadians(60);

        /// <summary>
        /// A copy of the device viewport, possibly halved for split screen; only its width and
        /// height ratio feed the projections here.
        /// </summary>
        public Viewport port;

        /// <summary>
        /// Set by the stick-driven UpdateChase and read by UpdateCandidate as the vertical lift of
        /// the candidate eye positions.
        /// </summary>
        public float cameraHeight;

        /// <summary>
        /// Zoom fraction changed by the right stick in the stageHeight and cameraHeight Update
        /// overloads and capped at 1 there and in Update(Vector3).
        /// </summary>
        private float cameraDistancePer;

        /// <summary>
        /// Added to the yaw at the start of each Update overload; starts at 0.
        /// </summary>
        private float autoCameraRotation = 0;

        /// <summary>
        /// Remembers which half of the screen this camera was built for.
        /// </summary>
        public viewPosition defaultViewPosition;

        /// <summary>
        /// Goal is the wanted yaw for UpdateAuto and now is its smoothed value carried between
        /// frames.
        /// </summary>
        float goalDirection, nowDirection;
        /// <summary>
        /// Smoothed look target shared by ForceLookTarget, the stick UpdateChase and UpdateAuto; it
        /// starts at the origin, so the first frames glide in from (0,0,0).
        /// </summary>
        Vector3 goalTargetPosition, nowTargetPosition;

        /// <summary>
        /// Separate state for the position-pair UpdateChase, so that mode does not disturb
        /// cameraPosition or cameraTargetPosition.
        /// </summary>
        Vector3 chaseCameraPosition, chaseCameraTargetPosition;
        
        public Camera(GraphicsDevice g, viewPosition vPosition, float camDis)
        {
            graphics = g;
            defaultCameraDistance = camDis;
            cameraDistance = camDis;

            defaultViewPosition = vPosition;
            impactCtrl = new ImpactCtrl();

            // Viewport is a struct, so changing port below leaves the device viewport as it was.
            port = graphics.Viewport;

            // For split screen the top camera keeps Y and halves the height; for example a
            // 1280x720 viewport becomes 1280x360 at Y 0.
            if (vPosition == viewPosition.top)
            {
                port.Height = port.Height / 2;
            }
            else if (vPosition == viewPosition.bottom)
            {
                port.Height = port.Height / 2;
                // Runs after the halving, so the bottom camera starts at the middle line, e.g. Y
                // 360 for a 720-pixel screen.
                port.Y = port.Height;
            }

            view = Matrix.CreateLookAt(cameraPosition, cameraTargetPosition, Vector3.Up);
            // The aspect uses the possibly halved port, e.g. 1280/360 ≈ 3.56 for a split screen.
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), (float)port.Width / (float)port.Height, 0.1f, 1000.0f);
        }

        public void ForceLookTarget(Vector3 pos, float adaptSpeed, float camDis, float camHeight)
        {
            goalTargetPosition = pos;
            // Exponential smoothing: with adaptSpeed 0.1, now 0 and goal 10, the target moves to
            // 1, then 1.9, then 2.71; 1 snaps at once and 0 freezes it.
            nowTargetPosition = goalTargetPosition * adaptSpeed + nowTargetPosition * (1 - adaptSpeed);

            cameraTargetPosition = nowTargetPosition;
            // Rotating (0,0,1) by pitch X then yaw Y and scaling by camDis gives an offset of
            // length camDis; subtracting it puts the eye behind the target, a positive pitch
            // raises it, and camHeight lifts it further.
            cameraPosition = cameraTargetPosition - Vector3.Transform(cameraReference, Matrix.CreateRotationX(cameraRotation.X) * Matrix.CreateRotationY(cameraRotation.Y) * camDis) + new Vector3(0, camHeight, 0);
            
            view = Matrix.CreateLookAt(cameraPosition, cameraTargetPosition, Vector3.Up);
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, (float)port.Width / (float)port.Height, 0.1f, 1000.0f);
        }

        /// <summary>
        /// Like ForceLookTarget but first lets the right stick turn the orbit, and stores camDis
        /// and camHeight for later use by UpdateCandidate.
        /// </summary>
        public void UpdateChase(PadCtrl padCtrl, Vector3 pos, float adaptSpeed, float camDis, float camHeight, bool invertX, bool invertY)
        {
            cameraDistance = camDis;
            cameraHeight = camHeight;

            // Both yaw branches add stickX/20, so a full push turns 0.05 rad per call in either
            // direction.
            if (padCtrl.stickR.X > 0){cameraRotation.Y += padCtrl.stickR.X / 20;}
            if (padCtrl.stickR.X < 0){cameraRotation.Y -= (-padCtrl.stickR.X) / 20;}
            // The 60° and 0 limits are tested before the step is added, so one step can move pitch
            // past them by up to stickY/20.
            if (padCtrl.stickR.Y > 0) { if (cameraRotation.X < MathHelper.ToRadians(60)){cameraRotation.X += padCtrl.stickR.Y / 20;}}
            else if (padCtrl.stickR.Y < 0) { if (cameraRotation.X > 0){cameraRotation.X -= (-padCtrl.stickR.Y) / 20;}}
            
            goalTargetPosition = pos;
            nowTargetPosition = goalTargetPosition * adaptSpeed + nowTargetPosition * (1 - adaptSpeed);

            cameraTargetPosition = nowTargetPosition;
            cameraPosition = cameraTargetPosition - Vector3.Transform(cameraReference, Matrix.CreateRotationX(cameraRotation.X) * Matrix.CreateRotationY(cameraRotation.Y) * camDis) + new Vector3(0, camHeight, 0);
            
            view = Matrix.CreateLookAt(cameraPosition, cameraTargetPosition, Vector3.Up);
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, (float)port.Width / (float)port.Height, 0.1f, 1000.0f);
        }

        public void UpdateChase(PadCtrl padCtrl, Vector3 pos, float adaptSpeed, float camDis, float camHeight)
        {
            // Passes false for both invert flags.
            UpdateChase(padCtrl, pos, adaptSpeed, camDis, camHeight, false, false);
        }

        /// <summary>
        /// Follows from pos toward tPos, keeping the eye dis units back along that line and 2 units
        /// up.
        /// </summary>
        public void UpdateChase(Vector3 pos, Vector3 tPos, float adaptSpeed, float dis)
        {
            // When both points coincide, the blend is pulled toward the previous chase position so
            // the difference vector below stays nonzero unless the previous position also equals
            // tPos.
            if (pos == tPos)
            {
                pos = (chaseCameraPosition + pos) / 2;
            }

            chaseCameraPosition = pos * adaptSpeed + chaseCameraPosition * (1 - adaptSpeed);
            chaseCameraTargetPosition = tPos;

            Vector3 vec = -chaseCameraTargetPosition + chaseCameraPosition;
            // Normalizing leaves only the direction from target to followed point, so dis alone
            // sets how far the eye sits beyond it.
            vec.Normalize();
            vec = vec * dis + new Vector3(0, 2, 0);

            view = Matrix.CreateLookAt(chaseCameraPosition + vec, chaseCameraTargetPosition, Vector3.Up);
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, (float)port.Width / (float)port.Height, 0.1f, 1000.0f);
        }

        /// <summary>
        /// Counts hits for every ray, then returns the rotation step of the ray with the fewest;
        /// ties go to the lower index, and index 0 winning means no turn.
        /// </summary>
        public Vector3 cameraDirection(Ray[] ray, Model model, Vector3[] pos)
        {
            int[] impact = new int[ray.Length];

            for (int i = 0; i < impact.Length; i++)
            {
                impact[i] = impactCtrl.CountRayIntersectsBoundingBox(ray[i], model, pos);
            }

            // If impact[0] is not the minimum, indices 1 to 4 are read, so at least five rays are
            // needed then.
            int hit = impact.Min();

            if (hit == impact[0])
            {
                return Vector3.Zero;
            }
            else if (hit == impact[1])
            {
                // Indices 1 to 4 give +yaw, -yaw, +pitch and -pitch, the same order as the
                // candidates built in UpdateCandidate.
                return new Vector3(0, autoRotationSpeed, 0);
            }
            else if (hit == impact[2])
            {
                return new Vector3(0, -autoRotationSpeed, 0);
            }
            else if (hit == impact[3])
            {
                return new Vector3(autoRotationSpeed, 0, 0);
            }
            else if (hit == impact[4])
            {
                return new Vector3(-autoRotationSpeed, 0, 0);
            }
            return Vector3.Zero;
        }
        
        /// <summary>
        /// Applies the same step as cameraDirection directly to cameraRotation, but only when ray 0
        /// has some hits and the rays disagree.
        /// </summary>
        public void UpdateAutoCamera(Ray[] ray, Model model, Vector3[] pos)
        {
            //レイが中心に当たっているかをチェックして配列に放り込む
            int[] impact = new int[ray.Length];

            for (int i = 0; i < impact.Length; i++)
            {
                impact[i] = impactCtrl.CountRayIntersectsBoundingBox(ray[i], model, pos);
            }

            //レイが中心に当たってなかった時に
            //レイが当たってない時のカメラ自動回転処理
            if (impact[0] != 0)
            {
                int hitMin = impact.Min();
                int hitMax = impact.Max();

                // If every ray hits equally, no direction is better, so the rotation is left
                // alone.
                if (hitMin != hitMax)
                {
                    if (hitMin == impact[1])
                    {
                        cameraRotation += new Vector3(0, autoRotationSpeed, 0);
                    }
                    else if (hitMin == impact[2])
                    {
                        cameraRotation += new Vector3(0, -autoRotationSpeed, 0);
                    }
                    else if (hitMin == impact[3])
                    {
                        cameraRotation += new Vector3(autoRotationSpeed, 0, 0);
                    }
                    else if (hitMin == impact[4])
                    {
                        cameraRotation += new Vector3(-autoRotationSpeed, 0, 0);
                    }
                    else
                    {
                        // Reached when only ray 0 has the fewest hits, leaving the rotation
                        // unchanged.
                        cameraRotation += Vector3.Zero;
                    }
                }
            }
        }

        /// <summary>
        /// Copies only distance and rotation; target, smoothing state and zoom fraction stay this
        /// camera's own.
        /// </summary>
        public void ConvertFromCamera(Camera cam)
        {
            cameraDistance = cam.cameraDistance;
            cameraRotation = cam.cameraRotation;
        }
        
        /// <summary>
        /// Builds five candidate rotations (current, ±rot yaw, ±rot pitch) and their eye positions.
        /// </summary>
        public void UpdateCandidate(Vector3 pos, float rot)
        {
            cameraCanRotation[0] = cameraRotation;

            //横向きから正面向きに回転
            cameraCanRotation[1] = cameraRotation;
            cameraCanRotation[1].Y += rot;

            //横向きから反対方向に回転
            cameraCanRotation[2] = cameraRotation;
            cameraCanRotation[2].Y -= rot;

            //上向きから下向きに回転
            cameraCanRotation[3] = cameraRotation;
            cameraCanRotation[3].X += rot;

            //下向きから上向きに回転
            cameraCanRotation[4] = cameraRotation;
            cameraCanRotation[4].X -= rot;

            // Pitch is clamped to 0..π/2 so a candidate never goes below the target or over the
            // top; e.g. pitch 1.5 with rot 0.2 gives 1.7, clamped to 1.571.
            for (int i = 0; i < cameraCanRotation.Length; i++)
            {
                if (cameraCanRotation[i].X < 0)
                {
                    cameraCanRotation[i].X = 0;
                }
                else if (cameraCanRotation[i].X > MathHelper.PiOver2)
                {
                    cameraCanRotation[i].X = MathHelper.PiOver2;
                }
            }

            for (int i = 0; i < cameraCanPosition.Length; i++)
            {
                // Uses the target, distance and height stored by the last update, so call this
                // after an update mode has run in the frame.
                cameraCanPosition[i] = cameraTargetPosition - Vector3.Transform(cameraReference, Matrix.CreateRotationX(cameraCanRotation[i].X) * Matrix.CreateRotationY(cameraCanRotation[i].Y) * cameraDistance) + new Vector3(0, cameraHeight, 0);
            }
        }

        public void UpdateAuto(PadCtrl padCtrl, Vector3 pos, float dirY, float adaptSpeed, float camDis, float camHeight)
        {
            // A dead zone of 0.8: only the excess turns the yaw, so a full push of 1.0 gives (1.0
            // - 0.8)/10 = 0.02 rad per call.
            if (padCtrl.stickR.X > 0.8f) { cameraRotation.Y += (-0.8f + padCtrl.stickR.X) / 10; }
            if (padCtrl.stickR.X < -0.8f) { cameraRotation.Y -= (-0.8f - padCtrl.stickR.X) / 10; }
            // Pitch uses a 0.5 dead zone and /20, so full stick gives 0.025 rad per call.
            if (padCtrl.stickR.Y > 0.5f)
            { if (cameraRotation.X < MathHelper.ToRadians(60)) { cameraRotation.X += (-0.5f + padCtrl.stickR.Y) / 20; } }
            else if (padCtrl.stickR.Y < -0.5f)
            { if (cameraRotation.X > 0) { cameraRotation.X -= (-0.5f - padCtrl.stickR.Y) / 20; } }
            
            goalTargetPosition = pos;
            nowTargetPosition = goalTargetPosition * adaptSpeed + nowTargetPosition * (1 - adaptSpeed);

            // Yaw follows the passed heading dirY plus the player's stick offset, so the camera
            // swings behind a turning subject.
            goalDirection = dirY + cameraRotation.Y;
            // Yaw is smoothed linearly with the same factor as the target position.
            nowDirection = goalDirection * adaptSpeed + nowDirection * (1 - adaptSpeed);

            cameraTargetPosition = nowTargetPosition;
            // Unlike the chase modes, the yaw here is nowDirection rather than cameraRotation.Y.
            cameraPosition = cameraTargetPosition - Vector3.Transform(cameraReference, Matrix.CreateRotationX(cameraRotation.X) * Matrix.CreateRotationY(nowDirection) * camDis) + new Vector3(0, camHeight, 0);
            view = Matrix.CreateLookAt(cameraPosition, cameraTargetPosition, Vector3.Up);
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, (float)port.Width / (float)port.Height, 0.1f, 1000.0f);
        }

        public void Update(PadCtrl padCtrl, int stageHeight, Vector3 camTarPos)
        {
            //カメラ自動回転処理
            cameraRotation.Y += autoCameraRotation;

            if (padCtrl.stickR.X > 0.8f) { cameraRotation.Y += (-0.8f + padCtrl.stickR.X) / 10; }
            if (padCtrl.stickR.X < -0.8f) { cameraRotation.Y -= (-0.8f - padCtrl.stickR.X) / 10; }
            if (padCtrl.stickR.Y < 0)
            {
                // Pulling the stick down (negative Y) zooms out by |y|*0.1 per call while the
                // fraction is below stageHeight/12; e.g. stageHeight 6 stops adding at 0.5.
                if (cameraDistancePer < stageHeight / 12f) { cameraDistancePer += -padCtrl.stickR.Y * 0.1f; }
            }
            else if (padCtrl.stickR.Y > 0)
            {
                if (cameraDistancePer > 0) { cameraDistancePer -= padCtrl.stickR.Y * 0.1f; }
            }
            // Cap at 1, so distance is at most twice the default.
            if (cameraDistancePer > 1) { cameraDistancePer = 1; }
            cameraDistance = defaultCameraDistance * (1 + cameraDistancePer);
            
            cameraTargetPosition = camTarPos;
            // Yaw only, no pitch; the lift 10/distance makes a nearer camera sit higher, e.g.
            // distance 6 gives 1.67 and 12 gives 0.83.
            cameraPosition = cameraTargetPosition - Vector3.Transform(cameraReference, Matrix.CreateRotationY(cameraRotation.Y) * cameraDistance) + new Vector3(0, 10 / (cameraDistance), 0);
            view = Matrix.CreateLookAt(cameraPosition, cameraTargetPosition, Vector3.Up);
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), (float)port.Width / (float)port.Height, 0.1f, 1000.0f);
        }

        /// <summary>
        /// Same as the stageHeight overload, but the zoom limit is cameraHeight/12 and the eye is
        /// lifted by a fixed cameraHeight.
        /// </summary>
        public void Update(PadCtrl padCtrl, float cameraHeight, Vector3 camTarPos)
        {
            //カメラ自動回転処理
            cameraRotation.Y += autoCameraRotation;

            if (padCtrl.stickR.X > 0.8f) { cameraRotation.Y += (-0.8f + padCtrl.stickR.X) / 10; }
            if (padCtrl.stickR.X < -0.8f) { cameraRotation.Y -= (-0.8f - padCtrl.stickR.X) / 10; }
            if (padCtrl.stickR.Y < 0)
            {
                // The parameter hides the field of the same name, so the stored cameraHeight read
                // by UpdateCandidate is not changed here.
                if (cameraDistancePer < (1 * cameraHeight) / 12) { cameraDistancePer += -padCtrl.stickR.Y * 0.1f; }
            }
            else if (padCtrl.stickR.Y > 0)
            {
                if (cameraDistancePer > 0) { cameraDistancePer -= padCtrl.stickR.Y * 0.1f; }
            }
            if (cameraDistancePer > 1) { cameraDistancePer = 1; }
            cameraDistance = defaultCameraDistance * (1 + cameraDistancePer);

            cameraTargetPosition = camTarPos;
            cameraPosition = cameraTargetPosition - Vector3.Transform(cameraReference, Matrix.CreateRotationY(cameraRotation.Y) * cameraDistance) + new Vector3(0, cameraHeight, 0);
            view = Matrix.CreateLookAt(cameraPosition, cameraTargetPosition, Vector3.Up);
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, (float)port.Width / (float)port.Height, 0.1f, 1000.0f);
        }

        //アクションゲーム的なカメラ処理
        public void Update(PadCtrl padCtrl, Vector3 camTarPos)
        {
            //カメラ自動回転処理
            cameraRotation.Y += autoCameraRotation;

            if (padCtrl.stickR.X > 0.8f){cameraRotation.Y += (-0.8f + padCtrl.stickR.X) / 10;}
            if (padCtrl.stickR.X < -0.8f){cameraRotation.Y -= (-0.8f - padCtrl.stickR.X) / 10;}
            if (padCtrl.stickR.Y > 0.5f) { if (cameraRotation.X < MathHelper.ToRadians(60)){cameraRotation.X += (-0.5f + padCtrl.stickR.Y) / 10;}}
            else if (padCtrl.stickR.Y < -0.5f) { if (cameraRotation.X > 0){cameraRotation.X -= (-0.5f - padCtrl.stickR.Y) / 10;}}

            // Distance is fixed at the default, ignoring the zoom fraction.
            cameraDistance = defaultCameraDistance;
            cameraTargetPosition = camTarPos;
            // Pitch is negated and the offset is added rather than subtracted; a positive pitch
            // still raises the eye, but at zero rotation the eye sits on the +Z side of the target
            // instead of the -Z side used by the other modes.
            Vector3 ball = Vector3.Transform(cameraReference, Matrix.CreateRotationX(-cameraRotation.X) * Matrix.CreateRotationY(cameraRotation.Y) * cameraDistance);
            cameraPosition = cameraTargetPosition + ball;
            view = Matrix.CreateLookAt(cameraPosition, cameraTargetPosition, Vector3.Up);
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, (float)port.Width / (float)port.Height, 0.1f, 1000.0f);
        }

        //カメラ処理　TinyStickのようなもの
        public void Update(Vector3 camTarPos)
        {
            //カメラ自動回転処理
            cameraRotation.Y += autoCameraRotation;
            
            // No stick input here; the zoom fraction left by earlier stick modes is reused.
            if(cameraDistancePer > 1){cameraDistancePer = 1;}
            cameraDistance = defaultCameraDistance * (1 + cameraDistancePer);
            cameraTargetPosition = camTarPos;
            cameraPosition = cameraTargetPosition - Vector3.Transform(cameraReference, Matrix.CreateRotationY(cameraRotation.Y)*cameraDistance) + new Vector3(0, 10 / (cameraDistance), 0);
            view = Matrix.CreateLookAt(cameraPosition, cameraTargetPosition, Vector3.Up);
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, (float)port.Width / (float)port.Height, 0.1f, 1000.0f);
        }

        public void UpdateStaticCamera(PadCtrl padCtrl, Vector3 camTarPos)
        {
            if (padCtrl.stickR.X > 0.8f) { cameraRotation.Y += (-0.8f + padCtrl.stickR.X) / 10; }
            if (padCtrl.stickR.X < -0.8f) { cameraRotation.Y -= (-0.8f - padCtrl.stickR.X) / 10; }
            // Vertical stick is inverted relative to the other modes: pushing up lowers the pitch.
            if (padCtrl.stickR.Y > 0.8f) { cameraRotation.X -= (-0.8f + padCtrl.stickR.Y) / 10; }
            else if (padCtrl.stickR.Y < -0.8f) { cameraRotation.X += (-0.8f - padCtrl.stickR.Y) / 10; }

            // The reset runs before the clamp and the eye placement, so the frame it is pressed
            // already shows the zeroed view.
            if (padCtrl.clickRTS)
            {
                cameraRotation = Vector3.Zero;
            }

            // Pitch is held to ±1 radian (about 57°), allowing views from below the target.
            if (cameraRotation.X > 1f){cameraRotation.X = 1f;}else if (cameraRotation.X < -1f){cameraRotation.X = -1f;}
            cameraTargetPosition = camTarPos;
            // Uses the distance left by whichever mode ran before, with no height lift.
            cameraPosition = cameraTargetPosition - Vector3.Transform(cameraReference, Matrix.CreateRotationX(cameraRotation.X) * Matrix.CreateRotationY(cameraRotation.Y) * cameraDistance);
            view = Matrix.CreateLookAt(cameraPosition, cameraTargetPosition, Vector3.Up);
            // Near plane 3 and far plane 100: geometry closer than 3 units or beyond 100 is
            // clipped in this mode only.
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, (float)port.Width / (float)port.Height, 3f, 100.0f);   
            
        }

        //カメラを初期状態の戻す
        public void ResetCameraPosition()
        {
            // Only the rotation is cleared; distance, zoom fraction and smoothed targets keep
            // their values.
            cameraRotation = Vector3.Zero;
        }
    }
}
