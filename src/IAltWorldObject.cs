/*
 * Contract for world objects whose Update also needs the player, as HorizontalMoving does to carry
 * it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LevelPipelineContent
{
    public interface IAltWorldObject
    {
        void LoadContent(ContentManager content);
        void Update(GameTime gameTime, Player player);
        void Draw(SpriteBatch spriteBatch);
        Vector2 Position { get; set; }
    }
}
