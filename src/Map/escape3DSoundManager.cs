/*
 * Holds an audio listener, a name-to-sound dictionary and the content paths of six sounds. The
 * empty constructor leaves the dictionary empty and soundEmitters null.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace FenriTro.Map
{
    public class escape3DSoundManager
    {
        //fields
        private List<escape3DSoundEmitter> soundEmitters;
        public Dictionary<string, SoundEffect> soundEffects = new Dictionary<string, SoundEffect>();
        public AudioListener Listener = new AudioListener();

        public escape3DSoundManager()
        {
        }


        /// <summary>
        /// These are content asset names relative to the content root, in the form that
        /// Content.Load takes.
        /// </summary>
        static string[] soundNames = {
                "Audio/Sounds/communications", 
                "Audio/Sounds/computer", 
                "Audio/Sounds/alarm",
                "Audio/Sounds/long_whoosh_01",
                "Audio/Sounds/photon1",
                "Audio/Sounds/photon2"
                 };

    }
}
