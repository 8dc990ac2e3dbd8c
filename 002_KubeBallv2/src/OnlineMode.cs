/*
 * Runs the screen for one networked match. OnlineMode owns a Match and a pause menu, and load
 * fills the match with paddles, kubes, a ball, power balls, specials and a background. Each frame
 * the match advances: fully on the host, or through the OnlineMatch link on the client. The menu
 * then reads input over it. The nested PauseManager has five rows and moves an orange highlight
 * between them. For the music, sound and vibration rows it writes straight into
 * MediaPlayer.Volume, Music.soundVolume and Vibration.strength, and draws a row of boxes that grow
 * with each level. Drawing layers the match back to front, with the dimmed menu last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using DreamLibrary2;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace KubeBallv2
{
    /// <summary>
    /// Splits per-frame work by role: the host simulates the match and draws its real objects,
    /// while the client updates through OnlineMatch and draws the fake copies it receives. The menu
    /// is updated and drawn the same way in both roles.
    /// </summary>
    public class OnlineMode
    {
        #region pauseManager

        /// <summary>
        /// In-match menu that sits over a running match. While isActive is set it reads input,
        /// recolors the rows and draws over the scene. Resume, Escape, Start or B resume music and
        /// shut it, and Exit ends the online session.
        /// </summary>
        public class PauseManager
        {

            #region variables

            /// <summary>
            /// Gates both update and draw; while false the menu neither reads input nor appears.
            /// </summary>
            public bool isActive;

            #endregion

            #region texts

            /// <summary>
            /// Five labels indexed by Phase value. The constructor lays them out once, and
            /// afterwards only their colors change.
            /// </summary>
            private System.Collections.Generic.List<SString> text;
            /// <summary>
            /// The values 0 to 4 equal the label indexes in text, so casting phase to int selects
            /// the matching label; Up/Down also step through this range by adding or subtracting 1.
            /// </summary>
            public enum Phase
            {
                resume = 0,
                music = 1,
                sound = 2,
                vibration = 3,
                exit = 4
            };
            /// <summary>
            /// Selected row, kept between resume and exit by the clamps in the Up/Down handlers.
            /// </summary>
            private Phase phase;
            #endregion

            #region scalers

            /// <summary>
            /// Each bar reads its level from a global setting when built and writes back to that
            /// setting on every change. The menu and the rest of the game therefore share one value
            /// rather than a copy that could drift.
            /// </summary>
            VibrationScaler vibrationScaler;
            MusicScaler musicScaler;
            SoundScaler soundScaler;
            /// <summary>
            /// Integer-valued bar that keeps its level in its own current field rather than a
            /// global setting. Its box count, step and upper bound come from the constructor.
            /// </summary>
            private class Scaler
            {
                #region variables

                public int increment;
                int current;
                int max;


                #endregion

                #region boxes

                List<Box> boxes;

                #endregion

                #region initialize

                /// <summary>
                /// Lays numBoxes boxes left to right from startPos and then sizes them once from
                /// _current. startPos is a struct parameter, so moving it along does not touch the
                /// caller's vector.
                /// </summary>
                public Scaler(int numBoxes, int _increment, int _max, int _current, Vector2 startPos, float _smallScale, float _bigScale)
                {
                    increment = _increment;
                    current = _current;
                    max = _max;

                    boxes = new List<Box>();

                    for (int i = 0; i < numBoxes; i++)
                    {
                        boxes.Add(new Box(startPos, _smallScale, _bigScale));
                        // Step between boxes is (int)(100 * bigScale) + 5; with bigScale .4 that
                        // is 40 + 5 = 45 pixels, so large boxes sit just apart.
                        startPos.X += (int)(100f * _bigScale) + 5;
                    }

                    scaleBoxes();
                }


                #endregion

                #region update:

                public void updateColor(Color _color)
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        boxes[i].changeColor(_color);
                    }
                }

                /// <summary>
                /// Box i grows when i * (max / count) is below current, and max / count is integer
                /// division. For example, max 100 over 10 boxes gives steps of 10, so current 35
                /// enlarges boxes 0 to 3. When max is smaller than the box count the step becomes
                /// 0, and every box grows as soon as current is above 0.
                /// </summary>
                void scaleBoxes()
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        if ((i * (max / boxes.Count)) < current)
                        {
                            boxes[i].changeSize(true);
                        }
                        else
                        {
                            boxes[i].changeSize(false);
                        }
                    }
                }

                #endregion

                #region Draw:

                public void draw(SpriteBatch spriteBatch)
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        boxes[i].draw(spriteBatch);
                    }
                }

                #endregion
            }

            /// <summary>
            /// Five-box bar bound to Vibration.strength, which it holds between 0 and 1.
            /// </summary>
            private class VibrationScaler
            {

                #region variables

                public float increment;
                public float current;
                public float max;


                #endregion

                #region boxes

                List<Box> boxes;

                #endregion

                #region initialize

                public VibrationScaler(Vector2 startPos, float _smallScale, float _bigScale)
                {
                    // Each press, or each frame of a held control, moves the level by .02. Going
                    // from 0 to 1 therefore takes about 50 steps.
                    increment = .02f;
                    current = Vibration.strength;
                    max = 1f;

                    boxes = new List<Box>();

                    for (int i = 0; i < 5; i++)
                    {
                        boxes.Add(new Box(startPos, _smallScale, _bigScale));
                        startPos.X += (int)(100f * _bigScale) + 5;
                    }

                    scaleBoxes();
                }

                /// <summary>
                /// Re-reads the global so the bar shows a strength that was changed outside the
                /// menu.
                /// </summary>
                public void enter()
                {
                    current = Vibration.strength;
                    scaleBoxes();
                }

                #endregion

                #region update:

                /// <summary>
                /// Adds the step and clamps at max before writing the global. The clamp also
                /// absorbs float drift from repeated .02 additions, so the stored value never
                /// passes 1.
                /// </summary>
                public void increase()
                {
                    current += increment;
                    if (current > max)
                        current = max;

                    Vibration.strength = current;

                    scaleBoxes();
                }

                public void decrease()
                {
                    current -= increment;
                    // The clamp keeps the written strength from going below 0, even when the last
                    // step overshoots by a fraction.
                    if (current < 0)
                        current = 0;

                    Vibration.strength = current;

                    scaleBoxes();
                }

                public void updateColor(Color _color)
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        boxes[i].changeColor(_color);
                    }
                }

                void scaleBoxes()
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        // Five boxes with max 1 give thresholds 0, .2, .4, .6 and .8. Strength .5
                        // enlarges boxes 0 to 2, while strength 0 leaves all of them small because
                        // 0 < 0 fails. The comparison uses Vibration.strength itself, not current.
                        if ((i * ((float)max / (float)boxes.Count)) < Vibration.strength)
                        {
                            boxes[i].changeSize(true);
                        }
                        else
                        {
                            boxes[i].changeSize(false);
                        }
                    }
                }
                #endregion

                #region Draw:

                public void draw(SpriteBatch spriteBatch)
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        boxes[i].draw(spriteBatch);
                    }
                }

                #endregion
            }

            /// <summary>
            /// Ten-box bar bound to MediaPlayer.Volume, moved in .02 steps between 0 and 1.
            /// </summary>
            private class MusicScaler
            {

                #region variables

                public float increment;
                public float current;
                public float max;

                #endregion

                #region boxes

                List<Box> boxes;

                #endregion

                #region initialize

                public MusicScaler(Vector2 startPos, float _smallScale, float _bigScale)
                {
                    increment = .02f;
                    // Starts from the player's present volume, so opening the menu does not change
                    // what is playing.
                    current = MediaPlayer.Volume;
                    max = 1f;

                    boxes = new List<Box>();

                    for (int i = 0; i < 10; i++)
                    {
                        boxes.Add(new Box(startPos, _smallScale, _bigScale));
                        startPos.X += (int)(100f * _bigScale) + 5;
                    }

                    scaleBoxes();
                }


                public void enter()
                {
                    current = MediaPlayer.Volume;
                    scaleBoxes();
                }

                #endregion

                #region update:

                public void increase()
                {
                    current += increment;
                    if (current > max)
                        current = max;

                    // The volume is written on every step, so the music changes while the control
                    // is still held.
                    MediaPlayer.Volume = current;

                    scaleBoxes();
                }

                public void decrease()
                {
                    current -= increment;
                    if (current < 0)
                        current = 0;

                    MediaPlayer.Volume = current;

                    scaleBoxes();
                }


                public void updateColor(Color _color)
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        boxes[i].changeColor(_color);
                    }
                }

                void scaleBoxes()
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        // Ten boxes give thresholds 0, .1 and so on up to .9. Volume .35 enlarges
                        // boxes 0 to 3, and volume 1 enlarges all ten.
                        if ((i * ((float)max / (float)boxes.Count)) < MediaPlayer.Volume)
                        {
                            boxes[i].changeSize(true);
                        }
                        else
                        {
                            boxes[i].changeSize(false);
                        }
                    }
                }

                #endregion

                #region Draw:

                public void draw(SpriteBatch spriteBatch)
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        boxes[i].draw(spriteBatch);
                    }
                }

                #endregion
            }


            /// <summary>
            /// Ten-box bar bound to Music.soundVolume, moved in .02 steps between 0 and 1.
            /// </summary>
            private class SoundScaler
            {

                #region variables

                public float increment;
                public float current;
                public float max;


                #endregion

                #region boxes

                List<Box> boxes;

                #endregion

                #region initialize

                public SoundScaler(Vector2 startPos, float _smallScale, float _bigScale)
                {
                    increment = .02f;
                    current = Music.soundVolume;
                    max = 1f;

                    boxes = new List<Box>();

                    for (int i = 0; i < 10; i++)
                    {
                        boxes.Add(new Box(startPos, _smallScale, _bigScale));
                        startPos.X += (int)(100f * _bigScale) + 5;
                    }

                    scaleBoxes();
                }

                public void enter()
                {
                    current = Music.soundVolume;
                    scaleBoxes();
                }

                #endregion

                #region update:

                public void increase()
                {
                    current += increment;
                    if (current > max)
                        current = max;

                    Music.soundVolume = current;

                    scaleBoxes();
                }

                public void decrease()
                {
                    current -= increment;
                    if (current < 0)
                        current = 0;

                    Music.soundVolume = current;

                    scaleBoxes();
                }


                public void updateColor(Color _color)
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        boxes[i].changeColor(_color);
                    }
                }

                void scaleBoxes()
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        // Same thresholds as the music bar, compared against Music.soundVolume: a
                        // level of .05 enlarges only box 0.
                        if ((i * ((float)max / (float)boxes.Count)) < Music.soundVolume)
                        {
                            boxes[i].changeSize(true);
                        }
                        else
                        {
                            boxes[i].changeSize(false);
                        }
                    }
                }

                #endregion

                #region Draw:

                public void draw(SpriteBatch spriteBatch)
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        boxes[i].draw(spriteBatch);
                    }
                }

                #endregion
            }

            /// <summary>
            /// One cell of a bar. It switches between two preset scales and holds one color, and it
            /// is drawn with a black border.
            /// </summary>
            private class Box
            {

                #region variables

                bool isLarge;
                Color color;

                Vector2 position;
                Vector2 center;

                float scale;
                float smallScale;
                float bigScale;

                #endregion

                #region initialize

                public Box(Vector2 _position, float _smallScale, float _bigScale)
                {
                    isLarge = false;
                    color = Color.White;

                    position = _position;

                    smallScale = _smallScale;
                    bigScale = _bigScale;

                    scale = smallScale;

                    // The draw origin is (50, 50), and scaling happens around the origin, so a box
                    // grows and shrinks about that point rather than about its corner.
                    center = new Vector2(50, 50);
                }

                #endregion

                #region update:

                /// <summary>
                /// Only the flag decides the size, so calling this repeatedly with the same value
                /// is harmless.
                /// </summary>
                public void changeSize(bool flag)
                {
                    isLarge = flag;
                    if (isLarge)
                    {
                        scale = bigScale;
                    }
                    else
                    {
                        scale = smallScale;
                    }
                }

                public void changeColor(Color _color)
                {
                    color = _color;
                }

                #endregion

                #region Draw:

                public void draw(SpriteBatch spriteBatch)
                {
                    // The black copy is drawn first at 1.1 times the scale around the same origin.
                    // It therefore shows as a border around the colored box drawn over it.
                    spriteBatch.Draw(Game1.squareBox, position, null, Color.Black, 0f, center, scale * 1.1f, 0, 0);
                    spriteBatch.Draw(Game1.squareBox, position, null, color, 0f, center, scale, 0, 0);
                }

                #endregion
            }
            #endregion

            #region initialize

            /// <summary>
            /// Builds the five labels, stacks them down the left half of the screen, and then
            /// places each bar beside its label. The bars read their positions from the laid-out
            /// labels, so the layout has to finish before they are created.
            /// </summary>
            public PauseManager()
            {
                // The menu starts open; load closes it at once by calling enter().
                isActive = true;

                phase = Phase.resume;

                text = new List<SString>();

                for (int i = 0; i < 5; i++)
                {
                    text.Add(new SString());
                }


                // The order here must match the Phase values, because update highlights
                // text[(int)phase].
                text[0].INIT("RESUME", Color.White, ScreenDimensions.center, .5f);
                text[1].INIT("MUSIC", Color.White, ScreenDimensions.center, .5f);
                text[2].INIT("SOUND", Color.White, ScreenDimensions.center, .5f);
                text[3].INIT("VIBRATION", Color.White, ScreenDimensions.center, .5f);
                text[4].INIT("EXIT", Color.White, ScreenDimensions.center, .5f);


                for (int i = 0; i < text.Count; i++)
                {
                    if (i == 0)
                    {
                        // X is width / 2 - labelWidth - 50, so X + labelWidth equals width / 2 -
                        // 50 for every row, whatever the label's length. The first row sits at Y
                        // 150.
                        text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.width / 2 - text[i].getWidth() - 50, 150));
                    }
                    else
                    {
                        // Each later row starts at the previous row's bottom(), so the rows stack
                        // without gaps or overlap.
                        text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.width / 2 - text[i].getWidth() - 50, text[i - 1].bottom()));
                    }
                }


                // Start X is label X + label width + 50, which by the layout above is width / 2
                // for every bar; on a 1280-wide screen that is 640. Y is the label's Y plus half
                // its height, and the boxes use scales .2 and .4.
                musicScaler = new MusicScaler(GlobalMethods.getV2(text[1].position.X + text[1].getWidth() + 50, text[1].position.Y + (text[1].getHeight() / 2)), .2f, .4f);
                soundScaler = new SoundScaler(GlobalMethods.getV2(text[2].position.X + text[2].getWidth() + 50, text[2].position.Y + (text[2].getHeight() / 2)), .2f, .4f);
                vibrationScaler = new VibrationScaler(GlobalMethods.getV2(text[3].position.X + text[3].getWidth() + 50, text[3].position.Y + (text[3].getHeight() / 2)), .2f, .4f);
            }

            /// <summary>
            /// Closes the menu, puts the highlight back on Resume and resyncs the music and sound
            /// bars from their globals. The next opening therefore shows any volume changed
            /// elsewhere.
            /// </summary>
            public void enter()
            {
                isActive = false;
                phase = Phase.resume;
                musicScaler.enter();
                soundScaler.enter();
            }

            #endregion

            #region update:

            /// <summary>
            /// Opens the menu and leaves phase alone, so the highlight stays on whichever row was
            /// selected when the menu last closed.
            /// </summary>
            public void activate()
            {
                if (!isActive)
                    isActive = true;
            }

            /// <summary>
            /// Does nothing while the menu is shut. Input runs before recoloring, so a row change
            /// shows in the same frame's colors.
            /// </summary>
            public void update(Game1 game1, OnlineMatch onlineMatch)
            {

                if (!isActive)
                    return;

                updateInput(game1, onlineMatch);

                // The bar reset and highlight sit inside the label loop, so they repeat once per
                // label and end in the same state each time. All bars are white except the one
                // belonging to the selected row, which is orange.
                for (int i = 0; i < text.Count; i++)
                {
                    if ((int)phase == i)
                    {
                        text[i].updateColor(Color.Orange);
                    }
                    else
                    {
                        text[i].updateColor(Color.White);
                    }

                    musicScaler.updateColor(Color.White);
                    soundScaler.updateColor(Color.White);
                    vibrationScaler.updateColor(Color.White);

                    switch (phase)
                    {
                        case Phase.music:
                            musicScaler.updateColor(Color.Orange);
                            break;
                        case Phase.sound:
                            soundScaler.updateColor(Color.Orange);
                            break;
                        case Phase.vibration:
                            vibrationScaler.updateColor(Color.Orange);
                            break;
                    }
                }
            }

            /// <summary>
            /// Dispatches on platform. The wp7 case reads no menu input, and any state not listed
            /// falls through without input.
            /// </summary>
            void updateInput(Game1 game1, OnlineMatch onlineMatch)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        updateInput_Keyboard(game1, game1.input, onlineMatch);
                        break;

                    case SystemInfo.State.wp7:
                        break;

                    case SystemInfo.State.xbox:
                        updateInput_Xbox(game1, game1.input, onlineMatch);
                        break;

                }
            }

            /// <summary>
            /// Only one action runs per frame, because each branch returns; the order Escape, Up,
            /// Down, Right, Left, Enter/Space sets the priority. Up and Down use pressKey and move
            /// one row per press. Right and Left use IsKeyDown, so a held key changes the level by
            /// .02 every frame.
            /// </summary>
            void updateInput_Keyboard(Game1 game1, Input input, OnlineMatch onlineMatch)
            {

                // Music is resumed before the menu shuts, matching the Resume row.
                if (input.pressKey(Keys.Escape))
                {

                    Music.resumeAll();
                    isActive = false;
                    return;
                }

                if (input.pressKey(Keys.Up))
                {
                    // The guard stops at row 0, so pressing Up on Resume leaves the selection
                    // there.
                    if ((int)phase > 0)
                        phase -= 1;
                    return;
                }

                if (input.pressKey(Keys.Down))
                {
                    if ((int)phase < 4)
                        phase += 1;
                    return;
                }

                // Has no effect on the Resume and Exit rows, but it still returns, so a held arrow
                // blocks Enter in the same frame.
                if (input.keys.IsKeyDown(Keys.Right))
                {
                    switch (phase)
                    {
                        case Phase.music:
                            musicScaler.increase();
                            break;
                        case Phase.sound:
                            soundScaler.increase();
                            break;
                        case Phase.vibration:
                            vibrationScaler.increase();
                            break;
                    }
                    return;
                }

                if (input.keys.IsKeyDown(Keys.Left))
                {
                    switch (phase)
                    {
                        case Phase.music:
                            musicScaler.decrease();
                            break;
                        case Phase.sound:
                            soundScaler.decrease();
                            break;
                        case Phase.vibration:
                            vibrationScaler.decrease();
                            break;
                    }
                    return;
                }


                // Picking a bar row does nothing; those rows are adjusted only with Left and
                // Right.
                if (input.pressKey(Keys.Enter) || input.pressKey(Keys.Space))
                {
                    switch (phase)
                    {
                        case Phase.resume:
                            Music.resumeAll();
                            isActive = false;
                            break;
                        case Phase.music:
                            break;
                        case Phase.sound:
                            break;
                        case Phase.vibration:
                            break;
                        // Exit tears down the online session and stops all music, and leaves
                        // isActive as it is.
                        case Phase.exit:
                            onlineMatch.destroySession();
                            Music.stopAll();
                            break;
                    }

                    return;
                }
            }

            /// <summary>
            /// Uses the same priority scheme as the keyboard. Start or B closes the menu, the D-pad
            /// or pressUp/pressDown moves one row per press, a held right/left or D-pad adjusts the
            /// level every frame, and A picks the row.
            /// </summary>
            void updateInput_Xbox(Game1 game1, Input input, OnlineMatch onlineMatch)
            {

                if (input.pressButton(Buttons.Start) || input.pressButton(Buttons.B))
                {

                    Music.resumeAll();
                    isActive = false;
                    return;
                }

                if (input.pressButton(Buttons.DPadUp) || input.pressUp())
                {
                    if ((int)phase > 0)
                        phase -= 1;
                    return;
                }

                if (input.pressButton(Buttons.DPadDown) || input.pressDown())
                {
                    if ((int)phase < 4)
                        phase += 1;
                    return;
                }

                // Uses hold checks rather than press checks, so the level keeps moving for as long
                // as the stick or pad is held.
                if (input.holdRight() || input.holdButton(Buttons.DPadRight))
                {
                    switch (phase)
                    {
                        case Phase.music:
                            musicScaler.increase();
                            break;
                        case Phase.sound:
                            soundScaler.increase();
                            break;
                        case Phase.vibration:
                            vibrationScaler.increase();
                            break;
                    }
                    return;
                }

                if (input.holdLeft() || input.holdButton(Buttons.DPadLeft))
                {
                    switch (phase)
                    {
                        case Phase.music:
                            musicScaler.decrease();
                            break;
                        case Phase.sound:
                            soundScaler.decrease();
                            break;
                        case Phase.vibration:
                            vibrationScaler.decrease();
                            break;
                    }
                    return;
                }

                // A does the same as Enter on the keyboard: Resume closes the menu, Exit ends the
                // session, and the bar rows ignore it.
                if (input.pressButton(Buttons.A))
                {
                    switch (phase)
                    {

                        case Phase.resume:

                            isActive = false;
                            Music.resumeAll();
                            break;
                        case Phase.music:
                            break;
                        case Phase.sound:
                            break;
                        case Phase.vibration:
                            break;
                        case Phase.exit:
                            onlineMatch.destroySession();
                            Music.stopAll();
                            break;
                    }

                    return;
                }
            }

            #endregion

            #region Draw:

            /// <summary>
            /// Draws nothing while the menu is shut. Otherwise it covers the match with a dark
            /// layer, then draws the labels and the three bars.
            /// </summary>
            public void draw(SpriteBatch spriteBatch)
            {

                if (!isActive)
                    return;

                // The full-screen black quad at 120/255 opacity (about 47%) dims the match beneath
                // the menu while keeping it visible.
                spriteBatch.Draw(Game1.whitebox, ScreenDimensions.fullRect, Color.Black * (120f / 255f));

                for (int i = 0; i < text.Count; i++)
                {
                    text[i].draw(spriteBatch, Game1.dreamFont);
                }

                // The bars are drawn after the labels, but since they sit to the right of the
                // labels' end, the order does not decide what overlaps.
                vibrationScaler.draw(spriteBatch);
                musicScaler.draw(spriteBatch);
                soundScaler.draw(spriteBatch);
            }

            #endregion
        }
        #endregion

        #region variables

        /// <summary>
        /// Replaced by a fresh menu on each load.
        /// </summary>
        PauseManager pauseManager;

        #endregion

        #region classes

        /// <summary>
        /// Kept across loads: load refills its lists but never replaces the Match itself, so the
        /// event wiring from the constructor survives.
        /// </summary>
        public Match match;

        #endregion

        #region events

        /// <summary>
        /// Re-raised with this OnlineMode as the sender whenever the match raises roundOver.
        /// </summary>
        public event EventHandler roundOver;
        private void match_roundOver(object obj, EventArgs args)
        {
            // The event is invoked without a null check, so at least one handler must be attached
            // to roundOver before the match ends a round.
            roundOver(this, args);
        }

        #endregion

        #region initialize

        /// <summary>
        /// Creates the match and menu and wires the round event once. load then fills the match and
        /// replaces the menu.
        /// </summary>
        public OnlineMode()
        {
            pauseManager = new PauseManager();
            match = new Match();

            match.roundOver +=new EventHandler(match_roundOver);
        }

        public void load(ContentManager content)
        {
            // The new menu reads the current vibration strength and volumes into its bars. enter()
            // then shuts it, because the constructor leaves it active.
            pauseManager = new PauseManager();

            pauseManager.enter();

            // The paddle list is rebuilt on each load. Index 0 is placed on the left and index 1
            // on the right.
            match.paddle = new List<Paddle>();
            match.paddle.Add(new Paddle(0));
            match.paddle.Add(new Paddle(1));

            for (int i = 0; i < match.paddle.Count; i++)
            {
                match.paddle[i].load(content);
            }

            // Paddles sit at 17.5% and 82.5% of the screen width, on the vertical center; on a
            // 1280-wide screen that is X 224 and 1056. The right paddle is flipped horizontally.
            match.paddle[0].initialize(GlobalMethods.getV2(ScreenDimensions.width * .175f, ScreenDimensions.center.Y), Color.White, 0, 255, Paddle.paddleScale, SpriteEffects.None);
            match.paddle[1].initialize(GlobalMethods.getV2(ScreenDimensions.width * .825f, ScreenDimensions.center.Y), Color.White, 0, 255, Paddle.paddleScale, SpriteEffects.FlipHorizontally);

            #region kube

            match.kube = new List<GameKube>();

            // Each kube is bound to the paddle with the same index. The numeric argument to load
            // differs by side (0 and 10).
            match.kube.Add(new GameKube(0, match.paddle[0]));
            match.kube.Add(new GameKube(1, match.paddle[1]));

            match.kube[0].load(content, 0, match.paddle[0]);
            match.kube[1].load(content, 10, match.paddle[1]);
            #endregion

            #region ball

            match.ball = new List<Ball>();

            // One ball starts at the screen center at scale .25 and begins spawning.
            match.ball.Add(new Ball());

            match.ball[0].load(content);
            match.ball[0].initialize(ScreenDimensions.center, Color.White, 0, 255, .25f, SpriteEffects.None);
            match.ball[0].startSpawn();

            // setupMatch runs before any power ball type is added, and content is loaded only
            // after all of them are in.
            match.powerBallManager.setupMatch();

            // The loop bound is inclusive, so casting 0 to 10 to PowerBall.BallType adds 11 ball
            // types.
            for (int i = 0; i <= 10; i++)
            {
                match.powerBallManager.addBall((PowerBall.BallType)i);
            }
            match.powerBallManager.load(content);

            match.kineticSpecial.load(content);
            match.machineSpecial.load(content);
            match.iceSpecial.load(content);
            match.ninjaSpecial.load(content);
            match.lightningSpecial.load(content);
            match.cowboySpecial.load(content);
            match.gumSpecial.load(content);

            match.firework.load();
            #endregion

            // Random.Next(0, 12) excludes 12, so the background uses a kube type from 0 to 11.
            match.backgrounds.load(content, (Kube.KubeType)(Global.random.Next(0, 12)));
        }

        #endregion

        #region update:

        /// <summary>
        /// Both roles run the menu and the Start check after the match step. Only the match step
        /// depends on isHost.
        /// </summary>
        public void update(Game1 game1, bool isHost, OnlineMatch onlineMatch)
        {
            if (isHost)
            {
                // The host runs the authoritative simulation.
                match.update(game1);
            }
            else
            {
                // The client advances through updateClient, using the OnlineMatch link in place of
                // its own simulation.
                match.updateClient(game1, onlineMatch);
            }

            // The menu's input is handled before the Start check below, every frame on both host
            // and client, and the match keeps updating behind an open menu. Start opens the menu
            // only when it was shut before this frame, since the menu's own Start closes it.
            bool menuWasOpen = pauseManager.isActive;
            pauseManager.update(game1, onlineMatch);

            
            if (!menuWasOpen) pause(game1);
        }

        #endregion

        #region draw:

        /// <summary>
        /// Draws back to front, so later calls cover earlier ones. The order is background,
        /// paddles, kinetic special, kubes, four specials, power balls, balls, then the magic,
        /// machine and ninja specials, the A-button prompt, and finally the menu on top.
        /// </summary>
        public void draw(SpriteBatch spriteBatch)
        {
            match.backgrounds.draw(spriteBatch);

            for (int i = 0; i < match.paddle.Count; i++)
            {
                match.paddle[i].drawFromCenter(spriteBatch, match.paddle[i].texture);
            }

            match.kineticSpecial.draw(spriteBatch);

            for (int i = 0; i < match.kube.Count; i++)
            {
                match.kube[i].drawFromCenter(spriteBatch, match.kube[i].texture);
            }

            match.lightningSpecial.draw(spriteBatch);
            match.iceSpecial.draw(spriteBatch);
            match.cowboySpecial.draw(spriteBatch);
            match.gumSpecial.draw(spriteBatch);

            match.powerBallManager.draw(spriteBatch);
            for (int i = 0; i < match.ball.Count; i++)
            {
                match.ball[i].draw(spriteBatch, match.ball[i].texture, match);
            }

            // Passes ball[0]'s texture, so the ball list must not be empty here; load adds one
            // ball.
            match.magicSpecial.draw(spriteBatch, match.ball[0].texture);

            match.machineSpecial.draw(spriteBatch);
            match.ninjaSpecial.draw(spriteBatch);

            BlinkingAButton.draw(spriteBatch);


            // Drawn last so the dimming layer and labels cover the whole match.
            pauseManager.draw(spriteBatch);
        }

        /// <summary>
        /// Uses the same layering as draw, with two differences. Paddles and kubes are drawn
        /// through fakePaddle and fakeKube, using the real object's texture, animator source,
        /// DrawCenter(), scale and flip. Power balls come from onlineMatch.fakePowerBall instead of
        /// the match's own manager.
        /// </summary>
        public void drawClient(OnlineMatch onlineMatch, SpriteBatch spriteBatch)
        {

            match.backgrounds.draw(spriteBatch);

            for (int i = 0; i < match.paddle.Count; i++)
            {
                match.paddle[i].fakePaddle.draw(spriteBatch, match.paddle[i].texture, match.paddle[i].animator.source, match.paddle[i].animator.DrawCenter(), match.paddle[i].scale, match.paddle[i].effects);
            }

            match.kineticSpecial.draw(spriteBatch);

            for (int i = 0; i < match.kube.Count; i++)
            {
                match.kube[i].fakeKube.draw(spriteBatch, match.kube[i].texture, match.kube[i].animator.source, match.kube[i].animator.DrawCenter(), match.kube[i].scale, match.kube[i].effects);
            }

            match.lightningSpecial.draw(spriteBatch);
            match.iceSpecial.draw(spriteBatch);
            match.cowboySpecial.draw(spriteBatch);
            match.gumSpecial.draw(spriteBatch);

            // Takes the place of match.powerBallManager.draw in the host's order, so power balls
            // still sit below the balls.
            onlineMatch.fakePowerBall.draw(spriteBatch);
            for (int i = 0; i < match.ball.Count; i++)
            {
                match.ball[i].draw(spriteBatch, match.ball[i].texture, match);
            }

            match.magicSpecial.draw(spriteBatch, match.ball[0].texture);
            match.machineSpecial.draw(spriteBatch);
            match.ninjaSpecial.draw(spriteBatch);

            BlinkingAButton.draw(spriteBatch);

            pauseManager.draw(spriteBatch);

        }

        #endregion

        #region pause:

        /// <summary>
        /// Opens the menu from gameplay. On Xbox a Start press activates it. The pc case does
        /// nothing, and other states fall through the switch, so on those platforms nothing here
        /// opens the menu.
        /// </summary>
        public void pause(Game1 game1)
        {
            switch (SystemInfo.state)
            {
                case SystemInfo.State.pc:
                    break;

                case SystemInfo.State.xbox:
                    if (game1.input.pressButton(Buttons.Start))
                    {
                        // activate() only sets isActive, so the highlight stays on the row last
                        // selected.
                        pauseManager.activate();
                    }
                    break;
            }
        }



        #endregion


    }
}
