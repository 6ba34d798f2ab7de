/*
 * Ties a world position to a script, so that calling Activate sets that script's bScriptActive
 * flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using FenriTro.Script;

namespace FenriTro.Map
{
    public class escapeEngineEventTrigger
    {
        public Vector3 Position;
        public EscapeEngineScript refMyScript;

        public escapeEngineEventTrigger(EscapeEngine escapeEngine, Vector3 Position, EscapeEngineScript myScript)
        {
            this.Position = Position;
            refMyScript = myScript;
        }

        /// <summary>
        /// Triggers built with the same script share one flag, and calling Activate again leaves it
        /// true.
        /// </summary>
        public void Activate()
        {
            refMyScript.bScriptActive = true;
        }
    }
}
