// Stand-in for the Xbox LIVE Guide (XNA's Microsoft.Xna.Framework.GamerServices), which no package
// serves. It shows no UI. The title stays in trial (unpaid): only a test's own call may change that.
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static Guide()
        {
            IsTrialMode = true;
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        public static bool IsTrialMode { get; internal set; }

        /// <summary>
        /// Signs in one local profile on PlayerIndex.One when nobody is signed in. A local profile
        /// may not buy content.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (Gamer.SignedInGamers.Count == 0)
                SignedInGamer.SignIn(new SignedInGamer(PlayerIndex.One, false));
        }

        /// <summary>
        /// There is no marketplace here: it opens nothing and changes no licence.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }
}
