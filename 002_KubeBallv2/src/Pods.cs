/*
 * Runs a background shower of faint colored pods. PodManager spawns up to 50 pods on a timer. Each
 * Pod falls from just above the top edge, bounces once off the bottom edge with a random sideways
 * kick, and is removed once it leaves the screen. The manager owns the five textures, indexed by
 * each pod's color number, so load must run before update or draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using DreamLibrary2;

namespace KubeBallv2
{
    public class PodManager
    {
        Content content;
        public Timer ballSpawner;
        List<Pod> pod;
        /// <summary>
        /// Indexed 0 to 4 in PodColor order (red, blue, orange, green, yellow). getColor relies on
        /// this order matching the load calls.
        /// </summary>
        public Texture2D[] textures;

        public PodManager(Game1 game1)
        {
            textures = new Texture2D[5];
            pod = new List<Pod>();
            // The first pod appears after 0.1 seconds; spawnBall sets the later intervals.
            ballSpawner = new Timer(TimeSpan.FromSeconds(0.1));
            content = new Content(game1.Services);
        }

        //multiline
        public void load()
        {
            textures[0] = content.Load<Texture2D>("Pods\\kineticPodRed");
            textures[1] = content.Load<Texture2D>("Pods\\kineticPodBlue");
            textures[2] = content.Load<Texture2D>("Pods\\kineticPodOrange");
            textures[3] = content.Load<Texture2D>("Pods\\kineticPodGreen");
            textures[4] = content.Load<Texture2D>("Pods\\kineticPodYellow");
        }

        //multiline
        public void unload()
        {
            // Textures are disposed and cleared only when the content wrapper allows it.
            // Afterwards, load must run again before update or draw.
            if (content.AllowUnload())
            {
                for (int a = 0; a < 5; a++)
                {
                    textures[a].Dispose();
                    textures[a] = null;
                }
            }
        }

        public void resetPods()
        {
            for (int a = 0; a < pod.Count; a++)
            {
                // Removing index a and stepping a back keeps the loop at index 0 until the list is
                // empty.
                pod.RemoveAt(a);
                a--;
            }
        }

        public void update()
        {
            if (ballSpawner.isOver())
            {
                spawnBall();
            }
            for (int a = 0; a < pod.Count; a++)
            {
                // True means the pod has left the screen. The a-- keeps the element shifted into
                // slot a from being skipped.
                if (pod[a].update())
                {
                    pod.RemoveAt(a);
                    a--;
                }
            }
        }

        private void spawnBall()
        {
            // Caps the shower at 50 pods. Every pod is sized from the first texture, so all five
            // textures are expected to share its dimensions.
            if (pod.Count < 50) pod.Add(new Pod(textures[0].Width, textures[0].Height));
            // Next(1, 3) returns 1 or 2, so the next interval is 0.5 or 1.0 seconds.
            ballSpawner.target = TimeSpan.FromSeconds(Global.random.Next(1, 3) / 2.0);
        }

        public void draw(SpriteBatch spriteBatch)
        {
            for (int a = 0; a < pod.Count; a++)
            {
                pod[a].draw(textures[pod[a].getColor()], spriteBatch);
            }
        }
    }

    class Pod
    {
        enum PodColor
        {
            red,
            blue,
            orange,
            green,
            yellow
        }

        PodColor color;
        Vector2 position;
        float scale;
        Vector2 velocity;
        Vector2 center;
        int width;
        int height;

        enum State
        {
            falling,
            bouncingaway
        }
        State state;

        float rotation;

        public Pod(int _width, int _height)
        {
            rotation = MathHelper.ToRadians(Global.random.Next(0, 360));
            state = State.falling;
            width = _width;
            height = _height;
            center = new Vector2(_width / 2, _height / 2);
            velocity = Vector2.Zero;
            // Global.integer is shared scratch. A roll of 0 to 99 split into bands of 20 gives
            // each of the five colors a 20 percent chance.
            Global.integer = Global.random.Next(0, 100);
            if (Global.integer < 20)
            {
                color = PodColor.red;
            }
            else if (Global.integer < 40)
            {
                color = PodColor.blue;
            }
            else if (Global.integer < 60)
            {
                color = PodColor.orange;
            }
            else if (Global.integer < 80)
            {
                color = PodColor.green;
            }
            else
            {
                color = PodColor.yellow;
            }

            scale = (float)Global.random.NextDouble();
            // NextDouble gives 0 to 1. Clamping to 0.3..0.7 sends about 30 percent of rolls to
            // each bound, so the smallest and largest sizes are the most common.
            if (scale < 0.3) scale = 0.3f;
            else if (scale > 0.7f) scale = 0.7f;
            // Starts just above the top edge, e.g. height 100 at scale 0.5 gives Y = -50.
            position.Y = -height * scale;
            position.X = Global.random.Next(0, (int)ScreenDimensions.width);
            // Fall speed is 0 to 500 per unit of Time.seconds, so a roll near 0 makes a pod drift
            // down very slowly.
            velocity.Y = 1 * (float)Global.random.NextDouble() * 500;
            velocity.X = 0;

        }

        /// <summary>
        /// Returns whether or not has bounced twice
        /// </summary>
        /// <returns></returns>
        public bool update()
        {
            // Position moves before the state check, so the ground test sees this frame's new
            // position.
            position += velocity * Time.seconds;
            switch (state)
            {
                case State.falling:
                    if (hitGround())
                    {
                        // Snaps the pod's bottom onto the screen edge so it does not sink below
                        // it. Then it flips vertical velocity and adds a sideways speed between
                        // -500 and 500.
                        position.Y = ScreenDimensions.height - height / 2 * scale;
                        velocity.Y *= -1;
                        velocity.X = (float)(Global.random.NextDouble() - 0.5) * 1000;
                        state = State.bouncingaway;
                    }
                    break;
                case State.bouncingaway: return outOfBounds();
            }
            return false;
        }

        private bool hitGround()
        {
            // Tests the bottom edge using the scaled half height. Note that height / 2 is integer
            // division done before scaling.
            if (position.Y + height / 2 * scale >= ScreenDimensions.height)
            {
                return true;
            }
            return false;
        }

        private bool outOfBounds()
        {
            // The side margins use the full scaled width rather than half, so a pod is well past
            // the edge before removal. No bottom check is needed because the pod moves upward
            // after the bounce.
            if (position.X + width * scale < 0 ||
                position.X - width * scale > ScreenDimensions.width ||
                position.Y + height * scale < 0)
            {
                return true;
            }
            return false;
        }

        public int getColor()
        {
            return (int)color;
        }

        public void draw(Texture2D tex, SpriteBatch spriteBatch)
        {
            // Drawn at about 20 percent opacity around its center, so position is the pod's
            // midpoint, as hitGround assumes.
            spriteBatch.Draw(tex, position, null, Color.White * 0.19607843137254901960784313725490f, rotation, center, scale, SpriteEffects.None, 0);
        }
    }
}
