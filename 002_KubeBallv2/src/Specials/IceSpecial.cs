/*
 * Runs the ice power-up. It freezes the paddle and covers the kube at the index opposite the
 * triggering gameKube's side with a breakable ice block. begin is the host or offline entry and,
 * for an online host, also sends network messages; beginClient and takeHitClient apply the same
 * effects without the host's checks or messages. Hits on the frozen index crack the block, and
 * when its health reaches zero it shatters, raises isOver and returns to waiting, after which
 * update unfreezes every paddle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using DreamLibrary2;

namespace KubeBallv2.Specials
{
    public class IceSpecial
    {
        public enum State
        {
            alive,
            waiting,
        }

        TimedParticles iceParticles;

        public int activatingKube;
        public State state;
        public IceBox iceBox;

        /// <summary>
        /// finish raises this directly, so a handler must be attached before any block breaks.
        /// </summary>
        public event EventHandler isOver;

        public IceSpecial()
        {
            iceBox = new IceBox();

            iceParticles = new TimedParticles();
            // Reads ScreenDimensions.height at construction, so an IceSpecial must be created
            // after ScreenDimensions.INIT; the particle tints come from the lightBlue and coolBlue
            // palette entries.
            iceParticles.initialize(15, TimeSpan.FromSeconds(.12f), MathHelper.ToRadians(0), ScreenDimensions.height*.15f, ScreenDimensions.height*.25f, 0, .05f, .08f, Colors.lightBlue(), Colors.coolBlue(), .8f, 1.25f, 200, 255);
        }

        public void begin(Paddle activator, GameKube gameKube)
        {
            // Side 0 gives activatingKube 1 and any other side gives 0, so the ice always targets
            // the index opposite the gameKube's side.
            if (gameKube.side == 0)
            {
                // Only the host of an online match broadcasts which side activated the ice;
                // offline play and clients send nothing here.
                if (OnlineMatch.isHost && GameStateManager.state == GameStateManager.GameState.online)
                {
                    OnlineMatch.addNewMessage(OnlineMatch.MessageType.iceActivatedByLeft);
                }
                activatingKube = 1;
            }
            else
            {
                if (OnlineMatch.isHost && GameStateManager.state == GameStateManager.GameState.online)
                {
                    OnlineMatch.addNewMessage(OnlineMatch.MessageType.iceActivatedByRight);
                }
                activatingKube = 0;
            }


            state = State.alive;
            iceBox.spawn();
        }
        public void beginClient(int side)
        {
            if (side == 0)
            {
                activatingKube = 1;
            }
            else
            {
                activatingKube = 0;
            }


            state = State.alive;
            iceBox.spawn();
        }
        /// <summary>
        /// isOver is raised before state goes to waiting, so handlers still see the alive state.
        /// </summary>
        public void finish()
        {
            isOver(this, null);
            state = State.waiting;
        }
        /// <summary>
        /// Clears the block and the state without raising isOver.
        /// </summary>
        public void resetMatch()
        {
            state = State.waiting;
            iceBox.reset();
        }
        public void load(ContentManager content)
        {
            state = State.waiting;
            iceBox.load(content);
        }
        public void unload()
        {
            iceBox.unload();
        }

        public void takeHit(int side)
        {
            // In an online match a client returns at once; takeHitClient applies a hit without
            // this check.
            if(GameStateManager.state == GameStateManager.GameState.online && !OnlineMatch.isHost) return;

            // Only hits on the frozen index count; for example, with activatingKube 1, a hit on
            // side 0 does nothing.
            if(side == activatingKube)
            {
                if (GameStateManager.state == GameStateManager.GameState.online && OnlineMatch.isHost)
                {
                    if (side == 0)
                    {
                        OnlineMatch.addNewMessage(OnlineMatch.MessageType.iceLeftCracked);
                    }
                    else
                    {
                        OnlineMatch.addNewMessage(OnlineMatch.MessageType.iceRightCracked);
                    }
                }

                iceBox.takeHit();
            }
        }
        public void takeHitClient(int side)
        {
            if (side == activatingKube)
            {
                iceBox.takeHit();
            }
        }

        public void update(Game1 game1, Match match)
        {
            switch (state)
            {
                case State.alive:

                    // On every alive frame all paddles are unfrozen and then only the target is
                    // frozen again, so exactly one paddle is frozen while the ice is alive.
                    for (int a = 0; a < match.paddle.Count; a++)
                    {
                        match.paddle[a].isFrozen = false;
                    }

                    match.paddle[activatingKube].isFrozen = true;

                    // Subtracting (0, -200) adds 200 to Y, which places the prompt 200 pixels
                    // below the frozen kube in screen coordinates.
                    BlinkingAButton.activate(match.kube[activatingKube].position - GlobalMethods.getV2(0, -200));
                    BlinkingAButton.blink(game1, activatingKube);

                    // Particles are emitted across a one-pixel band at the block's bottom edge
                    // with direction (0, 1), which points down the screen.
                    iceParticles.spawn(iceBox.DrawLeft(), iceBox.DrawRight(), iceBox.DrawBottom(), iceBox.DrawBottom()+1, GlobalMethods.getV2(0, 1), match);
                break;
                case State.waiting:
                    for (int a = 0; a < match.paddle.Count; a++)
                    {
                        match.paddle[a].isFrozen = false;
                    }
                break;
            }

            iceParticles.update(match);
            // The block updates in both states, so it keeps following the target kube and can fade
            // out after it breaks.
            iceBox.update(game1, match.kube[activatingKube], match);
        }
        public void draw(SpriteBatch spriteBatch)
        {
            iceBox.draw(spriteBatch);
            iceParticles.draw(spriteBatch);
        }

        /// <summary>
        /// Sprite for the ice block; its frames come from an XML texture atlas, and each hit moves
        /// it forward one frame.
        /// </summary>
        public class IceBox : Sprite
        {

            public int animationEnum;
            public int maxAnimationEnum;
            public bool isAlive;
            public int health;
            public int maxHealth;

            public Texture2D texture;
            public void load(ContentManager content)
            {
                texture = content.Load<Texture2D>(@"PowerUps\iceBlock");

                initialize(Vector2.Zero, Color.White, 0, 0, GameKube.inGameScale*.5f, SpriteEffects.None);
                animator = new Animator();
                // getFrames fills the static XmlFlashReader.textureAtlas read just below. One 0.05
                // second animator cell is added per atlas entry, and maxAnimationEnum is the last
                // valid cell index.
                XmlFlashReader.getFrames("Content\\PowerUps\\files\\iceBlock.xml");

                for (int a = 0; a < XmlFlashReader.textureAtlas.subText.Count; a++)
                {
                    animator.addCell(TimeSpan.FromSeconds(.05f), XmlFlashReader.textureAtlas.subText[a].x, XmlFlashReader.textureAtlas.subText[a].y, XmlFlashReader.textureAtlas.subText[a].width, XmlFlashReader.textureAtlas.subText[a].height);
                }

                animationEnum = 0;
                maxAnimationEnum = XmlFlashReader.textureAtlas.subText.Count-1;

                // maxHealth stays 0, so resetting health after a break leaves it at 0.
                health = 0;
                maxHealth = 0;

                isAlive = false;
            }
            public void unload()
            {
                texture.Dispose();
                texture = null;
            }
            public void spawn()
            {
                animationEnum = 0;
                alpha = 0;
                // Four hits break the block: health goes from 4 to 0 and animationEnum from 0 to
                // 4.
                health = 4;
                isAlive = true;
                animator.enterAnimation(animationEnum);
            }
            public void reset()
            {
                isAlive = false;
            }
            private void finish(IceSpecial iceSpecial)
            {
                Music.glassBreak.play();
                isAlive = false;
                iceSpecial.finish();
            }
            public void update(Game1 game1, GameKube gameKube, Match match)
            {
                // While alive, alpha moves toward 200 at 2 × 255 = 510 per second and gets there
                // from 0 in about 0.39 seconds; otherwise it falls toward 0 at the same rate.
                float _alpha = alpha;
                if (isAlive)
                {
                    GlobalMethods.increaseTo(ref _alpha, 200, 255 * Time.seconds*2);

                    // A break is detected here rather than in takeHit, so the shatter happens on
                    // the update after the last hit; finish then clears isAlive, so this branch
                    // does not repeat.
                    if (health <= 0)
                    {
                        health = maxHealth;
                        finish(match.iceSpecial);
                    }
                }
                else
                {
                    GlobalMethods.decreaseTo(ref _alpha, 0, 255 * Time.seconds*2);
                }

                // The block follows the target kube every frame, whether alive or not.
                position = gameKube.position;
                alpha = _alpha;
            }
            public void takeHit()
            {
                // Hits on a broken or unspawned block are ignored, because health is already 0.
                if (health > 0)
                {
                    Music.glassCrack.play();
                    health--;
                    hurt();
                }
            }
            private void hurt()
            {
                // When the index passes the atlas's last cell, the animator is not told to change
                // frame.
                animationEnum++;
                if (animationEnum > maxAnimationEnum)
                {
                }
                else
                {
                    animator.enterAnimation(animationEnum);
                }
            }
            public void draw(SpriteBatch spriteBatch)
            {
                drawFromCenter(spriteBatch, texture);
            }


        }
    }
}
