/*
 * Gives a sprite a physics Geom and keeps the two in step. The full constructor loads a texture
 * pair from the content paths "Sprites/type/name" and "Sprites/type/lowres/name". It builds a
 * rectangle Geom from the low-res texture and registers the object in GameInfo's
 * DrawableComponentList. Update drives the Geom only while active. Draw renders at the Geom's
 * position and switches the Geom on or off depending on whether it was drawn. The objective
 * methods edit GameInfo's three parallel objective lists by matching this id.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
namespace Game2
{
	public class DrawableComponent
	{
		protected Matrix transfoMatrix;
		public Texture2D texture;
		public Texture2D textureLowRes;
		public Vector2 position;
		protected string type;
		public string name;
		protected Color color;
		public Vector2 origin;
		public Geom geom;
		public int id;
		protected Random random;
		public Rectangle safeArea = GameInfo.Instance.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
		protected bool active = true;
		protected int intensity = 255;
		protected int alpha = 255;
		protected bool visible = true;
		protected float scale = 1f;
		protected SpriteEffects spriteEffect;
		protected Vector2 startPosition;
		public DrawableComponent()
		{
			GameInfo.Instance.DrawableComponentList.Add(this);
			this.random = new Random();
			this.color = Color.White;
		}
		/// <summary>
		/// Unlike the parameterless constructor, this one neither adds the object to
		/// DrawableComponentList nor creates a Geom.
		/// </summary>
		public DrawableComponent(int id)
		{
			this.random = new Random();
			this.color = Color.White;
		}
		public DrawableComponent(string type, string name, Vector2 position, float rotation, float scale, int intensity, int alpha, bool visible)
		{
			this.type = type;
			this.name = name;
			this.intensity = intensity;
			this.alpha = alpha;
			this.visible = visible;
			this.scale = scale;
			// The start position is stored so Reset can move the Geom back to it.
			this.startPosition = position;
			this.texture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/" + type + "/" + name);
			this.textureLowRes = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/" + type + "/lowres/" + name);
			// Intensity and alpha are read on a 0–255 scale and mapped to 0–1 floats, so intensity
			// 128 with alpha 255 gives grey at about 0.5 with full opacity.
			this.color = new Color(intensity / 255f, intensity / 255f, intensity / 255f, alpha / 255f);
			// The integer division centres the origin, so a 101×50 texture gets the origin (50,
			// 25).
			this.origin = new Vector2(this.texture.Width / 2, this.texture.Height / 2);
			this.geom = new Geom();
			this.geom.CreateRectangleGeom(this.textureLowRes, position);
			this.geom.angle = rotation;
			// The Geom scale is four times the sprite scale, so a sprite scale of 0.5 gives a Geom
			// scale of 2.
			this.geom.scale = 4f * scale;
			this.geom.position = position;
			this.geom.team = 4;
			this.geom.name = name;
			this.geom.notCollidingList.Add(1);
			GameInfo.Instance.DrawableComponentList.Add(this);
			this.random = new Random();
		}
		public virtual void Update(GameTime gameTime)
		{
			if (this.active && this.geom != null)
			{
				this.geom.Update(gameTime);
			}
		}
		public virtual void Draw(GameTime gameTime)
		{
			// Each visible object opens and closes its own SpriteBatch pass with the camera
			// matrix.
			if (this.texture != null && this.active && Camera.Instance.IsObjectVisibleCamera(this.geom.position, this.texture))
			{
				this.geom.Active = true;
				GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, Camera.Instance.CreateTransfoMatrix(1f, 1f));
				GameInfo.Instance.ScreenManager.SpriteBatch.Draw(this.texture, this.geom.position, null, this.color, this.geom.angle, this.origin, this.scale, SpriteEffects.None, 0f);
				GameInfo.Instance.ScreenManager.SpriteBatch.End();
				return;
			}
			// This line is reached when the object was not drawn, so its Geom stays inactive while
			// off camera, inactive or without a texture.
			this.geom.Active = false;
		}
		public virtual void Reset()
		{
			// Reset goes through the property so the Geom is switched back on as well.
			this.Active = true;
			this.geom.position = this.startPosition;
		}
		public bool Active
		{
			get
			{
				return this.active;
			}
			set
			{
				this.active = value;
				if (this.geom != null)
				{
					this.geom.Active = value;
				}
			}
		}
		public void Delete()
		{
			this.Active = false;
			// The Geom is deactivated by id in the physics manager before it is removed.
			PhysicManager.Instance.Deactivate(this.geom.id);
			PhysicManager.Instance.RemoveGeom(this.geom);
		}
		public void UpdateObjectivePosition()
		{
			for (int i = 0; i < GameInfo.Instance.ObjectivesId.Count; i++)
			{
				// Every matching entry is updated, since the three objective lists share one index
				// per objective.
				if (GameInfo.Instance.ObjectivesId[i] == this.id)
				{
					GameInfo.Instance.ObjectivesPositions[i] = this.geom.position;
				}
			}
		}
		public void RemoveObjective()
		{
			for (int i = 0; i < GameInfo.Instance.ObjectivesId.Count; i++)
			{
				if (GameInfo.Instance.ObjectivesId[i] == this.id)
				{
					GameInfo.Instance.ObjectivesId.RemoveAt(i);
					GameInfo.Instance.ObjectivesName.RemoveAt(i);
					GameInfo.Instance.ObjectivesPositions.RemoveAt(i);
					// The current objective becomes the last remaining index, which is -1 once the
					// lists are empty.
					GameInfo.Instance.objective = GameInfo.Instance.ObjectivesPositions.Count - 1;
					// The next entry has moved into i, so i steps back to check it.
					i--;
				}
			}
		}
		public virtual void Dispose()
		{
			this.texture = null;
			this.textureLowRes = null;
			// The check is needed because only the full constructor creates a Geom.
			if (this.geom != null)
			{
				this.geom.Dispose();
				this.geom = null;
			}
			this.random = null;
		}
	}
}
