/*
 * Small working replacement for the ChaseCameraSample camera (sample code no registry serves). The
 * offsets are given in the chase frame whose Matrix.Forward is ChaseDirection: a negative Z offset
 * lies along ChaseDirection. Update eases the camera toward its desired place; Reset jumps there.
 */
using System;
using Microsoft.Xna.Framework;

namespace ChaseCameraSample
{
    public class ChaseCamera
    {
        public Vector3 ChasePosition;
        public Vector3 ChaseDirection = Vector3.Forward;
        public Vector3 Up = Vector3.Up;
        public Vector3 DesiredPositionOffset = new Vector3(0, 2, 2);
        public Vector3 LookAtOffset = new Vector3(0, 2.8f, 0);
        public Vector3 playerLookPosition;

        public float AspectRatio = 4.0f / 3.0f;
        public float FieldOfView = MathHelper.ToRadians(45.0f);
        public float NearPlaneDistance = 1.0f;
        public float FarPlaneDistance = 10000.0f;

        /// <summary>
        /// Fraction of the remaining distance that is left after one second of easing.
        /// </summary>
        public float Lag = 0.001f;

        public Vector3 Position;
        public Matrix View;
        public Matrix Projection;

        Vector3 DesiredPosition;
        Vector3 LookAt;

        void UpdateWorldPositions()
        {
            Matrix transform = Matrix.Identity;
            transform.Forward = ChaseDirection;
            transform.Up = Up;
            transform.Right = Vector3.Cross(ChaseDirection, Up);

            DesiredPosition = ChasePosition + Vector3.TransformNormal(DesiredPositionOffset, transform);
            LookAt = ChasePosition + Vector3.TransformNormal(LookAtOffset, transform);
        }

        public void UpdateViewFrustum()
        {
            View = Matrix.CreateLookAt(Position, LookAt, Up);
            Projection = Matrix.CreatePerspectiveFieldOfView(FieldOfView, AspectRatio, NearPlaneDistance, FarPlaneDistance);
        }

        public void Reset()
        {
            UpdateWorldPositions();
            Position = DesiredPosition;
            UpdateViewFrustum();
        }

        public void Update(GameTime gameTime)
        {
            UpdateWorldPositions();
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Position = Vector3.Lerp(DesiredPosition, Position, (float)Math.Pow(Lag, elapsed));
            UpdateViewFrustum();
        }
    }
}
