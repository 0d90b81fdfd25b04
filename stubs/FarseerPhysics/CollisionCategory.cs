// Part of a small replacement for the Farseer Physics 2.x API used by the game: the collision
// category flags.
using System;

namespace FarseerGames.FarseerPhysics
{
    /// <summary>
    /// Collision categories. A geom's CollisionCategories says what it is and its CollidesWith
    /// what it accepts. CatN is bit N - 1; All has bits 0 to 30 set, so All ^ CatN clears only
    /// that bit. Only the categories the game uses are listed.
    /// </summary>
    [Flags]
    public enum CollisionCategory
    {
        None = 0,
        All = int.MaxValue,
        Cat1 = 1 << 0,
        Cat2 = 1 << 1,
        Cat3 = 1 << 2,
        Cat4 = 1 << 3,
        Cat9 = 1 << 8,
        Cat21 = 1 << 20,
        Cat22 = 1 << 21,
        Cat31 = 1 << 30
    }
}
