/*
 * Draws a texture whose left half is the coloured image and whose right half is the
 * black-and-white image, with placement, rotation and scale. LoadContent must set Texture before
 * Draw, since Draw derives every rectangle from its size. Update can rock the rotation between
 * MinRotation and MaxRotation and can advance a fade-in. Draw reads the fade value to cross-fade
 * from the black-and-white half to the coloured one. ColorToggle skips the blend and shows only
 * the coloured half.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LevelPipelineContent
{
	/// <summary>
	/// The sprite class is designed to replace anything that derives from WorldObject.  It handles most types of 2d textures but does not work with PhysicsSimulatorView textures.
	/// </summary>
	public class Sprite : IEditor
	{
		#region Initialzation

		[ContentSerializerIgnore]
		public bool FadeInActive = false;
		private string assetName;
		private Vector2 position;
		private double rotation = 0.0;
		private double scale = 1;
		/// <summary>
		/// Opacity of the coloured half, clamped to 0–255 when drawn; the black-and-white half gets
		/// 255 minus this. Starting at 1 shows almost entirely black-and-white.
		/// </summary>
		private int alphaValue = 1;
		/// <summary>
		/// Amount added to alphaValue at each fade step.
		/// </summary>
		private int fadeInIncrement = 10;
		private int layer;
		private int layerDepth;
		private int threshold;
		private Rectangle coloredRect;
		private Rectangle bwRect;
		private Rectangle destinationRect;
		private Vector2 colorOrigin;
		private Vector2 bwOrigin;
		/// <summary>
		/// Interval in seconds between fade steps; fadeDelay counts down from it and is reset to it
		/// after each step.
		/// </summary>
		private double deafultFadeDelay = 0.1;
		private double fadeDelay = 0.1;
		/// <summary>
		/// Draw size of one half of the texture after scaling, recomputed on every Draw.
		/// </summary>
		private int dRectWidth = 0;
		private int dRectHeight = 0;
		[ContentSerializerIgnore]
		public bool Colored;
		private SpriteEffects spriteEffects;
		[ContentSerializerIgnore]
		public bool SwayEnabled = false;
		private double maxRotation;
		private double minRotation;
		private double rotIncrement;


		public Sprite()
		{
		}

		public Sprite(string assetName, Vector2 position, Double rotation, double scale, SpriteEffects spriteEffects, int threshold, int layer, int layerDepth)
		{
            this.assetName = assetName;
			this.position = position;
			this.rotation = rotation;
			this.scale = scale;
			this.spriteEffects = spriteEffects;
			this.threshold = threshold;
			this.layer = layer;
			this.layerDepth = layerDepth;
		}

		#endregion Initialzation

		#region Properties

		[ContentSerializerIgnore]
		public bool ColorToggle = false;

		public Vector2 Position
		{
			set { position = value; }
			get { return position; }
		}

		public Rectangle Rectangle { get; set; }

		[ContentSerializerIgnore]
		public Texture2D Texture { get; set; }

		public string TextureName
		{
			set { assetName = value; }
			get { return assetName; }
		}

		public double Rotation
		{
			get { return rotation; }
			set { rotation = value; }
		}

		public double Scale
		{
			get { return scale; }
			set { scale = value; }
		}

		public SpriteEffects Effects
		{
			get { return spriteEffects; }
			set { spriteEffects = value;  }
		}

		[ContentSerializerIgnore]
		public int Threshold
		{
			get { return threshold; }
			set { threshold = value; }
		}

		public int Layer
		{
			get { return layer; }
			set { layer = value; }
		}

		public int LayerDepth
		{
			get { return layerDepth; }
			set { layerDepth = value; }
		}

		[ContentSerializerIgnore]
		public Rectangle DestinationRectangle
		{
			get { return destinationRect; }
			set { destinationRect = value; }
		}

		[ContentSerializerIgnore]
		public double MaxRotation
		{
			get { return maxRotation; }
			// Caps the upper sway bound at 0.4 radians.
			set { maxRotation = Math.Min(value, 0.4); }
		}
		[ContentSerializerIgnore]
		public double MinRotation
		{
			get { return minRotation; }
			// Caps the lower sway bound at -0.4 radians.
			set { minRotation = Math.Max(value, -0.4); }
		}
		[ContentSerializerIgnore]
		public double RotationIncrement
		{
			get { return rotIncrement; }
			// Caps the step at 0.01 radians per Update; negative values are not limited.
			set { rotIncrement = Math.Min(value, 0.01); }
		}
	   [ContentSerializerIgnore]
        public bool Editor { get; set; }

		#endregion Properties

		#region Content

		/// <summary>
		/// We are not using this for the map editor.
		/// </summary>
		public virtual void LoadContent(ContentManager Content)
		{
			// assetName is relative to the Textures folder; for example "tree" loads
			// "Textures/tree".
			Texture = Content.Load<Texture2D>("Textures/" + assetName);
		}

		#endregion Content

		#region Update

		/// <summary>
		/// In this case we are using this for our animation that is applied to the background.
		/// </summary>
		public virtual void Update(GameTime gameTime)
		{
			if(SwayEnabled)
				Sway();
			if(FadeInActive)
				FadeIn(gameTime);
		}

		private void Sway()
		{
			// The bounds are tested before stepping, so rotation can pass a bound by up to one
			// increment before reversing. For example, with max 0.4 and step 0.01, 0.395 becomes
			// 0.405, and the next Update turns the step to -0.01.
			if(rotation >= maxRotation || rotation <= minRotation)
				rotIncrement *= -1;
			rotation += rotIncrement;
		}

		#endregion Update

		#region Draw
		/// <summary>
		/// Draw our animated background object.
		/// </summary>
		/// <param name="spriteBatch"></param>
		public virtual void Draw(SpriteBatch spriteBatch)
		{

			// Only half the width is used because each draw shows one half. For example, a 200×100
			// texture at scale 1.5 gives (int)(100*1.5)=150 by 150.
			dRectWidth = (int)(Texture.Width / 2 * scale);
			dRectHeight = (int)(Texture.Height * scale);

			if (this.SwayEnabled)
			{
				// For swaying sprites the origin is the bottom centre of the half, so rotation
				// pivots around the base rather than the middle.
				destinationRect = new Rectangle((int)position.X - (dRectWidth / 2), (int)position.Y, dRectWidth, dRectHeight);
				coloredRect = new Rectangle(0, 0, Texture.Width / 2, Texture.Height);
				bwRect = new Rectangle(Texture.Width / 2, 0, Texture.Width / 2, Texture.Height);
				colorOrigin = new Vector2(coloredRect.Width / 2, coloredRect.Height);
				bwOrigin = new Vector2(bwRect.Width / 2, bwRect.Height);
			}
			else
			{
				if (this.TextureName.Contains("dirt_"))
				{
					destinationRect = new Rectangle((int)position.X - (dRectWidth / 2), (int)position.Y - (dRectHeight / 2), dRectWidth, dRectHeight);
                    // Textures whose name contains "dirt_" drop one pixel column on each side of
                    // the split, so neither source rectangle touches the seam.
                    coloredRect = new Rectangle(0, 0, Texture.Width / 2 - 1, Texture.Height);
                    bwRect = new Rectangle(Texture.Width / 2 + 1, 0, Texture.Width / 2 - 1, Texture.Height);
					colorOrigin = new Vector2(coloredRect.Width / 2, coloredRect.Height / 2);
					bwOrigin = new Vector2(bwRect.Width / 2, bwRect.Height / 2);
				}
				else
				{
					destinationRect = new Rectangle((int)position.X - (dRectWidth / 2), (int)position.Y - (dRectHeight / 2), dRectWidth, dRectHeight);
                    coloredRect = new Rectangle(0, 0, Texture.Width / 2, Texture.Height);
                    bwRect = new Rectangle(Texture.Width / 2, 0, Texture.Width / 2, Texture.Height);
					colorOrigin = new Vector2(coloredRect.Width / 2, coloredRect.Height / 2);
					bwOrigin = new Vector2(bwRect.Width / 2, bwRect.Height / 2);
				}
			}

			// The draw location adds half the size back to the destination rectangle, so the
			// origin lands at Position.
			if(ColorToggle)
				spriteBatch.Draw(Texture, new Rectangle(destinationRect.X + (dRectWidth / 2), destinationRect.Y + (dRectHeight / 2), dRectWidth, dRectHeight), coloredRect, Color.White, (float)rotation, colorOrigin, spriteEffects, 1.0f);
			else
			{
				// The two halves use complementary opacity. For example, alphaValue 128 draws
				// black-and-white at 127/255 and coloured at 128/255 on top.
				spriteBatch.Draw(Texture, new Rectangle(destinationRect.X + (dRectWidth / 2), destinationRect.Y + (dRectHeight / 2), dRectWidth, dRectHeight), bwRect, Color.White * ((255 - MathHelper.Clamp(alphaValue, 0, 255)) / 255f), (float)rotation, bwOrigin, spriteEffects, 0f);
				spriteBatch.Draw(Texture, new Rectangle(destinationRect.X + (dRectWidth / 2), destinationRect.Y + (dRectHeight / 2), dRectWidth, dRectHeight), coloredRect, Color.White * (MathHelper.Clamp(alphaValue, 0, 255) / 255f), (float)rotation, colorOrigin, spriteEffects, 1f);
			}
		}

		public void FadeIn(GameTime gameTime)
		{
			// Each time the countdown reaches zero, alpha rises by one increment. From 1, it takes
			// 26 steps (1+260=261≥255), about 2.6 seconds, before FadeInActive turns off.
			// alphaValue is not reset, and overshoot above 255 is clamped in Draw.
			fadeDelay -= gameTime.ElapsedGameTime.TotalSeconds;
			if (fadeDelay <= 0)
			{
				fadeDelay = deafultFadeDelay;
				alphaValue += fadeInIncrement;
				if (alphaValue >= 255)
					FadeInActive = false;
			}
		}

		#endregion Draw
	}
}
