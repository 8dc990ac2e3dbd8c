using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DreamLibrary2;

namespace KubeBallv2
{
    /// <summary>
    /// Shown after the last arcade level is beaten: GAME OVER and a pulsing PRESS START, which
    /// returns to the main menu.
    /// </summary>
    public class GameOver
    {
        enum Phase
        {
            fadeIn, fadeOut
        }

        DreamLibrary2.Content content;
        Phase phase;
        SString title;
        SString pressStart;

        public GameOver(Game1 game1)
        {
            content = new DreamLibrary2.Content(game1.Services);
        }

        public void load()
        {
            title = new SString();
            title.INIT("GAME OVER", Color.White, ScreenDimensions.center, 1.0f);
            title.updatePosition(ScreenDimensions.center - GlobalMethods.getV2(title.getWidth() / 2, title.getHeight()));
            pressStart = new SString();
            pressStart.INIT("PRESS START", Color.White, ScreenDimensions.center, 0.5f);
            pressStart.updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - pressStart.getWidth() / 2, title.bottom() + 60));
            pressStart.alpha = 0;
            phase = Phase.fadeIn;
        }

        /// <summary>
        /// Called on every screen change; the content only unloads when something was loaded.
        /// </summary>
        public void unload()
        {
            content.AllowUnload();
        }

        public void update(Game1 game1)
        {
            // The prompt pulses as the splash's does: up in about 1 second, down in about 2.
            switch (phase)
            {
                case Phase.fadeIn:
                    if (GlobalMethods.increaseTo(ref pressStart.alpha, 255, 255 * Time.seconds))
                        phase++;
                    break;
                case Phase.fadeOut:
                    if (GlobalMethods.decreaseTo(ref pressStart.alpha, 0, 255 * Time.seconds / 2))
                        phase--;
                    break;
            }

            if (game1.input.pressButton(Buttons.Start, 0) || game1.input.pressButton(Buttons.A, 0))
            {
                GameStateManager.state = GameStateManager.GameState.mainMenu;
            }
        }

        public void draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(Game1.whitebox, ScreenDimensions.fullRect, Color.Black);
            title.draw(spriteBatch, Game1.dreamFont);
            pressStart.drawAlpha(Game1.dreamFont, spriteBatch);
        }
    }
}
