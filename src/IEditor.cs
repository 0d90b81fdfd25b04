/*
 * Members an editor uses to show an object: texture name, loaded texture and rectangle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace LevelPipelineContent
{
    public interface IEditor
    {
        string TextureName { get; set; }
        Rectangle Rectangle { get; set; }
        Texture2D Texture { get; set; }

    }
}
