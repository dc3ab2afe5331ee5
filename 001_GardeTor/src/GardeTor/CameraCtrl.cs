/*
 * Orbits a perspective camera around a target point using gamepad input. The constructor builds
 * the projection once from the back buffer's aspect ratio. Each Update call reads the right stick
 * and triggers from a PadCtrl and nudges yaw, pitch and distance. It then places the camera on a
 * sphere around the passed target and rebuilds the view matrix. Update reads stickR as it stands,
 * so any inversion or scaling from PadCtrl.Modify carries into the camera's speed.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace GardeTor.CameraCtrl
{
  public class SimpleCamera
  {
    GraphicsDevice graphics;
    public Matrix projection, view;
    public Vector3 cameraPosition = new Vector3(10.0f, 2.0f, 10.0f);
    public Vector3 cameraTargetPosition = new Vector3(3.0f, 0.0f, 3.0f);
    private Vector3 cameraReference = new Vector3(0f, 0f, 1f);
    public float cameraDistance = 6.0f;
    public float defaultCameraDistance = 6.0f;
    public float defaultCameraDistanceMin = 5.0f;
    public float defaultCameraDistanceMax = 100.0f;

    public Vector3 cameraRotation = new Vector3(0.0f,0.0f,0.0f);
    public float defaultCameraRotation = MathHelper.ToRadians(60.0f);
    public float nearPlaneDistance = 0.1f;
    public float farPlaneDistance = 1000.0f;
    public int degree = 45;
    /// <summary>
    /// camDis sets both the current and the reset distance. The initial view uses the field
    /// defaults, which the first Update call overwrites.
    /// </summary>
    public SimpleCamera(GraphicsDevice g,float camDis)
    {
      graphics = g;
      defaultCameraDistance = camDis;
      cameraDistance = camDis;
      view = Matrix.CreateLookAt(cameraPosition, cameraTargetPosition, Vector3.Up);
      projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(degree), (float)graphics.PresentationParameters.BackBufferWidth / (float)graphics.PresentationParameters.BackBufferHeight, nearPlaneDistance, farPlaneDistance);
      
    }
    public void Update(PadCtrl padCtrl, Vector3 camTarPos)
    {
      // Only the tilt beyond 0.8 turns the camera, scaled by a tenth: a full tilt of 1.0 changes
      // yaw by 0.02 radians per call, in either direction.
      if (padCtrl.stickR.X > 0.8f)
      {
        cameraRotation.Y += (-0.8f + padCtrl.stickR.X) / 10.0f;
      }
      if (padCtrl.stickR.X < -0.8f)
      {
        cameraRotation.Y -= (-0.8f - padCtrl.stickR.X) / 10.0f;
      }
      if (padCtrl.stickR.Y > 0.5f)
      {
        // The 60 degree cap and the zero floor are checked before each step, so pitch can pass
        // either bound by up to one step (0.05 radians at full tilt).
        if (cameraRotation.X < MathHelper.ToRadians(60.0f))
        {
          cameraRotation.X += (-0.5f + padCtrl.stickR.Y) / 10.0f;
        }
      }
      else if (padCtrl.stickR.Y < -0.5f)
      {
        if (cameraRotation.X > 0.0f)
        {
          cameraRotation.X -= (-0.5f - padCtrl.stickR.Y) / 10.0f;
        }
      }
      if (padCtrl.triggerR > 0.5f)
      {
        // Distance moves by the pull beyond 0.5, so up to 0.5 per call. The right trigger wins
        // when both are pulled, and the bound check comes before the step.
        if (defaultCameraDistanceMax > cameraDistance)
        {
            cameraDistance += (padCtrl.triggerR - 0.5f);
        }
      }
      else if (padCtrl.triggerL > 0.5f)
      {
        if (defaultCameraDistanceMin < cameraDistance)
        {
          cameraDistance -= (padCtrl.triggerL - 0.5f);
        }
      }

      cameraTargetPosition = camTarPos;
      // The +Z reference is pitched by -X, yawed by Y and scaled by distance. At zero angles the
      // camera sits distance units along +Z from the target, and positive pitch lifts it above.
      Vector3 cameraLength = Vector3.Transform(
            cameraReference,
            Matrix.CreateRotationX(-cameraRotation.X) * 
            Matrix.CreateRotationY(cameraRotation.Y) * 
            cameraDistance);
            cameraPosition = cameraTargetPosition + cameraLength;

            view = Matrix.CreateLookAt(cameraPosition, cameraTargetPosition, Vector3.Up);
    }
  }
}
