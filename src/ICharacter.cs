/*
 * Contract for level characters, updated with the player and a ContentManager; CharacterType and
 * Editor are marked to be skipped by the content serializer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace LevelPipelineContent
{
    public interface ICharacter
    {
        [ContentSerializerIgnoreAttribute]
        CharacterType CharacterType { get; }

        [ContentSerializerIgnoreAttribute]
        bool Editor { get; set; }

        Vector2 Position { get; set; }

        void LoadContent(ContentManager content);
        void Update(GameTime gameTime, Player player, ContentManager content);
        void Draw(SpriteBatch spriteBatch);
    }
}
