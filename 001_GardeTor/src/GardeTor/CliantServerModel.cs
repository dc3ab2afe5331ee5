/*
 * Runs an XNA SystemLink network session as a game component, in which one machine hosts and the
 * others join. CreateSession or JoinSession stores the session and hooks its events, and until one
 * succeeds Update does nothing. Each frame the local gamers are updated, then the host writes
 * every gamer's Id into a packet and sends it, and then the session is pumped. After that, each
 * local gamer empties its incoming queue: the host reads client input, and the others read the
 * list of Ids. The protected virtual methods are hooks for subclasses, and the SessionEnded
 * handler disposes the session and sets the field back to null, which Update checks.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace GardeTor
{
    /// <summary>
    /// クライアント/サーバーモデルを実装する
    /// </summary>
    public class CliantServerModel : GameComponent
    {
        /// <summary>
        /// Graphics
        /// </summary>
        GraphicsDevice graphics;

        /// <summary>
        /// Content
        /// </summary>
        ContentManager content;

        /// <summary>
        /// NetworkSession
        /// </summary>
        NetworkSession networkSession;

        /// <summary>
        /// 最大プレイヤー数
        /// </summary>
        int maxGamers = 16;
        /// <summary>
        /// ローカルで何人できるか
        /// </summary>
        int maxLocalGamers = 4;

        /// <summary>
        /// PacketReader
        /// </summary>
        PacketReader packetReader = new PacketReader();
        /// <summary>
        /// PacketWriter
        /// </summary>
        PacketWriter packetWriter = new PacketWriter();

        /// <summary>
        /// Constructor
        /// </summary>
        public CliantServerModel(Game game,GraphicsDevice g,ContentManager c,int mGamers,int mLocalGamers) : base(game)
        {
            graphics = g;
            content = c;
            // These replace the field defaults of 16 and 4, and they are the limits that
            // CreateSession and JoinSession pass to NetworkSession.
            maxGamers = mGamers;
            maxLocalGamers = mLocalGamers;
            // Networking needs the gamer services component, and this check keeps a second one
            // from being added when the game already has one.
            if (!game.Components.OfType<GamerServicesComponent>().Any())
                game.Components.Add(new GamerServicesComponent(game));
        }

        /// <summary>
        /// Initializeはゲームコンポーネントが最初に初期化する時に呼ばれます。
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// Updateはゲームコンポーネントが初期化されて、"Enabled"プロパティがtrueになると毎フレーム呼ばれます。
        /// ネットワークの処理は、Updateから呼ばれるUpdateNetworkSessionを介して処理します。
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // The field is null before a session is created or joined and again after
            // SessionEnded, so the network step is skipped in those states.
            if (networkSession != null)
            {
                UpdateNetworkSession();
            }
            base.Update(gameTime);
        }
        
        /// <summary>
        /// ネットワークの処理を記述する
        /// </summary>
        void UpdateNetworkSession()
        {
            foreach(LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                UpdateLocalGamer(gamer);
            }

            // Only the machine that hosts the session builds and sends the state packet.
            if (networkSession.IsHost)
            {
                UpdateServer();
            }
            // Pumping the session can raise SessionEnded, and its handler sets networkSession to
            // null, so the field is checked again before LocalGamers is read.
            networkSession.Update();
            if (networkSession == null)
                return;

            foreach(LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                // On the host machine the host gamer reads what clients sent, and every other
                // local gamer reads the state the server sent.
                if (gamer.IsHost)
                {
                    ServerReadInputFromClients(gamer);
                }
                else
                {
                    ClientReadGameStateFromServer(gamer);
                }
            }
        }

        /// <summary>
        /// ローカルプレイヤーの処理
        /// </summary>
        /// <param name="gamer">LocalNetworkGamer</param>
        protected virtual void UpdateLocalGamer(LocalNetworkGamer gamer) { }
        /// <summary>
        /// サーバーの処理
        /// </summary>
        protected virtual void UpdateServer()
        {
            // One byte-sized Id is written for every gamer in the session, the host included, so a
            // session of three gamers gives a three-byte packet.
            foreach (NetworkGamer networkGamer in networkSession.AllGamers)
            {
                packetWriter.Write(networkGamer.Id);
            }

            // The cast holds because this runs only when IsHost is true, so the host is a gamer on
            // this machine.
            LocalNetworkGamer server = (LocalNetworkGamer)networkSession.Host;
            // With no recipient given, the data goes to every gamer in the session, and InOrder
            // keeps the packets in the order they were sent.
            server.SendData(packetWriter, SendDataOptions.InOrder);
        }
        /// <summary>
        /// サーバーがクライアントのデータを読み込む処理
        /// </summary>
        /// <param name="gamer">LocalNetworkGamer</param>
        protected virtual void ServerReadInputFromClients(LocalNetworkGamer gamer)
        {
            // The loop runs until the queue is empty, so the packets that arrived since the last
            // frame are all taken in this one.
            while (gamer.IsDataAvailable)
            {
                NetworkGamer remoteGamer;
                gamer.ReceiveData(packetReader, out remoteGamer);

                // Packets sent by gamers on this same machine are passed over, and only remote
                // senders fall into the branch.
                if (!remoteGamer.IsLocal)
                {
                   
                }
            }
        }
        /// <summary>
        /// クライアントがサーバーからゲームの状態のデータを読み込む処理
        /// </summary>
        /// <param name="gamer">LocalNetworkGamer</param>
        protected virtual void ClientReadGameStateFromServer(LocalNetworkGamer gamer)
        {
            while (gamer.IsDataAvailable)
            {
                NetworkGamer sender;
                gamer.ReceiveData(packetReader, out sender);
                // The packet is read as a run of single-byte gamer Ids, in the layout UpdateServer
                // writes, until the reader reaches its end.
                while (packetReader.Position < packetReader.Length)
                {
                    byte gamerId = packetReader.ReadByte();
                    NetworkGamer networkGamer = networkSession.FindGamerById(gamerId);
                }
            }
        }
        
        /// <summary>
        /// ネットワークセッションを作る
        /// 作成に失敗するとエラーメッセージを送る
        /// </summary>
        /// <returns></returns>
        public string CreateSession()
        {
            try
            {
                // The session accepts at most maxLocalGamers gamers from this machine and
                // maxGamers in total.
                networkSession = NetworkSession.Create(NetworkSessionType.SystemLink,
                                                               maxLocalGamers, maxGamers);

                HookSessionEvents();
                // Null means success, and on failure the caller gets the exception text in place
                // of a session.
                return null;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
        /// <summary>
        /// ネットワークセッションを探し、参加する
        /// 参加に失敗するとエラーメッセージを送る
        /// </summary>
        /// <returns></returns>
        public string JoinSession()
        {
            try
            {
                // The using block disposes the search results once the join has been made.
                using (AvailableNetworkSessionCollection availableSessions =
                                    NetworkSession.Find(NetworkSessionType.SystemLink,
                                                        maxLocalGamers, null))
                {
                    if (availableSessions.Count == 0)
                    {
                        // This message is returned instead of an exception when the search finds
                        // nothing.
                        return "No Network Session.";
                    }
                    else
                    {
                        // The first session found is joined, and any others in the results are
                        // ignored.
                        networkSession = NetworkSession.Join(availableSessions[0]);
                        HookSessionEvents();
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
        /// <summary>
        /// サーバーと各クライアントのイベントを作る
        /// </summary>
        void HookSessionEvents()
        {
            // Both CreateSession and JoinSession call this, so the handlers are attached in both
            // roles.
            networkSession.GamerJoined +=
                            new EventHandler<GamerJoinedEventArgs>(GamerJoinedEventHandler);
            networkSession.SessionEnded +=
                new EventHandler<NetworkSessionEndedEventArgs>(SessionEndedEventHandler);
        }
        /// <summary>
        /// 新しいプレイヤーが参加した際の初期化処理を記述する
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">GamerJoinedEventArgs</param>
        protected virtual void GamerJoinedEventHandler(object sender, GamerJoinedEventArgs e)
        {
            int gamerIndex = networkSession.AllGamers.IndexOf(e.Gamer);
        }
        /// <summary>
        /// セッションが終了した時の処理
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">NetworkSessionEndedEventArgs</param>
        void SessionEndedEventHandler(object sender, NetworkSessionEndedEventArgs e)
        {
            // Disposing the session and setting it to null stops Update from touching it, and a
            // new Create or Join is needed to go on.
            networkSession.Dispose();
            networkSession = null;
        }
    }
}
