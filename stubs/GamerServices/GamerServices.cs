/*
 * Stand-in for Microsoft.Xna.Framework.GamerServices, the console's marketplace (a billing
 * service) that MonoGame does not have. The game is never bought here: IsTrialMode always answers
 * true (unpaid), no Guide is ever shown, and ShowMarketplace sells nothing.
 */
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsTrialMode
        {
            get { return true; }
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("The marketplace is not available here; nothing was sold to " + player + ".");
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
