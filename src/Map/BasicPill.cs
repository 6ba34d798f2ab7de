/*
 * Holds a pill's world position and health, plus an active flag that starts true; the constructor
 * copies both arguments.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FenriTro.Map
{
    public class BasicPill
    {
        public Vector3 location;

        public int health;

        public bool active =  true;

        public BasicPill(Vector3 location, int health)
        {
            this.location = location;
            this.health = health;
            
        }
    }
}
