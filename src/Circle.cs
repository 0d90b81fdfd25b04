using Microsoft.Xna.Framework.Content;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using KaleidoscopeShared;

namespace LevelPipelineContent
{
    /// <summary>
    /// A round solid in the scenery: a sprite with a circle body and geom of radius 50 at its
    /// position, set up like the wheel's but static, so it neither falls nor turns.
    /// </summary>
    public class Circle : Sprite, IWorldObject
    {
        #region Fields

        private const float Radius = 50;

        private Body body;
        private Geom geom;

        #endregion

        #region Initialization

        public Circle()
        {
        }

        #endregion

        #region Content

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);

            body = BodyFactory.Instance.CreateCircleBody(Physics.Simulator, Radius, 1);
            geom = GeomFactory.Instance.CreateCircleGeom(Physics.Simulator, body, Radius, 20);
            body.Position = Position;
            body.IsStatic = true;
            geom.FrictionCoefficient = 0.5f;
            geom.Tag = this;
            // The wheel's filter: it ignores geoms in categories 2, 3 and 9.
            geom.CollisionCategories = CollisionCategory.Cat21;
            geom.CollidesWith = CollisionCategory.All ^ CollisionCategory.Cat2 ^ CollisionCategory.Cat3 ^ CollisionCategory.Cat9;
        }

        #endregion
    }
}
