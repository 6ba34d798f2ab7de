/*
 * Stand-in for the BloomPostprocess sample (a post-process renderer no registry serves): it keeps
 * the game's calls working and passes every frame through unchanged, with no bloom.
 */
using Microsoft.Xna.Framework;

namespace BloomPostprocess
{
    public class BloomSettings
    {
        public string Name;

        public BloomSettings(string name)
        {
            Name = name;
        }

        public static BloomSettings[] PresetSettings =
        {
            new BloomSettings("Default")
        };
    }

    public class BloomComponent
    {
        public BloomSettings Settings = BloomSettings.PresetSettings[0];

        public BloomComponent(Game game)
        {
        }

        public void LoadContent()
        {
        }

        public void BeginDraw()
        {
        }

        public void Draw(GameTime gameTime)
        {
        }
    }
}
