/*
 * Keeps a current and a desired camera position and target; the setters compute where the camera
 * should go, and Update eases the current values toward them on each call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FenriTro.Viewer
{
	/// <summary>
	/// Basic Camera class, handles camera transformations.
	/// </summary>
	public class basicCamera
	{
		public Vector3 desiredCameraPosition = new Vector3(0, 260, 160);
		public Vector3 desiredCameraTarget;

		public Vector3 currentCameraPosition;
		public Vector3 currentCameraTarget;

		public void setDesiredPosition(Vector3 cameraTarget)
		{
			desiredCameraTarget = cameraTarget;
			desiredCameraTarget.Y += 80;

			// The shifted angle reduces to target + 200 * (cos, sin) of the bearing from target to
			// camera, so the camera stays 200 units back on its present side, 170 above the given
			// target.
			float angle = getAngle(currentCameraPosition, desiredCameraTarget) - (float)Math.PI / 2;
			desiredCameraPosition = new Vector3(
				cameraTarget.X - (float)Math.Sin(angle) * 200,
				desiredCameraTarget.Y + 90,
				cameraTarget.Z - (float)(Math.Cos(angle) * -1) * 200);
			
		}

		public void reverseCamera180()
		{
			float angle = getAngle(currentCameraPosition, currentCameraTarget) + (float)Math.PI / 2;
			// The opposite placement around the current target, at a fixed height of 150.
			desiredCameraPosition = new Vector3(
				currentCameraTarget.X - (float)Math.Sin(angle) * 200,
				150,
				currentCameraTarget.Z - (float)(Math.Cos(angle) * -1) * 200);
		}

		public void Update(GameTime gameTime)
		{
            // Covers 5% of the remaining position gap and 10% of the target gap per call; after 14
            // calls about half the position gap remains (0.95^14 ≈ 0.49).
            currentCameraPosition = Vector3.Lerp(currentCameraPosition, desiredCameraPosition, .05f);
            currentCameraTarget = Vector3.Lerp(currentCameraTarget, desiredCameraTarget, 0.1f);
		}

		private float getAngle(Vector3 v1, Vector3 v2)
		{
			Vector3 dir = v1 - v2;

			if (dir.X == 0 && dir.Z == 0)
			{
				return 0;
			}

			return (float)Math.Atan2(dir.Z, dir.X);
		}
	}
}
