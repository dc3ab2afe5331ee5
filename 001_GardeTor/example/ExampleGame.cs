/*
 * Demo that asks once whether to open a System Link session. On Yes the server component creates
 * it, and on either answer the client component joins; the screen shows the gamer IDs each one saw
 * join and the bytes the client last received. Each frame the left stick moves a target over the
 * land at ground height and a SimpleCamera follows it. Rays from the target to each AutoCamera
 * candidate are tested against the land model.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using GardeTor.CameraCtrl;
using GardeTor.ModelCtrl;
using Xna31;

namespace GardeTor.Example
{
    //受け取ったゲーマーIDを書き留めるオーダー
    class GamerIdOrder : CliantServerOrder
    {
        /// <summary>
        /// Read by Draw every frame, so both start empty rather than null. joined gets " id"
        /// appended per gamer: IDs 0 and 1 read " 0 1".
        /// </summary>
        public string joined = "", received = "";
        PacketReader packetReader = new PacketReader();

        public GamerIdOrder(Game game) : base(game, game.GraphicsDevice, game.Content, 4, 1)
        {
        }

        protected override void GamerJoinedEventHandler(object sender, GamerJoinedEventArgs e)
        {
            base.GamerJoinedEventHandler(sender, e);
            joined += " " + e.Gamer.Id;
        }

        protected override void ClientReadGameStateFromServer(LocalNetworkGamer gamer)
        {
            while (gamer.IsDataAvailable)
            {
                NetworkGamer sender;
                gamer.ReceiveData(packetReader, out sender);
                // Reset for each packet, so after the loop only the last packet read this frame is
                // shown. Each byte becomes a space-separated decimal, e.g. bytes 3 and 7 give " 3
                // 7".
                received = "";
                while (packetReader.Position < packetReader.Length)
                {
                    received += " " + packetReader.ReadByte();
                }
            }
        }
    }

    public class ExampleGame : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont font;
        PadCtrl padCtrl = new PadCtrl();
        SelectBox selectBox;
        /// <summary>
        /// Stays none until the box returns an answer. After that the box is neither updated nor
        /// drawn again, so create and join run only once.
        /// </summary>
        Selection selection = Selection.none;
        GamerIdOrder server, client;
        string createAnswer = "-", joinAnswer = "-";
        ParallaxLand land;
        Model landModel;
        SimpleCamera camera;
        AutoCamera autoCamera;
        Vector3 target = Vector3.Zero;
        Vector3 autoDirection;

        public ExampleGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("Font");
            selectBox = new SelectBox(GraphicsDevice, font, new Vector2(640, 300), "Open a System Link session?", "Yes", "No");
            server = new GamerIdOrder(this);
            client = new GamerIdOrder(this);
            Components.Add(server);
            Components.Add(client);

            camera = new SimpleCamera(GraphicsDevice, 20f);
            camera.cameraRotation.X = MathHelper.ToRadians(30);
            land = new ParallaxLand(1f, 20f, Content, "land", camera.view * camera.projection);
            landModel = Content.Load<Model>("land");
            autoCamera = new AutoCamera(GraphicsDevice, viewPosition.RIGHT, 10f);
        }

        protected override void Update(GameTime gameTime)
        {
            padCtrl.Update();
            if (selection == Selection.none)
            {
                selection = selectBox.Update(padCtrl);
                if (selection == Selection.yes)
                {
                    // The create happens before the join below, in the same frame. A null answer
                    // is shown as the bracketed label.
                    createAnswer = server.CreateSession() ?? "null (created)";
                }
                if (selection != Selection.none)
                {
                    // Runs for both answers, so on No only a join is tried.
                    joinAnswer = client.JoinSession() ?? "null (joined)";
                }
            }

            //左スティックで注視点を動かし、地面の高さに置く
            target += new Vector3(padCtrl.stickL.X, 0, -padCtrl.stickL.Y) * 0.2f;
            // Stick Y is negated, so pushing up moves toward −Z. X and Z are clamped before the
            // height lookup: a step to X 19.7 becomes 19.5.
            target.X = MathHelper.Clamp(target.X, -19.5f, 19.5f);
            target.Z = MathHelper.Clamp(target.Z, -19.5f, 19.5f);
            target.Y = land.GetLandHeight(target);
            camera.Update(padCtrl, target);

            autoCamera.UpdateChase(padCtrl, target, 0.1f, 10f, 5f);
            autoCamera.UpdateCandidate(target, MathHelper.PiOver4);
            Ray[] rays = new Ray[autoCamera.cameraCanPosition.Length];
            for (int i = 0; i < rays.Length; i++)
            {
                // Direction is the candidate minus the target, left unnormalized, so each ray
                // spans from the target at distance 0 to its candidate at distance 1.
                rays[i] = new Ray(target, autoCamera.cameraCanPosition[i] - target);
            }
            // The land model is tested only at the origin, the place where the land is drawn with
            // the identity world matrix.
            autoDirection = autoCamera.cameraDirection(rays, landModel, new Vector3[] { Vector3.Zero });

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            // Sprite drawing later in the frame changes depth and blend state, so the 3D state is
            // set again before the land each frame.
            GraphicsDevice.RenderState.DepthBufferEnable = true;
            GraphicsDevice.RenderState.AlphaBlendEnable = false;
            land.Draw(Matrix.Identity, camera.view, camera.projection);

            if (selection == Selection.none)
            {
                selectBox.Draw();
            }
            spriteBatch.Begin();
            string str = "CreateSession: " + createAnswer + "\nJoinSession: " + joinAnswer
                + "\nserver joined:" + server.joined + "\nclient joined:" + client.joined + "  received:" + client.received
                + "\ntarget " + target + "  GetLandHeight: " + target.Y.ToString("0.00")
                + "\nSimpleCamera rotation " + camera.cameraRotation + " distance " + camera.cameraDistance.ToString("0.0")
                + "\nAutoCamera candidate 0 " + autoCamera.cameraCanPosition[0] + "  direction " + autoDirection;
            spriteBatch.DrawString(font, str, new Vector2(20, 20), Color.White);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        static void Main(string[] args)
        {
            using (ExampleGame game = new ExampleGame())
            {
                VirtualPad.Attach();
                game.Components.Add(new VirtualPad(game));
                game.Run();
            }
        }
    }
}
