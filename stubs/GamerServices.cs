// Stand-in for Microsoft.Xna.Framework.GamerServices (XNA 3.1 Xbox sign-in and marketplace), which
// MonoGame does not have. Nobody is signed in and nothing can be bought: the game stays in trial
// mode, whatever SimulateTrialMode says; only a test's own call may set the paid state.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static bool isTrialMode = true;

        public static bool SimulateTrialMode { get; set; }

        /// <summary>
        /// Unpaid: true unless a test sets the paid state.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return isTrialMode; }
            internal set { isTrialMode = value; }
        }

        public static bool IsVisible { get; private set; }

        /// <summary>
        /// Sign-in prompt: there are no profiles here, so nobody signs in.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            SignInShown++;
        }

        /// <summary>
        /// How many times the sign-in prompt was asked for.
        /// </summary>
        public static int SignInShown { get; private set; }

        /// <summary>
        /// Marketplace: buys nothing.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public class SignedInGamer
    {
        public PlayerIndex PlayerIndex { get; private set; }
        public string Gamertag { get; private set; }
        public GamerPrivileges Privileges { get; private set; }
    }

    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        readonly List<SignedInGamer> gamers = new List<SignedInGamer>();

        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers.Find(g => g.PlayerIndex == index); }
        }

        public IEnumerator<SignedInGamer> GetEnumerator() { return gamers.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return gamers.GetEnumerator(); }
    }

    public static class Gamer
    {
        /// <summary>
        /// No profile is signed in.
        /// </summary>
        public static readonly SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }
}
