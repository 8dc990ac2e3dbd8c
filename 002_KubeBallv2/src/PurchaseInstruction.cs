/*
 * Fades the pressToPurchase texture in and out while the game runs in trial mode. Outside trial
 * mode, update and draw return at once, and alpha stays wherever it stopped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using DreamLibrary2;

namespace KubeBallv2
{
    public static class PurchaseInstruction
    {
        public static Texture2D texture;
        public static Vector2 position;
        public static bool opacityFlag;
        public static float opacityRate;
        public static float alpha;

        public static void load(ContentManager content)
        {
            texture = content.Load<Texture2D>("pressToPurchase");
            // Placed at 10% of the width and 80% of the height, which is (128, 576) on a 1280 by
            // 720 screen.
            position = GlobalMethods.getV2(ScreenDimensions.width*0.1f, ScreenDimensions.height*0.8f);
            opacityFlag = false;
            opacityRate = 255.0f;
            alpha = 0.0f;
        }
        public static void update()
        {
            if (TrialManager.isTrial == false) return;

            // Alpha rises at 255 per second and falls at half that rate, so a full pulse takes 1
            // second to fade in and 2 seconds to fade out.
            if(opacityFlag)
            {
                alpha+=opacityRate*Time.seconds;

                if(alpha > 255)
                {
                    alpha = 255;
                    opacityFlag = false;
                }
            }
            else
            {
                alpha-=opacityRate*.5f*Time.seconds;

                if(alpha < 0)
                {
                    alpha = 0;
                    opacityFlag = true;
                }
            }
        }
        public static void draw(SpriteBatch spriteBatch)
        {
            if (TrialManager.isTrial == false) return;
            // Scaling Color.White by alpha/255 fades all four channels together, which matches
            // premultiplied alpha.
            spriteBatch.Draw(texture, position, Color.White*(alpha/255));
        }
    }
}
