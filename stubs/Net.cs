// Stand-in for the console's networking (Microsoft.Xna.Framework.Net). XNA carried sessions over
// Xbox LIVE (PlayerMatch) or the local network (SystemLink); here both session types go through
// this same small replacement, which links two copies of the game running on this machine, a
// host and one client (the game only makes sessions of two):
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
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local, SystemLink, PlayerMatch, Ranked
    }

    public enum NetworkSessionState
    {
        Creating, Lobby, Playing, Ended
    }

    public enum SendDataOptions
    {
        None, Reliable, InOrder, ReliableInOrder, Chat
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

        // The game calls Flush() to start a new packet, so it empties the writer, as SendData does.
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
        internal NetworkSession session;
        internal bool ready;

        public bool IsLocal { get; internal set; }
        public TimeSpan RoundtripTime { get; internal set; }

        // Set on the local gamer, the change also goes to the other copy of the game.
        public bool IsReady
        {
            get { return ready; }
            set
            {
                ready = value;
                if (IsLocal && session != null)
                    session.send(NetworkSession.Ready, w => w.Write(value));
            }
        }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        internal readonly Queue<KeyValuePair<NetworkGamer, byte[]>> inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        public SignedInGamer SignedInGamer { get; internal set; }
        public bool IsDataAvailable { get { return inbox.Count > 0; } }

        // Sends the writer's bytes as one packet, if anyone is there, and empties the writer.
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            byte[] bytes = data.take();
            if (session != null)
                session.send(NetworkSession.Data, w => w.Write(bytes));
        }

        // Loads exactly one packet into the reader (Position 0, Length n) and returns n.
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
        internal SignedInGamer gamer;    // who found it, and joins

        public QualityOfService QualityOfService { get; internal set; }
        public int OpenPublicGamerSlots { get; internal set; }
        public int CurrentGamerCount { get; internal set; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(List<AvailableNetworkSession> list)
            : base(list)
        {
        }

        // A find here holds nothing open once it has answered.
        public void Dispose()
        {
        }
    }

    public class NetworkSession : IDisposable
    {
        // Frame kinds: a frame is [int32 length][byte kind][body].
        const byte Query = 1, Found = 2, Hello = 3, Welcome = 4, Refused = 5, Start = 6, End = 7;
        internal const byte Ready = 8, Data = 9;
        const string Magic = "KubeBall.Net/2";

        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<GameEndedEventArgs> GameEnded;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
#pragma warning disable CS0067    // never raised: there is no host migration
        public event EventHandler<HostChangedEventArgs> HostChanged;
#pragma warning restore CS0067
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        readonly object sync = new object();    // guards the link, the writes and what a joiner is told
        readonly ConcurrentQueue<Action> incoming = new ConcurrentQueue<Action>();
        readonly List<NetworkGamer> all = new List<NetworkGamer>(), remote = new List<NetworkGamer>();
        readonly List<LocalNetworkGamer> locals = new List<LocalNetworkGamer>();
        readonly NetworkSessionType type;
        readonly bool isHost;
        readonly LocalNetworkGamer me;
        int maxGamers, privateSlots;
        TcpClient link;    // to the other copy of the game
        NetworkGamer other;    // the gamer at the other end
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
        public bool IsEveryoneReady { get { return all.TrueForAll(gamer => gamer.IsReady); } }

        internal static int DiscoveryPort { get { return int.Parse(setting("KUBEBALL_NET_PORT", "31300")); } }
        internal static IPAddress DiscoveryAddress { get { return IPAddress.Parse(setting("KUBEBALL_NET_ADDRESS", "127.0.0.1")); } }

        NetworkSession(NetworkSessionType _type, bool _isHost, SignedInGamer gamer)
        {
            type = _type;
            isHost = _isHost;
            me = new LocalNetworkGamer { SignedInGamer = gamer, Gamertag = gamer.Gamertag, IsLocal = true, session = this };
            locals.Add(me);
            AllGamers = new GamerCollection<NetworkGamer>(all);
            LocalGamers = new GamerCollection<LocalNetworkGamer>(locals);
            RemoteGamers = new GamerCollection<NetworkGamer>(remote);
        }

        internal static void raiseInviteAcceptedForTest(InviteAcceptedEventArgs args)
        {
            InviteAccepted?.Invoke(null, args);
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            return later(150, () => create(sessionType, first(localGamers), maxGamers, privateGamerSlots), callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return (NetworkSession)StubAsyncResult.end(result);
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            return later(50, () => new AvailableNetworkSessionCollection(find(sessionType, first(localGamers), true)), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return (AvailableNetworkSessionCollection)StubAsyncResult.end(result);
        }

        // Connects and shakes hands synchronously: the session returned is in the Lobby with both
        // gamers, the host first.
        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            NetworkSession session = new NetworkSession(availableSession.type, false, availableSession.gamer);
            TcpClient tcp = new TcpClient(availableSession.host.AddressFamily);
            try
            {
                Task connect = tcp.ConnectAsync(availableSession.host.Address, availableSession.host.Port);
                if (Task.WaitAny(new Task[] { connect }, 5000) < 0)
                    throw new TimeoutException("The session did not answer.");
                connect.GetAwaiter().GetResult();
                tune(tcp);
                write(tcp, frame(Hello, w => w.Write(session.me.Gamertag ?? "")));
                BinaryReader r = readFrame(tcp);
                byte kind = r.ReadByte();
                if (kind == Refused)
                    throw new InvalidOperationException(r.ReadString());
                if (kind != Welcome)
                    throw new InvalidDataException("The session answered with something else than a welcome.");
                session.other = new NetworkGamer { Gamertag = r.ReadString(), ready = r.ReadBoolean(), session = session };
                session.all.AddRange(new NetworkGamer[] { session.other, session.me });
                session.remote.Add(session.other);
                tcp.ReceiveTimeout = 0;
                session.link = tcp;
                thread(() => session.serve(tcp, false));
                return session;
            }
            catch (Exception)
            {
                tcp.Close();
                throw;
            }
        }

        // No invite service here: this joins the session found on this machine, whatever its type,
        // if it has a slot left, public or private.
        public static NetworkSession JoinInvited(IEnumerable<SignedInGamer> localGamers)
        {
            List<AvailableNetworkSession> found = find(null, first(localGamers), false);
            if (found.Count == 0)
                throw new InvalidOperationException("No session to join was found on this machine.");
            return Join(found[0]);
        }

        // Applies what arrived since the last call and raises the events, on the calling thread.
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
                send(Start, null);
            }
            queue(started);
        }

        // Back to the Lobby with nobody ready; a no-op unless Playing.
        public void EndGame()
        {
            if (!isHost || disposed || state != NetworkSessionState.Playing)
                return;
            lock (sync)
            {
                toLobby();
                send(End, null);
            }
            queue(() => raise(GameEnded, new GameEndedEventArgs()));
        }

        // Idempotent, safe from any thread and from inside an event handler; raises nothing.
        public void Dispose()
        {
            lock (sync)
            {
                if (disposed)
                    return;
                disposed = true;
                if (link != null)
                    link.Close();
            }
            if (listener != null)
                listener.Stop();
            if (discovery != null)
                discovery.Close();
        }

        static string setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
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

        // The game passes a list of its one active gamer, or null when nobody is signed in.
        static SignedInGamer first(IEnumerable<SignedInGamer> gamers)
        {
            SignedInGamer gamer = gamers == null ? null : gamers.FirstOrDefault();
            if (gamer == null)
                throw new ArgumentException("No signed-in gamer was given to the network session.");
            return gamer;
        }

        static NetworkSession create(NetworkSessionType type, SignedInGamer gamer, int maxGamers, int privateSlots)
        {
            NetworkSession session = new NetworkSession(type, true, gamer);
            session.maxGamers = maxGamers;
            session.privateSlots = privateSlots;
            session.all.Add(session.me);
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
            thread(session.answerFinds);
            thread(session.acceptJoins);
            return session;
        }

        // Asks the discovery address for about a second, and keeps the session there if it fits.
        static List<AvailableNetworkSession> find(NetworkSessionType? type, SignedInGamer gamer, bool publicSlotsOnly)
        {
            IPEndPoint target = new IPEndPoint(DiscoveryAddress, DiscoveryPort);
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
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
                            if (r.ReadByte() != Found || r.ReadString() != Magic || found.Count > 0)
                                continue;
                            NetworkSessionType sessionType = (NetworkSessionType)r.ReadByte();
                            NetworkSessionState sessionState = (NetworkSessionState)r.ReadByte();
                            int max = r.ReadByte(), privateSlots = r.ReadByte(), count = r.ReadByte();
                            int openPublic = Math.Max(0, max - privateSlots - count);
                            if ((type == null || sessionType == type) && sessionState == NetworkSessionState.Lobby
                                && (publicSlotsOnly ? openPublic : max - count) >= 1)
                                found.Add(new AvailableNetworkSession
                                {
                                    host = new IPEndPoint(from.Address, r.ReadUInt16()),
                                    type = sessionType,
                                    gamer = gamer,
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

        static BinaryReader readFrame(TcpClient tcp)
        {
            byte[] head = new byte[4];
            tcp.GetStream().ReadExactly(head);
            int length = BinaryPrimitives.ReadInt32LittleEndian(head);
            if (length < 1 || length > 1 << 20)
                throw new InvalidDataException("Bad frame length.");
            byte[] body = new byte[length];
            tcp.GetStream().ReadExactly(body);
            return new BinaryReader(new MemoryStream(body));
        }

        static void tune(TcpClient tcp)
        {
            tcp.NoDelay = true;
            tcp.SendTimeout = 5000;
            tcp.ReceiveTimeout = 5000;    // until the handshake is over
        }

        static void write(TcpClient tcp, byte[] bytes)
        {
            try
            {
                tcp.GetStream().Write(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                tcp.Close();    // its reading thread then reports the loss
            }
        }

        internal void send(byte kind, Action<BinaryWriter> body)
        {
            byte[] bytes = frame(kind, body);
            lock (sync)
            {
                if (link != null)
                    write(link, bytes);
            }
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
            me.inbox.Clear();    // packets from before the start belong to the last game
            raise(GameStarted, new GameStartedEventArgs());
        }

        void toLobby()
        {
            state = NetworkSessionState.Lobby;
            foreach (NetworkGamer gamer in all)
                gamer.ready = false;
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
                            w.Write((byte)(link == null ? 1 : 2));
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
                    TcpClient tcp = listener.AcceptTcpClient();
                    tune(tcp);
                    thread(() => serve(tcp, true));
                }
                catch (Exception)
                {
                    // closed by Dispose
                }
            }
        }

        // Reads a link on its own thread and queues what the game sees for Update. The host
        // answers a joiner's hello here, even while its Update isn't called.
        void serve(TcpClient tcp, bool hello)
        {
            try
            {
                if (hello)
                    welcome(tcp, readFrame(tcp));
                while (!disposed)
                {
                    BinaryReader r = readFrame(tcp);
                    NetworkGamer sender = other;
                    byte kind = r.ReadByte();
                    if (kind == Ready)
                    {
                        bool value = r.ReadBoolean();
                        queue(() => sender.ready = value);
                    }
                    else if (kind == Data)
                    {
                        byte[] body = r.ReadBytes((int)r.BaseStream.Length - 1);
                        queue(() => me.inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(sender, body)));
                    }
                    else if (kind == Start)
                    {
                        queue(() => { state = NetworkSessionState.Playing; started(); });
                    }
                    else if (kind == End)
                    {
                        queue(() => { toLobby(); raise(GameEnded, new GameEndedEventArgs()); });
                    }
                }
            }
            catch (Exception)
            {
                // closed, dropped, refused or garbled: the link is gone
            }
            lose(tcp);
        }

        // The host lets a copy join while in the Lobby with nobody joined yet.
        void welcome(TcpClient tcp, BinaryReader r)
        {
            if (r.ReadByte() != Hello)
                throw new InvalidDataException("The joiner did not say hello.");
            NetworkGamer joined = new NetworkGamer { Gamertag = r.ReadString(), session = this };
            lock (sync)
            {
                string refusal = disposed ? "The session has ended."
                    : state != NetworkSessionState.Lobby ? "The game has already started."
                    : (link == null ? 1 : 2) >= maxGamers ? "The session is full."
                    : null;
                if (refusal != null)
                {
                    write(tcp, frame(Refused, w => w.Write(refusal)));
                    throw new IOException(refusal);    // ends this link
                }
                write(tcp, frame(Welcome, w => { w.Write(me.Gamertag ?? ""); w.Write(me.ready); }));
                link = tcp;
                other = joined;
            }
            tcp.ReceiveTimeout = 0;
            queue(() => { all.Add(joined); remote.Add(joined); });
        }

        // The link closed or dropped: the other gamer leaves; a client whose host went also ends.
        void lose(TcpClient tcp)
        {
            tcp.Close();
            NetworkGamer gone;
            lock (sync)
            {
                if (tcp != link)
                    return;    // a refused joiner
                link = null;
                gone = other;
            }
            queue(() =>
            {
                all.Remove(gone);
                remote.Remove(gone);
                raise(GamerLeft, new GamerLeftEventArgs());
                if (!isHost)
                {
                    state = NetworkSessionState.Ended;
                    raise(SessionEnded, new NetworkSessionEndedEventArgs());
                }
            });
        }
    }
}
