/*
 * Declares a class with no fields and a constructor that does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;


namespace FenriTro.userInterface
{
    public class escapeControler
    {
        public escapeControler()
        {
        }
    }
}
