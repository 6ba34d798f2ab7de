/*
 * Holds the text of one menu entry and the screen position where MainMenu draws it.
 */
using Microsoft.Xna.Framework;

namespace FenriTro.Menu
{
    /// <summary>
    /// A MenuButton just contains a display string and a screen position for said diplay string.
    /// </summary>
    public class MenuButton
    {

        public string displayText;
        /// <summary>
        /// This is the top-left corner passed to DrawString. MainMenu also offsets the selection
        /// indicator from it.
        /// </summary>
        public Vector2 position;

        /// <summary>
        ///  MenuButton constructor.
        /// </summary>
        ///  <param name="displayText">the text on the MenuButton</param>
        /// <param name="position">where the menu button is on the menu screen.</param>
        public MenuButton(string displayText, Vector2 position)
        {
            this.displayText = displayText;
            this.position = position;
        } 
    }
}
