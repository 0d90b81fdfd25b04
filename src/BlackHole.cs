/*
 * A circular sensor that the player closes by staying inside it and alternately tapping the left
 * and right shoulder buttons. LoadContent builds a Farseer circle body and geom, and its collision
 * and separation handlers switch closingMode on while a Player overlaps it and off when they part.
 * Each Update regrows scale toward 1, lets taps shrink it while closingMode is set, and once scale
 * reaches 0 marks the hole closed, counts it on the player and swaps the looping sound for a
 * closing one. Draw shows the editor texture or two counter-rotating circles sized by scale.
 */
using KaleidoscopeShared;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using System.Xml.Serialization;

namespace LevelPipelineContent
{
    public class BlackHole : IAltWorldObject, IEditor
    {
        /// <summary>
        /// Created in LoadContent rather than read from level data, so Update and the collision
        /// handlers only work after LoadContent has run.
        /// </summary>
        [ContentSerializerIgnore]
        public Body Body;
        [ContentSerializerIgnore]
        public Geom Geom;
        Vector2 position;
        /// <summary>
        /// Read only in LoadContent to size both the body and the geom, so changing Radius
        /// afterwards has no effect on the physics shape.
        /// </summary>
        private double radius = 150;
        float rotation;
        bool closed = false;
        Rectangle rect;
        string textureName;
        /// <summary>
        /// Shrinks as the hole is closed and is also the draw scale; at 1 the circles are drawn at
        /// full texture size.
        /// </summary>
        double scale = 1;
        Texture2D outerCircle, innerCircle;
        [ContentSerializerIgnore]
        public bool Editor { get; set; }

        // Sounds
        private SoundEffect sfxBlackHole, sfxCloseBlackHole;
        private SoundEffectInstance sfxBlackHoleLoop;

        /// <summary>
        /// True only while a Player geom overlaps this geom; button taps count only in this state.
        /// </summary>
        private bool closingMode = false;

        /// <summary>
        /// Tracks whose turn it is: false waits for a left shoulder tap, true waits for a right
        /// one, so taps must alternate.
        /// </summary>
        private bool leftDown = false;

        /// <summary>
        /// Both pad states start from the current state, so a button already held when the object
        /// is built does not count as a new press.
        /// </summary>
        private GamePadState currentPadState = GamePad.GetState(PlayerInput.GetPlayerIndex(PlayerInputController.PlayerOne));
        private GamePadState lastPadState = GamePad.GetState(PlayerInput.GetPlayerIndex(PlayerInputController.PlayerOne));

        public BlackHole()
        {

        }

        /// <summary>
        /// Position must be set before this call, because the body copies it only here.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            Body = BodyFactory.Instance.CreateCircleBody(Physics.Simulator, (float)radius, 0.8f);
            Geom = GeomFactory.Instance.CreateCircleGeom(Physics.Simulator, Body, (float)radius, 20);
            Body.Position = Position;
            Geom.Tag = this;
            Body.IgnoreGravity = true;

            // The geom acts as a sensor: overlaps still raise the events below but nothing is
            // pushed back.
            Geom.CollisionResponseEnabled = false;

            Geom.OnCollision += new CollisionEventHandler(OnCollision);
            Geom.OnSeparation += new SeparationEventHandler(OnSeparation);

            outerCircle = content.Load<Texture2D>("Textures/global_physics_blackhole_outer");
            innerCircle = content.Load<Texture2D>("Textures/global_physics_blackhole_inner");

            sfxBlackHole = content.Load<SoundEffect>("Audio/sfxBlackHole");
            sfxCloseBlackHole = content.Load<SoundEffect>("Audio/sfxCloseBlackHole");

            // One instance is kept so Update can start and stop the same looping sound each frame.
            sfxBlackHoleLoop = sfxBlackHole.CreateInstance();
            sfxBlackHoleLoop.Volume = .2f;
            sfxBlackHoleLoop.IsLooped = true;
        }

