/*
 * Extends CliantServerModel with fields of its own that have the same names as the base fields and
 * hide them. Most overrides only call the base method, so the frame loop from the base class runs
 * unchanged. ServerReadInputFromClients is the exception: it first empties the host gamer's queue
 * with this class's own packetReader and then calls the base version, so the base loop sees only
 * data that arrived after that.
 */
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
    /// CliantServerModelにオーダー型の対応を加えた物
    /// </summary>
    public class CliantServerOrder : CliantServerModel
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
        public CliantServerOrder(Game game,GraphicsDevice g,ContentManager c,int mGamers,int mLocalGamers) : base(game,g,c,mGamers,mLocalGamers)
        {
            // These set the fields declared here, because the base constructor has already set its
            // own private copies.
            graphics = g;
            content = c;
            maxGamers = mGamers;
            maxLocalGamers = mLocalGamers;
            // The base constructor has already added the component if it was missing, so this
            // check finds one and adds nothing.
            if (!game.Components.OfType<GamerServicesComponent>().Any())
                game.Components.Add(new GamerServicesComponent(game));
        }

        /// <summary>
        /// ベースのクラスに処理を加える
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Runs the frame loop from the base class, which calls the overrides below.
            base.Update(gameTime);
        }

        /// <summary>
        /// ベースのクラスに処理を加える
        /// </summary>
        protected override void UpdateServer()
        {
            base.UpdateServer();
        }
        /// <summary>
        /// ベースのクラスに処理を加える
        /// </summary>
        /// <param name="gamer"></param>
        protected override void UpdateLocalGamer(LocalNetworkGamer gamer)
        {
            base.UpdateLocalGamer(gamer);
        }
        /// <summary>
        /// ベースのクラスに処理を加える
        /// </summary>
        /// <param name="gamer"></param>
        protected override void ClientReadGameStateFromServer(LocalNetworkGamer gamer)
        {
            base.ClientReadGameStateFromServer(gamer);
        }
        /// <summary>
        /// ベースとは少し異なる形で処理を加える
        /// </summary>
        /// <param name="gamer"></param>
        protected override void ServerReadInputFromClients(LocalNetworkGamer gamer)
        {
            // This loop reads with this class's own packetReader and runs before the base method,
            // so it takes every packet that is queued now.
            while (gamer.IsDataAvailable)
            {
                NetworkGamer remoteGamer;
                gamer.ReceiveData(packetReader, out remoteGamer);

                // As in the base class, only packets from remote gamers fall into the branch.
                if (!remoteGamer.IsLocal)
                {
                   
                }
            }
            // The base loop runs after the queue has been emptied above, so it reads only what
            // arrived in between.
            base.ServerReadInputFromClients(gamer);
        }
        
        /// <summary>
        /// ベースのクラスに処理を加える
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void GamerJoinedEventHandler(object sender, GamerJoinedEventArgs e)
        {
            base.GamerJoinedEventHandler(sender, e);
        }
    }
}
