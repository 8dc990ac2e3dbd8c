/*
 * Runs the title sequence as a three-stage state machine: a fading logo, an opening video that
 * fades out after it stops, then a pulsing prompt that can send the game to the main menu. Splash
 * owns one instance of each nested stage and forwards update and draw only to the stage matching
 * its current state. The logo advances the state by raising its isFinished event, which MoveOn
 * handles by switching to the movie and starting playback. The movie stage is advanced by polling
 * its update and fadeOut results instead. load must run before update, because the logo's timer
 * and texture and the movie's player are created there.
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

namespace KubeBallv2 {
    public class Splash {

        public enum State {
            showLogo,
            showMovie,
            showPressStart
        }
        DreamLibrary2.Content content;
        TitanLogo titanLogo;
        State state;
        PressStart pressStart;
        OpeningMovie movie;

        public Splash(Game1 game1) {
            content = new DreamLibrary2.Content(game1.Services);
            state = State.showLogo;
            titanLogo = new TitanLogo();
            titanLogo.initialize();
            // Both stages' events go to the same MoveOn handler, which decides what to do from the
            // current state rather than from the sender.
            titanLogo.isFinished += new EventHandler(MoveOn);
            pressStart = new PressStart();
            pressStart.initialize();
            pressStart.isFinished += new EventHandler(MoveOn);
            // The movie has no initialize step; all of its fields are set in load.
            movie = new OpeningMovie();
        }

        public void load() {
            titanLogo.load(content);
            movie.load(content);
        }

        public void unload() {
            // When the content wrapper refuses unloading, neither stage releases its resources.
            if (!content.AllowUnload())
                return;
            titanLogo.unload();
            movie.unload();
        }

        public void update(Game1 game1) {
            switch (state) {
                case State.showLogo:
                    titanLogo.update(); break;
                case State.showMovie:
                    // update returns true once playback has stopped or has thrown. Only then does
                    // fadeOut run each frame, and the state moves on when its alpha reaches zero.
                    if (movie.update()) {
                        if (movie.fadeOut()) {
                            state = State.showPressStart;
                        }
                    }
                    break;
                case State.showPressStart:
                    pressStart.update(game1);
                    break;
            }
        }

        public void draw(SpriteBatch spriteBatch) {
            switch (state) {
                case State.showLogo:
                    titanLogo.draw(spriteBatch); break;
                case State.showMovie:
                    movie.draw(spriteBatch); break;
                case State.showPressStart:
                    pressStart.draw(spriteBatch); break;
            }
        }

        /// <summary>
        /// A raise from PressStart (the S key) lands in the showPressStart case and changes
        /// nothing. No path here leaves showPressStart.
        /// </summary>
        void MoveOn(object sender, EventArgs args) {
            switch (state) {
                case State.showLogo:
                    state = State.showMovie;
                    movie.play(); 
                    break;
                case State.showPressStart:
                    break;
            }
        }

        /// <summary>
        /// Logo screen: alpha, inherited from Sprite, rises to 255, holds until the timer is over,
        /// then falls to 0 and raises isFinished.
        /// </summary>
        class TitanLogo : Sprite {
            enum Phase {
                fadeIn, show, fadeOut
            }

            Timer timer;
            Texture2D texture;
            Phase phase;

            public EventHandler isFinished;

            public void load(ContentManager content) {
                // The timer is created here, not in initialize, so the show phase depends on load
                // having run.
                timer = new Timer(TimeSpan.FromSeconds(3));
                texture = content.Load<Texture2D>("Splash\\logo");
                animator = new Animator();
                animator.addCell(ScreenDimensions.width, ScreenDimensions.height);
            }

            public void unload() {
                texture.Dispose();
                texture = null;
            }

            public void initialize() {
                initialize(ScreenDimensions.center, Color.White, 0, 0, 1, SpriteEffects.None);
                phase = Phase.fadeIn;
            }

            public void update() {
                switch (phase) {
                    case Phase.fadeIn:
                        // The step is 255 scaled by Time.seconds, so alpha can pass 255 on the
                        // last step; the separate check below still catches it.
                        if(alpha < 255)
                            alpha += 255 * Time.seconds;
                        if(alpha >= 255)
                            phase = Phase.show;
                        break;
                    case Phase.show:
                        if (timer.isOver())
                            phase = Phase.fadeOut;
                        break;
                    case Phase.fadeOut:
                        if (alpha > 0)
                            alpha -= 255 * Time.seconds;
                        // MoveOn switches Splash to the movie during this call, so the logo is no
                        // longer updated and this is not raised again.
                        if(alpha <= 0)
                            isFinished(this, null);
                        break;
                }
            }

            public void draw(SpriteBatch spriteBatch) {
                // A black full-screen backdrop sits behind the logo while it fades in and holds.
                // It is dropped during fade-out so the logo fades over whatever is behind it.
                if(phase != Phase.fadeOut)
                    spriteBatch.Draw(Game1.whitebox, ScreenDimensions.fullRect, Color.Black);
                draw(spriteBatch, texture);
            }
        }

        /// <summary>
        /// "PRESS START" prompt that pulses in and out and watches for the platform's start input.
        /// </summary>
        class PressStart {
            enum Phase {
                fadeIn, fadeOut
            }

            Phase phase;
            SString text;

            public EventHandler isFinished;

            public void initialize() {
                text = new SString();
                text.INIT("PRESS START", Color.White, ScreenDimensions.center, 0.5f);
                // Centers the text by moving its top-left corner up and left by half its measured
                // width and height.
                text.updatePosition(ScreenDimensions.center - GlobalMethods.getV2(text.getWidth()/2, text.getHeight()/2));
                phase = Phase.fadeIn;
                text.alpha = 0;
            }

            public void update(Game1 game1) {
                switch (phase) {
                    case Phase.fadeIn:
                        // phase++ turns fadeIn into fadeOut and phase-- turns it back, so the
                        // prompt keeps pulsing. The fade-out step is half the fade-in step, so the
                        // dim half of the pulse takes twice as long.
                        if(GlobalMethods.increaseTo(ref text.alpha, 255, 255*Time.seconds))
                            phase++;
                        break;
                    case Phase.fadeOut:
                        if (GlobalMethods.decreaseTo(ref text.alpha, 0, 255 * Time.seconds / 2))
                            phase--;
                        break;
                }

                // S raises isFinished, which Splash's MoveOn ignores in this state.
                if (game1.input.pressKey(Keys.S)) {
                    isFinished(this, null);
                }

                updateInput(game1, game1.input);
            }

            void updateInput(Game1 game1, Input input) {
                // On PC, Enter goes to the main menu using player one's storage. The wp7 case does
                // nothing. On Xbox, any pad pressing Start becomes player 0. If several pads hold
                // Start in the same frame, the loop keeps going and the last one checked wins.
                switch (SystemInfo.state) {
                    case SystemInfo.State.pc:
                        if (input.pressKey(Keys.Enter)) {
                            GameStateManager.state = GameStateManager.GameState.mainMenu;
                            XmlSaveReader.findStorageDevice(PlayerIndex.One);
                        }
                        break;
                    case SystemInfo.State.wp7:
                        break;
                    case SystemInfo.State.xbox:
                        for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++) {//foreach gamepad
                            GamePadState pad = GamePad.GetState(i);
                            if (pad.IsButtonDown(Buttons.Start)) {
                                game1.input.setPlayer(0, i);
                                XmlSaveReader.findStorageDevice(i);
                                GameStateManager.state = GameStateManager.GameState.mainMenu;
                            }
                        }
                        break;
                }
            }

            public void draw(SpriteBatch spriteBatch) {
                text.drawAlpha(Game1.dreamFont, spriteBatch);
            }
        }

        /// <summary>
        /// Plays the opening video and draws its current frame across the screen, scaled by its own
        /// alpha for the final fade.
        /// </summary>
        class OpeningMovie {
            Video video;
            VideoPlayer videoPlayer;
            Texture2D videoTexture;
            float alpha;

            public void load(ContentManager content) {
                video = content.Load<Video>("Sequence 01_2");
                videoPlayer = new VideoPlayer();
                alpha = 255;
            }

            public void play() {
                videoPlayer.Play(video);
                // If the first frame texture cannot be fetched, videoTexture keeps its old value,
                // which is null before any frame has been fetched.
                try {
                    videoTexture = videoPlayer.GetTexture();
                }
                catch {
                }
            }

            public void unload() {
                // Exceptions from disposing the player are ignored, so unload always returns
                // normally.
                try {
                    video = null;
                    videoPlayer.Dispose();
                    videoPlayer = null;
                }
                catch {
                }
            }

            /// <summary>
            /// True means "finished": the player reports Stopped, or any call threw. In the failure
            /// case, stopping is also tried and any error from that is ignored.
            /// </summary>
            public bool update() {
                try {
                    if (videoPlayer.State == MediaState.Stopped) {
                        return true;
                    }
                    videoTexture = videoPlayer.GetTexture();

                    return false;
                }
                catch {
                    try {
                        videoPlayer.Stop();
                    }
                    catch {
                    }
                    return true;
                }
            }

            /// <summary>
            /// Lowers alpha by 255 per second of Time.seconds and clamps it at 0. Only the frame
            /// where it reaches 0 or below returns true.
            /// </summary>
            public bool fadeOut() {
                if (alpha > 0) {
                    alpha -= 255 * Time.seconds;
                }
                if (alpha <= 0) {
                    alpha = 0;
                    return true;
                }
                return false;
            }

            public void draw(SpriteBatch spriteBatch) {
                try {
                    // alpha/255 maps 255 to fully opaque white and 127.5 to half. Any exception
                    // from drawing is swallowed, so that frame just shows no video.
                    spriteBatch.Draw(
                        videoTexture,
                        ScreenDimensions.fullRect,
                        Color.White * (alpha/255));
                }
                catch {
                }
            }
        }
    }
}
