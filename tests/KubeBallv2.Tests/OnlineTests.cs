/*
 * Drives the game through its online menus while a second NetworkSession, held by the fixture and
 * signed in as player two, plays the other side. Each test builds a GameDriver and uses choose to
 * walk PLAY and ONLINE to a network type and session entry. Then either the game hosts and the
 * peer finds or joins it, or the peer creates a session for the game to find or be invited into.
 * until pumps the peer's session on every game frame, and the game's match state and session are
 * read through GameDriver.field. Dispose tears down both sessions after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using KubeBallv2.Specials;
using Xunit;

namespace KubeBallv2.Tests
{
    /// <summary>
    /// The game plays online against a peer session that the test holds, as the other copy of
    /// the game would, over this machine.
    /// </summary>
    public class OnlineTests : IDisposable
    {
        /// <summary>
        /// Assigned in each test's using statement, so it is already disposed by the time Dispose
        /// reads it.
        /// </summary>
        GameDriver driver;
        /// <summary>
        /// The other side of the match, set by each test as a joined, created or invited session.
        /// </summary>
        NetworkSession peer;
        /// <summary>
        /// Reused for every packet the peer sends.
        /// </summary>
        PacketWriter writer = new PacketWriter();
        PacketReader reader = new PacketReader();

        public OnlineTests()
        {
            // Set in the constructor, which xUnit runs before each test body, so every GameDriver
            // created there sees the variable.
            Environment.SetEnvironmentVariable("KUBEBALL_NET_PORT", "31391");
        }

        public void Dispose()
        {
            // The peer goes first, then whatever session the game's online match still holds; that
            // second step is skipped when the match has no session left, as after leaving to the
            // main menu.
            if (peer != null)
                peer.Dispose();
            if (driver.game.onlineMatch != null && session() != null)
                session().Dispose();
        }

        bool pauseOpen()
        {
            // Follows onlineMode, then its pauseManager field, then isActive.
            return (bool)GameDriver.field(driver.game.onlineMatch.onlineMode, "pauseManager", "isActive");
        }

        string onlineState()
        {
            return GameDriver.field(driver.game.onlineMatch, "state").ToString();
        }

        NetworkSession session()
        {
            return (NetworkSession)GameDriver.field(driver.game.onlineMatch, "networkSession");
        }

        /// <summary>
        /// Runs the game's frames with the peer's session pumped beside it.
        /// </summary>
        void until(Func<bool> condition, double seconds = 20)
        {
            // XNA sessions only move packets and gamer changes during Update, so the peer's Update
            // runs before each check; without it the peer would never see joins or data.
            driver.until(() => { peer.Update(); return condition(); }, seconds);
        }

        /// <summary>
        /// PLAY, ONLINE, the network type, then the session entry.
        /// </summary>
        void choose(int netType, int entry)
        {
            // From the title menu, A on PLAY, two downs to ONLINE and A land on sysOrPlayer. In
            // these tests (0, 0) finds an Xbox Live match, (1, 1) hosts a system link one and (0,
            // 2) hosts a private match.
            driver.toTitleMenu();
            driver.press(Buttons.A);
            driver.press(Buttons.DPadDown);
            driver.press(Buttons.DPadDown);
            driver.press(Buttons.A);
            Assert.Equal(MainMenu.State.sysOrPlayer, driver.game.mainMenu.state);
            for (int i = 0; i < netType; i++)
                driver.press(Buttons.DPadDown);
            driver.press(Buttons.A);
            // The trial test relies on this assert throwing, since a trial build stays on
            // sysOrPlayer.
            Assert.Equal(MainMenu.State.online, driver.game.mainMenu.state);
            for (int i = 0; i < entry; i++)
                driver.press(Buttons.DPadDown);
            driver.press(Buttons.A);
        }

        /// <summary>
        /// Both press A in the lobby; a host peer starts the game as the game's host would.
        /// </summary>
        void bothReady()
        {
            // The peer's gamer is readied directly; the game's gamer is readied by pressing A in
            // the lobby.
            peer.LocalGamers[0].IsReady = true;
            driver.press(Buttons.A);
            // When the game joined rather than hosted, the peer is the host, so it waits until
            // every gamer is ready and starts the game itself.
            if (!OnlineMatch.isHost)
            {
                until(() => peer.IsEveryoneReady);
                peer.StartGame();
            }
            // Both the game's own state and its session's state must reach play.
            until(() => onlineState() == "inGame" && session().SessionState == NetworkSessionState.Playing);
        }

        [Fact]
        public void theGameHostsASystemLinkMatchThatTheClientsStickPlays()
        {
            // The ball speed of a new run, which online play takes as it is.
            Ball.gameEasyMode = false;
            Ball.gameNormalMode = true;
            Ball.gameHardMode = false;
            // paid: true lets the online menu open; the trial test shows an unpaid driver refused.
            using (driver = new GameDriver(paid: true))
            {
                // Network type 1 and entry 1 make the game host a system link session.
                choose(1, 1);
                driver.until(() => driver.on(GameStateManager.GameState.online) && onlineState() == "inLobby");
                // Searches as player two and joins the first session found; the gamertag asserts
                // below confirm it is the game's.
                AvailableNetworkSessionCollection found = NetworkSession.EndFind(NetworkSession.BeginFind(NetworkSessionType.SystemLink,
                    new[] { Gamer.SignedInGamers[PlayerIndex.Two] }, new NetworkSessionProperties(), null, null));
                peer = NetworkSession.Join(found[0]);
                bool started = false, ended = false;
                peer.GameStarted += (sender, args) => started = true;
                peer.GameEnded += (sender, args) => ended = true;
                until(() => session().AllGamers.Count == 2);
                // The host's gamer is listed first, then the joined peer's.
                Assert.Equal("PLAYER 1", session().AllGamers[0].Gamertag);
                Assert.Equal("PLAYER 2", session().AllGamers[1].Gamertag);

                bothReady();
                until(() => started);
                // The normal-mode flags set above are left unchanged by starting online play.
                Assert.Equal(new[] { false, true, false }, new[] { Ball.gameEasyMode, Ball.gameNormalMode, Ball.gameHardMode });
                Match match = driver.game.onlineMatch.onlineMode.match;
                // Baseline for the right paddle, which the peer's stick moves.
                float paddleY = match.paddle[1].position.Y;
                NetworkGamer sender;
                List<float> ballX = new List<float>();
                until(() =>
                {
                    // Each frame the peer sends a stick pointing up, (0, 1), then false; from each
                    // packet the game sends, the X of its first Vector2 is kept in ballX.
                    writer.Write(new Vector2(0, 1));
                    writer.Write(false);
                    peer.LocalGamers[0].SendData(writer, SendDataOptions.None);
                    while (peer.LocalGamers[0].IsDataAvailable)
                    {
                        peer.LocalGamers[0].ReceiveData(reader, out sender);
                        ballX.Add(reader.ReadVector2().X);
                    }
                    // Ends once more than ten distinct X values arrive, so the ball is moving, and
                    // the right paddle has risen more than 50 units; up lowers Y, so a paddle
                    // starting at 360 must pass below 310.
                    return ballX.Distinct().Count() > 10 && match.paddle[1].position.Y < paddleY - 50;
                });

                Assert.All(ballX, x => Assert.InRange(x, 0, 1280));
                // Past the left edge, which ends the game; the peer then gets GameEnded, and the
                // game returns to its lobby with nobody ready.
                match.ball[0].position = new Vector2(-400, 360);
                until(() => ended && onlineState() == "inLobby");
                Assert.False(session().IsEveryoneReady);

                // The peer leaving makes the game drop back to the main menu.
                peer.Dispose();
                driver.until(() => driver.on(GameStateManager.GameState.mainMenu));
            }
        }

        [Fact]
        public void theGameJoinsAnXboxLiveMatchAndFollowsTheHost()
        {
            using (driver = new GameDriver(paid: true))
            {
                // The peer hosts a two-gamer Xbox Live session with no private slots, for the game
                // to find.
                peer = NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.PlayerMatch,
                    new[] { Gamer.SignedInGamers[PlayerIndex.Two] }, 2, 0, new NetworkSessionProperties(), null, null));
                choose(0, 0);
                until(() => onlineState() == "inLobby" && peer.RemoteGamers.Count == 1);
                Assert.True(OnlineMatch.isHost == false);
                bothReady();
                Match match = driver.game.onlineMatch.onlineMode.match;

                // A spawn and another message in one packet: the kinetic ball's direction, then
                // the host's left paddle freezing the right one in ice.
                writer.Write(new Vector2(300, 200));
                writer.Write(new Vector2(1, 0));
                writer.Write(500f);
                writer.Write(300f);
                writer.Write(400f);
                // Each message's type byte follows its payload; here the last float of the spawn
                // payload, 400, becomes the right paddle's Y, as asserted below.
                writer.Write((byte)OnlineMatch.MessageType.kineticBallSpawned);
                writer.Write(new Vector2(-1, 0));
                writer.Write((byte)OnlineMatch.MessageType.iceActivatedByLeft);
                // Both messages go in one packet, so the game must read past the first to reach
                // the second.
                peer.LocalGamers[0].SendData(writer, SendDataOptions.InOrder);
                // Ice becoming alive shows the second message was read.
                until(() => match.iceSpecial.state == IceSpecial.State.alive);
                Assert.Equal(400f, match.paddle[1].position.Y);
                Assert.Equal(GameStateManager.GameState.online, GameStateManager.state);

                // Start opens the pause menu and Start closes it.
                driver.press(Buttons.Start);
                Assert.True(pauseOpen());
                driver.press(Buttons.Start);
                Assert.False(pauseOpen());

                // Pad 0's stick is pushed fully up.
                driver.stick(0, 0, 1);
                NetworkGamer sender;
                Vector2 stick = Vector2.Zero;
                until(() =>
                {
                    // Drains every packet that arrived this frame and keeps the last stick read,
                    // so an older packet sent before the push cannot end the wait.
                    while (peer.LocalGamers[0].IsDataAvailable)
                    {
                        peer.LocalGamers[0].ReceiveData(reader, out sender);
                        stick = reader.ReadVector2();
                    }
                    return stick.Y > 0.5f;
                });
                // Released so the stick isn't left held for the rest of the test.
                driver.stick(0, 0, 0);

                peer.Dispose();
                driver.until(() => driver.on(GameStateManager.GameState.mainMenu));
            }
        }

        [Fact]
        public void theTrialRefusesOnlineAndAnAcceptedInviteJoinsFromTheMenu()
        {
            // With no paid flag, the driver starts as a trial.
            using (driver = new GameDriver())
            {
                StringWriter guide = new StringWriter();
                TextWriter console = Console.Out;
                // The guide's message goes to the console, so it is captured here to check its
                // text.
                Console.SetOut(guide);
                try
                {
                    // Throws at choose's online assert because the trial never leaves sysOrPlayer;
                    // the exception is swallowed, and the state is checked below.
                    choose(0, 0);
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Restored in finally so output goes back to the console even when choose
                    // throws.
                    Console.SetOut(console);
                }
                Assert.Equal(MainMenu.State.sysOrPlayer, driver.game.mainMenu.state);
                Assert.Contains("Trial Mode", guide.ToString());

                // Paid from here on, so the invite can join.
                Guide.setPaidForTest(true);
                // One private slot this time, the kind an invited gamer fills.
                peer = NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.PlayerMatch,
                    new[] { Gamer.SignedInGamers[PlayerIndex.Two] }, 2, 1, new NetworkSessionProperties(), null, null));
                // Accepting as player one takes the game from the main menu straight into the
                // peer's lobby.
                NetworkSession.raiseInviteAcceptedForTest(new InviteAcceptedEventArgs(Gamer.SignedInGamers[PlayerIndex.One]));
                until(() => driver.on(GameStateManager.GameState.online) && onlineState() == "inLobby" && peer.RemoteGamers.Count == 1);

                // Only player one's pad may take an invite; another's leaves the match as it is.
                OnlineMatch joined = driver.game.onlineMatch;
                NetworkSession.raiseInviteAcceptedForTest(new InviteAcceptedEventArgs(Gamer.SignedInGamers[PlayerIndex.Two]));
                Assert.Same(joined, driver.game.onlineMatch);
                Assert.Equal("inLobby", onlineState());
                peer.Dispose();
            }
        }

        [Fact]
        public void bWhileSearchingJoinsNoSessionWhenTheSearchEndsLater()
        {
            using (driver = new GameDriver(paid: true))
            {
                peer = NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.PlayerMatch,
                    new[] { Gamer.SignedInGamers[PlayerIndex.Two] }, 2, 0, new NetworkSessionProperties(), null, null));
                choose(0, 0);
                driver.until(() => driver.on(GameStateManager.GameState.online));
                // The search is still running when B is pressed.
                Assert.Equal("lookingForMatch", onlineState());
                driver.press(Buttons.B);
                driver.until(() => driver.on(GameStateManager.GameState.mainMenu));
                // Gives the abandoned search four seconds to finish; a join made by it would show
                // up on the peer's next Update.
                System.Threading.Thread.Sleep(4000);
                peer.Update();
                Assert.Empty(peer.RemoteGamers);
                // The game holds no session either.
                Assert.Null(session());
            }
        }

        [Fact]
        public void aPrivateMatchIsOnlyJoinedByInviteAndBLeavesIt()
        {
            using (driver = new GameDriver(paid: true))
            {
                // Entry 2 hosts a private match.
                choose(0, 2);
                driver.until(() => driver.on(GameStateManager.GameState.online) && onlineState() == "inLobby");
                SignedInGamer[] playerTwo = { Gamer.SignedInGamers[PlayerIndex.Two] };
                // A search as player two finds nothing, since a private match is not listed.
                Assert.Empty(NetworkSession.EndFind(NetworkSession.BeginFind(NetworkSessionType.PlayerMatch,
                    playerTwo, new NetworkSessionProperties(), null, null)));
                StringWriter guide = new StringWriter();
                TextWriter console = Console.Out;
                Console.SetOut(guide);
                // X sends the invite, and the guide reports it on the console.
                driver.press(Buttons.X);
                Console.SetOut(console);
                Assert.Contains("game invite", guide.ToString());

                // Player two joins through the invite just sent.
                peer = NetworkSession.JoinInvited(playerTwo);
                bool ended = false;
                peer.SessionEnded += (sender, args) => ended = true;
                until(() => session().AllGamers.Count == 2);
                // B on the game's side ends the session, which the peer sees as SessionEnded.
                driver.press(Buttons.B);
                until(() => ended && driver.on(GameStateManager.GameState.mainMenu));
            }
        }
    }
}
