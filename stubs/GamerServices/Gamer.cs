// Stand-in for Xbox LIVE gamer services (XNA's Microsoft.Xna.Framework.GamerServices), which no
// package serves: the signed-in gamers that the game reads. Guide.ShowSignIn signs them in.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        /// <summary>
        /// The constructor does nothing here, while XNA's component starts gamer services.
        /// </summary>
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }

    public abstract class Gamer
    {
        internal static readonly List<SignedInGamer> signedInGamers = new List<SignedInGamer>();

        public static ReadOnlyCollection<SignedInGamer> SignedInGamers
        {
            get { return signedInGamers.AsReadOnly(); }
        }
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        internal SignedInGamer(PlayerIndex playerIndex, bool allowPurchaseContent)
        {
            PlayerIndex = playerIndex;
            Privileges = new GamerPrivileges(allowPurchaseContent);
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public GamerPrivileges Privileges { get; private set; }

        internal static void SignIn(SignedInGamer gamer)
        {
            signedInGamers.Add(gamer);
            // The event is raised with empty args, unlike XNA, whose SignedInEventArgs carry the
            // gamer who signed in.
            if (SignedIn != null)
                SignedIn(null, new SignedInEventArgs());
        }
    }

    public class GamerPrivileges
    {
        internal GamerPrivileges(bool allowPurchaseContent)
        {
            AllowPurchaseContent = allowPurchaseContent;
        }

        public bool AllowPurchaseContent { get; private set; }
    }

    public class SignedInEventArgs : EventArgs
    {
    }

    public class SignedOutEventArgs : EventArgs
    {
    }
}
