/*
 * A collectible item in one of three colors that bobs in place and, when picked up, strengthens
 * the player's matching color. The color chooses the texture name before the base item loads its
 * content. Update offsets the physics body around Position each frame, and PickedUp adjusts player
 * stats after the base pickup handling.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using KaleidoscopeShared;

namespace LevelPipelineContent
{
    public enum PigmentColor
    {
        Red = 0,
        Yellow,
        Blue,
    }
    public class Pigment : Item
    {
        PigmentColor color;

        /// <summary>
        /// These set the bobbing amplitude as a fraction of the item's rectangle height, the speed
        /// in radians per second, and the phase change per unit of X, so pigments at different X
        /// positions bob out of step.
        /// </summary>
        private const float BounceHeight = 0.18f;
        private const float BounceRate = 3.0f;
        private const float BounceSync = -0.75f;

        float bounce;

        SoundEffect sfxPigment;

        public PigmentColor PigmentColor
        {
            get { return color; }
            set { color = value; }
        }
        public Pigment()
        { }
        public Pigment(PigmentColor _color, Vector2 _position, double _rotation, double _scale) : base(_position, _rotation, _scale)
        {
            color = _color;
            ItemType = LevelPipelineContent.ItemType.Pigment;

            switch (color)
            {
                case PigmentColor.Red:
                    TextureName = "global_pigment_red";
                    break;
                case PigmentColor.Yellow:
                    TextureName = "global_pigment_yellow";
                    break;
                case PigmentColor.Blue:
                    TextureName = "global_pigment_blue";
                    break;
            }
        }
        /// <summary>
        /// The parameterless constructor leaves the texture unset, so the texture name is derived
        /// here from whatever color is assigned by now. It must be set before base.LoadContent
        /// runs.
        /// </summary>
        public override void LoadContent(ContentManager content)
        {
            ItemType = LevelPipelineContent.ItemType.Pigment;

            switch (color)
            {
                case PigmentColor.Red:
                    TextureName = "global_pigment_red";
                    break;
                case PigmentColor.Yellow:
                    TextureName = "global_pigment_yellow";
                    break;
                case PigmentColor.Blue:
                    TextureName = "global_pigment_blue";
                    break;
            }

            sfxPigment = content.Load<SoundEffect>("Audio/sfxPigment");

            base.LoadContent(content);
        }
        public override void Update(GameTime gameTime)
        {
            // Does nothing until itemBody exists. For example, Rectangle.Height 40 gives a swing
            // of up to 7.2 above or below Position. The body moves, while Position, the rest
            // point, is not changed here.
            if (itemBody != null)
            {
                double bouncePhase = gameTime.TotalGameTime.TotalSeconds * BounceRate + Position.X * BounceSync;
                bounce = (float)Math.Sin(bouncePhase) * BounceHeight * Rectangle.Height;

                itemBody.Position = Position + new Vector2(0, bounce);

                base.Update(gameTime);
            }
        }
        public override void PickedUp(Player player)
        {
            base.PickedUp(player);

            switch (color)
            {
                case PigmentColor.Red:
                    // Each pickup adds 0.5 to the multiplier, takes 0.5 from the recharge time and
                    // adds one mana for its color, with no limit applied here.
                    player.RedMultiplier += 0.5;
                    player.RedRechargeTime -= 0.5;
                    player.RedMana += 1;
                    break;
                case PigmentColor.Yellow:
                    player.YellowMultiplier += 0.5;
                    player.YellowRechargeTime -= 0.5;
                    player.YellowMana += 1;
                    break;
                case PigmentColor.Blue:
                    player.BlueMultiplier += 0.5;
                    player.BlueRechargeTime -= 0.5;
                    player.BlueMana += 1;
                    break;
            }

            sfxPigment.Play(0.4f, 0.0f, 0.0f);

            player.TotalPigmentsCollected += 1;
        }
    }
}
