/*
 * Controls the player character. LoadContent builds a Farseer body with three geoms (the main box,
 * a thin foot sensor and a circular shield), along with the animations, two particle emitters and
 * the sounds. Each Update call reads the gamepad and moves the body with forces and impulses,
 * using an OnGround/InAir state and a PlayerAction sub-state. It spends and recharges three mana
 * pools: blue for the speed boost, yellow for floating and red for the shield. It then mirrors the
 * states into display strings. The foot sensor's collision callbacks switch between OnGround and
 * InAir, and Draw renders the poof, the player and the shield. Set Position before LoadContent,
 * and call LoadContent before Update or Draw.
 */
using System;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using KaleidoscopeShared;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;

namespace LevelPipelineContent
{
    public class Player
    {
        #region Properties and Fields
        #region Bodies and Geoms
        //BODIES AND GEOMS
        private FarseerGames.FarseerPhysics.Dynamics.Body playerBody;
        private FarseerGames.FarseerPhysics.Collisions.Geom playerGeom;
        private FarseerGames.FarseerPhysics.Collisions.Geom thresholdGeom;
        private FarseerGames.FarseerPhysics.Collisions.Geom sheildGeom;


        private Vector2 position = Vector2.Zero; //SET POSITION IN CONSTRUCTOR!
        /// <summary>
        /// The foot sensor sits 55 below the body centre. The body is 100 tall, so this 10-tall
        /// sensor spans 50 to 60 below the centre, a strip just under the feet.
        /// </summary>
        private Vector2 thresholdOffset = new Vector2(0f, 55f);


        public FarseerGames.FarseerPhysics.Dynamics.Body PlayerBody { get { return playerBody; } }
        public FarseerGames.FarseerPhysics.Collisions.Geom PlayerGeom { get { return playerGeom; } }
        /// <summary>
        /// The body reads this field only once, in LoadContent. Assign it before that call; a later
        /// assignment does not move the body.
        /// </summary>
        public Vector2 Position { get { return position; } set { position = value; } }
        /// <summary>
        /// The body is 100 tall, so 45 below its centre is 5 units above the bottom edge.
        /// </summary>
        public float Feet { get { return playerBody.Position.Y + 45f; } }
        #endregion

        #region Animations
        //ANIMATIONS
        private AnimatedSprite sprite;

        private Animation idle;
        private Animation run;
        private Animation jump;
        private Animation doubleJump;
        private Animation floating;
        private Animation fall;
        private Animation die;
        private Animation dance;

        private AnimatedSprite poofSprite;
        private Animation poof;
        /// <summary>
        /// Set when a double jump starts and cleared in Update once the poof animation reports
        /// completion. Draw shows the poof only while this is true.
        /// </summary>
        private bool poofing = false;
        #endregion

        #region Movement


        /// <summary>
        /// Only input-driven actions are gated. Animation, emitters, the alive/dead handling and
        /// mana recharge still run while waiting.
        /// </summary>
        public bool Waiting = true; //Prevents performing actions while the player is in the level while in the pre-game stage.

        /// <summary>
        /// The 900 here is replaced by the first non-waiting Update, which sets X to 1600, or to
        /// 2000 while boosting.
        /// </summary>
        private Vector2 runSpeed = new Vector2(900f, 0f);
        private Vector2 airSpeed = new Vector2(1000f, 0f);
        private Vector2 jumpImpulse = new Vector2(0f, -1050f);
        private Vector2 doubleJumpImpulse = new Vector2(0f, -900f);
        private Vector2 floatForce = new Vector2(0f, -1200f);
        /// <summary>
        /// Boosting raises this to 600. The cap applies in the air as well as on the ground.
        /// </summary>
        private float maxSpeed = 400f; //Max speed while running

        #endregion

        #region GamePad States
        /// <summary>
        /// Both initial states read controller One at construction. Update later reads
        /// GameConstants.PlayerIndexInControl instead.
        /// </summary>
        private GamePadState currentPadState = GamePad.GetState(PlayerInput.GetPlayerIndex(PlayerInputController.One));
        /// <summary>
        /// Update copies the current state here at the end of every frame. A button counts as newly
        /// pressed when it is down now and was not down here.
        /// </summary>
        private GamePadState lastPadState = GamePad.GetState(PlayerInput.GetPlayerIndex(PlayerInputController.One));
        #endregion

        #region Audio
        /// <summary>
        /// Counts down to the next footstep sound. It is first set in LoadContent to the clip
        /// length plus 0.14 seconds.
        /// </summary>
        double runTimer;
        private SoundEffect sfxRun, sfxDie, sfxPowersOut;
        /// <summary>
        /// Set after the death sound plays so it is heard once. Resetting it to false lets the
        /// sound play again on the next dead frame.
        /// </summary>
        public bool SoundPlayed = false;
        #endregion

        #region Mana
        //Mana
        private int redMana;
        private int yellowMana;
        private int blueMana;

        private int lastRed;
        private int lastYellow;
        private int lastBlue;

        /// <summary>
        /// Each pool starts full in LoadContent, so the default is 8 points per colour.
        /// </summary>
        private int redCapacity = 8;
        private int yellowCapacity = 8;
        private int blueCapacity = 8;

        private int pigmentsCollected = 0;

