/*
 * Runs a timed special on ball 0 in which a shadow overlay fades in, the ball itself fades out,
 * and the overlay shows or hides depending on the ball's direction relative to the activator.
 * begin or beginClient resets the 8-second timer and moves to entering. update then steps through
 * entering, active and exiting, and finish returns the state to waiting and raises isOver.
 * roundEnded ends a running activation early. Online, only the host runs begin and queues the
 * activation message.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using DreamLibrary2;

namespace KubeBallv2.Specials
{
    public class ShadowSpecial
    {
        /// <summary>
        /// waiting is the idle state, and update does nothing while in it.
        /// </summary>
        public enum State { waiting, entering, active, exiting };
        public DreamLibrary2.Timer timer;
        /// <summary>
        /// 0 or 1. It picks the network message in begin and the travel direction in which the
        /// overlay is shown.
        /// </summary>
        public int activator;
        public event EventHandler isOver;
        public State state;

        public ShadowSpecial()
        {
            timer = new DreamLibrary2.Timer(TimeSpan.FromSeconds(8));
        }

        /// <summary>
        /// Online clients return at once, while beginClient does the same setup without this check
        /// or the message. The overlay alpha is zeroed first so that entering fades in from
        /// invisible.
        /// </summary>
        public void begin(int _activator, Match match)
        {
            if (GameStateManager.state == GameStateManager.GameState.online && !OnlineMatch.isHost) return;
            match.ball[0].overlay.alpha = 0.0f;
            activator = _activator;
            state = State.entering;
            timer.reset();
            match.ball[0].overlay.spawn(match.ball[0]);
            Music.inflate.play();
            if (GameStateManager.state == GameStateManager.GameState.online && OnlineMatch.isHost)
            {
                if (activator == 0)
                {
                    OnlineMatch.addNewMessage(OnlineMatch.MessageType.shadowActivatedByLeft);
                }
                else
                {
                    OnlineMatch.addNewMessage(OnlineMatch.MessageType.shadowActivatedByRight);
                }
            }
        }
        public void beginClient(int _activator, Match match)
        {
            match.ball[0].overlay.alpha = 0.0f;
            activator = _activator;
            state = State.entering;
            timer.reset();
            match.ball[0].overlay.spawn(match.ball[0]);
            Music.inflate.play();
        }

        private void finish()
        {
            state = State.waiting;
            isOver(this, null);
        }

        public void reset()
        {
            state = State.waiting;
        }

        public void update(Game1 game1, Match match)
        {
            float workingAlpha = 0;
            switch (state)
            {
                // Overlay alpha rises by 510 times Time.seconds per call, and when it reaches 255
                // the effect becomes active.
                case State.entering:
                    workingAlpha = match.ball[0].overlay.alpha;
                    if (GlobalMethods.increaseTo(ref workingAlpha, 255.0f, 255.0f * Time.seconds * 2.0f))
                    {
                        match.ball[0].overlay.alpha = workingAlpha;
                        state = State.active;
                    }
                    match.ball[0].overlay.alpha = workingAlpha;
                    break;
                // While active, the ball's own alpha sinks toward 0. Each call also fades the
                // overlay in or out based on the ball's X direction: for activator 0 it fades in
                // while the ball moves left, and for activator 1 while the ball moves right or has
                // zero X velocity.
                case State.active:
                    workingAlpha = match.ball[0].alpha;
                    GlobalMethods.decreaseTo(ref workingAlpha, 0.0f, 255.0f * Time.seconds * 2.0f);
                    match.ball[0].alpha = workingAlpha;
                    if (match.ball[0].velocity.X < 0.0f)
                    {
                        if (activator == 0)
                        {
                            match.ball[0].overlay.state = ShadowBallOverlay.State.fadeIn;
                        }
                        else
                        {
                            match.ball[0].overlay.state = ShadowBallOverlay.State.fadeOut;
                        }
                    }
                    else
                    {
                        if (activator == 0)
                        {
                            match.ball[0].overlay.state = ShadowBallOverlay.State.fadeOut;
                        }
                        else
                        {
                            match.ball[0].overlay.state = ShadowBallOverlay.State.fadeIn;
                        }
                    }
                    // Once the timer runs out, a forced fadeOut overrides the direction choice
                    // made above.
                    if (timer.isOver())
                    {
                        state = State.exiting;
                        match.ball[0].overlay.state = ShadowBallOverlay.State.fadeOut;
                    }
                    break;
                // Exiting runs in two stages at 765 times Time.seconds. First the overlay alpha
                // falls to 0. Then each later call finishes the overlay and raises the ball's
                // alpha until it reaches 255, at which point finish fires. Starting from 255, each
                // stage takes a summed Time.seconds of about 0.33.
                case State.exiting:
                    workingAlpha = match.ball[0].overlay.alpha;
                    if (GlobalMethods.decreaseTo(ref workingAlpha, 0.0f, 255.0f * Time.seconds * 3.0f))
                    {
                        match.ball[0].overlay.finish();
                        match.ball[0].overlay.alpha = workingAlpha;
                        workingAlpha = match.ball[0].alpha;
                        if (GlobalMethods.increaseTo(ref workingAlpha, 255.0f, 255.0f * Time.seconds * 3.0f))
                        {
                            finish();
                            match.ball[0].alpha = workingAlpha;
                            match.ball[0].overlay.finish();
                        }
                        match.ball[0].alpha = workingAlpha;
                    }
                    else
                    {
                        match.ball[0].overlay.alpha = workingAlpha;
                    }
                    break;
            }
        }

        /// <summary>
        /// The waiting check keeps isOver from being raised when no activation is running.
        /// </summary>
        public void roundEnded()
        {
            if(state != State.waiting) finish();
        }
    }
}
