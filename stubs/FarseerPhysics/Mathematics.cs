// Part of a small replacement for the Farseer Physics 2.x API used by the game: the maths
// namespace, which the game only imports. The game uses the framework's Vector2 and Matrix.
namespace FarseerGames.FarseerPhysics.Mathematics
{
}