        /// <summary>
        /// Every drain step takes one point of the matching colour. Each pool must hold at least
        /// this much before its action can start.
        /// </summary>
        private int runCost = 1; //Blue Mana Cost
        private int shieldCost = 1; //Red Mana Cost
        private int floatCost = 1; //Yellow Mana Cost

        /// <summary>
        /// While an action is held, its delay counts down by frame time, and one point is taken
        /// each time it reaches zero. The delay then resets to 0.5, so about 2 points go per
        /// second; a full pool of 8 lasts roughly 4 seconds. The delay is not reset on release, so
        /// partial progress carries over to the next use.
        /// </summary>
        private double defaultDrainDelay = 0.5d;
        private double yellowDrainDelay = 0.5d;
        private double blueDrainDelay = 0.5d;
        private double redDrainDelay = 0.5d;
        #endregion

        #region State Machine
        private PlayerState playerState; //State machine
        private PlayerVision playerVision; //Determines whether the sprite gets flipped
        private PlayerAction playerAction; //What's happening
        private PlayerAction lastAction;
        #endregion

        #region Game States
        /// <summary>
        /// Text copies of the three states, rewritten at the end of every Update.
        /// </summary>
        public string Vision = "na";
        public string State = "na";
        public string Action = "na";
        #endregion

        /// <summary>
        /// Allows one double jump per airtime. It is cleared only in Update's OnGround branch.
        /// </summary>
        private bool doubleJumped;
        /// <summary>
        /// Incremented once per Update. The foot-sensor callbacks compare against it so that a
        /// separation in the same tick as the landing is ignored.
        /// </summary>
        private ulong ticks;
        private ulong collisionTicks;
        private ulong thresholdCollisionTicks;

        /// <summary>
        /// Seconds until the next point returns. Each frame that a pool is spent, this is reset to
        /// 2.0, so no recharge happens while an action is held.
        /// </summary>
        private double redRechargeTime = 2.0d;
        private double yellowRechargeTime = 2.0d;
        private double blueRechargeTime = 2.0d;
        private double defaultRechargeTime = 2.0d;
        /// <summary>
        /// Subtracted from the 2.0-second period after each recovered point, then reset to zero
        /// once the pool is full. For example, 0.5 gives 1.5 seconds per point after the first. A
        /// value of 2 or more gives a period of zero or less, so one point returns every frame.
        /// </summary>
        private double redMultiplier = 0.0d;
        private double yellowMultiplier = 0.0d;
        private double blueMultiplier = 0.0d;

        #region State Properties

        public PlayerState PlayerState { get { return playerState; } set { playerState = value; } }
        public PlayerVision PlayerVision { get { return playerVision; } set { playerVision = value; } }
        public PlayerAction PlayerAction { get { return playerAction; } set { playerAction = value; } }

        #endregion
        #region Mana Properties
        /// <summary>
        /// Negative values become 0. The value passes through float on the way in.
        /// </summary>
        public double RedMultiplier { get { return redMultiplier; } set { redMultiplier = MathHelper.Max((float)value, 0f); } }
        public double YellowMultiplier { get { return yellowMultiplier; } set { yellowMultiplier = MathHelper.Max((float)value, 0f); } }
        public double BlueMultiplier { get { return blueMultiplier; } set { blueMultiplier = MathHelper.Max((float)value, 0f); } }
        /// <summary>
        /// The 0.5-second floor holds only through these setters. Update writes the fields
        /// directly.
        /// </summary>
        public double RedRechargeTime { get { return redRechargeTime; } set { redRechargeTime = MathHelper.Max((float)value, 0.5f); } }
        public double YellowRechargeTime { get { return yellowRechargeTime; } set { yellowRechargeTime = MathHelper.Max((float)value, 0.5f); } }
        public double BlueRechargeTime { get { return blueRechargeTime; } set { blueRechargeTime = MathHelper.Max((float)value, 0.5f); } }

        /// <summary>
        /// Negative capacities become 0. Lowering a capacity does not reduce the mana already held.
        /// </summary>
        public int RedCapacity { get { return redCapacity; } set { redCapacity = (int)MathHelper.Max(value, 0); } }
        public int YellowCapacity { get { return yellowCapacity; } set { yellowCapacity = (int)MathHelper.Max(value, 0); } }
        public int BlueCapacity { get { return blueCapacity; } set { blueCapacity = (int)MathHelper.Max(value, 0); } }

        /// <summary>
        /// Clamped to 0 through the current capacity. With capacity 8, setting 11 stores 8 and
        /// setting -3 stores 0.
        /// </summary>
        public int RedMana { get { return redMana; } set { redMana = (int)MathHelper.Clamp(value, 0, redCapacity); } }
        public int YellowMana { get { return yellowMana; } set { yellowMana = (int)MathHelper.Clamp(value, 0, yellowCapacity); } }
        public int BlueMana { get { return blueMana; } set { blueMana = (int)MathHelper.Clamp(value, 0, blueCapacity); } }

        #endregion

        public int TotalPigmentsCollected { get { return pigmentsCollected; } set { pigmentsCollected = value; } }
        #endregion

        #region Sheild

        Vector2 MinVector;
        Vector2 MaxVector;

        /// <summary>
        /// Degrees. LoadContent turns them into the unit vectors MinVector and MaxVector.
        /// </summary>
        private double minAngle = -60d;
        private double maxAngle = 60d;

