// Stand-in for the console's networking (Microsoft.Xna.Framework.Net). XNA carried sessions over
// Xbox LIVE (PlayerMatch) or the local network (SystemLink); here both session types go through
// this same small replacement, which links copies of the game running on this machine:
// * A host listens on TCP (an ephemeral port) and answers discovery on a fixed UDP port. Every
//   message is a length-prefixed frame, so each packet arrives whole and in order, whatever the
//   SendDataOptions say.
// * Find asks one address and returns only sessions of the same type that are in the Lobby with an
//   open public slot; a private match (one private slot of two) has none.
// * Xbox LIVE matchmaking, invites and host migration are services not rebuilt here: InviteAccepted
//   is raised only by a test's own call, JoinInvited joins the session found on this machine, and
//   HostChanged is never raised.
// * I/O threads only queue what arrives; Update() applies it and raises the events on the calling
//   (game) thread. Begin* completes on a worker thread, a little after it has returned.
// Settings (environment): KUBEBALL_NET_PORT, the discovery UDP port (default 31300), and
// KUBEBALL_NET_ADDRESS, the address a host listens on and discovery asks (default 127.0.0.1).
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch,
        Ranked
    }

    public enum NetworkSessionState
    {
        Creating,
        Lobby,
        Playing,
        Ended
    }

    public enum SendDataOptions
    {
        None,
        Reliable,
        InOrder,
        ReliableInOrder,
        Chat
    }

    public class NetworkSessionProperties
    {
    }

    public class GameStartedEventArgs : EventArgs
    {
    }

    public class GameEndedEventArgs : EventArgs
    {
    }

    public class GamerLeftEventArgs : EventArgs
    {
    }

    public class HostChangedEventArgs : EventArgs
    {
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
    }

    public class QualityOfService
    {
        public bool IsAvailable { get; internal set; }
        public TimeSpan AverageRoundtripTime { get; internal set; }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        // OutStream, not BaseStream: BinaryWriter.BaseStream calls Flush(), which empties the writer.
        public int Length { get { return (int)OutStream.Length; } }
        public int Position { get { return (int)OutStream.Position; } }

        public void Write(Vector2 value)
        {
            Write(value.X);
            Write(value.Y);
        }

        /// <summary>
        /// The game calls Flush() to start a new packet, so it empties the writer, as SendData does.
        /// </summary>
        public override void Flush()
        {
            OutStream.SetLength(0);
        }

        internal byte[] take()
        {
            byte[] bytes = ((MemoryStream)OutStream).ToArray();
            OutStream.SetLength(0);
            return bytes;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        public int Length { get { return (int)BaseStream.Length; } }
        public int Position { get { return (int)BaseStream.Position; } }

        public Vector2 ReadVector2()
        {
            float x = ReadSingle();
            return new Vector2(x, ReadSingle());
        }

        internal void load(byte[] bytes)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
        }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : NetworkGamer
    {
        internal GamerCollection(List<T> list)
            : base(list)
        {
        }
    }

    public class NetworkGamer : Gamer
    {
        internal byte id;
        internal NetworkSession session;
        internal bool ready;
        internal bool wireReady;    // host only: the value a gamer who joins now is told

        public bool IsLocal { get; internal set; }
        public TimeSpan RoundtripTime { get; internal set; }

        /// <summary>
        /// Set on a local gamer, the change also goes to the other copies of the game.
        /// </summary>
        public bool IsReady
        {
            get { return ready; }
            set
            {
                ready = value;
                if (IsLocal && session != null)
                    session.sendFrom(this, NetworkSession.Ready, new byte[] { (byte)(value ? 1 : 0) });
            }
        }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        internal readonly Queue<KeyValuePair<NetworkGamer, byte[]>> inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        public SignedInGamer SignedInGamer { get; internal set; }
        public bool IsDataAvailable { get { return inbox.Count > 0; } }

        /// <summary>
        /// Copies the writer's bytes, empties the writer and sends them as one packet to every
        /// remote gamer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            byte[] bytes = data.take();
            if (session != null)
                session.sendFrom(this, NetworkSession.Data, bytes);
        }

        /// <summary>
        /// Loads exactly one packet into the reader (Position 0, Length n) and returns n.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            if (inbox.Count == 0)
                throw new InvalidOperationException("No packet is waiting.");
            KeyValuePair<NetworkGamer, byte[]> packet = inbox.Dequeue();
            data.load(packet.Value);
            sender = packet.Key;
            return packet.Value.Length;
        }
    }

    public class AvailableNetworkSession
    {
        internal IPEndPoint host;
        internal NetworkSessionType type;
        internal List<SignedInGamer> localGamers;

        public QualityOfService QualityOfService { get; internal set; }
        public int OpenPublicGamerSlots { get; internal set; }
        public int CurrentGamerCount { get; internal set; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection(List<AvailableNetworkSession> list)
            : base(list)
        {
        }
    }

    public class NetworkSession : IDisposable
    {
        // Frame kinds: a frame is [int32 length][byte kind][body].
        const byte Query = 1, Found = 2, Hello = 3, Welcome = 4, Refused = 5, Joined = 6, Left = 7, Start = 8, End = 9;
        internal const byte Ready = 10, Data = 11;
        const string Magic = "KubeBall.Net/1";

        /// <summary>
        /// One TCP link: on the host, one per joined copy; on a client, the link to the host.
        /// </summary>
        class Peer
        {
            public readonly TcpClient tcp;
            public readonly BinaryReader reader;
            public readonly List<NetworkGamer> gamers = new List<NetworkGamer>();

            public Peer(TcpClient _tcp)
            {
                tcp = _tcp;
                tcp.NoDelay = true;
                tcp.SendTimeout = 5000;
                tcp.ReceiveTimeout = 5000;    // until the handshake is over
                reader = new BinaryReader(tcp.GetStream());
            }

            public void write(byte[] frame)
            {
                try
                {
                    tcp.GetStream().Write(frame, 0, frame.Length);
                }
                catch (Exception)
                {
                    tcp.Close();    // its reader thread then reports the loss
                }
            }
        }

        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<GameEndedEventArgs> GameEnded;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
#pragma warning disable CS0067    // never raised: there is no host migration
        public event EventHandler<HostChangedEventArgs> HostChanged;
#pragma warning restore CS0067
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        readonly object sync = new object();    // guards peers, roster and the writes
        readonly ConcurrentQueue<Action> incoming = new ConcurrentQueue<Action>();
        readonly List<NetworkGamer> all = new List<NetworkGamer>();
        readonly List<NetworkGamer> remote = new List<NetworkGamer>();
        readonly List<LocalNetworkGamer> locals = new List<LocalNetworkGamer>();
        readonly List<Peer> peers = new List<Peer>();
        readonly List<NetworkGamer> roster = new List<NetworkGamer>();    // host: the gamers as the I/O threads know them
        readonly NetworkSessionType type;
        readonly bool isHost;
        int maxGamers, privateSlots;
        byte nextId;
        TcpListener listener;
        UdpClient discovery;
        volatile NetworkSessionState state = NetworkSessionState.Lobby;
        volatile bool disposed;

        public NetworkSessionState SessionState { get { return state; } }
        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public GamerCollection<NetworkGamer> RemoteGamers { get; private set; }
        public bool IsDisposed { get { return disposed; } }
        public int BytesPerSecondSent { get { return 0; } }
        public int BytesPerSecondReceived { get { return 0; } }

        public bool IsEveryoneReady
        {
            get
            {
                foreach (NetworkGamer gamer in AllGamers)
                    if (!gamer.IsReady)
                        return false;
                return true;
            }
        }

        NetworkSession(NetworkSessionType _type, bool _isHost)
        {
            type = _type;
            isHost = _isHost;
            AllGamers = new GamerCollection<NetworkGamer>(all);
            LocalGamers = new GamerCollection<LocalNetworkGamer>(locals);
            RemoteGamers = new GamerCollection<NetworkGamer>(remote);
        }

        internal static int DiscoveryPort
        {
            get
            {
                string value = Environment.GetEnvironmentVariable("KUBEBALL_NET_PORT");
                return string.IsNullOrEmpty(value) ? 31300 : int.Parse(value);
            }
        }

        internal static IPAddress DiscoveryAddress
        {
            get
            {
                string value = Environment.GetEnvironmentVariable("KUBEBALL_NET_ADDRESS");
                return string.IsNullOrEmpty(value) ? IPAddress.Loopback : IPAddress.Parse(value);
            }
        }

        internal static void raiseInviteAcceptedForTest(InviteAcceptedEventArgs args)
        {
            EventHandler<InviteAcceptedEventArgs> handler = InviteAccepted;
            if (handler != null)
                handler(null, args);
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> gamers = localGamers == null ? null : new List<SignedInGamer>(localGamers);
            return later(150, () => create(sessionType, gamers, maxGamers, privateGamerSlots), callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return (NetworkSession)StubAsyncResult.end(result);
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> gamers = localGamers == null ? null : new List<SignedInGamer>(localGamers);
            return later(50, () => new AvailableNetworkSessionCollection(find(sessionType, gamers, true)), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return (AvailableNetworkSessionCollection)StubAsyncResult.end(result);
        }

        /// <summary>
        /// Connects and shakes hands synchronously; the session returned is in the Lobby with every
        /// gamer in it, the host first.
        /// </summary>
        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            NetworkSession session = new NetworkSession(availableSession.type, false);
            TcpClient tcp = new TcpClient(availableSession.host.AddressFamily);
            try
            {
                Task connect = tcp.ConnectAsync(availableSession.host.Address, availableSession.host.Port);
                if (Task.WaitAny(new Task[] { connect }, 5000) < 0)
                    throw new TimeoutException("The session did not answer.");
                connect.GetAwaiter().GetResult();
                Peer host = new Peer(tcp);
                host.write(frame(Hello, w =>
                {
                    w.Write((byte)availableSession.localGamers.Count);
                    foreach (SignedInGamer gamer in availableSession.localGamers)
                        w.Write(gamer.Gamertag ?? "");
                }));
                BinaryReader r = readFrame(host);
                byte kind = r.ReadByte();
                if (kind == Refused)
                    throw new InvalidOperationException(r.ReadString());
                if (kind != Welcome)
                    throw new InvalidDataException("The session answered with something else than a welcome.");
                session.state = (NetworkSessionState)r.ReadByte();
                Queue<SignedInGamer> mine = new Queue<SignedInGamer>(availableSession.localGamers);
                for (int i = r.ReadByte(); i > 0; i--)
                    session.add(session.readGamer(r, mine));
                tcp.ReceiveTimeout = 0;
                session.peers.Add(host);
                thread(() => session.readFrom(host));
                return session;
            }
            catch (Exception)
            {
                tcp.Close();
                throw;
            }
        }

        /// <summary>
        /// No invite service here: this joins the first session of any type found on this
        /// machine that has a slot left, public or private.
        /// </summary>
        public static NetworkSession JoinInvited(IEnumerable<SignedInGamer> localGamers)
        {
            List<AvailableNetworkSession> found = find(null, localGamers == null ? null : new List<SignedInGamer>(localGamers), false);
            if (found.Count == 0)
                throw new InvalidOperationException("No session to join was found on this machine.");
            return Join(found[0]);
        }

        /// <summary>
        /// Applies what arrived since the last call and raises the events, on the calling thread.
        /// </summary>
        public void Update()
        {
            Action action;
            while (!disposed && incoming.TryDequeue(out action))
                action();
        }

        public void StartGame()
        {
            if (!isHost || disposed || state != NetworkSessionState.Lobby)
                return;
            lock (sync)
            {
                state = NetworkSessionState.Playing;
                send(frame(Start, null), null);
            }
            queue(started);
        }

        /// <summary>
        /// Back to the Lobby with nobody ready; a no-op unless Playing.
        /// </summary>
        public void EndGame()
        {
            if (!isHost || disposed || state != NetworkSessionState.Playing)
                return;
            lock (sync)
            {
                state = NetworkSessionState.Lobby;
                foreach (NetworkGamer gamer in roster)
                    gamer.wireReady = false;
                send(frame(End, null), null);
            }
            foreach (NetworkGamer gamer in all)
                gamer.ready = false;
            queue(() => raise(GameEnded, new GameEndedEventArgs()));
        }

        /// <summary>
        /// Closes the links; idempotent, safe from any thread and from inside an event handler, and
        /// raises nothing.
        /// </summary>
        public void Dispose()
        {
            List<Peer> closing;
            lock (sync)
            {
                if (disposed)
                    return;
                disposed = true;
                closing = new List<Peer>(peers);
                peers.Clear();
            }
            if (listener != null)
                listener.Stop();
            if (discovery != null)
                discovery.Close();
            foreach (Peer peer in closing)
                peer.tcp.Close();
        }

        static IAsyncResult later(int delay, Func<object> work, AsyncCallback callback, object asyncState)
        {
            StubAsyncResult result = new StubAsyncResult(asyncState);
            thread(() =>
            {
                Thread.Sleep(delay);
                object value;
                try
                {
                    value = work();
                }
                catch (Exception e)
                {
                    value = e;
                }
                result.complete(value, callback);
            });
            return result;
        }

        static void thread(ThreadStart body)
        {
            new Thread(body) { IsBackground = true, Name = "NetworkSession" }.Start();
        }

        static void need(List<SignedInGamer> gamers)
        {
            if (gamers == null || gamers.Count == 0)
                throw new ArgumentException("No signed-in gamer was given to the network session.");
        }

        static NetworkSession create(NetworkSessionType type, List<SignedInGamer> gamers, int maxGamers, int privateSlots)
        {
            need(gamers);
            NetworkSession session = new NetworkSession(type, true);
            session.maxGamers = maxGamers;
            session.privateSlots = privateSlots;
            try
            {
                session.discovery = new UdpClient(new IPEndPoint(DiscoveryAddress, DiscoveryPort));
                session.listener = new TcpListener(DiscoveryAddress, 0);
                session.listener.Start();
            }
            catch (SocketException e)
            {
                session.Dispose();
                throw new InvalidOperationException("Could not host on " + DiscoveryAddress + ":" + DiscoveryPort + " (is a session already hosted on this machine?): " + e.Message, e);
            }
            foreach (SignedInGamer gamer in gamers)
                session.add(new LocalNetworkGamer { SignedInGamer = gamer, Gamertag = gamer.Gamertag, IsLocal = true, id = session.nextId++, session = session });
            session.roster.AddRange(session.all);
            thread(session.answerFinds);
            thread(session.acceptJoins);
            return session;
        }

        /// <summary>
        /// Asks the discovery address for about a second and keeps the sessions that fit.
        /// </summary>
        static List<AvailableNetworkSession> find(NetworkSessionType? type, List<SignedInGamer> gamers, bool publicSlotsOnly)
        {
            need(gamers);
            IPEndPoint target = new IPEndPoint(DiscoveryAddress, DiscoveryPort);
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            List<string> seen = new List<string>();
            byte[] ask = frame(Query, w => w.Write(Magic));
            using (UdpClient udp = new UdpClient(target.AddressFamily))
            {
                for (int round = 0; round < 4; round++)
                {
                    udp.Send(ask, ask.Length, target);
                    Stopwatch clock = Stopwatch.StartNew();
                    while (clock.ElapsedMilliseconds < 250)
                    {
                        try
                        {
                            if (!udp.Client.Poll(10000, SelectMode.SelectRead))
                                continue;
                            IPEndPoint from = null;
                            BinaryReader r = new BinaryReader(new MemoryStream(udp.Receive(ref from)));
                            r.ReadInt32();
                            if (r.ReadByte() != Found || r.ReadString() != Magic)
                                continue;
                            NetworkSessionType sessionType = (NetworkSessionType)r.ReadByte();
                            NetworkSessionState sessionState = (NetworkSessionState)r.ReadByte();
                            int max = r.ReadByte(), privateSlots = r.ReadByte(), count = r.ReadByte();
                            IPEndPoint host = new IPEndPoint(from.Address, r.ReadUInt16());
                            int openPublic = Math.Max(0, max - privateSlots - count);
                            if ((type != null && sessionType != type) || sessionState != NetworkSessionState.Lobby
                                || (publicSlotsOnly ? openPublic : max - count) < 1 || seen.Contains(host.ToString()))
                                continue;
                            seen.Add(host.ToString());
                            found.Add(new AvailableNetworkSession
                            {
                                host = host,
                                type = sessionType,
                                localGamers = gamers,
                                CurrentGamerCount = count,
                                OpenPublicGamerSlots = openPublic,
                                QualityOfService = new QualityOfService { IsAvailable = true, AverageRoundtripTime = clock.Elapsed }
                            });
                        }
                        catch (Exception)
                        {
                            // a refused or garbled datagram: go on listening
                        }
                    }
                }
            }
            return found;
        }

        static byte[] frame(byte kind, Action<BinaryWriter> body)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            w.Write(0);
            w.Write(kind);
            if (body != null)
                body(w);
            byte[] bytes = stream.ToArray();
            BinaryPrimitives.WriteInt32LittleEndian(bytes, bytes.Length - 4);
            return bytes;
        }

        static BinaryReader readFrame(Peer peer)
        {
            int length = peer.reader.ReadInt32();
            if (length < 1 || length > 1 << 20)
                throw new InvalidDataException("Bad frame length.");
            byte[] body = peer.reader.ReadBytes(length);
            if (body.Length < length)
                throw new EndOfStreamException();
            return new BinaryReader(new MemoryStream(body));
        }

        static void writeGamers(BinaryWriter w, List<NetworkGamer> gamers, List<NetworkGamer> theirs)
        {
            w.Write((byte)gamers.Count);
            foreach (NetworkGamer gamer in gamers)
            {
                w.Write(gamer.id);
                w.Write(gamer.Gamertag ?? "");
                w.Write(gamer.wireReady);
                w.Write(theirs != null && theirs.Contains(gamer));
            }
        }

        NetworkGamer readGamer(BinaryReader r, Queue<SignedInGamer> mine)
        {
            byte id = r.ReadByte();
            string tag = r.ReadString();
            bool ready = r.ReadBoolean();
            NetworkGamer gamer = new NetworkGamer();
            if (r.ReadBoolean() && mine != null && mine.Count > 0)
                gamer = new LocalNetworkGamer { SignedInGamer = mine.Dequeue(), IsLocal = true };
            gamer.id = id;
            gamer.Gamertag = tag;
            gamer.ready = ready;
            gamer.session = this;
            return gamer;
        }

        void add(NetworkGamer gamer)
        {
            all.Add(gamer);
            if (gamer.IsLocal)
                locals.Add((LocalNetworkGamer)gamer);
            else
                remote.Add(gamer);
        }

        NetworkGamer gamerWith(byte id)
        {
            return all.Find(gamer => gamer.id == id);
        }

        void queue(Action action)
        {
            if (!disposed)
                incoming.Enqueue(action);
        }

        void raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (!disposed && handler != null)
                handler(this, args);
        }

        void started()
        {
            foreach (LocalNetworkGamer gamer in locals)
                gamer.inbox.Clear();    // packets from before the start belong to the last game
            raise(GameStarted, new GameStartedEventArgs());
        }

        void ended()
        {
            state = NetworkSessionState.Lobby;
            foreach (NetworkGamer gamer in all)
                gamer.ready = false;
            raise(GameEnded, new GameEndedEventArgs());
        }

        void leave(NetworkGamer gamer)
        {
            all.Remove(gamer);
            remote.Remove(gamer);
            raise(GamerLeft, new GamerLeftEventArgs());
        }

        /// <summary>
        /// Sends a frame to every link but one; the caller may already hold the lock.
        /// </summary>
        void send(byte[] bytes, Peer except)
        {
            lock (sync)
            {
                foreach (Peer peer in peers)
                    if (peer != except)
                        peer.write(bytes);
            }
        }

        internal void sendFrom(NetworkGamer gamer, byte kind, byte[] body)
        {
            lock (sync)
            {
                if (kind == Ready)
                    gamer.wireReady = body[0] != 0;
                send(frame(kind, w => { w.Write(gamer.id); w.Write(body); }), null);
            }
        }

        void answerFinds()
        {
            while (!disposed)
            {
                try
                {
                    IPEndPoint from = null;
                    BinaryReader r = new BinaryReader(new MemoryStream(discovery.Receive(ref from)));
                    r.ReadInt32();
                    if (r.ReadByte() != Query || r.ReadString() != Magic)
                        continue;
                    byte[] reply;
                    lock (sync)
                        reply = frame(Found, w =>
                        {
                            w.Write(Magic);
                            w.Write((byte)type);
                            w.Write((byte)state);
                            w.Write((byte)maxGamers);
                            w.Write((byte)privateSlots);
                            w.Write((byte)roster.Count);
                            w.Write((ushort)((IPEndPoint)listener.LocalEndpoint).Port);
                        });
                    discovery.Send(reply, reply.Length, from);
                }
                catch (Exception)
                {
                    // closed by Dispose, or a garbled query
                }
            }
        }

        void acceptJoins()
        {
            while (!disposed)
            {
                try
                {
                    Peer peer = new Peer(listener.AcceptTcpClient());
                    thread(() => readFrom(peer));
                }
                catch (Exception)
                {
                    // closed by Dispose
                }
            }
        }

        void readFrom(Peer peer)
        {
            try
            {
                while (!disposed)
                {
                    BinaryReader r = readFrame(peer);
                    receive(peer, r.ReadByte(), r);
                }
            }
            catch (Exception)
            {
                // closed, dropped, refused or garbled: the link is gone
            }
            lose(peer);
        }

        /// <summary>
        /// On an I/O thread: the host answers and relays at once; what the game sees is queued.
        /// </summary>
        void receive(Peer peer, byte kind, BinaryReader r)
        {
            if (kind == Hello && isHost)
            {
                welcome(peer, r);
            }
            else if (kind == Joined)
            {
                List<NetworkGamer> joined = new List<NetworkGamer>();
                for (int i = r.ReadByte(); i > 0; i--)
                    joined.Add(readGamer(r, null));
                queue(() => joined.ForEach(add));
            }
            else if (kind == Left)
            {
                List<byte> ids = new List<byte>(r.ReadBytes(r.ReadByte()));
                queue(() => ids.ForEach(id => { NetworkGamer gamer = gamerWith(id); if (gamer != null) leave(gamer); }));
            }
            else if (kind == Start)
            {
                queue(() => { state = NetworkSessionState.Playing; started(); });
            }
            else if (kind == End)
            {
                queue(ended);
            }
            else if (kind == Ready || kind == Data)
            {
                byte id = r.ReadByte();
                byte[] body = r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position));
                if (isHost)
                {
                    NetworkGamer from = peer.gamers.Find(gamer => gamer.id == id);
                    if (from == null)
                        return;
                    lock (sync)
                    {
                        if (kind == Ready)
                            from.wireReady = body[0] != 0;
                        send(frame(kind, w => { w.Write(id); w.Write(body); }), peer);
                    }
                }
                queue(() =>
                {
                    NetworkGamer sender = gamerWith(id);
                    if (sender == null)
                        return;
                    if (kind == Ready)
                        sender.ready = body[0] != 0;
                    else
                        foreach (LocalNetworkGamer gamer in locals)
                            gamer.inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(sender, body));
                });
            }
        }

        /// <summary>
        /// The host lets a copy join while in the Lobby with room for its gamers.
        /// </summary>
        void welcome(Peer peer, BinaryReader r)
        {
            List<NetworkGamer> joined = new List<NetworkGamer>();
            lock (sync)
            {
                int count = r.ReadByte();
                string refusal = disposed ? "The session has ended."
                    : state != NetworkSessionState.Lobby ? "The game has already started."
                    : roster.Count + count > maxGamers ? "The session is full."
                    : null;
                if (refusal != null)
                {
                    peer.write(frame(Refused, w => w.Write(refusal)));
                    throw new IOException(refusal);    // ends this link
                }
                for (int i = 0; i < count; i++)
                    joined.Add(new NetworkGamer { Gamertag = r.ReadString(), id = nextId++, session = this });
                roster.AddRange(joined);
                peer.write(frame(Welcome, w => { w.Write((byte)state); writeGamers(w, roster, joined); }));
                send(frame(Joined, w => writeGamers(w, joined, null)), null);
                peer.gamers.AddRange(joined);
                peers.Add(peer);
            }
            peer.tcp.ReceiveTimeout = 0;
            queue(() => joined.ForEach(add));
        }

        /// <summary>
        /// A link closed or dropped: its gamers leave, and a client whose host went also ends.
        /// </summary>
        void lose(Peer peer)
        {
            peer.tcp.Close();
            lock (sync)
            {
                if (!peers.Remove(peer))
                    return;    // never joined, or closed by Dispose
                foreach (NetworkGamer gamer in peer.gamers)
                    roster.Remove(gamer);
                if (isHost)
                    send(frame(Left, w => { w.Write((byte)peer.gamers.Count); peer.gamers.ForEach(gamer => w.Write(gamer.id)); }), null);
            }
            queue(() =>
            {
                foreach (NetworkGamer gamer in isHost ? peer.gamers : new List<NetworkGamer>(remote))
                    leave(gamer);
                if (!isHost)
                {
                    state = NetworkSessionState.Ended;
                    raise(SessionEnded, new NetworkSessionEndedEventArgs());
                }
            });
        }
    }
}
