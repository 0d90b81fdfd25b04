namespace LevelPipelineContent
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Collectible item that restores a lost color
    /// </summary>
    public class LostColor : Item
    {
        /// <summary>
        /// Bounce amplitude as a fraction of the sprite height; with a 64-pixel-tall sprite the
        /// body swings up to about 11.5 pixels either way.
        /// </summary>
        private const float BounceHeight = 0.18f;
        private const float BounceRate = 3.0f;
        /// <summary>
        /// Phase shift per unit of X, so pickups placed side by side bob out of step instead of in
        /// unison.
        /// </summary>
        private const float BounceSync = -0.75f;

        private ColorType color;
        private float bounce;
        private SoundEffect sfxLostColor;

        /// <summary>
        /// Color restored by the item
        /// </summary>
        public ColorType ColorType
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// Gets whether or not the token is active
        /// </summary>
        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        /// <summary>
        /// Starts true and is only cleared by PickedUp; nothing here sets it back.
        /// </summary>
        bool active = true;

        // texture for when color is lost
        [ContentSerializerIgnore]
        public Texture2D GreyTexture;

        /// <summary>
        /// Initializes a new instance of the LostColor class.
        /// </summary>
        public LostColor()
        {
        }

        /// <summary>
        /// Initializes a new instance of the LostColor class.
        /// </summary>
        public LostColor(ColorType _color, Vector2 _position, double _rotation, double _scale)
            : base(_position, _rotation, _scale)
        {
            color = _color;
            this.ItemType = ItemType.LostColor;

            // Only Green, Orange and Purple get a texture name; any other color leaves TextureName
            // as the base constructor left it.
            switch (color)
            {
                case ColorType.Green:
                    TextureName = "global_lostcolor_green";
                    break;
                case ColorType.Orange:
                    TextureName = "global_lostcolor_orange";
                    break;
                case ColorType.Purple:
                    TextureName = "global_lostcolor_purple";
                    break;
            }
        }

        /// <summary>
        /// Loads the content for sprite
        /// </summary>
        /// <param name="content">The content manager</param>
        public override void LoadContent(ContentManager content)
        {
            // Repeated here because the parameterless constructor, used when loading from content,
            // never sets the item type or texture name.
            this.ItemType = ItemType.LostColor;

            switch (color)
            {
                case ColorType.Green:
                    TextureName = "global_lostcolor_green";
                    break;
                case ColorType.Orange:
                    TextureName = "global_lostcolor_orange";
                    break;
                case ColorType.Purple:
                    TextureName = "global_lostcolor_purple";
                    break;
            }

            // Must be loaded before PickedUp runs, since PickedUp plays this sound without a null
            // check.
            sfxLostColor = content.Load<SoundEffect>("Audio/sfxLostColor");
            GreyTexture = content.Load<Texture2D>("Textures/global_lostcolor_grey");

            base.LoadContent(content);
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Skipped until a physics body exists, so the item stays still before then.
            if (this.itemBody != null)
            {
                // back-and-forth "bouncing" motion
                double bouncePhase = gameTime.TotalGameTime.TotalSeconds * BounceRate + Position.X * BounceSync;
                // Offset is recomputed from the resting Position each frame, so the bounce never
                // drifts.
                bounce = (float)Math.Sin(bouncePhase) * BounceHeight * Rectangle.Height;
                itemBody.Position = Position + new Vector2(0, bounce);
                // Spin is per frame, not per second, so it turns faster at higher frame rates.
                itemBody.Rotation += 0.01f;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Sent when the item is picked up
        /// </summary>
        /// <param name="player">Player who picked it up</param>
        public override void PickedUp(Player player)
        {
            base.PickedUp(player);
            active = false;
            // Plays at 0.4 volume, with no pitch change and centered pan.
            sfxLostColor.Play(0.4f, 0, 0);
        }
    }
}
