/*
 * Tracks how far a two-piece door is open as a fraction between 0 and 1. OpenDoor and CloseDoor
 * only set the target and a flag. The large vertical subclass moves the current fraction toward
 * that target in UpdateDoor, which has to be called with the elapsed milliseconds for the door to
 * move. That subclass can also play a whoosh sound on demand.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FenriTro.Map
{
    public class escapeEngineTwoPieceDoor
    {
        public Vector3 top_OpenPosition;
        public Vector3 top_ClosedPosition;
        public Vector3 top_CurrentPosition;

        public Vector3 bottom_OpenPosition;
        public Vector3 bottom_ClosedPositon;
        public Vector3 bottom_CurrentPosition;

        public float percentageOpenCurrent;
        public float percentageOpenDesired;

        /// <summary>
        /// At .001 per millisecond, a full move from closed to open takes 1000 ms.
        /// </summary>
        public float moveSpeed = .001f; // this is based on the gameTime.ElapsedGameTime

        public bool bDoorOpen;

        public void OpenDoor()
        {
            percentageOpenDesired = 1.0f;
            bDoorOpen = true;
        }

        public void CloseDoor()
        {
            percentageOpenDesired = 0.0f;
            bDoorOpen = false;
        }

    }

    public class escapeEngineLargeTwoPieceVerticleDoor : escapeEngineTwoPieceDoor
    {
        public Matrix worldMatrix;
        public string name;

        SoundEffect doorOpening;

        EscapeEngine escapeEngine;

        public escapeEngineLargeTwoPieceVerticleDoor(EscapeEngine escapeEngine, Matrix world, string name)
        {
            this.escapeEngine = escapeEngine;
            this.name = name;
            worldMatrix = world;
            
            doorOpening = escapeEngine.Content.Load<SoundEffect>("Audio/Sounds/long_whoosh_01");

        }

        public void Play_DoorOpeningSound()
        {
            doorOpening.Play();
        }

        /// <summary>
        /// Only an exact target of 1 or 0 moves the door. At 16 ms a frame the step is 0.016, so a
        /// full swing takes about 63 frames, and the clamps cut off the last step's overshoot.
        /// </summary>
        public void UpdateDoor(double elapsedGameTimeInMilliseconds)
        {
            if (percentageOpenDesired == 1.0f)
            {
                percentageOpenCurrent += (moveSpeed * (float)elapsedGameTimeInMilliseconds);
            }
            else if (percentageOpenDesired == 0.0f)
            {
                percentageOpenCurrent -= (moveSpeed * (float)elapsedGameTimeInMilliseconds);
            }
            if (percentageOpenCurrent < 0f)
            {
                percentageOpenCurrent = 0f;
            }
            if (percentageOpenCurrent > 1.0f)
            {
                percentageOpenCurrent = 1.0f;
            }
        }
    }
}
