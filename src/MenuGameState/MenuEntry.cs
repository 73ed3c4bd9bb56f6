using System;

namespace MenuGameState
{
    //Classe pour les entry des menus
    class MenuEntry
    {
        string text;

        #region Text
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        #endregion

        public MenuEntry(string text)
        {
            this.text = text;
        }


        #region Selected Handler and On Select Entry
        /// <summary>
        /// Raised when the entry is chosen, carrying the player who chose it.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;
        protected internal virtual void OnSelectEntry(Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }
        #endregion

        #region Update
        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public void Update(MenuScreen sreen, bool isSelected, Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Currently no-op.
        }
        #endregion
        
        #region Draw
        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Microsoft.Xna.Framework.Vector2 position,
                                        bool isSelected, Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Draw the selected entry in saddle brown, otherwise black.
            Microsoft.Xna.Framework.Color color = isSelected ? Microsoft.Xna.Framework.Color.SaddleBrown : Microsoft.Xna.Framework.Color.Black;

            float pulsate = 1;
            // Alpha comes from the screen transition, so the text fades with the screen.
            color = Microsoft.Xna.Framework.Color.FromNonPremultiplied(color.R, color.G, color.B, screen.TransitionAlpha);

            // Modify the alpha to fade text out during transitions.
        
            // Draw text, centered on the middle of each line.
            ScreenManager screenManager = screen.ScreenManager;
            Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch = screenManager.SpriteBatch;
            Microsoft.Xna.Framework.Graphics.SpriteFont font = screenManager.MenuFont;

            // Origin at half the line height centres the text vertically on position; it stays
            // left-aligned horizontally.
            Microsoft.Xna.Framework.Vector2 origin = new Microsoft.Xna.Framework.Vector2(0, font.LineSpacing / 2);

            // Scale is always 1, as pulsate never changes.
            spriteBatch.DrawString(font, text, position, color, 0, origin,
                                   pulsate, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
        
            
        }

        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            // Height is one font line, matching the vertical centring in Draw.
            return screen.ScreenManager.MenuFont.LineSpacing;
        }
        #endregion

    }
}
