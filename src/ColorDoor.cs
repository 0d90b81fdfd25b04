/*
 * A static rectangular physics obstacle drawn as a golem in one of three colors. It crumbles and
 * stops blocking once an orb of the matching color touches it. LoadContent must run first: it
 * builds the body and geometry in the shared simulator, hooks OnCollision and loads the color's
 * two sprites and two sounds. OnCollision only flags the change (DoorState.Down, the crumble run
 * and a pending sound). Update then plays the sounds once, switches off collision after the
 * crumble animation finishes and advances whichever sprite matches the state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using KaleidoscopeShared;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

namespace LevelPipelineContent
{
    /// <summary>
    /// Chooses both the sprite pair loaded in LoadContent and the only ColorOrbType that can bring
    /// the door down in OnCollision.
    /// </summary>
    public enum ColorDoorType
    {
        Purple = 0,
        Orange,
        Green
    }
    /// <summary>
    /// Staying shows the idle loop and blocks; Down shows the crumble and, once it finishes, lets
    /// bodies pass. Nothing in this class sets a door back from Down to Staying.
    /// </summary>
    public enum DoorState
    {
        Staying = 0,
        Down
    }
    public class ColorDoor : IWorldObject, IEditor
    {
        [ContentSerializerIgnore]
        public Body Body;
        [ContentSerializerIgnore]
        public Geom Geom;

        Vector2 position;
        /// <summary>
        /// Physics size of the door, 350 wide by 420 high, also used to place the sprite origins.
        /// </summary>
        private double height = 420;
        private double width = 350;
        ColorDoorType doorType;
        DoorState doorState;

        #region Sprites
        private AnimatedSprite standingSprite;
        private Animation idle;

        private AnimatedSprite crumbleSprite;
        private Animation crumble;
        #endregion

        SpriteEffects effects;

        SoundEffect rockCrumble;
        SoundEffect rumble;

        /// <summary>
        /// playSound is raised by OnCollision and consumed by Update, while soundPlayed keeps the
        /// sounds from repeating when further matching orbs hit the door.
        /// </summary>
        bool playSound = false;
        bool soundPlayed = false;

        #region Properties
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        public Rectangle Rectangle
        {
            get;
            set;
        }
        public string TextureName
        {
            get;
            set;
        }
        public ColorDoorType ColorDoorType
        {
            get { return doorType; }
            set { doorType = value; }
        }
        public SpriteEffects SpriteEffects
        {
            get { return effects; }
            set { effects = value; }
        }
        /// <summary>
        /// Runtime state excluded from content serialization, so a freshly loaded door starts at
        /// the default value, Staying.
        /// </summary>
        [ContentSerializerIgnore]
        public DoorState DoorState
        {
            get { return doorState; }
            set { doorState = value; }
        }
        [ContentSerializerIgnore]
        public Texture2D Texture
        {
            get;
            set;
        }
        /// <summary>
        /// When true, Draw uses Texture instead of the animated sprites, so Texture must be
        /// assigned whenever Editor is set.
        /// </summary>
        [ContentSerializerIgnore]
        public bool Editor
        {
            get;
            set;
        }
        #endregion
        public ColorDoor()
        {
        }
        public void LoadContent(ContentManager content)
        {
            #region Initiate Farseer Classes
            // The body is static, so collisions never move the door, and the geometry rectangle
            // matches the body size.
            Body = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, (float)width, (float)height, 1f);
            Geom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, Body, Vertices.CreateSimpleRectangle((float)width, (float)height), 0);
            Geom.FrictionCoefficient = 0.5f;
            Geom.Tag = this;
            Body.IsStatic = true;
            // Fan geometries use the same collision group 10; in Farseer, geometries sharing a
            // nonzero group do not collide with each other.
            Geom.CollisionGroup = 10;
            Geom.CollisionEnabled = true;
            Geom.OnCollision += OnCollision;

            // Position must be set before LoadContent; later changes to Position do not move the
            // body or the sprites, which copy Body.Position below.
            Body.Position = Position;
            #endregion

            //Adding sprite images
            switch (doorType)
            {
                // Each color loads its own standing and crumble sheet, and both sprites then get
                // the same effects, position and origin.
                case ColorDoorType.Purple:
                    standingSprite = new AnimatedSprite(content.Load<Texture2D>("Textures/global_golem_purple_standing"));
                    crumbleSprite = new AnimatedSprite(content.Load<Texture2D>("Textures/global_golem_purple_crumble"));
                    break;
                case ColorDoorType.Orange:
                    standingSprite = new AnimatedSprite(content.Load<Texture2D>("Textures/global_golem_orange_standing"));
                    crumbleSprite = new AnimatedSprite(content.Load<Texture2D>("Textures/global_golem_orange_crumble"));
                    break;
                case ColorDoorType.Green:
                    standingSprite = new AnimatedSprite(content.Load<Texture2D>("Textures/global_golem_green_standing"));
                    crumbleSprite = new AnimatedSprite(content.Load<Texture2D>("Textures/global_golem_green_crumble"));
                    break;
            }


            standingSprite.Effects = effects;
            standingSprite.Position = Body.Position;
            // Origin is (250, 255), from width - 100 and height / 2 + 45, shared by both sprites
            // so the crumble lines up with the standing pose.
            standingSprite.Origin = new Vector2((float)width - 100, (float)height / 2 + 45);

            crumbleSprite.Effects = effects;
            crumbleSprite.Position = Body.Position;
            crumbleSprite.Origin = new Vector2((float)width - 100, (float)height / 2 + 45);
            
            // The idle animation loops at 10 frames per second; the crumble animation plays once
            // at 14.
            idle = new Animation(AnimationType.LoopIdle, 8, 4, 500, 500, 0, 0);
            idle.FramesPerSecond = 10;
            standingSprite.Animations.Add("Idle",idle);
            
            crumble = new Animation(AnimationType.PlayOnce,11,4,500,500,0,0);
            crumble.FramesPerSecond = 14;
            crumbleSprite.Animations.Add("Crumble", crumble);

            standingSprite.CurrentAnimationName = "Idle";
            crumbleSprite.CurrentAnimationName = "Crumble";

            //Load Sound Effects
            rockCrumble = content.Load<SoundEffect>("Audio/sfxGolemCrumble");
            rumble = content.Load<SoundEffect>("Audio/sfxRumble");
        }

        #region Update
        public void Update(GameTime gameTime)
        {
            // Collision stays on while the crumble plays and turns off only after
            // crumble.AnimCompleted, so the door keeps blocking until the animation ends.
            if (doorState == DoorState.Down)
                if (crumble.AnimCompleted)
                {
                    Geom.CollisionEnabled = false;
                    Geom.CollisionResponseEnabled = false;
                }

            // Sounds are played here rather than in OnCollision, on the first Update after a
            // matching hit and never again.
            if (playSound && !soundPlayed)
            {
                rockCrumble.Play(0.3f, 0.0f, 0.0f);
                rumble.Play(0.7f, 0.0f, 0.0f);

                playSound = false;
                soundPlayed = true;
            }

            // Only the sprite for the current state is advanced, so the crumble starts moving on
            // the first Update after the state becomes Down.
            switch (doorState)
            {
                case DoorState.Staying:
                    standingSprite.Update(gameTime);
                    break;
                case DoorState.Down:
                    crumbleSprite.Update(gameTime);
                    break;
            }
        }
        #endregion

        #region OnCollision
        /// <summary>
        /// Collision callback for this door's geometry. The orb may arrive as either geom1 or
        /// geom2, so both are checked. A matching color sets Down, arms the crumble through RunOnce
        /// and requests the sound, while a purple orb hitting an orange door changes nothing.
        /// Returning true lets the physics response go ahead, so the orb is still blocked on this
        /// contact.
        /// </summary>
        public bool OnCollision(Geom geom1, Geom geom2, ContactList list)
        {
            if (geom1.Tag is ColorOrb)
            {
                ColorOrb orb = (ColorOrb)geom1.Tag;
                switch (doorType)
                {
                    case ColorDoorType.Purple:
                        if (orb.ColorOrbType == ColorOrbType.Purple)
                        {
                            doorState = DoorState.Down;
                            crumble.RunOnce = true;
                            playSound = true;
                        }
                        break;
                    case ColorDoorType.Orange:
                        if (orb.ColorOrbType == ColorOrbType.Orange)
                        {
                            doorState = DoorState.Down;
                            crumble.RunOnce = true;
                            playSound = true;
                        }
                        break;
                    case ColorDoorType.Green:
                        if (orb.ColorOrbType == ColorOrbType.Green)
                        {
                            doorState = DoorState.Down;
                            crumble.RunOnce = true;
                            playSound = true;
                        }
                        break;
                }
            }
            else
                if (geom2.Tag is ColorOrb)
                {
                    // Same color test as above, for when the orb is the second geometry.
                    ColorOrb orb = (ColorOrb)geom2.Tag;
                    switch (doorType)
                    {
                        case ColorDoorType.Purple:
                            if (orb.ColorOrbType == ColorOrbType.Purple)
                            {
                                doorState = DoorState.Down;
                                crumble.RunOnce = true;
                                playSound = true;
                            }
                            break;
                        case ColorDoorType.Orange:
                            if (orb.ColorOrbType == ColorOrbType.Orange)
                            {
                                doorState = DoorState.Down;
                                crumble.RunOnce = true;
                                playSound = true;
                            }
                            break;
                        case ColorDoorType.Green:
                            if (orb.ColorOrbType == ColorOrbType.Green)
                            {
                                doorState = DoorState.Down;
                                crumble.RunOnce = true;
                                playSound = true;
                            }
                            break;
                    }
                }
            return true;
        }
        #endregion

        #region Draw
        public void Draw(SpriteBatch spriteBatch)
        {
            // The editor view draws Texture centered on position and ignores door state and
            // effects.
            if (Editor)
            {
                spriteBatch.Draw(Texture, position, null, Color.White, 0, new Vector2(Texture.Width / 2, Texture.Height / 2), 1.0f, SpriteEffects.None, 0);
            }
            else
            {
                // The game view draws the sprite matching the door state, already placed at the
                // body position by LoadContent.
                switch (doorState)
                {
                    case DoorState.Staying:
                        standingSprite.Draw(spriteBatch);
                        break;
                    case DoorState.Down:
                        crumbleSprite.Draw(spriteBatch);
                        break;
                        
                }
            }
        }
        #endregion
    }
}
