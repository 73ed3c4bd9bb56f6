/*
 * Base for gamepad menus: it holds a list of entries and the index of the selected one.
 * HandleInput moves the selection up or down with wraparound and plays a sound. It passes a select
 * press to the chosen entry and a cancel press to OnCancel. Update and Draw tell each entry
 * whether it is highlighted, and Draw stacks the entries downward from a fixed point by their
 * heights.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using EasyStorage;

namespace MenuGameState
{
    abstract class MenuScreen : GameScreen
    {

        #region Fields

        List<MenuEntry> menuEntries = new List<MenuEntry>();
        /// <summary>
        /// Index into menuEntries of the highlighted entry.
        /// </summary>
        int selectedEntry = 0;
        string menuTitle;

        #endregion

        #region Properties

        protected IList<MenuEntry> MenuEntries
        {
            get{return menuEntries;}
        }

        #endregion

        #region Initialization

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            if (input.IsMenuUp(ControllingPlayer))
            {
                Game2.SoundManagerMenu.Instance.PlaySound(Game2.SoundInMenu.change);
                // Moving up from the first entry wraps to the last, e.g. 0 becomes 4 with five
                // entries.
                selectedEntry--;

                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                Game2.SoundManagerMenu.Instance.PlaySound(Game2.SoundInMenu.change);

                // Moving down from the last entry wraps back to 0.
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            PlayerIndex playerIndex;

            // If player press A, play SOUND and select the entry
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                Game2.SoundManagerMenu.Instance.PlaySound(Game2.SoundInMenu.select);
                OnSelectEntry(selectedEntry, playerIndex);
            }

            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }

        /// <summary>
        /// By default cancel closes only this screen.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// Lets a MenuEntry's Selected event be wired to cancel; the cancel sound plays before the
        /// virtual OnCancel runs.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            Game2.SoundManagerMenu.Instance.PlaySound(Game2.SoundInMenu.cancel);
            OnCancel(e.PlayerIndex);
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                // While another screen has focus, no entry is highlighted.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // Entries start here and each one moves the next down by its own height.
            Vector2 position = new Vector2(520, 300);

            spriteBatch.Begin();

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, position, isSelected, gameTime);

                position.Y += menuEntry.GetHeight(this);
            }

            spriteBatch.End();
        }

        #endregion
    }
}
