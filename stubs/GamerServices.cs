// Stand-in for the console's gamer services (Microsoft.Xna.Framework.GamerServices): sign-in, the
// Guide and the marketplace are services that can't be had here. Each pad has a signed-in local
// profile, the Guide writes what it would show to the terminal, and the game stays a trial.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    public enum GamerPresenceMode
    {
        None
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    /// <summary>
    /// An operation that is already over, or that a worker thread finishes.
    /// </summary>
    internal class StubAsyncResult : IAsyncResult
    {
        ManualResetEvent done = new ManualResetEvent(false);
        public object result;
        public object AsyncState { get; set; }
        public WaitHandle AsyncWaitHandle { get { return done; } }
        public bool CompletedSynchronously { get; set; }
        public bool IsCompleted { get { return done.WaitOne(0); } }

        public StubAsyncResult(object state)
        {
            AsyncState = state;
        }

        public void complete(object _result, AsyncCallback callback)
        {
            result = _result;
            done.Set();
            if (callback != null)
                callback(this);
        }

        public static object end(IAsyncResult asyncResult)
        {
            StubAsyncResult stub = (StubAsyncResult)asyncResult;
            stub.done.WaitOne();
            if (stub.result is Exception)
                throw (Exception)stub.result;
            return stub.result;
        }
    }

    public static class Guide
    {
        static bool paid = false;

        /// <summary>
        /// The marketplace can't be reached, so the game is never bought: only a test's own call
        /// to setPaidForTest changes the answer.
        /// </summary>
        public static bool IsTrialMode { get { return !paid; } }
        /// <summary>
        /// Always false in this stub. In XNA it is true while the Guide is on screen.
        /// </summary>
        public static bool IsVisible { get { return false; } }

        internal static void setPaidForTest(bool _paid)
        {
            paid = _paid;
        }

        static void show(string text)
        {
            Console.WriteLine("[Guide] " + text);
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            show(icon + ": " + title + ": " + text + " [" + string.Join(" | ", buttons) + "]");
            StubAsyncResult result = new StubAsyncResult(state);
            result.CompletedSynchronously = true;
            // Finishes at once with focusButton as the chosen button. In XNA the result is the
            // button the player picks, after the box is closed.
            result.complete((int?)focusButton, callback);
            return result;
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            show("sign in (" + paneCount + " pane(s), online only: " + onlineOnly + ")");
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            show("marketplace for " + player + ": nothing can be bought here");
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            show("message from " + player + ": " + text);
        }

        public static void ShowGameInvite(PlayerIndex player, IEnumerable<Gamer> recipients)
        {
            show("game invite from " + player);
        }

        /// <summary>
        /// The on-screen keyboard: the title is shown on the terminal and the line typed there is
        /// the result.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            show(title + ": " + description);
            StubAsyncResult result = new StubAsyncResult(state);
            new Thread(() => result.complete(Console.In.ReadLine(), callback)) { IsBackground = true }.Start();
            return result;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)StubAsyncResult.end(result);
        }
    }

    public class Gamer
    {
        static SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }
        public string Gamertag { get; set; }
    }

    public class FriendGamer : Gamer
    {
    }

    public class FriendCollection : ReadOnlyCollection<FriendGamer>
    {
        public FriendCollection()
            : base(new List<FriendGamer>())
        {
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return true; } }
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    /// <summary>
    /// A local profile, signed in on its own pad.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; private set; }
        /// <summary>
        /// Fixed values in this stub. In XNA they depend on the profile's Live sign-in and guest
        /// status.
        /// </summary>
        public bool IsSignedInToLive { get { return true; } }
        public bool IsGuest { get { return false; } }
        public GamerPrivileges Privileges { get; private set; }
        public GamerPresence Presence { get; private set; }

        public SignedInGamer(PlayerIndex index)
        {
            PlayerIndex = index;
            Gamertag = "PLAYER " + ((int)index + 1);
            Privileges = new GamerPrivileges();
            Presence = new GamerPresence();
        }

        public FriendCollection GetFriends()
        {
            // Always empty in this stub. In XNA it holds the profile's friends.
            return new FriendCollection();
        }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        public SignedInGamerCollection()
            : base(new List<SignedInGamer>())
        {
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                Items.Add(new SignedInGamer(i));
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get { return this[(int)index]; }
        }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }

        public InviteAcceptedEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }
    }
}
