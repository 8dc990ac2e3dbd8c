/*
 * Runs a two-player networked match with the XNA Net API: the host creates a session, or the
 * client searches for and joins one, and both then wait in a lobby until play starts. A private
 * State value picks what update and draw do each frame, and the asynchronous create and find
 * callbacks, lobby input and session events move that state on. During play the host streams ball
 * and paddle state plus queued one-off event bytes, while the client sends stick input and replays
 * the host's events on its own copy of the match. destroySession is the common exit on failure,
 * cancel or disconnect, and the static fields (isHost, messages, lastBallPos, roundTripTime) are
 * shared with code outside this class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Storage;
using DreamLibrary2;
using System.Xml.Serialization;

namespace KubeBallv2
{
    /// <summary>
    /// Holds one online session from search or creation through lobby and play. Exactly one
    /// instance is driven by calling update and draw every frame; the asynchronous callbacks and
    /// session event handlers change its state between those calls.
    /// </summary>
    public class OnlineMatch
    {
        /// <summary>
        /// offlineLobby is the idle state that destroySession returns to; lookingForMatch and
        /// creatingMatch last until their async callback finishes; inLobby waits for both players
        /// to be ready; inGame runs the packet exchange.
        /// </summary>
        enum State
        {
            offlineLobby, lookingForMatch, creatingMatch, inLobby, inGame
        }

        /// <summary>
        /// Read by update and draw to pick the per-frame work, and compared by endCreateSession and
        /// endEnterSession so that a cancel, which calls destroySession and resets this to
        /// offlineLobby, stops a pending create or join from being used.
        /// </summary>
        State state;

        DreamLibrary2.Content content;

        /// <summary>
        /// Null until a create, join or invite succeeds, and null again after destroySession; every
        /// in-lobby and in-game path dereferences it, relying on the surrounding try blocks to
        /// catch a failure.
        /// </summary>
        NetworkSession networkSession;
        NetworkSessionType networkSessionType;
        AvailableNetworkSession availableNetworkSession;
        AvailableNetworkSessionCollection availableNetworkSessionCollection;
        PacketReader packetReader;
        PacketWriter packetWriter;

        NetworkSessionProperties networkProperties;

        /// <summary>
        /// Static so the static addNewMessage and addPowerballMessage can refuse to queue messages
        /// on the client; it also selects which packet reader and writer run each frame.
        /// </summary>
        public static bool isHost = false;

        bool isPrivate;

        public static bool acceptedInvite = false;

        public FakePowerBall fakePowerBall;

        public LookingForMatch lookingForMatch;
        public CreatingMatch creatingMatch;
        public InLobby inLobby;
        public OnlineMode onlineMode;

        /// <summary>
        /// Queue of event entries shared by both roles: on the host, match code appends a byte per
        /// event (plus a Vector2 after spawn bytes) until writeHostPacket sends and replaces the
        /// list; on the client, readHostPacket fills it from the packet and interpretMessages
        /// consumes and empties it.
        /// </summary>
        public static List<object> messages;
        private bool clientDrawBool = false;

        /// <summary>
        /// Updated only on the client, once per received host packet: previousLastBallPos takes the
        /// old lastBallPos and lastBallPos takes the corrected ball position, so the pair holds the
        /// last two synchronized positions. Both start null until packets arrive.
        /// </summary>
        public static Nullable<Vector2> lastBallPos;
        public static Nullable<Vector2> previousLastBallPos;

        /// <summary>
        /// Runs from networkSession_GameStarted, so each game starts with an empty message queue, a
        /// reset HostSender, and a fresh FakePowerBall and OnlineMode. The roundOver subscription
        /// is what lets the host end the game through onlineMode_roundOver.
        /// </summary>
        public void load()
        {
            messages = new List<object>();
            HostSender.set();
            fakePowerBall = new FakePowerBall();
            fakePowerBall.load(content);
            onlineMode = new OnlineMode();
            onlineMode.load(content);
            onlineMode.roundOver += new EventHandler(onlineMode_roundOver);
        }

        public void unload()
        {
            fakePowerBall.unload();
        }

        /// <summary>
        /// Returns a one-element list holding the signed-in gamer whose PlayerIndex matches the
        /// first controller, or null when none matches. The list form fits the local-gamers
        /// argument of the NetworkSession calls, and a null result is what beginCreateSession
        /// treats as not signed in.
        /// </summary>
        public List<SignedInGamer> findActivePlayer(Game1 game1)
        {
            foreach (SignedInGamer player in Gamer.SignedInGamers)
            {
                if (player.PlayerIndex == game1.input.controller[0].index)
                {
                    List<SignedInGamer> list = new List<SignedInGamer>();
                    list.Add(player);
                    return list;
                }

            }
            return null;
        }

        /// <summary>
        /// Builds an idle match in offlineLobby with no session and isPrivate set to true. On any
        /// exception it tears down, shows the error and sends the game back to the main menu.
        /// </summary>
        public OnlineMatch(Game1 game1)
        {
            try
            {
                messages = new List<object>();
                HostSender.set();
                lastBallPos = null;
                previousLastBallPos = null;
                state = State.offlineLobby;
                content = new DreamLibrary2.Content(game1.Services);
                if (networkSession != null) destroySession();
                networkSession = null;
                availableNetworkSession = null;
                availableNetworkSessionCollection = null;
                isHost = false;
                isPrivate = true;

                packetReader = new PacketReader();
                packetWriter = new PacketWriter();
                lookingForMatch = new LookingForMatch();
                creatingMatch = new CreatingMatch();
                inLobby = new InLobby();
            }
            catch (Exception e)
            {
                destroySession();
                displayError(e.Message);
                GameStateManager.state = GameStateManager.GameState.mainMenu;
            }
        }

        /// <summary>
        /// Builds a match and starts networking at once: a host begins creating a session, anyone
        /// else begins searching. The screen helpers are created after the async call starts, but
        /// still before the constructor returns and therefore before update can use them.
        /// </summary>
        public OnlineMatch(Game1 game1, bool _isHost, bool isPrivateMatch, NetworkSessionType networkSessionType)
        {
            messages = new List<object>();
            HostSender.set();
            lastBallPos = null;
            previousLastBallPos = null;
            state = State.offlineLobby;
            content = new DreamLibrary2.Content(game1.Services);
            if (networkSession != null) destroySession();
            networkSession = null;
            availableNetworkSession = null;
            availableNetworkSessionCollection = null;

            isHost = _isHost;
            isPrivate = isPrivateMatch;
            this.networkSessionType = networkSessionType;

            packetReader = new PacketReader();
            packetWriter = new PacketWriter();
            // The chosen begin call sets state to creatingMatch or lookingForMatch; if it fails,
            // its own catch has already called destroySession and set the main menu.
            if (isHost)
                beginCreateSession(game1, isPrivateMatch);
            else beginEnterSession(game1);

            lookingForMatch = new LookingForMatch();
            creatingMatch = new CreatingMatch();
            inLobby = new InLobby();

        }

        /// <summary>
        /// Prompts for sign-in when the first controller has no signed-in gamer, or has one not on
        /// Live when a PlayerMatch is wanted (SystemLink accepts a local profile), then starts
        /// creating a two-gamer session. Errors send the game to the main menu.
        /// </summary>
        private void beginCreateSession(Game1 game1, bool isPrivateMatch)
        {
            try
            {
                // findActivePlayer runs again for each later check and for the BeginCreate
                // argument, so a gamer who signs in through the prompt may be found by those later
                // calls.
                if (findActivePlayer(game1) == null)
                {
                    try
                    {
                        if (networkSessionType == NetworkSessionType.SystemLink) Guide.ShowSignIn(1, false);
                        else if (networkSessionType == NetworkSessionType.PlayerMatch) Guide.ShowSignIn(1, true);
                    }
                    catch (Exception error)
                    {
                        displayError(error.Message);
                        destroySession();
                    }
                }
                else if (findActivePlayer(game1)[0].IsSignedInToLive == false && networkSessionType == NetworkSessionType.PlayerMatch)
                {
                    try
                    {
                        Guide.ShowSignIn(1, true);
                    }
                    catch (Exception error)
                    {
                        displayError(error.Message);
                        destroySession();
                    }
                }

                // Both calls allow 2 gamers; a private match reserves 1 of those as a private
                // slot, so the second player can only enter by invitation, while a public match
                // leaves both slots open to search.
                NetworkSessionProperties properties = new NetworkSessionProperties();
                if (isPrivateMatch) NetworkSession.BeginCreate(
                    networkSessionType, findActivePlayer(game1), 2, 1, properties, new AsyncCallback(endCreateSession),
                    null
                    );
                else NetworkSession.BeginCreate(
                  networkSessionType, findActivePlayer(game1), 2, 0, properties, new AsyncCallback(endCreateSession),
                    null
                    );
                state = State.creatingMatch;
            }
            catch (Exception e)
            {
                displayError(e.Message);
                destroySession();
                GameStateManager.state = GameStateManager.GameState.mainMenu;
            }
        }

        /// <summary>
        /// Runs as the BeginCreate callback. On success it hooks the session events and enters the
        /// lobby; on failure it destroys the session and returns to the main menu.
        /// </summary>
        public void endCreateSession(IAsyncResult result)
        {
            try
            {
                networkSession = NetworkSession.EndCreate(result);
                // A creation cancelled while it was under way keeps no session.
                if (state != State.creatingMatch)
                {
                    networkSession.Dispose();
                    return;
                }
                hookEvents();
                state = State.inLobby;
            }
            catch (Exception e)
            {
                destroySession();
                displayError(e.Message);
                GameStateManager.state = GameStateManager.GameState.mainMenu;
            }
        }

        /// <summary>
        /// Starts an asynchronous search of the chosen session type for the first controller's
        /// gamer; endEnterSession receives the result.
        /// </summary>
        private void beginEnterSession(Game1 game1)
        {
            try
            {
                networkProperties = new NetworkSessionProperties();
                NetworkSession.BeginFind(networkSessionType, findActivePlayer(game1), networkProperties, new AsyncCallback(endEnterSession), null);
                state = State.lookingForMatch;
            }
            catch (Exception e)
            {
                displayError(e.Message);
                destroySession();
                GameStateManager.state = GameStateManager.GameState.mainMenu;
            }

        }

        /// <summary>
        /// Runs as the BeginFind callback and picks a session to join. A session qualifies only
        /// with at least one open public slot and exactly one gamer already in it. Passes use
        /// round-trip thresholds stepping up by 0.05 s from 0.05 s, and the first qualifying
        /// session under the current threshold is joined at once. Otherwise the lowest round trip
        /// seen is kept in saver and joined after the passes. Example: with sessions at 0.12 s and
        /// 0.30 s, the passes at 0.05 and 0.10 only record index 0, and the 0.15 pass joins it.
        /// </summary>
        public void endEnterSession(IAsyncResult result)
        {
            try
            {
                // When the search finds nothing, the method shows a message and returns; the
                // finally block still disposes the empty collection.
                availableNetworkSessionCollection = NetworkSession.EndFind(result);
                if (availableNetworkSessionCollection.Count == 0)
                {
                    displayError("No Sessions found.");
                    GameStateManager.state = GameStateManager.GameState.mainMenu;
                    return;
                }

                // Blocks the callback's thread for two seconds before the cancellation check
                // below, so a cancel made during this wait still stops the join.
                System.Threading.Thread.Sleep(2000);
                // A search cancelled before now joins nothing.
                if (state != State.lookingForMatch) return;
                // Declared outside the threshold loop, so the best fallback index found in one
                // pass carries into later passes and into the final join.
                int saver = -1;
                for (float j = 0.05f; j <= 0.2f; j += 0.05f)
                {
                    for (int i = 0; i < availableNetworkSessionCollection.Count; i++)
                    {
                        if (availableNetworkSessionCollection[i].QualityOfService.IsAvailable)
                        {
                            // These three checks keep only sessions with a free public slot and
                            // exactly one gamer, that is, a host waiting alone.
                            if (availableNetworkSessionCollection[i].OpenPublicGamerSlots < 1) continue;
                            if (availableNetworkSessionCollection[i].CurrentGamerCount > 1) continue;
                            if (availableNetworkSessionCollection[i].CurrentGamerCount <= 0) continue;

                            // A session under the current threshold is joined at once without
                            // looking at later entries, so within one pass the order of the
                            // collection decides between two qualifying sessions.
                            if (availableNetworkSessionCollection[i].QualityOfService.AverageRoundtripTime.TotalSeconds < j)
                            {
                                availableNetworkSession = availableNetworkSessionCollection[i];
                                networkSession = NetworkSession.Join(availableNetworkSession);
                                hookEvents();
                                state = State.inLobby;
                                return;
                            }
                            else
                            {
                                // saver ends the pass as the qualifying index with the smallest
                                // round trip; isLower is strict, so on a tie the earlier index
                                // stays.
                                if (saver == -1) saver = i;
                                else if (isLower(
                                    availableNetworkSessionCollection[i].QualityOfService.AverageRoundtripTime.TotalSeconds,
                                    availableNetworkSessionCollection[saver].QualityOfService.AverageRoundtripTime.TotalSeconds
                                    )) saver = i;
                            }

                        }
                    }

                    // Runs only while no candidate has been kept, and repeats the same selection
                    // without requiring QualityOfService.IsAvailable, so sessions whose
                    // measurement did not complete can still be chosen. Once saver is set this
                    // fallback no longer runs.
                    if (saver == -1)
                    {
                        for (int i = 0; i < availableNetworkSessionCollection.Count; i++)
                        {
                            if (availableNetworkSessionCollection[i].OpenPublicGamerSlots < 1) continue;
                            if (availableNetworkSessionCollection[i].CurrentGamerCount > 1) continue;
                            if (availableNetworkSessionCollection[i].CurrentGamerCount <= 0) continue;
                            if (availableNetworkSessionCollection[i].QualityOfService.AverageRoundtripTime.TotalSeconds < j)
                            {
                                availableNetworkSession = availableNetworkSessionCollection[i];
                                networkSession = NetworkSession.Join(availableNetworkSession);
                                hookEvents();
                                state = State.inLobby;
                                return;
                            }
                            else
                            {
                                if (saver == -1) saver = i;
                                else if (isLower(
                                    availableNetworkSessionCollection[i].QualityOfService.AverageRoundtripTime.TotalSeconds,
                                    availableNetworkSessionCollection[saver].QualityOfService.AverageRoundtripTime.TotalSeconds
                                    )) saver = i;
                            }

                        }
                    }
                }

                // After every pass, saver still at -1 means no session passed the slot and
                // gamer-count checks; otherwise the saved lowest-round-trip session is joined.
                if (saver == -1)
                {
                    debugText("Sessions found they were all disqualified.");
                    displayError("Sessions found, however they were all disqualified and could not be joined.");
                    GameStateManager.state = GameStateManager.GameState.mainMenu;
                }
                else
                {

                    debugText("Trying to join lowest index.");
                    availableNetworkSession = availableNetworkSessionCollection[saver];
                    networkSession = NetworkSession.Join(availableNetworkSession);

                    hookEvents();
                    state = State.inLobby;
                }

            }
            catch (Exception e)
            {
                destroySession();
                displayError(e.Message);
                GameStateManager.state = GameStateManager.GameState.mainMenu;
            }
            finally
            {
                // Disposes the found collection on every path, including after a successful join.
                if (availableNetworkSessionCollection != null) availableNetworkSessionCollection.Dispose();
            }
        }

        /// <summary>
        /// Handles OnlineMode's roundOver event. Only the host ends the game; the GameEnded event
        /// that follows puts both sides back into the lobby through networkSession_GameEnded.
        /// </summary>
        public void onlineMode_roundOver(object sender, EventArgs args)
        {
            try
            {
                if (isHost)
                {
                    networkSession.EndGame();
                }
            }
            catch (Exception e)
            {
                displayError(e.Message);
                destroySession();
            }
        }

        /// <summary>
        /// Joins the session an invite points to, first disposing any current session because only
        /// one is held. On failure it shows the error and returns to the main menu without calling
        /// destroySession.
        /// </summary>
        public void joinInvite(Game1 game1, InviteAcceptedEventArgs args)
        {
            try
            {
                if (networkSession != null)
                {
                    networkSession.Dispose();
                    networkSession = null;
                }
                networkSession = NetworkSession.JoinInvited(findActivePlayer(game1));
                hookEvents();
                state = State.inLobby;
            }
            catch (Exception e)
            {
                displayError(e.Message);
                GameStateManager.state = GameStateManager.GameState.mainMenu;
            }
        }

        /// <summary>
        /// Reset to zero at the start of each update and set from the remote gamer's RoundtripTime
        /// only in frames where a packet from it was read, so it reads zero on frames without
        /// incoming data.
        /// </summary>
        public static TimeSpan roundTripTime = TimeSpan.FromSeconds(0.0);

        /// <summary>
        /// Runs once per frame. In play the order is read, simulate, write, then pump the session:
        /// the simulation uses the newest remote data, and the packet written reflects this frame's
        /// result. Any exception destroys the session and returns to the main menu.
        /// </summary>
        public void update(Game1 game1)
        {
            roundTripTime = TimeSpan.FromSeconds(0.0);
            try
            {
                switch (state)
                {
                    case State.offlineLobby:
                        game1.podManager.update();
                        break;
                    case State.lookingForMatch:
                        game1.podManager.update();
                        lookingForMatch.update(game1, game1.input, this);
                        break;
                    case State.creatingMatch:
                        game1.podManager.update();
                        creatingMatch.update(game1, game1.input, this);
                        break;
                    // networkSession.Update is what sends and receives session traffic and raises
                    // the session events hooked in hookEvents, so it must run every lobby frame
                    // for readiness changes and the game start to arrive.
                    case State.inLobby:
                        Music.pauseAll();
                        game1.podManager.update();
                        networkSession.Update();

                        if (networkSession.SessionState == NetworkSessionState.Lobby)
                        {
                            inLobby.update(game1, game1.input, this);
                        }
                        break;
                    case State.inGame:
                        // The host reads the client's input and the client reads the host's
                        // authoritative state; the simulation below runs only while the session
                        // reports Playing.
                        if (isHost) readClientPacket(game1);
                        else readHostPacket(game1);
                        if (networkSession.SessionState == NetworkSessionState.Playing)
                        {
                            onlineMode.update(game1, isHost, this);
                        }
                        if (isHost) writeHostPacket(game1);
                        else writeClientPacket(game1);
                        networkSession.Update();
                        break;
                }
            }
            catch (Exception)
            {
                destroySession();
                GameStateManager.state = GameStateManager.GameState.mainMenu;
            }
        }

        /// <summary>
        /// Host only. When HostSender.shouldISend allows, it writes the ball position, direction
        /// and speed followed by both paddle Y values; readHostPacket reads the same fields in the
        /// same order. Queued message bytes are appended only when a send was forced by
        /// addNewMessage or addPowerballMessage.
        /// </summary>
        private void writeHostPacket(Game1 game1)
        {
            if (HostSender.shouldISend())
            {
                if (isHost)
                {
                    packetWriter.Flush();

                    packetWriter.Write(onlineMode.match.ball[0].position);
                    packetWriter.Write(onlineMode.match.ball[0].direction);
                    packetWriter.Write(onlineMode.match.ball[0].speed);

                    packetWriter.Write(onlineMode.match.paddle[0].position.Y);
                    packetWriter.Write(onlineMode.match.paddle[1].position.Y);

                    if (HostSender.aSendWasForced)
                    {
                        HostSender.aSendWasForced = false;

                        // Each spawn byte is written with the Vector2 after it, and i skips that
                        // Vector2 so it is not cast to a byte; other events are written as a
                        // single byte.
                        for (int i = 0; i < messages.Count; i++)
                        {
                            if (isPowerBallMessage((byte)messages[i]))
                            {
                                packetWriter.Write(Convert.ToByte(messages[i]));
                                packetWriter.Write((Vector2)(messages[i + 1]));
                                i++;
                            }
                            else packetWriter.Write(Convert.ToByte(messages[i]));
                        }
                        // Replacing the list after writing sends each queued event once; messages
                        // queued after this point wait for the next forced send.
                        if (messages.Count > 0) messages = new List<object>();
                    }
                }

                // Sends only through the local gamer bound to the first controller; other local
                // gamers send nothing.
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    if (gamer.SignedInGamer.PlayerIndex != game1.input.controller[0].index) continue;
                    // Reliable, in-order delivery keeps packets in sequence and makes sure the
                    // one-time message bytes, cleared once sent, arrive; the client's input
                    // packets use None instead, since a lost or stale stick reading is replaced by
                    // the next one.
                    gamer.SendData(packetWriter, SendDataOptions.ReliableInOrder);
                    Debug.WriteLine("Sent: " + networkSession.BytesPerSecondSent);
                    Debug.WriteLine("Received: " + networkSession.BytesPerSecondReceived);
                }

            }
        }

        /// <summary>
        /// Client only. It drains every pending packet from the remote host and applies each one in
        /// arrival order, so with several queued packets the last one sets the final state for the
        /// frame.
        /// </summary>
        private void readHostPacket(Game1 game1)
        {
            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                if (gamer.SignedInGamer.PlayerIndex != game1.input.controller[0].index) continue;
                while (gamer.IsDataAvailable)
                {
                    NetworkGamer sender;

                    gamer.ReceiveData(packetReader, out sender);
                    if (!sender.IsLocal)
                    {
                        Vector2 ballPos = packetReader.ReadVector2();
                        Vector2 ballDir = packetReader.ReadVector2();

                        // A changed direction means the host's ball bounced, so the local ball
                        // snaps to the host position; otherwise it moves 35% of the way toward it.
                        // Example: local X 100 and host X 120 give 100 + 0.35 × 20 = 107.
                        if (onlineMode.match.ball[0].direction != ballDir)
                            onlineMode.match.ball[0].position = ballPos;
                        else
                            onlineMode.match.ball[0].position = Vector2.Lerp(
                            onlineMode.match.ball[0].position,
                               ballPos,
                               0.35f
                               );

                        onlineMode.match.ball[0].direction =ballDir;
                        onlineMode.match.ball[0].speed = packetReader.ReadSingle();

                        // Only the paddles' Y values travel, so each paddle keeps its local X and
                        // takes the host's Y.
                        onlineMode.match.paddle[0].position = GlobalMethods.getV2(
                            onlineMode.match.paddle[0].position.X,
                            packetReader.ReadSingle()
                            );
                        onlineMode.match.paddle[1].position = GlobalMethods.getV2(
                            onlineMode.match.paddle[1].position.X,
                            packetReader.ReadSingle()
                            );

                        // Everything after the fixed fields is event data, read until the reader
                        // reaches the packet's end; a packet without forced messages adds nothing.
                        for (int i = 0; packetReader.Position < packetReader.Length; i++)
                        {
                            // A spawn byte's direction follows it in the list, so the byte just
                            // read is the list's last entry, not entry i.
                            messages.Add(packetReader.ReadByte());
                            if (isPowerBallMessage((byte)messages[messages.Count - 1]))
                            {
                                messages.Add(packetReader.ReadVector2());
                            }
                        }

                        // Events are applied as soon as each packet is read, before later packets
                        // in the same frame, so their effects follow the order the host sent them.
                        interpretMessages(game1);
                        roundTripTime = sender.RoundtripTime;

                        previousLastBallPos = lastBallPos;
                        lastBallPos = onlineMode.match.ball[0].position;

                        Debug.WriteLine("Per Second Packets Sent: " + networkSession.BytesPerSecondSent);
                        Debug.WriteLine("Per Second Packets Receieved: " + networkSession.BytesPerSecondReceived);
                    }
                }
            }
        }

        /// <summary>
        /// Replays each queued host event on the client's copy of the match, then empties the list.
        /// Spawn events use the following entry as a Vector2 direction and skip it; left and right
        /// events choose paddle or side index 0 or 1. Any byte with no matching case brings up a
        /// message box showing its value.
        /// </summary>
        private void interpretMessages(Game1 game1)
        {
            for (int i = 0; i < messages.Count; i++)
            {
                MessageType messageType = (MessageType)(byte)messages[i];
                switch (messageType)
                {
                    case MessageType.kineticBallSpawned:
                        fakePowerBall.spawnABall(0, (Vector2)messages[i + 1]);
                        ++i;
                        break;
                    case MessageType.kineticPaddlesSpawnedLeft:
                        onlineMode.match.kineticSpecial.beginClient(0);
                        break;
                    case MessageType.kineticPaddlesSpawnedRight:
                        onlineMode.match.kineticSpecial.beginClient(1);
                        break;
                    case MessageType.kineticPaddleBroke_One:
                        onlineMode.match.kineticSpecial.paddle[0].breakPaddleClient(
                                onlineMode.match.ball[0],
                                onlineMode.match
                                );
                        break;
                    case MessageType.kineticPaddleBroke_Two:
                        onlineMode.match.kineticSpecial.paddle[1].breakPaddleClient(
                                onlineMode.match.ball[0],
                                onlineMode.match
                                );
                        break;
                    case MessageType.kineticPaddleBroke_Three:
                        onlineMode.match.kineticSpecial.paddle[2].breakPaddleClient(
                         onlineMode.match.ball[0],
                         onlineMode.match
                         );
                        break;
                    case MessageType.fireBallSpawned:
                        fakePowerBall.spawnABall(1, (Vector2)messages[i + 1]);
                        ++i;
                        break;
                    case MessageType.fireActivatedByLeft:
                        onlineMode.match.fireSpecial.beginClient(
                            onlineMode.match.ball[0],
                            onlineMode.match.paddle[0]
                            );
                        break;
                    case MessageType.fireActivatedByRight:
                        onlineMode.match.fireSpecial.beginClient(
                            onlineMode.match.ball[0],
                            onlineMode.match.paddle[1]
                            );
                        break;
                    case MessageType.iceBallSpawned:
                        fakePowerBall.spawnABall(2, (Vector2)messages[i + 1]);
                        ++i;
                        break;
                    case MessageType.iceActivatedByLeft:
                        onlineMode.match.iceSpecial.beginClient(0);
                        break;
                    case MessageType.iceActivatedByRight:
                        onlineMode.match.iceSpecial.beginClient(1);
                        break;
                    case MessageType.iceLeftCracked:
                        onlineMode.match.iceSpecial.takeHitClient(0);
                        break;
                    case MessageType.iceRightCracked:
                        onlineMode.match.iceSpecial.takeHitClient(1);
                        break;
                    case MessageType.lightningBallSpawned:
                        fakePowerBall.spawnABall(4, (Vector2)messages[i + 1]);
                        ++i;
                        break;
                    case MessageType.lightningActivatedByLeft:
                        onlineMode.match.lightningSpecial.beginClient(
                            onlineMode.match, 0);
                        break;
                    case MessageType.lightningActivatedByRight:
                        onlineMode.match.lightningSpecial.beginClient(
                            onlineMode.match, 1);
                        break;
                    case MessageType.magicBallSpawned:
                        fakePowerBall.spawnABall(5, (Vector2)messages[i + 1]);
                        ++i;
                        break;
                    case MessageType.magicActivatedByLeft:
                        onlineMode.match.magicSpecial.beginClient(0);
                        break;
                    case MessageType.magicActivatedByRight:
                        onlineMode.match.magicSpecial.beginClient(1);
                        break;
                    case MessageType.ninjaBallSpawned:
                        fakePowerBall.spawnABall(6, (Vector2)messages[i + 1]);
                        ++i;
                        break;
                    case MessageType.ninjaActivatedByLeft:
                        // The ninja effect is placed at the activating paddle's X and the ball's
                        // current Y on the client.
                        onlineMode.match.ninjaSpecial.beginClient(
                            onlineMode.match.paddle[0], 
                            onlineMode.match, 
                            GlobalMethods.getV2(
                            onlineMode.match.paddle[0].position.X,
                            onlineMode.match.ball[0].position.Y
                            ));
                        break;
                    case MessageType.ninjaActivatedByRight:
                        onlineMode.match.ninjaSpecial.beginClient(
                            onlineMode.match.paddle[1], 
                            onlineMode.match, 
                            GlobalMethods.getV2(
                            onlineMode.match.paddle[1].position.X, 
                            onlineMode.match.ball[0].position.Y
                            ));
                        break;
                    case MessageType.atomBallSpawned:
                        fakePowerBall.spawnABall(8, (Vector2)messages[i + 1]);
                        ++i;
                        break;
                    case MessageType.atomActivatedByLeft:
                        onlineMode.match.atomSpecial.beginClient(0);
                        break;
                    case MessageType.atomActivatedByRight:
                        onlineMode.match.atomSpecial.beginClient(1);
                        break;
                    case MessageType.machineBallSpawned:
                        fakePowerBall.spawnABall(10, (Vector2)messages[i + 1]);
                        ++i;
                        break;
                    case MessageType.shadowBallSpawned:
                        fakePowerBall.spawnABall(9, (Vector2)messages[i + 1]);
                        ++i;
                        break;
                    case MessageType.machineActivatedByTopLeft:
                        onlineMode.match.machineSpecial.beginClientUp(
                            onlineMode.match.paddle[0],
                            onlineMode.match
                            );
                        break;
                    case MessageType.machineActivatedByBottomLeft:
                        onlineMode.match.machineSpecial.beginClientDown(
                            onlineMode.match.paddle[0],
                            onlineMode.match
                            );
                        break;
                    case MessageType.machineActivatedByTopRight:
                        onlineMode.match.machineSpecial.beginClientUp(
                            onlineMode.match.paddle[1],
                            onlineMode.match
                            );
                        break;
                    case MessageType.machineActivatedByBottomRight:
                        onlineMode.match.machineSpecial.beginClientDown(
                            onlineMode.match.paddle[1],
                            onlineMode.match
                            );
                        break;
                    case MessageType.shadowActivatedByLeft:
                        onlineMode.match.shadowSpecial.beginClient(
                            0, 
                            onlineMode.match
                            );
                        break;
                    case MessageType.shadowActivatedByRight:
                        onlineMode.match.shadowSpecial.beginClient(
                            1,
                            onlineMode.match
                            );
                        break;
                    // Shows the unknown value in a message box and goes on with the next entry
                    // instead of stopping.
                    default:
                        displayError("Strange Reading: " + messages[i].ToString());
                        break;
                }
            }
            // RemoveAt(0) followed by --i keeps i at zero, so the loop removes entries from the
            // front until the list is empty.
            for (int i = 0; i < messages.Count; i++)
            {
                messages.RemoveAt(i);
                --i;
            }
        }

        /// <summary>
        /// Client only. It writes one Vector2 of paddle intent, then a bool that is true in the
        /// frame A is pressed. D-pad up gives (0, 1) and down gives (0, -1); a stick held up or
        /// down sends the raw left stick; with no input it sends zero. The order of the checks
        /// means the D-pad wins over the stick.
        /// </summary>
        private void writeClientPacket(Game1 game1)
        {
            if (!isHost)
            {
                packetWriter.Flush();

                if (game1.input.holdButton(Buttons.DPadUp, 0))
                {
                    packetWriter.Write(new Vector2(0, 1));
                }
                else if (game1.input.holdButton(Buttons.DPadDown, 0))
                {
                    packetWriter.Write(new Vector2(0, -1));
                }
                else if (game1.input.holdUp(0))
                {
                    packetWriter.Write(game1.input.controller[0].pad.ThumbSticks.Left);
                }
                else if (game1.input.holdDown(0))
                {
                    packetWriter.Write(game1.input.controller[0].pad.ThumbSticks.Left);
                }
                else
                {
                    packetWriter.Write(Vector2.Zero);
                }

                if (game1.input.pressButton(Buttons.A, 0))
                {
                    packetWriter.Write(true);
                }
                else packetWriter.Write(false);
            }

            // Sent every frame with no reliability or ordering.
            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                if (gamer.SignedInGamer.PlayerIndex != game1.input.controller[0].index) continue;
                gamer.SendData(packetWriter, SendDataOptions.None);
            }
        }

        /// <summary>
        /// Host only. It drains every packet from the client: the stick value is overwritten by
        /// each packet, so the last one wins, while A presses are ORed so a press in any packet of
        /// this frame survives.
        /// </summary>
        private void readClientPacket(Game1 game1)
        {
            // Cleared at the start of each frame so a press counts only in the frame its packet
            // arrives.
            FromClientPaddle.pressedA = false;

            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                if (gamer.SignedInGamer.PlayerIndex != game1.input.controller[0].index) continue;
                while (gamer.IsDataAvailable)
                {
                    NetworkGamer sender;

                    gamer.ReceiveData(packetReader, out sender);
                    if (!sender.IsLocal)
                    {
                        FromClientPaddle.leftThumbStick = packetReader.ReadVector2();

                        FromClientPaddle.pressedA |= packetReader.ReadBoolean();

                        roundTripTime = sender.RoundtripTime;
                    }
                }
            }
        }

        /// <summary>
        /// Strict comparison of two round-trip times in seconds; equal values return false.
        /// </summary>
        private bool isLower(double a, double b)
        {
            if (a < b) return true;
            return false;
        }

        /// <summary>
        /// Draws the screen for the current state. While a game is starting or ending and the
        /// session is not Playing, the pods are drawn instead of the match. The host draws the full
        /// match and the client uses drawClient. Every exception from drawing is swallowed.
        /// </summary>
        public void draw(Game1 game1, SpriteBatch spriteBatch)
        {
            try
            {
                switch (state)
                {
                    case State.offlineLobby:
                        game1.podManager.draw(spriteBatch);
                        break;
                    case State.lookingForMatch:
                        game1.podManager.draw(spriteBatch);
                        lookingForMatch.draw(spriteBatch);
                        break;
                    case State.creatingMatch:
                        game1.podManager.draw(spriteBatch);
                        creatingMatch.draw(spriteBatch);
                        break;
                    case State.inLobby:
                        game1.podManager.draw(spriteBatch);
                        if (networkSession.SessionState == NetworkSessionState.Lobby)
                            inLobby.draw(spriteBatch, this);
                        break;
                    case State.inGame:
                        if (networkSession.SessionState == NetworkSessionState.Playing)
                            if (isHost) onlineMode.draw(spriteBatch);
                            else onlineMode.drawClient(this, spriteBatch);
                        else game1.podManager.draw(spriteBatch);
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Common exit path used by cancels, session events and error handlers. It disposes the
        /// session, ignoring any exception (including the one raised when no session exists),
        /// clears the field, resets state to offlineLobby and sends the game to the main menu.
        /// </summary>
        public void destroySession()
        {
            try
            {
                networkSession.Dispose();
            }
            catch
            {
            }
            networkSession = null;
            // Resetting to offlineLobby is what the create and join callbacks check in order to
            // drop a session that finishes after a cancel.
            state = State.offlineLobby;
            GameStateManager.state = GameStateManager.GameState.mainMenu;
        }

        private void debugText(string _text)
        {
            Debug.WriteLine(_text);
        }

        /// <summary>
        /// Shows a non-blocking message box with a single "Got it" button and no callback. If the
        /// box cannot be shown, the game goes to the main menu instead.
        /// </summary>
        private void displayError(string _text)
        {
            try
            {
                List<string> gotitList = new List<string>();
                gotitList.Add("Got it");
                Guide.BeginShowMessageBox("Message", _text, gotitList, 0, MessageBoxIcon.None, null, null);
            }
            catch
            {
                GameStateManager.state = GameStateManager.GameState.mainMenu;
            }
        }

        /// <summary>
        /// Subscribes the five session handlers. It is called once for each session right after it
        /// is created or joined; the handlers are what move state between inLobby and inGame and
        /// tear down on disconnect.
        /// </summary>
        private void hookEvents()
        {
            networkSession.GameEnded += new EventHandler<GameEndedEventArgs>(networkSession_GameEnded);
            networkSession.GamerLeft += new EventHandler<GamerLeftEventArgs>(networkSession_GamerLeft);
            networkSession.GameStarted += new EventHandler<GameStartedEventArgs>(networkSession_GameStarted);
            networkSession.HostChanged += new EventHandler<HostChangedEventArgs>(networkSession_HostChanged);
            networkSession.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(networkSession_SessionEnded);
        }

        /// <summary>
        /// Raised on both machines after the host calls EndGame, returning them to the lobby
        /// screen.
        /// </summary>
        private void networkSession_GameEnded(object obj, EventArgs args)
        {
            state = State.inLobby;
        }

        /// <summary>
        /// Any departure ends the match for the remaining player, since play needs exactly two.
        /// </summary>
        private void networkSession_GamerLeft(object obj, EventArgs args)
        {
            destroySession();
            GameStateManager.state = GameStateManager.GameState.mainMenu;
            displayError("A Player left the game.");
        }

        /// <summary>
        /// Raised on both machines when the host calls StartGame. Fresh packet objects and load()
        /// give each game clean match state and an empty message queue.
        /// </summary>
        private void networkSession_GameStarted(object obj, EventArgs args)
        {
            packetReader = new PacketReader();
            packetWriter = new PacketWriter();
            state = State.inGame;
            load();
        }

        /// <summary>
        /// A host change tears the session down, since the host alone runs the authoritative match.
        /// </summary>
        private void networkSession_HostChanged(object obj, EventArgs args)
        {
            destroySession();
            GameStateManager.state = GameStateManager.GameState.mainMenu;
            displayError("Host Changed abruptly.");
        }

        /// <summary>
        /// Any session end returns to the main menu.
        /// </summary>
        private void networkSession_SessionEnded(object obj, EventArgs args)
        {
            destroySession();
            GameStateManager.state = GameStateManager.GameState.mainMenu;
        }

        /// <summary>
        /// True for every spawn type, which are exactly the messages followed by a Vector2
        /// direction; writer, reader and interpreter all use this test to keep the byte-and-vector
        /// pairs aligned.
        /// </summary>
        private bool isPowerBallMessage(byte _byte)
        {
            switch ((MessageType)_byte)
            {
                case MessageType.kineticBallSpawned:
                case MessageType.fireBallSpawned: 
                case MessageType.iceBallSpawned:
                case MessageType.shadowBallSpawned:
                case MessageType.lightningBallSpawned: 
                case MessageType.magicBallSpawned: 
                case MessageType.ninjaBallSpawned: 
                case MessageType.atomBallSpawned:
                case MessageType.machineBallSpawned: return true;
                default: return false;
            }
        }

        #region Start
        /// <summary>
        /// Event codes sent as single bytes. Spawn events use values below 10, and each power's
        /// other events are grouped in its own block of ten upward from 10. Codes must stay unique
        /// and fit in a byte, and any new spawn code must also be listed in isPowerBallMessage so
        /// its direction is written and read.
        /// </summary>
        public enum MessageType
        {
            //kinetic band
            kineticBallSpawned = 0,
            kineticPaddlesSpawnedLeft = 10,
            kineticPaddlesSpawnedRight = 11,
            kineticPaddleBroke_One = 12,
            kineticPaddleBroke_Two = 13,
            kineticPaddleBroke_Three = 14,

            //fire ball
            fireBallSpawned = 1,
            fireActivatedByLeft = 20 ,
            fireActivatedByRight = 21,

            //ice ball
            iceBallSpawned = 2 ,
            iceActivatedByLeft = 30 ,
            iceActivatedByRight = 31,
            iceLeftCracked = 32 ,
            iceRightCracked = 33 ,

            //lightning ball
            lightningBallSpawned = 4 ,
            lightningActivatedByLeft = 50,
            lightningActivatedByRight = 51 ,

            //magic ball
            magicBallSpawned = 5 ,
            magicActivatedByLeft = 60,
            magicActivatedByRight = 61 ,

            //ninja ball
            ninjaBallSpawned = 6 ,
            ninjaActivatedByLeft = 70 ,
            ninjaActivatedByRight = 71 ,

            //atom ball
            atomBallSpawned = 8 ,
            atomActivatedByLeft = 80 ,
            atomActivatedByRight = 81, 

            //shadow ball
            shadowBallSpawned = 3 ,
            shadowActivatedByLeft = 90,
            shadowActivatedByRight = 91 , 

            //machine ball
            machineBallSpawned = 9,
            machineActivatedByTopLeft = 100,
            machineActivatedByBottomLeft = 101,
            machineActivatedByTopRight = 102,
            machineActivatedByBottomRight = 103
        }

        /// <summary>
        /// Host only; on a client it does nothing. It forces the next host packet to be sent and
        /// queues a single event byte for it.
        /// </summary>
        public static void addNewMessage(MessageType messageType)
        {
            if (!isHost) return;
            HostSender.forceSend();
            messages.Add(getMessageType(messageType));
        }

        /// <summary>
        /// Host only. It forces a send and queues the spawn byte followed by its direction, the
        /// pair that isPowerBallMessage and interpretMessages expect.
        /// </summary>
        public static void addPowerballMessage(MessageType messageType, Vector2 direction)
        {
            if (!isHost) return;
            HostSender.forceSend();
            messages.Add(
                getMessageType(messageType)
                );
            messages.Add(direction);
        }

        /// <summary>
        /// Casts the enum to the byte stored in messages and written to packets.
        /// </summary>
        public static byte getMessageType(MessageType messageType)
        {
            return (byte)messageType;
        }
        #endregion

        #region LookingForMatch
        /// <summary>
        /// The searching screen: centered text plus a cancel key (Escape on PC, B on Xbox).
        /// Cancelling calls destroySession, which also makes a pending endEnterSession skip the
        /// join.
        /// </summary>
        public class LookingForMatch
        {
            public SString text;

            public LookingForMatch()
            {
                text = new SString();
                text.INIT("SEARCHING...", Color.White, ScreenDimensions.center, 0.5f);
                // Shifting by half the text's width and height centers it on the screen center
                // instead of starting it there.
                text.updatePosition(
                    GlobalMethods.getV2(
                    ScreenDimensions.center.X - text.getWidth() / 2,
                    ScreenDimensions.center.Y - text.getHeight() / 2
                    ));
            }

            public void update(Game1 game1, Input input, OnlineMatch onlineMatch)
            {
                updateInput(game1, input, onlineMatch);
            }

            public void updateInput(Game1 game1, Input input, OnlineMatch onlineMatch)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        inputKeyboard(game1, input, onlineMatch);
                        break;
                    case SystemInfo.State.xbox:
                        inputXbox(game1, input, onlineMatch);
                        break;
                }
            }

            private void inputKeyboard(Game1 game1, Input input, OnlineMatch onlineMatch)
            {
                if (input.pressKey(Keys.Escape))
                {
                    onlineMatch.destroySession();
                            GameStateManager.state = GameStateManager.GameState.mainMenu;
                }
            }

            private void inputXbox(Game1 game1, Input input, OnlineMatch onlineMatch)
            {
                if (input.pressButton(Buttons.B, 0))
                {
                    onlineMatch.destroySession();
                            GameStateManager.state = GameStateManager.GameState.mainMenu;
                }
            }

            public void draw(SpriteBatch spriteBatch)
            {
                text.draw(spriteBatch, Game1.dreamFont);
            }
        }
        #endregion

        #region CreatingMatch
        /// <summary>
        /// The creating screen, laid out and cancelled the same way as the searching screen; a
        /// cancel makes endCreateSession dispose the finished session instead of entering the
        /// lobby.
        /// </summary>
        public class CreatingMatch
        {
            public SString text;

            public CreatingMatch()
            {
                text = new SString();
                text.INIT("CREATING...", Color.White, ScreenDimensions.center, 0.5f);
                text.updatePosition(
                    GlobalMethods.getV2(
                    ScreenDimensions.center.X - text.getWidth() / 2,
                    ScreenDimensions.center.Y - text.getHeight() / 2
                    ));
            }

            public void update(Game1 game1, Input input, OnlineMatch onlineMatch)
            {
                updateInput(game1, input, onlineMatch);
            }

            public void updateInput(Game1 game1, Input input, OnlineMatch onlineMatch)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        inputKeyboard(game1, input, onlineMatch);
                        break;
                    case SystemInfo.State.xbox:
                        inputXbox(game1, input, onlineMatch);
                        break;
                }
            }

            private void inputKeyboard(Game1 game1, Input input, OnlineMatch onlineMatch)
            {
                if (input.pressKey(Keys.Escape))
                {
                    onlineMatch.destroySession();
                            GameStateManager.state = GameStateManager.GameState.mainMenu;
                }
            }

            private void inputXbox(Game1 game1, Input input, OnlineMatch onlineMatch)
            {
                if (input.pressButton(Buttons.B, 0))
                {
                    onlineMatch.destroySession();
                            GameStateManager.state = GameStateManager.GameState.mainMenu;
                }
            }

            public void draw(SpriteBatch spriteBatch)
            {
                text.draw(spriteBatch, Game1.dreamFont);
            }
        }
        #endregion

        #region InLobby
        /// <summary>
        /// The lobby screen: two columns, each with a gamertag and a ready label, plus ready and
        /// invite hints. Its update also starts the game on the host once both players are ready.
        /// </summary>
        public class InLobby
        {
            private List<SString> gamerTags;
            private List<SString> ready;
            private List<SString> instructions;

            /// <summary>
            /// Starts both columns with a placeholder tag and an empty ready label. The invite hint
            /// is placed using the ready hint's bottom, so instructions[0] must be laid out before
            /// instructions[1].
            /// </summary>
            public InLobby()
            {
                gamerTags = new List<SString>();
                gamerTags.Add(new SString());
                gamerTags.Add(new SString());

                setGamerTag(0, ".......");
                setGamerTag(1, ".......");

                ready = new List<SString>();
                ready.Add(new SString());
                ready.Add(new SString());

                setNotReady(0);
                setNotReady(1);

                instructions = new List<SString>();
                instructions.Add(new SString());
                instructions.Add(new SString());

                instructions[0].INIT(
                    "PRESS " + instructions[0].findCharacter(SString.SpecialCharacter.aButton)
                    + " TO READY",
                    Color.White, GlobalMethods.getV2(
                    ScreenDimensions.center.X, ScreenDimensions.height * 0.5f
                    ), 0.5f);
                instructions[0].updatePosition(GlobalMethods.getV2(
                    ScreenDimensions.center.X - instructions[0].getWidth() / 2,
                    instructions[0].position.Y
                    ));

                instructions[1].INIT(instructions[1].findCharacter(SString.SpecialCharacter.start)
                    + " TO INVITE",
                    Color.White, GlobalMethods.getV2(
                    ScreenDimensions.center.X, ScreenDimensions.height * 0.6f
                    ), 0.5f);
                instructions[1].updatePosition(GlobalMethods.getV2(
                    ScreenDimensions.center.X,
                    instructions[0].bottom()
                    ));
            }

            /// <summary>
            /// Rebuilds the labels from the session's gamer list every frame, then checks whether
            /// play can start and handles input. The session allows two gamers, so the list index
            /// stays 0 or 1 and matches the two columns.
            /// </summary>
            public void update(Game1 game1, Input input, OnlineMatch onlineMatch)
            {
                // A session disposed by a cancel or disconnect in the same frame is skipped
                // instead of read.
                if (onlineMatch.networkSession == null || onlineMatch.networkSession.IsDisposed) return;
                // The ready labels are cleared first, so a column whose gamer has left loses its
                // READY mark.
                for (int i = 0; i < 2; i++)
                {
                    setNoPlayer(i);
                }

                try
                {
                    for (int i = 0; i < onlineMatch.networkSession.AllGamers.Count; i++)
                    {
                        setGamerTag(i, onlineMatch.networkSession.AllGamers[i].Gamertag);
                        if (onlineMatch.networkSession.AllGamers[i].IsReady)
                        {
                            setReady(i);
                        }
                        else
                        {
                            setNotReady(i);
                        }
                    }
                }
                catch
                {
                    for (int i = 0; i < 2; i++)
                    {
                        setNoPlayer(i);
                    }
                }

                // Needs at least one remote gamer, so a host alone cannot start even when ready.
                // Only the host starts; the client enters inGame through the GameStarted event.
                if (onlineMatch.networkSession.IsEveryoneReady == true && onlineMatch.networkSession.RemoteGamers.Count >= 1)
                {
                    if (OnlineMatch.isHost)
                    {
                        onlineMatch.state = State.inGame;
                        onlineMatch.networkSession.StartGame();
                    }
                }

                updateInput(game1, input, onlineMatch);
            }

            public void updateInput(Game1 game1, Input input, OnlineMatch onlineMatch)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        inputKeyboard(game1, input, onlineMatch);
                        break;
                    case SystemInfo.State.xbox:
                        inputXbox(game1, input, onlineMatch);
                        break;
                }
            }

            private void inputKeyboard(Game1 game1, Input input, OnlineMatch onlineMatch)
            {
                if (input.pressKey(Keys.Escape))
                {
                    onlineMatch.destroySession();
                            GameStateManager.state = GameStateManager.GameState.mainMenu;
                }
                else if (input.pressKey(Keys.Enter))
                {
                    // Marks the first local gamer in the session as ready; the ready flag has no
                    // undo here.
                    for (int i = 0; i < onlineMatch.networkSession.AllGamers.Count; i++)
                    {
                        if (onlineMatch.networkSession.AllGamers[i].IsLocal == true)
                        {
                            onlineMatch.networkSession.AllGamers[i].IsReady = true;
                            break;
                        }
                    }
                }
            }

            private void inputXbox(Game1 game1, Input input, OnlineMatch onlineMatch)
            {
                if (input.pressButton(Buttons.B, 0))
                {
                    onlineMatch.destroySession();
                            GameStateManager.state = GameStateManager.GameState.mainMenu;
                }
                else if (input.pressButton(Buttons.A, 0))
                {
                    for (int i = 0; i < onlineMatch.networkSession.AllGamers.Count; i++)
                    {
                        if (onlineMatch.networkSession.AllGamers[i].IsLocal == true)
                        {
                            onlineMatch.networkSession.AllGamers[i].IsReady = true;
                            break;
                        }
                    }
                }
                else if (input.pressButton(Buttons.X, 0))
                {
                    // The invite guide opens only for the host of a private match that still has
                    // one gamer in it, and only for the local gamer on the first controller; any
                    // exception from the guide is ignored.
                    try
                    {
                        if (isHost)
                        {
                            foreach (LocalNetworkGamer local in onlineMatch.networkSession.LocalGamers)
                            {
                                if (!onlineMatch.isPrivate) break;
                                else if (onlineMatch.networkSession.AllGamers.Count > 1) break;
                                else if (input.controller[0].index == local.SignedInGamer.PlayerIndex)
                                    Guide.ShowGameInvite(input.controller[0].index, null);
                            }
                        }

                    }
                    catch
                    {
                    }
                }
            }

            /// <summary>
            /// An empty label placed just under the gamertag. Each column is centered at a quarter
            /// of the screen width, with side 1 shifted by half the width: for a width of 1280,
            /// side 0 centers at 320 and side 1 at 960.
            /// </summary>
            public void setNotReady(int side)
            {
                ready[side].INIT("", Color.Aqua, ScreenDimensions.center, 0.3f);
                ready[side].updatePosition(
                    GlobalMethods.getV2(
                    ScreenDimensions.width * 0.25f - ready[side].getWidth() / 2 + side * ScreenDimensions.width * 0.5f,
                    gamerTags[side].position.Y + gamerTags[side].getHeight()
                    ));
            }

            /// <summary>
            /// Shows READY in red under the gamertag, 20 pixels lower than the not-ready label.
            /// </summary>
            public void setReady(int side)
            {
                ready[side].INIT("READY", Color.Red, ScreenDimensions.center, 0.3f);
                ready[side].updatePosition(
                    GlobalMethods.getV2(
                     ScreenDimensions.width * 0.25f - ready[side].getWidth() / 2 + side * ScreenDimensions.width * 0.5f,
                    gamerTags[side].position.Y + gamerTags[side].getHeight() + 20
                    ));
            }

            /// <summary>
            /// An empty label whose Y is derived from the screen width, not the height.
            /// </summary>
            public void setNoPlayer(int side)
            {
                ready[side].INIT("", Color.Red, ScreenDimensions.center, 0.5f);
                ready[side].updatePosition(
                    GlobalMethods.getV2(
                    ScreenDimensions.width * 0.25f - ready[side].getWidth() / 2 + side * ScreenDimensions.width * 0.5f,
                    ScreenDimensions.width * 0.35f
                    ));
            }

            /// <summary>
            /// Uppercases the tag and centers it in its column at 20% of the screen height.
            /// </summary>
            public void setGamerTag(int side, string text)
            {
                gamerTags[side].INIT(
                    text.ToUpper(), Color.White, ScreenDimensions.center, 0.35f);
                gamerTags[side].updatePosition(
                    GlobalMethods.getV2(
                    ScreenDimensions.width * 0.25f - gamerTags[side].getWidth() / 2 + side * ScreenDimensions.width * 0.5f,
                     ScreenDimensions.height * 0.2f
                    ));
            }

            public void draw(SpriteBatch spriteBatch, OnlineMatch onlineMatch)
            {
                for (int i = 0; i < gamerTags.Count; i++)
                {
                    gamerTags[i].draw(spriteBatch, Game1.dreamFont);
                }
                for (int i = 0; i < ready.Count; i++)
                {
                    ready[i].draw(spriteBatch, Game1.dreamFont);
                }

                // The ready hint is drawn in every lobby, but the invite hint only in a private
                // match and only for the host, who alone can send invites.
                if (onlineMatch.isPrivate)
                {
                    for (int i = 0; i < instructions.Count; i++)
                    {
                        if (i == 1 && OnlineMatch.isHost == false) continue;
                        instructions[i].draw(spriteBatch, Game1.dreamFont);
                    }
                }
                else
                {
                    for (int i = 0; i < instructions.Count; i++)
                    {
                        if (i == 1) continue;
                        instructions[i].draw(spriteBatch, Game1.dreamFont);
                    }
                }
            }
        }
        #endregion
    }
}