        Texture2D sheildTexture;
        /// <summary>
        /// Read by Draw to decide whether the shield texture is shown.
        /// </summary>
        bool sheildActive;

        /// <summary>
        /// Kept out of XNA content serialization. Both emitters are built in LoadContent.
        /// </summary>
        [ContentSerializerIgnore]
        public CircleEmitter emitter;

        [ContentSerializerIgnore]
        public CircleEmitter ringEmitter;
        #endregion

        #region Int Counters

        /// <summary>
        /// Plain public counters that this class never reads or changes.
        /// </summary>
        public int GreenLanterns;
        public int PurpleLanterns;
        public int OrangeLanterns;
        public int BlackHoles;
        public int Enemies;
        #endregion

        /// <summary>
        /// When false, Update plays the Die animation and sound, turns off the shield and stops the
        /// main geom from colliding.
        /// </summary>
        public bool Alive = true;

        #region Constructor
        /// <summary>
        /// All setup happens in LoadContent, which needs a ContentManager and the shared
        /// Physics.Simulator.
        /// </summary>
        public Player()
        {
        }
        #endregion



        #region Load Content Method
        /// <summary>
        /// Creates the physics objects, sprites, emitters and sounds, and hooks up the collision
        /// callbacks. The body takes its position from the Position field at this point.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            //BODIES AND GEOMS
            playerBody = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, 40f, 100f, 1f);
            // The main geom matches the 40 by 100 body.
            playerGeom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, playerBody, Vertices.CreateSimpleRectangle(40f, 100f), 0f);
            // A 35 by 10 sensor at thresholdOffset. Its collisions decide whether the player is on
            // the ground.
            thresholdGeom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, playerBody, Vertices.CreateSimpleRectangle(35f, 10f), thresholdOffset, 0f, 0f);
            // The shield circle has radius 70, the same radius as the red ring emitter.
            sheildGeom = GeomFactory.Instance.CreateCircleGeom(Physics.Simulator, playerBody, 70f, 4);
            sheildGeom.Tag = "Shield";

            playerBody.Position = position;
            // Tagging the main geom with this object lets other collision code find the Player
            // from a geom.
            playerGeom.Tag = this;
            // Infinite inertia keeps collisions from rotating the body, so it stays upright.
            playerBody.MomentOfInertia = float.PositiveInfinity;
            playerBody.LinearDragCoefficient = 2f;

            playerGeom.FrictionCoefficient = 0.5f;
            playerGeom.RestitutionCoefficient = 0f;
            playerGeom.CollisionCategories = CollisionCategory.Cat1;
            // Both player geoms are in Cat1 and skip Cat1 and Cat3, so they never collide with
            // each other.
            playerGeom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat1 & ~CollisionCategory.Cat3;

            thresholdGeom.CollisionCategories = CollisionCategory.Cat1;
            thresholdGeom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat1 & ~CollisionCategory.Cat3;

            // The shield only meets Cat2 geoms. It starts with collision off, and Update turns
            // collision on while the shield is held.
            sheildGeom.CollisionCategories = CollisionCategory.Cat9;
            sheildGeom.CollidesWith = CollisionCategory.Cat2;
            sheildGeom.CollisionGroup = 10;
            sheildGeom.CollisionEnabled = false;
            sheildGeom.CollisionResponseEnabled = true;
            // With response off, the sensor reports contacts without pushing the body.
            thresholdGeom.CollisionResponseEnabled = false;

            //Iniitate State
            playerVision = PlayerVision.LookingRight;

            // Every pool starts full at its capacity as set before this call.
            redMana = redCapacity;
            yellowMana = yellowCapacity;
            blueMana = blueCapacity;
            // The angle is negated and shifted by 90 degrees, then converted to radians. For -60
            // that gives 150 degrees, so MinVector is about (-0.866, 0.5); for 60 it gives 30
            // degrees, so MaxVector is about (0.866, 0.5).
            double sheildAngleMin = (-minAngle + 90) * (Math.PI / 180);
            double sheildAngleMax = (-maxAngle + 90) * (Math.PI / 180);

            MinVector = new Vector2((float)Math.Cos(sheildAngleMin), (float)Math.Sin(sheildAngleMin));
            MaxVector = new Vector2((float)Math.Cos(sheildAngleMax), (float)Math.Sin(sheildAngleMax));

            #region Sprite Animation

            //SPRITE STUFF
            sprite = new AnimatedSprite(content.Load<Texture2D>("Textures/anim_player"));
            // The sprite starts at the body position that was just set from Position.
            sprite.Position = playerBody.Position;
            sprite.Origin = new Vector2(85f, 150f);
            sprite.Scale = 0.75f;

            poofSprite = new AnimatedSprite(content.Load<Texture2D>("Textures/anim_poof"));
            poofSprite.Position = playerBody.Position;
            poofSprite.Origin = new Vector2(64f, 64f);
            poofSprite.Scale = 0.75f;
            poofSprite.Enemy = true;

            // Must run after both sprites exist, because it adds animations to them.
            LoadAnimations();

            #endregion

            #region Collisions
            //COLLISIONS
            thresholdGeom.OnCollision += new CollisionEventHandler(OnThresholdCollision);
            thresholdGeom.OnSeparation += new SeparationEventHandler(OnThresholdSeparation);
            sheildGeom.OnCollision += new CollisionEventHandler(OnSheildCollision);
            #endregion
            sheildTexture = content.Load<Texture2D>("Textures/global_forcefield");

            // The dust emitter has no fixed colour. Update sets yellow before triggering it for
            // floating and blue for boosting.
            emitter = new CircleEmitter();
            emitter.Budget = 400;
            emitter.Radiate = false;
            emitter.Radius = 40f;
            emitter.ReleaseQuantity = 2;
            emitter.ReleaseScale = new VariableFloat()
            {
                Anchor = 22,
                Variation = 5
            };
            emitter.ReleaseSpeed = new VariableFloat()
            {
                Anchor = 10,
                Variation = 2
            };
            emitter.ReleaseOpacity = 0.5f;
            emitter.Ring = false;

            emitter.Term = 3;
            emitter.ParticleTextureAssetName = "Dust";

            // One opacity modifier instance is added to both emitters.
            OpacityModifier opacOut = new OpacityModifier();
            opacOut.Initial = 0.5f;
            opacOut.Ultimate = 0f;
            emitter.Modifiers.Add(opacOut);

            emitter.Initialize();
            emitter.LoadContent(content);

            // A ring-shaped emitter of radius 70, tinted red, that traces the shield while it is
            // held.
            ringEmitter = new CircleEmitter();
            ringEmitter.Budget = 400;
            ringEmitter.Radiate = true;
            ringEmitter.Radius = 70f;
            ringEmitter.ReleaseQuantity = 3;
            ringEmitter.ReleaseScale = new VariableFloat()
            {
                Anchor = 17,
                Variation = 3
            };
            ringEmitter.ReleaseSpeed = new VariableFloat()
            {
                Anchor = 20,
                Variation = 2
            };
            ringEmitter.ReleaseOpacity = 0.5f;
            ringEmitter.Ring = true;

            ringEmitter.Term = 2;
            ringEmitter.ParticleTextureAssetName = "Dust";
            ringEmitter.ReleaseColour = Color.Red.ToVector3();

            ringEmitter.Modifiers.Add(opacOut);

            ringEmitter.Initialize();
            ringEmitter.LoadContent(content);

            #region Audio

            sfxRun = content.Load<SoundEffect>("Audio/sfxRun");
            // Seeds the footstep countdown. Update resets it with a 0.185-second gap instead.
            runTimer = sfxRun.Duration.TotalSeconds + 0.14d;

            sfxDie = content.Load<SoundEffect>("Audio/sfxTintDie");
            sfxPowersOut = content.Load<SoundEffect>("Audio/sfxPowersOut");
            #endregion
        }
        #endregion


        #region Sprite Animation & Audio Loader
        /// <summary>
        /// Registers the player animations under the names that Update switches between, then adds
        /// the poof animation.
        /// </summary>
        private void LoadAnimations()
        {
            #region Animations

            run = new Animation(AnimationType.Horizontal, 11, 150, 225, 0, 0);
            run.FramesPerSecond = 16;
            sprite.Animations.Add("Run", run);

            idle = new Animation(AnimationType.Horizontal, 6, 163, 225, 0, 225);
            idle.FramesPerSecond = 10;
            sprite.Animations.Add("Idle", idle);

            jump = new Animation(AnimationType.HorizontalNoLoop, 4, 136, 225, 0, 450);
            jump.FramesPerSecond = 10;
            sprite.Animations.Add("Jump", jump);

            // DoubleJump uses the same arguments as Jump, so both show the same frames under
            // different names.
            doubleJump = new Animation(AnimationType.HorizontalNoLoop, 4, 136, 225, 0, 450);
            doubleJump.FramesPerSecond = 10;
            sprite.Animations.Add("DoubleJump", doubleJump);

            floating = new Animation(AnimationType.HorizontalNoLoop, 4, 136, 225, 0, 675);
            floating.FramesPerSecond = 16;
            sprite.Animations.Add("Floating", floating);

            fall = new Animation(AnimationType.HorizontalNoLoop, 4, 136, 225, 0, 900);
            fall.FramesPerSecond = 12;
            sprite.Animations.Add("Fall", fall);

            die = new Animation(AnimationType.HorizontalNoLoop, 4, 150, 225, 0, 1125);
            die.FramesPerSecond = 12;
            sprite.Animations.Add("Die", die);

            dance = new Animation(AnimationType.Horizontal, 8, 119, 225, 0, 1350);
            dance.FramesPerSecond = 12;
            sprite.Animations.Add("Dance", dance);

            // Idle is the starting animation until Update sees the first action change.
            sprite.CurrentAnimationName = "Idle";

            // The poof is a separate sprite with its own single animation, played at the start of
            // each double jump.
            poof = new Animation(AnimationType.HorizontalNoLoop, 5, 128, 128, 0, 0);
            poof.FramesPerSecond = 10;
            poofSprite.Animations.Add("Poof", poof);
            poofSprite.CurrentAnimationName = "Poof";

            #endregion
        }

        #endregion

        #region Update Method
        /// <summary>
        /// Runs one frame in this order: pick an animation, update the sprites, read the pad,
        /// update the emitters, handle movement and actions, then store the pad state, recharge
        /// mana and refresh the state strings. The movement and action section runs only when Alive
        /// is true and Waiting is false.
        /// </summary>
        public void Update(GameTime gameTime, ContentManager content)
        {
            if (Alive)
            {
                // The animation name is assigned only on the frame the action changes, compared
                // with last frame's action. Dance can only be entered by code outside this method.
                if (playerAction != lastAction)
                {
                    switch (playerAction)
                    {
                        case PlayerAction.Idle:
                            sprite.CurrentAnimationName = "Idle";
                            break;

                        case PlayerAction.Run:
                            sprite.CurrentAnimationName = "Run";
                            break;

                        case PlayerAction.Jump:
                            sprite.CurrentAnimationName = "Jump";
                            break;

                        case PlayerAction.DoubleJump:
                            sprite.CurrentAnimationName = "DoubleJump";
                            break;

                        case PlayerAction.Float:
                            sprite.CurrentAnimationName = "Floating";
                            break;

                        case PlayerAction.Fall:
                            sprite.CurrentAnimationName = "Fall";
                            break;

                        case PlayerAction.Dance:
                            sprite.CurrentAnimationName = "Dance";
                            break;
                    }
                }
            }
            else
            {
                // While dead, Die is assigned every frame with RunOnce set, whatever the action.
                die.RunOnce = true;
                sprite.CurrentAnimationName = "Die";

                if (!SoundPlayed)
                {
                    sfxDie.Play(0.4f, 0f, 0f);
                    SoundPlayed = true;
                }

                // The shield is dropped both visually and physically on death.
                sheildActive = false;
                sheildGeom.CollisionEnabled = false;

            }
            // Recorded after the switch, so a change made later in this frame is picked up by next
            // frame's comparison.
            lastAction = playerAction;
            //Flip the sprite when looking left.
            if (playerVision == PlayerVision.LookingLeft)
                sprite.Effects = SpriteEffects.FlipHorizontally;
            else
                sprite.Effects = SpriteEffects.None;

            //Set sprites position to that of the player's body.
            sprite.Position = playerBody.Position;

            // The sprite is moved to the body before updating, so it follows physics from the
            // previous step.
            sprite.Update(gameTime);

            // Checked before the poof sprite updates, so the flag clears one frame after
            // completion is reported.
            if (poofSprite.CurrentAnimation.AnimCompleted)
                poofing = false;

            poofSprite.Update(gameTime);

            //Update Game Ticks

            ticks++;



            //Update controls

            currentPadState = GamePad.GetState(PlayerInput.GetPlayerIndex(GameConstants.PlayerIndexInControl));



            #region Emitters

            // Both emitters are advanced every frame, even when not triggered, so existing
            // particles keep fading.
            emitter.Update((float)gameTime.TotalGameTime.TotalSeconds, (float)gameTime.ElapsedGameTime.TotalSeconds);
            ringEmitter.Update((float)gameTime.TotalGameTime.TotalSeconds, (float)gameTime.ElapsedGameTime.TotalSeconds);

            #endregion

            #region Direction Based Actions

            if (Alive)
            {
                if (!Waiting)
                {
                    #region Running
                    // Ground handling covers running, idling and the first jump. Landing also
                    // restores the double jump here.
                    if (playerState == PlayerState.OnGround)
                    {
                        //If doubleJumped is true, reset it.

                        if (doubleJumped)
                            doubleJumped = false;

                        //Determines if direction is flipped or not.
                        if (currentPadState.ThumbSticks.Left.X < 0)
                        {
                            // Force is applied first, then horizontal speed is capped. The cap is
                            // checked against the velocity before this step's force takes effect.
                            playerBody.ApplyForce(-runSpeed);

                            if (playerBody.LinearVelocity.X < -maxSpeed)
                            {
                                playerBody.LinearVelocity.X = -maxSpeed;
                            }

                            playerVision = PlayerVision.LookingLeft;
                            playerAction = PlayerAction.Run;
                        }

                        else if (currentPadState.ThumbSticks.Left.X > 0)
                        {
                            playerBody.ApplyForce(runSpeed);

                            if (playerBody.LinearVelocity.X > maxSpeed)
                            {
                                playerBody.LinearVelocity.X = maxSpeed;
                            }

                            playerVision = PlayerVision.LookingRight;
                            playerAction = PlayerAction.Run;
                        }
                        else if (currentPadState.ThumbSticks.Left.X == 0)
                        {
                            // Only an exactly centred stick gives Idle. Any other value keeps Run
                            // from the branches above.
                            playerAction = PlayerAction.Idle;
                        }
                        #endregion

                        #region Jumping
                        if (currentPadState.Buttons.A == ButtonState.Pressed)
                        {
                            // Requires a new press, so holding A does not jump again on landing.
                            if (lastPadState.Buttons.A != ButtonState.Pressed)
                            {
                                {
                                    playerBody.ApplyImpulse(jumpImpulse);
                                    playerAction = PlayerAction.Jump;
                                    // The state switches to InAir at once, so the next frame uses
                                    // air handling even before the sensor reports separation.
                                    playerState = PlayerState.InAir;
                                    jump.RunOnce = true;
                                }
                            }
                        }
                        #endregion
                    }
                    else if (playerState == PlayerState.InAir)
                    {
                        #region Check For If Player Is Falling Off Ledge

                        if (playerBody.LinearVelocity.Y > 0 && playerAction == PlayerAction.Run || playerAction == PlayerAction.Idle)
                        {
                            playerAction = PlayerAction.Fall;
                            fall.RunOnce = true;
                        }
                        else if (playerBody.LinearVelocity.Y < 0 && playerAction == PlayerAction.Run || playerAction == PlayerAction.Idle)
                        {
                            playerAction = PlayerAction.Jump;
                            jump.RunOnce = true;
                        }

                        #endregion

                        // In the air, the stick still sets speed and facing but leaves the action
                        // unchanged. airSpeed is never changed by boosting.
                        if (currentPadState.ThumbSticks.Left.X < 0)
                        {
                            playerBody.ApplyForce(-airSpeed);

                            if (playerBody.LinearVelocity.X < -maxSpeed)
                            {
                                playerBody.LinearVelocity.X = -maxSpeed;
                            }

                            playerVision = PlayerVision.LookingLeft;
                        }

                        else if (currentPadState.ThumbSticks.Left.X > 0)
                        {
                            playerBody.ApplyForce(airSpeed);

                            if (playerBody.LinearVelocity.X > maxSpeed)
                            {
                                playerBody.LinearVelocity.X = maxSpeed;
                            }

                            playerVision = PlayerVision.LookingRight;
                        }

                        #region Jumping & Floating States
                        // The airborne action machine. Jump and DoubleJump become Fall once moving
                        // downward (positive Y). A fresh A press gives one double jump. A fresh Y
                        // press with enough yellow mana enters Float, and Float lasts only while Y
                        // stays held.
                        switch (playerAction)
                        {
                            case PlayerAction.Jump:

                                if (playerBody.LinearVelocity.Y > 0)
                                {
                                    playerAction = PlayerAction.Fall;
                                    fall.RunOnce = true;
                                    break;
                                }
                                else
                                {
                                    if (!doubleJumped)
                                    {
                                        if (currentPadState.Buttons.A == ButtonState.Pressed)
                                        {
                                            if (lastPadState.Buttons.A != ButtonState.Pressed)
                                            {
                                                poofSprite.Position = new Vector2(playerBody.Position.X, playerBody.Position.Y + 10f);
                                                poof.RunOnce = true;
                                                poofing = true;
                                                // Zeroing vertical speed first makes the -900
                                                // impulse give the same lift whether the player was
                                                // rising or falling.
                                                playerBody.LinearVelocity.Y = 0;
                                                playerBody.ApplyImpulse(doubleJumpImpulse);

                                                doubleJumped = true;
                                                playerAction = PlayerAction.DoubleJump;
                                                jump.RunOnce = true;
                                                break;
                                            }
                                        }

                                    }
                                    // This is reached only when no double jump fired this frame,
                                    // because a double jump leaves the switch early.
                                    if (yellowMana >= floatCost)
                                    {
                                        if (currentPadState.Buttons.Y == ButtonState.Pressed)
                                        {
                                            if (lastPadState.Buttons.Y != ButtonState.Pressed)
                                            {
                                                playerAction = PlayerAction.Float;
                                                floating.RunOnce = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                break;

                            case PlayerAction.DoubleJump:
                                {
                                    if (playerBody.LinearVelocity.Y > 0)
                                    {
                                        playerAction = PlayerAction.Fall;
                                        fall.RunOnce = true;
                                        break;
                                    }
                                    if (yellowMana >= floatCost)
                                    {
                                        if (currentPadState.Buttons.Y == ButtonState.Pressed)
                                        {
                                            if (lastPadState.Buttons.Y != ButtonState.Pressed)
                                            {
                                                playerAction = PlayerAction.Float;
                                                floating.RunOnce = true;
                                                break;
                                            }
                                        }
                                    }
                                    break;
                                }

                            case PlayerAction.Float:

                                if (yellowMana >= floatCost)
                                {
                                    if (currentPadState.Buttons.Y == ButtonState.Pressed)
                                    {
                                        // A steady upward force is applied each frame while Y is
                                        // held. It is weaker than gravity only if the simulator's
                                        // gravity says so; nothing here caps rising speed.
                                        playerBody.ApplyForce(ref floatForce);
                                        emitter.ReleaseColour = Color.Yellow.ToVector3();
                                        emitter.Trigger(playerBody.Position);
                                        // Resetting the recharge countdown here keeps yellow from
                                        // refilling while floating.
                                        yellowRechargeTime = defaultRechargeTime;
                                        yellowDrainDelay -= gameTime.ElapsedGameTime.TotalSeconds;
                                        if (yellowDrainDelay <= 0)
                                        {
                                            yellowMana -= floatCost;
                                            yellowDrainDelay = defaultDrainDelay;
                                        }
                                        break;
                                    }
                                }
                                // When Y is released or yellow runs out, a fresh A press can still
                                // double jump. Otherwise Float ends as Fall.
                                if (!doubleJumped)
                                {
                                    if (currentPadState.Buttons.A == ButtonState.Pressed)
                                    {
                                        if (lastPadState.Buttons.A != ButtonState.Pressed)
                                        {
                                            poofSprite.Position = new Vector2(playerBody.Position.X, playerBody.Position.Y + 10f);
                                            poof.RunOnce = true;
                                            poofing = true;
                                            playerBody.LinearVelocity.Y = 0;
                                            playerBody.ApplyImpulse(doubleJumpImpulse);

                                            doubleJumped = true;
                                            playerAction = PlayerAction.DoubleJump;
                                            jump.RunOnce = true;
                                            break;
                                        }
                                    }
                                }
                                playerAction = PlayerAction.Fall;
                                fall.RunOnce = true;
                                break;

                            // From a fall, a fresh A press double jumps if it is still available,
                            // and a fresh Y press with enough yellow starts floating.
                            case PlayerAction.Fall:

                                if (!doubleJumped)
                                {
                                    if (currentPadState.Buttons.A == ButtonState.Pressed)
                                    {
                                        if (lastPadState.Buttons.A != ButtonState.Pressed)
                                        {
                                            poofSprite.Position = new Vector2(playerBody.Position.X, playerBody.Position.Y + 10f);
                                            poof.RunOnce = true;
                                            poofing = true;
                                            playerBody.LinearVelocity.Y = 0;
                                            playerBody.ApplyImpulse(doubleJumpImpulse);

                                            doubleJumped = true;
                                            playerAction = PlayerAction.DoubleJump;
                                            jump.RunOnce = true;
                                            break;
                                        }
                                    }
                                }
                                if (yellowMana >= floatCost)
                                {
                                    if (currentPadState.Buttons.Y == ButtonState.Pressed)
                                    {
                                        if (lastPadState.Buttons.Y != ButtonState.Pressed)
                                        {
                                            playerAction = PlayerAction.Float;
                                            floating.RunOnce = true;
                                        }
                                    }
                                }
                                break;
                        }
                        #endregion


                    } //if playerState==InAir;
                    #endregion

                    // The boost reads the X button every frame, on the ground or in the air. The
                    // new speed values take effect from the next frame's movement, because
                    // movement for this frame has already run.
                    if (blueMana >= runCost)
                    {
                        if (currentPadState.Buttons.X == ButtonState.Pressed)
                        {
                            // While boosting, the cap rises to 600 and the ground force to 2000.
                            // Releasing X or running out of blue puts them back to 400 and 1600.
                            if (maxSpeed <= 400f)
                                maxSpeed = 600f;

                            if (runSpeed.X <= 1600f)
                                runSpeed.X = 2000f;

                            emitter.ReleaseColour = Color.Blue.ToVector3();
                            emitter.Trigger(playerBody.Position);
                            // Like the other pools, blue is kept from recharging on every frame
                            // the boost is held.
                            blueRechargeTime = defaultRechargeTime;
                            blueDrainDelay -= gameTime.ElapsedGameTime.TotalSeconds;
                            if (blueDrainDelay <= 0)
                            {
                                blueMana -= runCost;
                                blueDrainDelay = defaultDrainDelay;
                            }
                        }
                        else
                        {
                            maxSpeed = 400f;
                            runSpeed.X = 1600f;
                        }
                    }
                    else
                    {
                        maxSpeed = 400f;
                        runSpeed.X = 1600f;
                    }

                    #region Shield
                    // The shield is switched off unless B was held on both this frame and the
                    // last and red mana remains. The block below turns it back on whenever B is down and red mana
                    // remains, so the shield stays active only while the button is held and mana
                    // lasts.
                    if (currentPadState.Buttons.B != ButtonState.Pressed || lastPadState.Buttons.B != ButtonState.Pressed || redMana < shieldCost)
                    {
                        sheildGeom.CollisionEnabled = false;
                        sheildActive = false;
                    }
                    if (redMana >= shieldCost)
                    {
                        if (currentPadState.Buttons.B == ButtonState.Pressed)
                        {
                            sheildGeom.CollisionEnabled = true;
                            sheildActive = true;

                            // The red ring is triggered each frame the shield is up, drawing it
                            // around the body.
                            ringEmitter.Trigger(playerBody.Position);

                            redRechargeTime = defaultRechargeTime;
                            redDrainDelay -= gameTime.ElapsedGameTime.TotalSeconds;
                            if (redDrainDelay <= 0)
                            {
                                redMana -= shieldCost;
                                redDrainDelay = defaultDrainDelay;
                            }
                        }
                    }
                    #endregion

                    // Footsteps play only in Run. The countdown keeps running in other actions, so
                    // the first step after starting to run can sound at once.
                    runTimer -= gameTime.ElapsedGameTime.TotalSeconds;

                    if (playerAction == PlayerAction.Run && runTimer <= 0d)
                    {
                        sfxRun.Play(0.6f, 0f, 0f);
                        runTimer = sfxRun.Duration.TotalSeconds + 0.185d;
                    }
                }
            }
            else if (!Alive)
            {
                // A dead player's main geom stops colliding. The foot sensor and the body are left
                // as they are.
                playerGeom.CollisionEnabled = false;
            }
            //Set last states of pads to current states.
            lastPadState = currentPadState;

            //Mana Recharges

            lastRed = redMana;
            lastBlue = blueMana;
            lastYellow = yellowMana;

            // Recharge runs whatever Alive or Waiting is. A pool below capacity counts down and
            // gains one point each time the countdown hits zero; a full pool clears its
            // multiplier.
            if (redMana < redCapacity)
            {

                redRechargeTime -= gameTime.ElapsedGameTime.TotalSeconds;

                if (redRechargeTime <= 0)
                {
                    redMana++;
                    redRechargeTime = defaultRechargeTime - redMultiplier;
                }


            }
            else if (redMana >= redCapacity)
            {
                redMultiplier = 0.0d;
            }

            if (blueMana < blueCapacity)
            {

                blueRechargeTime -= gameTime.ElapsedGameTime.TotalSeconds;

                if (blueRechargeTime <= 0)
                {
                    blueMana++;
                    blueRechargeTime = defaultRechargeTime - blueMultiplier;
                }


            }
            else if (blueMana >= blueCapacity)
            {
                blueMultiplier = 0.0d;
            }

            if (yellowMana < yellowCapacity)
            {

                yellowRechargeTime -= gameTime.ElapsedGameTime.TotalSeconds;

                if (yellowRechargeTime <= 0)
                {
                    yellowMana++;
                    yellowRechargeTime = defaultRechargeTime - yellowMultiplier;
                }


            }
            else if (yellowMana >= yellowCapacity)
            {
                yellowMultiplier = 0.0d;
            }

            #region Game States

            //Game States
            switch (playerState)
            {
                case PlayerState.OnGround:
                    State = "OnGround";
                    break;

                case PlayerState.InAir:
                    State = "InAir";
                    break;
            }

            switch (playerVision)
            {
                case PlayerVision.LookingLeft:
                    Vision = "Left";
                    break;

                case PlayerVision.LookingRight:
                    Vision = "Right";
                    break;
            }

            switch (playerAction)
            {
                case PlayerAction.Idle:
                    Action = "Idle";
                    break;

                case PlayerAction.Run:
                    Action = "Run";
                    break;

                case PlayerAction.Jump:
                    Action = "Jump";
                    break;

                case PlayerAction.Fall:
                    Action = "Fall";
                    break;

                case PlayerAction.Float:
                    Action = "Float";
                    break;

                case PlayerAction.DoubleJump:
                    Action = "DoubleJump";
                    break;
            }
            #endregion
        }
        #endregion

        #region Collision Methods

        /// <summary>
        /// Sets OnGround when the foot sensor touches Terrain, an IWorldObject or an
        /// IAltWorldObject that is not a BlackHole, but only while InAir. It records the tick of
        /// the landing. The return value is always true.
        /// </summary>
        public bool OnThresholdCollision(Geom geom1, Geom geom2, ContactList list)
        {
            #region TerrainCollisions
            if (playerState == PlayerState.InAir)
            {
                if (geom1.Tag as Terrain != null || geom1.Tag as IWorldObject != null || geom1.Tag as IAltWorldObject != null)
                {
                    if (geom1.Tag as BlackHole == null)
                    {
                        thresholdCollisionTicks = ticks;
                        playerState = PlayerState.OnGround;
                    }
                }
                else if (geom2.Tag as Terrain != null || geom2.Tag as IWorldObject != null || geom2.Tag as IAltWorldObject != null)
                {

                    if (geom2.Tag as BlackHole == null)
                    {
                        thresholdCollisionTicks = ticks;
                        playerState = PlayerState.OnGround;
                    }
                }

            }
            #endregion

            return true;
        }

        /// <summary>
        /// Switches to InAir when the sensor leaves ground-type objects. A separation while ticks
        /// still equals the landing tick is ignored, so a contact that flickers within one frame
        /// does not undo the landing. Downward speed gives Fall, upward gives Jump, and zero
        /// vertical speed leaves the action unchanged.
        /// </summary>
        public void OnThresholdSeparation(Geom geom1, Geom geom2)
        {
            #region TerrainCollisions
            if (geom1.Tag as Terrain != null || geom1.Tag as IWorldObject != null || geom1.Tag as IAltWorldObject != null)
            {
                if (thresholdCollisionTicks < ticks)
                {
                    playerState = PlayerState.InAir;

                    if (playerBody.LinearVelocity.Y > 0)
                    {
                        playerAction = PlayerAction.Fall;
                    }
                    else if (playerBody.LinearVelocity.Y < 0)
                    {
                        playerAction = PlayerAction.Jump;
                    }
                }

            }
            else if (geom2.Tag as Terrain != null || geom2.Tag as IWorldObject != null || geom2.Tag as IAltWorldObject != null)
            {

                if (thresholdCollisionTicks < ticks)
                {
                    playerState = PlayerState.InAir;

                    if (playerBody.LinearVelocity.Y > 0)
                    {
                        playerAction = PlayerAction.Fall;
                    }
                    else if (playerBody.LinearVelocity.Y < 0)
                    {
                        playerAction = PlayerAction.Jump;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Accepts every shield contact without changing any state. The return value is always
        /// true.
        /// </summary>
        public bool OnSheildCollision(Geom geom1, Geom geom2, ContactList list)
        {
            return true;
        }
        #endregion

        #region Draw Method
        /// <summary>
        /// Draws the poof first so the player covers it, then the shield last so it overlays the
        /// player. The shield is centred on the body with origin (90, 90) and scale 0.875.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (poofing)
                poofSprite.Draw(spriteBatch);

            sprite.Draw(spriteBatch);



            if (sheildActive)
                spriteBatch.Draw(sheildTexture, playerBody.Position, null, Color.White, 0f, new Vector2(90f, 90f), 0.875f, SpriteEffects.None, 0f);
        }
        #endregion
    }
}
