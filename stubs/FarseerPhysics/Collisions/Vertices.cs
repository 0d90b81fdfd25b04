// Part of a small replacement for the Farseer Physics 2.x API used by the game: a polygon's
// corner list.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>
    /// The corners of a convex polygon, in the body's frame.
    /// </summary>
    public class Vertices : List<Vector2>
    {
        /// <summary>
        /// A width × height rectangle centred on the origin.
        /// </summary>
        public static Vertices CreateSimpleRectangle(float width, float height)
        {
            Vertices vertices = new Vertices();
            vertices.Add(new Vector2(-width / 2, -height / 2));
            vertices.Add(new Vector2(-width / 2, height / 2));
            vertices.Add(new Vector2(width / 2, height / 2));
            vertices.Add(new Vector2(width / 2, -height / 2));
            return vertices;
        }
    }
}
