/*
 * Holds one level's place on a map screen: its world and level numbers, its unlock value and lock
 * state, and a face marker drawn only while the entry is selected. Callers subscribe to Selected
 * and raise it through OnSelectEntry. LoadContent must run before Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LevelPipelineContent
{
    class LevelEntry
    {
        int worldID;
        int levelID;
        int unlock;
        public Vector2 Position;
        Texture2D faceTexture;
        public bool IsSelected;
        public bool LevelLocked;

        public int Unlock
        {
            get { return unlock; }
            set { unlock = value; }
        }

        public event EventHandler<PlayerIndexEventArgs> Selected;
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        public LevelEntry(int _worldID, int _levelID, Vector2 _position, int _unlock, bool _levelLocked)
        {
            worldID = _worldID;
            levelID = _levelID;
            Position = _position;
            unlock = _unlock;
            LevelLocked = _levelLocked;
        }

        public void LoadContent(ContentManager content)
        {
            faceTexture = content.Load<Texture2D>("Textures/global_map_faceTexture");
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            double time = gameTime.TotalGameTime.TotalSeconds;
            // The sine plus one stays between 0 and 2, so the scale swings from 0.45 to 0.47, with
            // a period of about 1.05 seconds.
            float pulsate = (float)Math.Sin(time * 6) + 1;
            float scale = 0.45f + pulsate * 0.01f;

            // Putting the origin at the texture's bottom centre places the face just above
            // Position, centred on it.
            if (IsSelected)
                spriteBatch.Draw(faceTexture, Position, null, Color.White, 0, new Vector2(faceTexture.Width / 2, faceTexture.Height), scale, SpriteEffects.None, 0);
        }
    }
}
