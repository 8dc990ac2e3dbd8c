/*
 * Shows an A-button prompt that snaps smaller when the player presses A, or Enter or A on PC, and
 * then grows back, giving a pulse. create sets it up. update clears isActive and regrows the scale
 * every frame, so activate must be called after update in each frame the prompt should show. draw
 * renders it only while it is active.
 */
using DreamLibrary2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace KubeBallv2
{
    public static class BlinkingAButton
    {
        //variables
        static float blinkRate;
        static float targetScale;
        public static bool isActive;
        public static SString s;
        //functions
        public static void create()
        {
            isActive = false;
            targetScale = .25f;
            blinkRate = .7f;
            s = new SString();
            s.INIT(s.findCharacter(SString.SpecialCharacter.aButton).ToString(), 
                Color.White, 
                Vector2.Zero,
                .5f);
        }

        public static void update()
        {
            // Cleared every frame, so once a caller stops calling activate, the prompt is hidden
            // from the next draw on.
            isActive = false;
            // Grows at 0.7 per second and is capped at 0.5. After blink drops it to 0.25, it takes
            // about 0.36 seconds to return.
            s.increaseScale(blinkRate * Time.seconds);
            if (s.getScale() > .5f) s.setScale(.5f);
        }

        public static void activate(Vector2 position)
        {
            // Places the prompt 85 to the left of and 340 above the given point.
            s.updatePosition(position + GlobalMethods.getV2(-85f, -340f));
            isActive = true;
        }

        public static void blink(Game1 game1, int playerSeed)
        {
            // Any state other than xbox or pc ignores input, and the scale is left alone.
            switch (SystemInfo.state)
            {
                case SystemInfo.State.xbox:
                    if (game1.input.pressButton(Buttons.A, playerSeed))
                    {
                        s.setScale(targetScale);
                    }
                    break;
                case SystemInfo.State.pc:
                    if (game1.input.pressKey(Keys.Enter) || game1.input.pressKey(Keys.A))
                    {
                        s.setScale(targetScale);
                    }
                    break;
            }
        }

        public static void draw(SpriteBatch spriteBatch)
        {
            if (isActive)
            {
                s.draw(spriteBatch, Game1.dreamFont);
            }
        }
    }
}
