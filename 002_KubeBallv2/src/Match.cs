/*
 * Runs one round of play. It owns the paddles, kubes, balls, power-ball manager, background,
 * firework and one instance of each special, steps them in a fixed order each frame, and raises
 * roundOver once the ball leaves the screen. The constructor wires every special's isOver to the
 * power-ball manager, so the manager learns when a special ends. update serves local play and the
 * online host. updateClient is the same step for an online client, where the online match's
 * fakePowerBall moves in place of the manager. Both leave the round-end decision to checkExitLeft
 * and checkExitRight, which also set the win and lose animations.
 */
using System;
using System.Collections.Generic;
using DreamLibrary2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using KubeBallv2.Specials;
using KubeBallv2.Backgrounds;

namespace KubeBallv2
{
    public class Match
    {
        /// <summary>
        /// One instance is reused for every roundOver this match raises; only winner changes
        /// between rounds.
        /// </summary>
        public RoundOverArgs arguments;
        public class RoundOverArgs : EventArgs
        {
            public enum Winner
            {
                left,
                right
            }
            public Winner winner;
        }

        /// <summary>
        /// Raised directly with no null check, so a handler must be attached before update or
        /// updateClient can end a round.
        /// </summary>
        public event EventHandler roundOver;

        public List<Paddle> paddle;
        public List<GameKube> kube;
        public List<Ball> ball;
        public PowerBallManager powerBallManager;

        public Backgrounds.BackgroundManager backgrounds;
        public Firework firework;

        public KineticSpecial kineticSpecial;
        public FireSpecial fireSpecial;
        public IceSpecial iceSpecial;
        public LightningSpecial lightningSpecial;
        public MagicSpecial magicSpecial;
        public NinjaSpecial ninjaSpecial;
        public AtomSpecial atomSpecial;
        public ShadowSpecial shadowSpecial;
        public MachineSpecial machineSpecial;
        public CowboySpecial cowboySpecial;
        public GumSpecial gumSpecial;

        public Match()
        {
            // Resets the shared static prompt, so any state left from an earlier match is
            // replaced.
            BlinkingAButton.create();
            arguments = new RoundOverArgs();
            paddle = new List<Paddle>();
            kube = new List<GameKube>();
            ball = new List<Ball>();
            powerBallManager = new PowerBallManager();

            kineticSpecial = new KineticSpecial();
            // Every special reports its end to the power-ball manager through this same handler.
            kineticSpecial.isOver += powerBallManager.specialFinished;

            iceSpecial = new IceSpecial();
            iceSpecial.isOver += powerBallManager.specialFinished;

            lightningSpecial = new LightningSpecial();
            lightningSpecial.isOver += powerBallManager.specialFinished;

            magicSpecial = new MagicSpecial();
            magicSpecial.isOver += powerBallManager.specialFinished;

            fireSpecial = new FireSpecial();
            fireSpecial.isOver += powerBallManager.specialFinished;

            ninjaSpecial = new NinjaSpecial();
            ninjaSpecial.isOver += powerBallManager.specialFinished;

            atomSpecial = new AtomSpecial();
            atomSpecial.isOver += powerBallManager.specialFinished;

            shadowSpecial = new ShadowSpecial();
            shadowSpecial.isOver += powerBallManager.specialFinished;

            machineSpecial = new MachineSpecial();
            machineSpecial.isOver += powerBallManager.specialFinished;

            cowboySpecial = new CowboySpecial();
            cowboySpecial.isOver += powerBallManager.specialFinished;

            gumSpecial = new GumSpecial();
            gumSpecial.isOver += powerBallManager.specialFinished;

            //misc
            firework = new Firework();
            backgrounds = new BackgroundManager();
        }

