using KaleidoscopeShared;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace LevelPipelineContent
{
    /// <summary>
    /// The Keys that the player collects to unlock the next level
    /// </summary>
    public class Key : Item
    {
        /// <summary>
        /// Basic constructor
        /// </summary>
        public Key()
        {
        }

        private KeyType type;

        /// <summary>
        /// Key constructor
        /// </summary>
        /// <param name="_type"></param>
        /// <param name="_position"></param>
        /// <param name="_rotation"></param>
        /// <param name="_scale"></param>
        public Key(KeyType _type, Vector2 _position, double _rotation, double _scale) : base (_position,_rotation,_scale)
        {
            type = _type;
            // Only the four world types set a texture name; any other value leaves TextureName
            // null and LoadContent then loads "Textures/".
            switch (type)
            {
                case KeyType.World1: TextureName = @"global_key_world1"; break;
                case KeyType.World2: TextureName = @"global_key_world2"; break;
                case KeyType.World3: TextureName = @"global_key_world3"; break;
                case KeyType.World4: TextureName = @"global_key_world4"; break;
            }
        }

        /// <summary>
        /// When the player picks up the key
        /// </summary>
        /// <param name="player"></param>
        public override void PickedUp(Player player)
        {
            // The base call disposes the body and clears the texture before any type specific
            // handling runs.
            base.PickedUp(player);
            switch (type)
            {
                case KeyType.World1: break;

                case KeyType.World2: break;

                case KeyType.World3: break;

                case KeyType.World4: break;
            }
        }
    }
}