        public void Update(GameTime gameTime, Player player)
        {
            // The audible range is a box, 1200 across and 600 up or down from the centre, not a
            // circle; the loop stops outside it.
            if (!closed && MathHelper.Distance(player.PlayerBody.Position.X, Body.Position.X) <= 1200 &&
                MathHelper.Distance(player.PlayerBody.Position.Y, Body.Position.Y) <= 600)
            {
                sfxBlackHoleLoop.Play();
            }
            else
            {
                sfxBlackHoleLoop.Stop();
            }

            // The rotation grows without bound; only its angle matters when drawn.
            rotation += 0.1f;
            if (!closed)
            {
                // The hole regrows by 0.0025 per Update while open. The clamp's lower bound is
                // also what finishes a close: a tap that drives scale to -0.02 becomes -0.0175
                // here, clamps to 0, and the check below closes the hole.
                scale = MathHelper.Clamp((float)scale + 0.0025f, 0, 1);
            }
            // Because the taps are applied after this check, a tap that empties the hole is only
            // acted on in the next Update.
            if (!closed && scale <= 0)
            {
                closed = true;
                player.BlackHoles++;
                sfxBlackHoleLoop.Stop();
                sfxCloseBlackHole.Play(.2f, 0.0f, 0.0f);
            }

            // lastPadState is refreshed every Update even outside closingMode, so a button held
            // while entering the hole is not counted as a new press.
            currentPadState = GamePad.GetState(PlayerInput.GetPlayerIndex(PlayerInputController.PlayerOne));
            if (closingMode && !closed)
            {
                // A press counts only on the frame the button goes from up to down. Each press
                // removes 0.06 while regrowth adds back 0.0025 per Update, so the player gains
                // ground only by pressing more often than once every 24 updates; from full size
                // about 17 alternating taps are needed without regrowth.
                if (!leftDown && currentPadState.Buttons.LeftShoulder == ButtonState.Pressed &&
                    lastPadState.Buttons.LeftShoulder != ButtonState.Pressed)
                {
                    leftDown = true;
                    scale -= .06f;
                }
                else if (leftDown && currentPadState.Buttons.RightShoulder == ButtonState.Pressed &&
                    lastPadState.Buttons.RightShoulder != ButtonState.Pressed)
                {
                    leftDown = false;
                    scale -= .06f;
                }
            }
            lastPadState = currentPadState;
        }

        /// <summary>
        /// Checks both tags because the player's geom may come in as either argument.
        /// </summary>
        bool OnCollision(Geom geom1, Geom geom2, ContactList list)
        {
            if (geom2.Tag is Player || geom1.Tag is Player)
            {
                closingMode = true;
            }
            return true;
        }

        void OnSeparation(Geom geom1, Geom geom2)
        {
            if (geom2.Tag is Player || geom1.Tag is Player)
            {
                closingMode = false;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // In editor mode the plain Texture is drawn with its top-left at Position; in game the
            // circles are centred on it.
            if (Editor)
            {
                spriteBatch.Draw(Texture, Position, Color.White);
            }
            else
            {
                // The two rings spin in opposite directions and share the same scale; their
                // differing layer depths only matter if the SpriteBatch sorts by depth.
                spriteBatch.Draw(outerCircle, position, null, Color.White, rotation, new Vector2(outerCircle.Width / 2, outerCircle.Height / 2), (float)scale, SpriteEffects.None, 1);
                spriteBatch.Draw(innerCircle, position, null, Color.White, -rotation, new Vector2(innerCircle.Width / 2, innerCircle.Height / 2), (float)scale, SpriteEffects.None, 0);
            }
        }

        public Vector2 Position
        {
            get { return position; }
            set { this.position = value; }
        }

        public double Radius
        {
            get { return radius; }
            set { this.radius = value; }
        }

        public double Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        #region editor params
        public Rectangle Rectangle
        {
            get { return this.rect; }
            set { this.rect = value; }
        }

        public string TextureName
        {
            get { return textureName; }
            set { textureName = value; }
        }

        [ContentSerializerIgnore]
        public Texture2D Texture { get; set; }
        #endregion
    }
}
