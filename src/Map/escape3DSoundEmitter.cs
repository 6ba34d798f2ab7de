/*
 * Holds a world position and a loop flag for one sound source; new instances start at the zero
 * vector and false.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace FenriTro.Map
{
    public class escape3DSoundEmitter
    {
        //fields.
        public Vector3 position;
        public bool loopSound;

        public escape3DSoundEmitter()
        {
        }

    }
}
