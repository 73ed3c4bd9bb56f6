/*
 * Draws the level 3 background in two SpriteBatch passes. The first pass draws six sky images,
 * which reuse level 1 sky textures with sky1 and sky2 repeated. The second pass draws three desert
 * ground tiles. The sky pass uses a camera matrix made with 0.6 as the first argument, while the
 * ground pass uses 1. Because the sky is drawn first, the ground is drawn over it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Game2
{
	internal class Level3BG
	{
		private Matrix transfoMatrix;
		private Texture2D[] texturesSky;
		private Vector2[] positionSky;
		private Texture2D[] texturesGround;
		private Vector2[] positionGround;
		public Level3BG()
		{
			this.texturesSky = new Texture2D[6];
			this.texturesSky[0] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level1/sky1");
			this.texturesSky[1] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level1/sky2");
			this.texturesSky[2] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level1/sky3");
			this.texturesSky[3] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level1/sky4");
			this.texturesSky[4] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level1/sky1");
			this.texturesSky[5] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level1/sky2");
			this.positionSky = new Vector2[6];
			// Sky positions are centres, because Draw uses half-size origins, and they step by
			// 2749 on x: 1249 − (−1500) = 2749.
			this.positionSky[0] = new Vector2(-1500f, 0f);
			this.positionSky[1] = new Vector2(1249f, 0f);
			this.positionSky[2] = new Vector2(3998f, 0f);
			this.positionSky[3] = new Vector2(6747f, 0f);
			this.positionSky[4] = new Vector2(9496f, 0f);
			this.positionSky[5] = new Vector2(12245f, 0f);
			this.texturesGround = new Texture2D[3];
			this.texturesGround[0] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level3/desertground1");
			this.texturesGround[1] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level3/desertground2");
			this.texturesGround[2] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level3/desertground3");
			this.positionGround = new Vector2[3];
			// The ground tiles step by 6999 on x and share y 1407, which puts them below the sky
			// row at y 0.
			this.positionGround[0] = new Vector2(0f, 1407f);
			this.positionGround[1] = new Vector2(6999f, 1407f);
			this.positionGround[2] = new Vector2(13998f, 1407f);
		}
		public void Update(GameTime gameTime)
		{
		}
		public void Draw(GameTime gameTime)
		{
			// The matrix is rebuilt every frame so it follows the current camera.
			this.transfoMatrix = Camera.Instance.CreateTransfoMatrix(0.6f, 1f);
			GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, this.transfoMatrix);
			for (int i = 0; i < this.texturesSky.Length; i++)
			{
				// Each sprite is centred on its position by using half its width and height as the
				// origin.
				GameInfo.Instance.ScreenManager.SpriteBatch.Draw(this.texturesSky[i], this.positionSky[i], null, Color.White, 0f, new Vector2(this.texturesSky[i].Width / 2, this.texturesSky[i].Height / 2), 1f, SpriteEffects.None, 0f);
			}
			GameInfo.Instance.ScreenManager.SpriteBatch.End();
			this.transfoMatrix = Camera.Instance.CreateTransfoMatrix(1f, 1f);
			GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, this.transfoMatrix);
			for (int i = 0; i < this.texturesGround.Length; i++)
			{
				GameInfo.Instance.ScreenManager.SpriteBatch.Draw(this.texturesGround[i], this.positionGround[i], null, Color.White, 0f, new Vector2(this.texturesGround[i].Width / 2, this.texturesGround[i].Height / 2), 1f, SpriteEffects.None, 0f);
			}
			GameInfo.Instance.ScreenManager.SpriteBatch.End();
		}
	}
}
