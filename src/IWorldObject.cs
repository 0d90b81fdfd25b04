/*
 * Contract for world objects updated from game time alone, unlike IAltWorldObject, whose Update
 * also takes the player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LevelPipelineContent
{
    public interface IWorldObject
    {
        void LoadContent(ContentManager content);
        void Update(GameTime gameTime);
        void Draw(SpriteBatch spriteBatch);
        Vector2 Position { get; set; }
    }
}
