/*
 * Provides Update and Render methods that are both empty, so using this menu draws nothing and
 * changes nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FenriTro.Menu
{
    public class IntroMenu
    {
        /// <summary>
        /// updates the intro menu.
        /// </summary>
        public void Update()
        {
        }

        ///<summary>
        ///renders the intro menu
        ///</summary>
        public void Render()
        {
        }

    }
}
