/*
 * Switches a laser mesh on and off on a timed cycle driven by the play time passed to Update, and
 * keeps the mesh and its world matrix for drawing.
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
    public class Laser
    {
        public ModelMesh myMesh;
        public Matrix world;

        public int startTime;
        public int onTime;
        public int offTime;

        public string name;

        public double lastActivation;

        public bool bLaserActive = false;
        public bool bDisabled = false;

        public Laser(ModelMesh myMesh, Matrix world)
        {
            this.myMesh = myMesh;
            this.world = world;

            // Keeps the mesh name from its sixth character on; a name shorter than five characters
            // makes Substring throw.
            name = myMesh.Name.Substring(5);
        }
        /// <summary>
        /// Before startTime, lastActivation follows playTime. After it, the laser is off for onTime
        /// plus offTime, then on for onTime and off for offTime in turn. With start 1000, on 500,
        /// off 300, it comes on near 1800, goes off after 2300 and comes on again after 2600.
        /// </summary>
        public void Update(double playTime)
        {
            if (playTime < startTime)
            {
                lastActivation = playTime;
            }
            else
            {
                if (playTime > lastActivation + onTime)
                {
                    bLaserActive = false;
                }
                if (playTime > lastActivation + onTime + offTime)
                {
                    bLaserActive = true;
                    lastActivation = playTime;
                }
            }
        }
        public void CheckForCollision()
        {

        }
    }
}
