/*
 * A pickup that, once collected, raises the player's red, yellow and blue capacities by 2 each
 * after the base Item handling runs. Item type and texture name are set both in the positioned
 * constructor and in LoadContent, so an instance built with the empty constructor still gets them
 * before its content loads.
 */
using KaleidoscopeShared;
using Microsoft.Xna.Framework;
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
    public class PigmentUpgrade : Item
    {
        /// <summary>
        /// Added to each of the three colour capacities every time PickedUp runs.
        /// </summary>
        int capacityIncrease = 2;
        bool active = true;
        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        public PigmentUpgrade()
        {

        }

        public PigmentUpgrade(Vector2 _position, double _rotation, double _scale)
            : base(_position, _rotation, _scale)
        {
            base.ItemType = ItemType.PigmentUpgrade;
            TextureName = "global_pigmentUpgrade";
        }
        public override void LoadContent(ContentManager content)
        {
            // Set before base.LoadContent so the base class sees this item's type and texture
            // name, even when the empty constructor was used.
            base.ItemType = ItemType.PigmentUpgrade;
            TextureName = "global_pigmentUpgrade";
            base.LoadContent(content);
        }
        public override void PickedUp(Player player)
        {
            // Base handling runs first, then the three capacities grow.
            base.PickedUp(player);
            player.RedCapacity += capacityIncrease;
            player.YellowCapacity += capacityIncrease;
            player.BlueCapacity += capacityIncrease;
        }
    }
}