        public void update(Game1 game1)
        {
            BlinkingAButton.update();
            // Atom, magic, shadow and machine step before the paddles, kubes and balls move. Ninja
            // and the remaining specials step after the power ball.
            atomSpecial.update(this);
            magicSpecial.update(game1, this);
            shadowSpecial.update(game1, this);
            machineSpecial.update(game1, this);

            for (int i = 0; i < paddle.Count; i++)
            {
                paddle[i].update(game1, this);
            }

            for (int i = 0; i < kube.Count; i++)
            {
                // Kube i is driven by paddle i, so there must be at least as many paddles as
                // kubes.
                kube[i].update(game1, paddle[i]);
            }

            for (int i = 0; i < ball.Count; i++)
            {
                ball[i].update(game1, this);
            }

            //powerBall
            if (GameStateManager.state != GameStateManager.GameState.online)
                powerBallManager.update(game1, this);
            else if (OnlineMatch.isHost)
                powerBallManager.update(game1, this);

            // The power ball above advances in offline play and on the online host only, so an
            // online client never moves the real manager from here.
            ninjaSpecial.update(game1, this);

            //update special
            kineticSpecial.update(game1, this);
            iceSpecial.update(game1, this);
            lightningSpecial.update(game1, this);
            cowboySpecial.update(game1, this);
            gumSpecial.update(game1, this);

            //check to see if ball escaped off left or right
            if (checkExitLeft())
            {
                // A ball leaving past the left edge means the left side lost, so right wins. The
                // else keeps both exits from firing in one frame.
                arguments.winner = RoundOverArgs.Winner.right;
                roundOver(this, arguments);
            }
            else if (checkExitRight())
            {
                arguments.winner = RoundOverArgs.Winner.left;
                roundOver(this, arguments);
            }
        }

        public void updateClient(Game1 game1, OnlineMatch onlineMatch)
        {
            BlinkingAButton.update();
            atomSpecial.update(this);
            magicSpecial.update(game1, this);
            shadowSpecial.update(game1, this);
            machineSpecial.update(game1, this);

            for (int i = 0; i < paddle.Count; i++)
            {
                paddle[i].update(game1, this);
            }

            for (int i = 0; i < kube.Count; i++)
            {
                kube[i].update(game1, paddle[i]);
            }

            for (int i = 0; i < ball.Count; i++)
            {
                ball[i].update(game1, this);
            }

            //powerBall
            if (!OnlineMatch.isHost)
                onlineMatch.fakePowerBall.update(game1, this);

            // A client moves only the fakePowerBall. A host calling this method advances no power
            // ball at all.
            ninjaSpecial.update(game1, this);

            //update special
            kineticSpecial.update(game1, this);
            iceSpecial.update(game1, this);
            lightningSpecial.update(game1, this);
            cowboySpecial.update(game1, this);
            gumSpecial.update(game1, this);

            //check to see if ball escaped off left or right
            if (checkExitLeft())
            {
                arguments.winner = RoundOverArgs.Winner.right;
                roundOver(this, arguments);
            }
            else if (checkExitRight())
            {
                arguments.winner = RoundOverArgs.Winner.left;
                roundOver(this, arguments);
            }
        }

        /// <summary>
        /// Reads only ball[0], kube[0] and kube[1], so a match needs at least one ball and two
        /// kubes. The ball counts as out once its DrawRight is below 0.
        /// </summary>
        bool checkExitLeft()
        {
            if (ball[0].DrawRight() < 0)
            {
                // When the left kube's ancient power is active and cheatCode is off, the ball
                // rewinds instead of ending the round, and false keeps play going.
                if (kube[0].AncientIsActive() && !PowerBallManager.cheatCode)
                {
                    ball[0].enterTimeRewind();
                    kube[0].enterAnimation(Kube.KubeAnim.special);

                    return false;
                }
                else
                {
                    kube[0].enterAnimation(Kube.KubeAnim.lose);
                    kube[1].enterAnimation(Kube.KubeAnim.win);
                    return true;
                }
            }
            return false;
        }

        bool checkExitRight()
        {
            // Mirrors checkExitLeft: the ball is out once DrawLeft passes the screen width, and
            // kube[1]'s ancient power can save the round.
            if (ball[0].DrawLeft() > ScreenDimensions.width)
            {
                if (kube[1].AncientIsActive() && !PowerBallManager.cheatCode)
                {
                    ball[0].enterTimeRewind();
                    kube[1].enterAnimation(Kube.KubeAnim.special);

                    return false;
                }
                else
                {
                    kube[0].enterAnimation(Kube.KubeAnim.win);
                    kube[1].enterAnimation(Kube.KubeAnim.lose);
                    return true;
                }
            }
            return false;
        }

        public int topBounds()
        {
            // Top of the play area is at 10% of the screen height; a 720-pixel-high screen gives
            // 72.
            return (int)(ScreenDimensions.height * .1);
        }

        public int bottomBounds()
        {
            // Bottom of the play area is at 90% of the screen height, giving 648 on a
            // 720-pixel-high screen. The cast truncates, so 1080 * 0.9 gives 972.
            return (int)(ScreenDimensions.height * .9);
        }
    }

}
