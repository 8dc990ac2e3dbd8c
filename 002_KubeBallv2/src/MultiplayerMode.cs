/*
 * Runs a two-player match of the paddle game as a state machine. The flow goes: loading screen,
 * round banner, score banner, live play, then resolving each round; a finished match moves on to
 * fireworks and a tally screen offering a rematch or exit. The State property setter is the hub:
 * every assignment starts that state's overlay fade and, for paused, fireworks and tally, prepares
 * the matching manager before the value is stored. Nested manager classes each own one screen's
 * timer, text and input. The Match object raises roundOver, which EnterResolve turns into the
 * resolve state, and RoundFinished later scores it and picks the next state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DreamLibrary2;

namespace KubeBallv2
{
    /// <summary>
    /// Owns one Match plus one instance of each manager and the overlay. Call load() before
    /// update() or draw(), because drawing and round logic index match.paddle, match.kube and
    /// match.ball, and those lists are only filled there.
    /// </summary>
    public class MultiplayerMode
    {   /*************************************************************
         * INTERNAL MANAGERS
         *************************************************************/
        private class LoadManager
        {
            private Timer timer;
            private SString vsText;
            private SString rulesText;

            /// <summary>
            /// Builds the pre-match screen: a "VS" label at screen centre and a rules label near
            /// the top, shown together with the pod manager's drawing.
            /// </summary>
            public LoadManager()
            {           
                // Four seconds; update() reports true once this timer is over, and MultiplayerMode
                // then moves from loading to showRound.
                timer = new Timer(TimeSpan.FromSeconds(4));
                vsText = new SString();
                vsText.INIT("VS", Color.Red, ScreenDimensions.center, 0.5f);
                // Repositions the text by half its measured width and height, so the label's
                // middle rather than its corner sits on the screen centre.
                vsText.updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - vsText.getWidth() / 2, ScreenDimensions.center.Y - vsText.getHeight() / 2));

                rulesText = new SString();
                rulesText.INIT("FIRST TO 3", Colors.coolBlue(), ScreenDimensions.center, 0.5f);
                // Horizontally centred, with its top at 10% of the screen height plus one text
                // height. The "3" here has to stay in step with the win threshold of 3 used in
                // ScoreManager.increaseScore and checkWinner.
                rulesText.updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - rulesText.getWidth() / 2, ScreenDimensions.height * 0.1f + rulesText.getHeight()));
            }
            public bool update()
            {
                // Only reports the timer. The state change is made by the caller.
                return timer.isOver();
            }
            public void draw(Game1 game1, SpriteBatch spriteBatch)
            {
                game1.podManager.draw(spriteBatch);
                vsText.draw(spriteBatch, Game1.dreamFont);
                rulesText.draw(spriteBatch, Game1.dreamFont);
            }
        }
        /// <summary>
        /// Tracks the round number within a match and draws the "ROUND n" banner during showRound.
        /// The number is also passed to each paddle AI's setDifficulty, so it affects play as well
        /// as the display.
        /// </summary>
        private class RoundManager
        {
            private int round;
            private SString text;
            private Timer timer;

            public RoundManager()
            {
                // Matches begin at round 1. beginNewRound increments before each later round, so
                // the banners read 1, 2, 3 and so on.
                round = 1;
                text = new SString();
                setText(round);
                timer = new Timer(TimeSpan.FromSeconds(2));
            }
            private void setText(int i)
            {
                text.INIT("ROUND  " + round.ToString(), Color.White, ScreenDimensions.center, 0.5f);
                // Centred horizontally, with its top two text heights above the screen centre,
                // which keeps it clear of the score labels drawn at centre height.
                text.updatePosition(ScreenDimensions.center + GlobalMethods.getV2(-text.getWidth() / 2, -text.getHeight() * 2));
            }
            public void startNewMatch()
            {
                round = 1;
                setText(round);
            }
            /// <summary>
            /// The text is rebuilt on every change because the SString holds the rendered string
            /// and its measured size, and the position depends on that width.
            /// </summary>
            public void increaseRound()
            {
                round++;
                setText(round);
            }
            public bool update()
            {
                return timer.isOver();
            }
            public int getRound()
            {
                return round;
            }
            public void draw(SpriteBatch spriteBatch)
            {
                text.draw(spriteBatch, Game1.dreamFont);
            }
        }
        /// <summary>
        /// Holds the per-match round wins for both sides, index 0 for left and index 1 for right,
        /// and shows them during showScore. A side that reaches 3 wins the match.
        /// </summary>
        private class ScoreManager
        {
            private int[] score;
            private SString[] text;
            private Timer timer;

            public ScoreManager()
            {
                score = new int[2];
                text = new SString[2];

                for (int i = 0; i < score.Length; i++)
                {
                    score[i] = 0;
                    text[i] = new SString();
                    setText(i);
                }

                timer = new Timer(TimeSpan.FromSeconds(2));
            }
            public void startNewMatch()
            {
                for (int i = 0; i < 2; i++)
                {
                    score[i] = 0;
                    setText(i);
                }
            }
            private void setText(int i)
            {
                // The position passed to INIT is replaced straight away below. Only the measured
                // width and height from INIT matter for the final placement.
                text[i].INIT("SCORE  " + score[i].ToString(), Color.White, ScreenDimensions.center * 0.5f + i * ScreenDimensions.center, 0.5f);
                // Left score is centred at a quarter of the screen width and right score at three
                // quarters, both at centre height. For example, on a 1280-wide screen center.X is
                // 640, so the centres fall at 320 and 960.
                if(i == 0)
                    text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X * 0.5f, ScreenDimensions.center.Y) + GlobalMethods.getV2(-text[i].getWidth() / 2 , -text[i].getHeight() / 2));
                else
                    text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X * 1.5f, ScreenDimensions.center.Y) + GlobalMethods.getV2(-text[i].getWidth() / 2, -text[i].getHeight() / 2));
            }
            /// <summary>
            /// Expects side to be 0 or 1; any other index falls outside the two-element arrays. It
            /// returns true once that side has at least 3 wins.
            /// </summary>
            public bool increaseScore(int side)
            {
                score[side]++;
                setText(side);

                // The threshold 3 is repeated in checkWinner and shown in LoadManager's "FIRST TO
                // 3" text, so all three must change together.
                if (score[side] >= 3)
                    return true;
                else
                    return false;
            }
            public bool update()
            {
                return timer.isOver();
            }
            /// <summary>
            /// Left is tested first. The value 5 means neither side has reached 3, and
            /// RoundFinished treats anything other than 0 or 1 as "keep playing".
            /// </summary>
            public int checkWinner()
            {
                if (score[0] >= 3)
                {
                    return 0;
                }
                else if (score[1] >= 3)
                {
                    return 1;
                } return 5;
            }
            public void draw(SpriteBatch spriteBatch)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    text[i].draw(spriteBatch, Game1.dreamFont);
                }
            }
        }
        /// <summary>
        /// Pause menu shown in the paused state. It has six stacked labels and four box bars, for
        /// music volume, sound volume, vibration strength and ball speed. Up and down move the
        /// highlighted phase, left and right adjust the bar beside it, and confirm either resumes
        /// or exits to the main menu.
        /// </summary>
        private class PauseManager
        {
            /// <summary>
            /// The member order matches the label indices 0 to 5 in text. Highlighting relies on
            /// (int)phase == i, and navigation clamps phase to the range 0 to 5.
            /// </summary>
            public enum Phase {resume, music, sound, vibration, speed, exit }

            private List<SString> text;
            private Phase phase;

            VibrationScaler vibrationScaler;
            MusicScaler musicScaler;
            SoundScaler soundScaler;
            SpeedScaler speedScaler;

            public PauseManager()
            {
                phase = Phase.resume;
                text = new List<SString>();
                for (int i = 0; i < 6; i++)
                {
                    text.Add(new SString());
                }

                text[0].INIT("RESUME",      Color.White, ScreenDimensions.center, 0.5f);
                text[1].INIT("MUSIC",   Color.White, ScreenDimensions.center, 0.5f);
                text[2].INIT("SOUND",     Color.White, ScreenDimensions.center, 0.5f);
                text[3].INIT("VIBRATION",   Color.White, ScreenDimensions.center, 0.5f);
                text[4].INIT("BALL SPEED",   Color.White, ScreenDimensions.center, 0.5f);
                text[5].INIT("EXIT",        Color.White, ScreenDimensions.center, 0.5f);

                // Every label is shifted so that its right edge ends 50 pixels left of the
                // screen's horizontal middle. This right-aligns the column against the bars on the
                // other side.
                for (int i = 0; i < text.Count; i++)
                {
                    if (i == 0)
                    {
                        // The first label's top is fixed at y = 150.
                        text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.width / 2 - text[i].getWidth() - 50, 150));
                    }
                    else
                    {
                        // Each later label starts at the previous label's bottom(), so the spacing
                        // follows the text heights, not a fixed gap.
                        text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.width / 2 - text[i].getWidth() - 50, text[i - 1].bottom()));
                    }
                }

                // Each bar starts 50 pixels right of its label's right edge. The Y value is the
                // label's vertical middle, because Box draws with a centred origin, so the bar
                // lines up with the label's centre line.
                musicScaler = new MusicScaler(GlobalMethods.getV2(text[1].position.X + text[1].getWidth() + 50, text[1].position.Y + text[1].getHeight() / 2), 0.2f, 0.4f);
                soundScaler = new SoundScaler(GlobalMethods.getV2(text[2].position.X + text[2].getWidth() + 50, text[2].position.Y + text[2].getHeight() / 2), 0.2f, 0.4f);
                vibrationScaler = new VibrationScaler(GlobalMethods.getV2(text[3].position.X + text[3].getWidth() + 50, text[3].position.Y + text[3].getHeight() / 2), 0.2f, 0.4f);
                speedScaler = new SpeedScaler(GlobalMethods.getV2(text[4].position.X + text[4].getWidth() + 50, text[4].position.Y + text[4].getHeight() / 2), 0.2f, 0.4f);
 
          }
            /// <summary>
            /// Runs from the State setter each time paused is entered. Selection returns to
            /// "RESUME", and the music, sound and speed bars reread their current values, since
            /// these may have changed outside the menu.
            /// </summary>
            public void enter()
            {
                phase = Phase.resume;
                musicScaler.enter();
                soundScaler.enter();
                speedScaler.enter();
            }
            /// <summary>
            /// Input is handled first so the colours below already show any selection change from
            /// this frame. The highlighted label turns orange and the others white.
            /// </summary>
            public void update(Game1 game1, MultiplayerMode multiMode)
            {
                updateInput(game1, multiMode);

                // The four bar colours are reset to white and then the selected bar is set to
                // orange. This runs inside the label loop, so it repeats once per label but gives
                // the same result each time.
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
                    speedScaler.updateColor(Color.White);
                    // Only the four adjustable phases have a bar to highlight. Resume and exit
                    // leave every bar white.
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
                        case Phase.speed:
                            speedScaler.updateColor(Color.Orange);
                            break;
                    }
                }
            }

            /// <summary>
            /// Dispatches on the platform. The wp7 case and any unknown platform do nothing, so the
            /// menu ignores input there.
            /// </summary>
            private void updateInput(Game1 game1, MultiplayerMode multiMode)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc: updateInput_Keyboard(game1, game1.input, multiMode); break;
                    case SystemInfo.State.wp7: break;
                    case SystemInfo.State.xbox: updateInput_Xbox(game1, game1.input, multiMode); break;
                    default: break;
                }
            }
            /// <summary>
            /// The branches form an else-if chain, so at most one action is taken per frame, and
            /// the earlier branches win.
            /// </summary>
            private void updateInput_Keyboard(Game1 game1, Input input, MultiplayerMode multiMode)
            {
                // Escape both opens the pause, via pressStart, and closes it here. Music paused on
                // entry is resumed before returning to showGame.
                if(input.pressKey(Microsoft.Xna.Framework.Input.Keys.Escape))
                {
                    Music.resumeAll();
                    multiMode.state = State.showGame;
                }
                else if(input.pressKey(Microsoft.Xna.Framework.Input.Keys.Up))
                {
                    // Up stops at resume (0) and down stops at exit (5). There is no wrap-around.
                    if((int)phase > 0)
                        phase--;
                }
                else if(input.pressKey(Microsoft.Xna.Framework.Input.Keys.Down))
                {
                    if((int)phase < 5)
                        phase++;
                }
                else if(input.keys.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Right))
                {
                    // Right and left are read with IsKeyDown rather than pressKey, so holding the
                    // key changes the bar on every update by the scaler's 0.02 step. From 0,
                    // reaching full takes 50 updates.
                    switch (phase)
                    {
                        case Phase.music: musicScaler.increase(); break;
                        case Phase.sound: soundScaler.increase(); break;
                        case Phase.vibration: vibrationScaler.increase(); break;
                        case Phase.speed: speedScaler.increase(); break;
                    }
                }
                else if (input.keys.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Left))
                {
                    switch (phase)
                    {
                        case Phase.music: musicScaler.decrease(); break;
                        case Phase.sound: soundScaler.decrease(); break;
                        case Phase.vibration: vibrationScaler.decrease(); break;
                        case Phase.speed: speedScaler.decrease(); break;
                    }
                }
                else if (input.pressKey(Microsoft.Xna.Framework.Input.Keys.Enter) || input.pressKey(Microsoft.Xna.Framework.Input.Keys.Space))
                {
                    // Confirm acts only on resume and exit. The bar phases, including speed, which
                    // has no case here, are changed with left and right instead.
                    switch (phase)
                    {
                        case Phase.resume:
                            Music.resumeAll();
                            multiMode.state = State.showGame;
                            break; 

                        case Phase.music: break;
                        case Phase.sound: break;
                        case Phase.vibration: break;
                        case Phase.exit:
                            GameStateManager.state = GameStateManager.GameState.mainMenu;
                            Music.stopAll();
                            break;
                    }
                }  
            }
            /// <summary>
            /// Mirrors the keyboard handler for gamepad 0 only. Start or B resume. The D-pad or the
            /// stick move the selection, and hold versions of those inputs adjust the bars
            /// continuously. A confirms.
            /// </summary>
            private void updateInput_Xbox(Game1 game1, Input input, MultiplayerMode multiMode)
            {
                // These are checked first, so a Start press on the frame the menu opens can resume
                // at once, if pressButton reports the same press that pressStart saw.
                if (input.pressButton(Buttons.Start, 0) || input.pressButton(Buttons.B, 0))
                {
                    Music.resumeAll();
                    multiMode.state = State.showGame;
                }
                else if(input.pressButton(Buttons.DPadUp, 0) || input.pressUp(0))
                {
                    if ((int)phase > 0)
                        phase--;
                }
                else if(input.pressButton(Buttons.DPadDown, 0) || input.pressDown(0))
                {
                    if ((int)phase < 5)
                        phase++;
                }
                else if(input.holdRight(0) || input.holdButton(Buttons.DPadRight, 0))
                {
                    // holdRight and holdButton fire for as long as the input is held, so the bar
                    // moves 0.02 per update.
                    switch (phase)
                    {
                        case Phase.music: musicScaler.increase(); break;
                        case Phase.sound: soundScaler.increase(); break;
                        case Phase.vibration: vibrationScaler.increase(); break;
                        case Phase.speed: speedScaler.increase(); break;
                    }
                }
                else if(input.holdLeft(0) || input.holdButton(Buttons.DPadLeft, 0))
                {
                    switch (phase)
                    {
                        case Phase.music: musicScaler.decrease(); break;
                        case Phase.sound: soundScaler.decrease(); break;
                        case Phase.vibration: vibrationScaler.decrease(); break;
                        case Phase.speed: speedScaler.decrease(); break;
                    }
                }
                else if(input.pressButton(Buttons.A, 0))
                {
                    switch (phase)
                    {
                        case Phase.resume: multiMode.state = State.showGame; Music.resumeAll(); break; 
                        case Phase.music: break;
                        case Phase.sound: break;
                        case Phase.vibration: break;
                        case Phase.exit: 
                            GameStateManager.state = GameStateManager.GameState.mainMenu;
                            Music.stopAll();
                            break;
                    }
                }           
            }
            /// <summary>
            /// All six labels are drawn, then the four bars. Their order does not matter because
            /// the bars sit beside the labels and do not overlap them.
            /// </summary>
            public void draw(SpriteBatch spriteBatch)
            {
                for (int i = 0; i < text.Count; i++)
                {
                    text[i].draw(spriteBatch, Game1.dreamFont);
                }
                vibrationScaler.draw(spriteBatch);
                musicScaler.draw(spriteBatch);
                soundScaler.draw(spriteBatch);
                speedScaler.draw(spriteBatch);
            }

            /// <summary>
            /// A three-box bar that sets the game difficulty through the static Ball flags, not a
            /// volume. Which of easy, normal or hard is set depends only on how many boxes are lit.
            /// </summary>
            private class SpeedScaler
            {
                public float increment;
                public float current, max;
                private List<Box> boxes;

                public SpeedScaler(Vector2 startPos, float _smallScale, float _bigScale)
                {
                    increment = 0.02f;
                    // The sound volume is only a fallback: enter() below reads the value from the
                    // difficulty flags, so building the bar keeps the chosen difficulty.
                    current = Music.soundVolume;
                    // The bar runs from 0 to 1. The easy, normal and hard starting values in
                    // enter() are 0, half of max, and max.
                    max = 1.0f;
                    boxes = new List<Box>();
                    for (int i = 0; i < 3; i++)
                    {
                        boxes.Add(new Box(startPos, _smallScale, _bigScale));
                        startPos.X += (int)(100 * _bigScale) + 5;
                    }
                    // enter() also calls scaleBoxes, which rewrites all three Ball flags. Building
                    // this bar therefore always leaves exactly one difficulty flag set.
                    enter();
                }
                /// <summary>
                /// If none of the three flags is set, current keeps its earlier value and
                /// scaleBoxes chooses the flags from that value.
                /// </summary>
                public void enter()
                {
                    if(Ball.gameEasyMode)
                    {
                        current = 0;
                    }
                    else if(Ball.gameNormalMode)
                    {
                        current = max / 2.0f;
                    }
                    else if(Ball.gameHardMode)
                    {
                        current = max;
                    }
                    scaleBoxes();
                }
                /// <summary>
                /// Clamped to max, then the boxes and difficulty flags are recomputed at once.
                /// Holding the input can therefore change difficulty mid-menu.
                /// </summary>
                public void increase()
                {
                    current += increment;
                    if (current > max)
                        current = max;
                    scaleBoxes();
                }
                public void decrease()
                {
                    current -= increment;
                    if (current < 0)
                        current = 0;
                    scaleBoxes();
                }
                public void updateColor(Color _color)
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        boxes[i].changeColor(_color);
                    }
                }
                /// <summary>
                /// Box i lights when current is at least i divided by 3, so the thresholds are 0,
                /// 0.333 and 0.667. Because current never drops below 0, box 0 is always lit.
                /// Example: current 0.5 lights boxes 0 and 1 (0.5 &gt;= 0.333 but below 0.667),
                /// which gives on = 2 and normal mode.
                /// </summary>
                private void scaleBoxes()
                {
                    int on = 0;
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        if (current >= (i / (float)boxes.Count))
                        {
                            on++;
                            boxes[i].changeSize(true);
                        }
                        else
                        {
                            boxes[i].changeSize(false);
                        }
                    }
                    // Because box 0 always lights, on is 1 to 3 in practice and the 0 case is only
                    // a guard. Starting from 0 with steps of 0.02, the 17th step reaches 0.34 and
                    // switches easy to normal.
                    if(on == 0 || on == 1)
                    {
                        Ball.gameHardMode = false;
                        Ball.gameNormalMode = false;
                        Ball.gameEasyMode = true;
                    }
                    else if(on == 2)
                    {
                        Ball.gameHardMode = false;
                        Ball.gameNormalMode = true;
                        Ball.gameEasyMode = false;
                    }
                    else if(on == 3)
                    {
                        Ball.gameHardMode = true;
                        Ball.gameNormalMode = false;
                        Ball.gameEasyMode = false;
                    }
                }
                public void draw(SpriteBatch spriteBatch)
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        boxes[i].draw(spriteBatch);
                    }
                }
            }
            /// <summary>
            /// Five-box bar for Vibration.strength in the range 0 to 1. Changes are written to that
            /// static right away, so the rest of the game sees them without any confirm step.
            /// </summary>
            private class VibrationScaler
            {
                public float increment;
                public float current, max;
                private List<Box> boxes;

                public VibrationScaler(Vector2 startPos, float _smallScale, float _bigScale)
                {
                    increment = 0.02f;
                    // Unlike the speed bar, this reads its starting value only here and in
                    // enter(). PauseManager.enter() does not call this enter(), so the bar
                    // reflects the strength at menu construction and each later adjustment.
                    current = Vibration.strength;
                    max = 1.0f;
                    boxes = new List<Box>();
                    for (int i = 0; i < 5; i++)
                    {
                        boxes.Add(new Box(startPos, _smallScale, _bigScale));
                        startPos.X += (int)(100 * _bigScale) + 5;
                    }
                    scaleBoxes();
                }
                public void enter()
                {
                    current = Vibration.strength;
                    scaleBoxes();
                }
                public void increase()
                {
                    current += increment;
                    if (current > max)
                        current = max;
                    // Written before scaleBoxes because scaleBoxes reads Vibration.strength, not
                    // current.
                    Vibration.strength = current;
                    scaleBoxes();
                }
                public void decrease()
                {
                    current -= increment;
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
                /// <summary>
                /// Box i lights when i × 0.2 is below the strength. Example: strength 0.3 lights
                /// boxes 0 and 1 (0 and 0.2 are below 0.3, but 0.4 is not). A strength of 0 lights
                /// none.
                /// </summary>
                private void scaleBoxes()
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        if (i * (max / boxes.Count) < Vibration.strength)
                        {
                            boxes[i].changeSize(true);
                        }
                        else
                        {
                            boxes[i].changeSize(false);
                        }
                    }
                }
                public void draw(SpriteBatch spriteBatch)
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        boxes[i].draw(spriteBatch);
                    }
                }
            }
            /// <summary>
            /// Ten-box bar for Music.soundVolume in the range 0 to 1. Like the vibration bar, it
            /// writes each change straight to the static and then redraws from that static.
            /// </summary>
            private class SoundScaler
            {
                public float increment;
                public float current, max;
                private List<Box> boxes;

                public SoundScaler(Vector2 startPos, float _smallScale, float _bigScale)
                {
                    increment = 0.02f;
                    current = Music.soundVolume;
                    max = 1.0f;
                    boxes = new List<Box>();
                    for (int i = 0; i < 10; i++)
                    {
                        boxes.Add(new Box(startPos, _smallScale, _bigScale));
                        startPos.X += (int)(100 * _bigScale) + 5;
                    }
                    scaleBoxes();
                }
                public void enter()
                {
                    current = Music.soundVolume;
                    scaleBoxes();
                }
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
                private void scaleBoxes()
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        // Box i lights when i × 0.1 is below the volume. Example: volume 0.45
                        // lights boxes 0 through 4, five boxes, and a volume of 0 lights none.
                        if (i * (max / boxes.Count) < Music.soundVolume)
                        {
                            boxes[i].changeSize(true);
                        }
                        else
                        {
                            boxes[i].changeSize(false);
                        }
                    }
                }
                public void draw(SpriteBatch spriteBatch)
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        boxes[i].draw(spriteBatch);
                    }
                }
            }
            /// <summary>
            /// Ten-box bar for the XNA MediaPlayer.Volume, the song volume, in the range 0 to 1. It
            /// uses the same step, clamping and lighting rule as the sound bar.
            /// </summary>
            private class MusicScaler
            {
                public float increment;
                public float current, max;
                private List<Box> boxes;

                public MusicScaler(Vector2 startPos, float _smallScale, float _bigScale)
                {
                    increment = 0.02f;
                    // The initial value is taken from the media player, not from a saved setting,
                    // so the bar starts at whatever volume is currently playing.
                    current = MediaPlayer.Volume;
                    max = 1.0f;
                    boxes = new List<Box>();
                    for (int i = 0; i < 10; i++)
                    {
                        boxes.Add(new Box(startPos, _smallScale, _bigScale));
                        startPos.X += (int)(100 * _bigScale) + 5;
                    }
                    scaleBoxes();
                }
                public void enter()
                {
                    current = MediaPlayer.Volume;
                    scaleBoxes();
                }
                public void increase()
                {
                    current += increment;
                    if (current > max)
                        current = max;
                    // Setting MediaPlayer.Volume takes effect on the playing song immediately.
                    // scaleBoxes then reads that property back.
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
                private void scaleBoxes()
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        if (i * (max / boxes.Count) < MediaPlayer.Volume)
                        {
                            boxes[i].changeSize(true);
                        }
                        else
                        {
                            boxes[i].changeSize(false);
                        }
                    }
                }
                public void draw(SpriteBatch spriteBatch)
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        boxes[i].draw(spriteBatch);
                    }
                }
            }
            /// <summary>
            /// A general version of the bars with caller-supplied box count, step, maximum and
            /// starting value, all integers. It has no increase or decrease methods, so its value
            /// is fixed after construction.
            /// </summary>
            private class Scaler
            {
                public int increment;
                private int current, max;
                private List<Box> boxes;

                public Scaler(int numBoxes, int _increment, int _max, int _current, Vector2 startPos, float _smallScale, float _bigScale)
                {
                    increment = _increment;
                    current = _current;
                    max = _max;
                    boxes = new List<Box>();
                    for (int i = 0; i < numBoxes; i++)
                    {
                        boxes.Add(new Box(startPos, _smallScale, _bigScale));
                        startPos.X += (int)(100 * _bigScale) + 5;
                    }
                    scaleBoxes();
                }
                public void updateColor(Color _color)
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        boxes[i].changeColor(_color);
                    }
                }
                private void scaleBoxes()
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        if (i * (max / boxes.Count) < current)
                        {
                            boxes[i].changeSize(true);
                        }
                        else
                        {
                            boxes[i].changeSize(false);
                        }
                    }
                }
                public void draw(SpriteBatch spriteBatch)
                {
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        boxes[i].draw(spriteBatch);
                    }
                }
            }
            /// <summary>
            /// One square of a bar. Lit boxes draw at bigScale and unlit ones at smallScale, here
            /// 0.4 and 0.2, so the level shows as size rather than as a fill.
            /// </summary>
            private class Box
            {
                private bool isLarge;
                private Color color;
                private Vector2 position, center;
                private float scale;
                private float smallScale, bigScale;

                public Box(Vector2 _position, float _smallScale, float _bigScale)
                {
                    isLarge = false;
                    color = Color.White;
                    position = _position;
                    smallScale = _smallScale;
                    bigScale = _bigScale;
                    scale = smallScale;
                    // The rotation origin is at (50, 50) from the texture's corner, and the drawn
                    // position is this point. The bar code relies on this when it uses the label's
                    // vertical middle as the Y value.
                    center = new Vector2(50, 50);
                }
                public void changeSize(bool flag)
                {
                    isLarge = flag;
                    if(isLarge)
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
                public void draw(SpriteBatch spriteBatch)
                {
                    // A black copy at 1.1 times the scale is drawn first, behind the coloured box,
                    // so it shows as a dark rim around it.
                    spriteBatch.Draw(Game1.squareBox, position, null, Color.Black, 0, center, scale * 1.1f, SpriteEffects.None, 0);
                    spriteBatch.Draw(Game1.squareBox, position, null, color, 0, center, scale, SpriteEffects.None, 0);
                }
            }
        }
        /// <summary>
        /// Only supplies the two-second delay of the resolveRound state. During that delay the
        /// match keeps updating, and RoundFinished runs once update() returns true.
        /// </summary>
        private class ResolveManager
        {
            private Timer timer;
            public ResolveManager()
            {
                timer = new Timer(TimeSpan.FromSeconds(2));
            }
            public bool update()
            {
                return timer.isOver();
            }
        }
        /// <summary>
        /// Plays the match-win fireworks for five seconds from the screen edge nearer the ball,
        /// then moves the mode to the tally screen.
        /// </summary>
        private class FireWorkManager
        {
            public Vector2 fireSpawn;
            public Timer timer;

            public FireWorkManager()
            {
                timer = new Timer(TimeSpan.FromSeconds(5));
            }
            /// <summary>
            /// Called by the State setter with the ball's position when the round ended. The timer
            /// is reset here so each match's fireworks run the full five seconds.
            /// </summary>
            public void enter(Vector2 ballVector)
            {
                fireSpawn = ballVector;
                timer.reset();
                // Only X is snapped, to the left edge (0) or the right edge (the screen width),
                // using the ball's side of the centre line. Y keeps the ball's height.
                if (fireSpawn.X < ScreenDimensions.center.X)
                {
                    fireSpawn.X = 0;
                }
                else
                {
                    fireSpawn.X = ScreenDimensions.width;
                }

            }
            public bool update(Game1 game1, MultiplayerMode multiMode)
            {
                // The last argument is +1 for a left-edge spawn and -1 for a right-edge one, taken
                // from the same centre test used in enter().
                if (fireSpawn.X < ScreenDimensions.center.X)
                    multiMode.match.firework.update(multiMode.match, fireSpawn, 1);
                else
                    multiMode.match.firework.update(multiMode.match, fireSpawn, -1);
                // Once the timer is over, the state switches to tally inside this call. The next
                // update() therefore dispatches to the tally manager, and the return value is only
                // informational.
                if (timer.isOver())
                {
                    decideWhatToDo(game1, multiMode);
                    return true;
                }
                else return false;
            }
            private void decideWhatToDo(Game1 game1, MultiplayerMode multiMode)
            {
                    multiMode.state = State.tally;
            }
            public void draw(MultiplayerMode arcadeMode, SpriteBatch spriteBatch)
            {
                arcadeMode.match.firework.draw(spriteBatch);
            }
        }
        /// <summary>
        /// End-of-match screen. It marks the winner's side, shows running match-win counts for both
        /// sides, and offers REMATCH or EXIT.
        /// </summary>
        public class TallyManager
        {
            /// <summary>
            /// Counts matches won, not rounds. They build up over every rematch because enter()
            /// increments them, and only reset() sets them back to zero.
            /// </summary>
            private int leftWins, rightWins;

            private SString winText;
            private List<SString> text;
            private TextState textState;

            private List<SString> scoreText;

            private enum TextState { rematch, exit }
            public TallyManager()
            {
                text = new List<SString>();
                text.Add(new SString()); text.Add(new SString());

                text[0].INIT("REMATCH", Color.White, ScreenDimensions.center, 0.5f);
                text[1].INIT("EXIT", Color.White, ScreenDimensions.center, 0.5f);

                // REMATCH is centred horizontally with its bottom at the screen centre. EXIT
                // starts at REMATCH's bottom, directly below it.
                text[0].updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - text[0].getWidth() / 2, ScreenDimensions.center.Y - text[0].getHeight()));
                text[1].updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - text[1].getWidth() / 2, text[0].bottom()));

                winText = new SString();
                winText.INIT("WINNER", Colors.ninjaOrange(), ScreenDimensions.center, 0.5f);

                scoreText = new List<SString>();
                scoreText.Add(new SString());
                scoreText.Add(new SString());
            }
            public void reset()
            {
                leftWins = 0; rightWins = 0;
            }
            public void enter(int winningSide)
            {
                if (winningSide == 0)
                {
                    // "WINNER" is centred over the winner's quarter of the width, at a quarter of
                    // the height minus its own height. A winningSide other than 0 or 1 leaves the
                    // label where it was and counts no win.
                    winText.updatePosition(GlobalMethods.getV2(ScreenDimensions.width * 0.25f - winText.getWidth() / 2, ScreenDimensions.height * 0.25f - winText.getHeight()));
                    leftWins++;
                }
                else if (winningSide == 1)
                {
                    winText.updatePosition(GlobalMethods.getV2(ScreenDimensions.width * 0.75f - winText.getWidth() / 2, ScreenDimensions.height * 0.25f - winText.getHeight()));
                    rightWins++;
                }
                // Each visit starts with REMATCH selected, so a quick confirm always means
                // rematch.
                textState = TextState.rematch;
                updateScoreText();
            }
            private void updateScoreText()
            {
                // INIT first places each count at the left or right quarter of the width and three
                // quarters down the height. The loop below then centres it on that point.
                scoreText[0].INIT("SCORE " + leftWins, Color.White, GlobalMethods.getV2(ScreenDimensions.width * 0.25f, ScreenDimensions.height * 0.75f), 0.5f);            
                scoreText[1].INIT("SCORE " + rightWins, Color.White, GlobalMethods.getV2(ScreenDimensions.width * 0.75f, ScreenDimensions.height * 0.75f), 0.5f);
                for (int i = 0; i < scoreText.Count; i++)
                {
                    // Shifts left by half the measured width. This is why INIT must run first: the
                    // width depends on the new string, for example "SCORE 10" being wider than
                    // "SCORE 9".
                    scoreText[i].updatePosition(GlobalMethods.getV2(scoreText[i].position.X - scoreText[i].getWidth() / 2, scoreText[i].position.Y));
                }
            }
            public void update(Game1 game1, MultiplayerMode multiMode)
            {
                updateInput(game1, multiMode, game1.input);
                updateText();
            }
            private void updateText()
            {
                for (int i = 0; i < text.Count; i++)
                {
                    // The enum order, rematch 0 and exit 1, matches the text list indices, so the
                    // selected entry turns blue.
                    if ((int)(textState) == i)
                    {
                        text[i].updateColor(Colors.coolBlue());
                    }
                    else
                    {
                        text[i].updateColor(Color.White);
                    }
                }
            }
            private void updateInput(Game1 game1, MultiplayerMode multiMode, Input input)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc: updateKeyboard(game1, multiMode, game1.input); break;
                    case SystemInfo.State.wp7: break;
                    case SystemInfo.State.xbox: updateXbox(game1, multiMode, game1.input); break;
                    default: break;
                }
            }
            private void updateKeyboard(Game1 game1, MultiplayerMode multiMode, Input input)
            {
                if (input.pressKey(Microsoft.Xna.Framework.Input.Keys.Up) || input.pressKey(Microsoft.Xna.Framework.Input.Keys.W))
                {
                    // Selection is clamped to the two entries, with no wrap. Keyboard accepts the
                    // arrow keys or W and S.
                    if ((int)textState > 0)
                        textState--;
                }
                else if (input.pressKey(Microsoft.Xna.Framework.Input.Keys.Down) || input.pressKey(Microsoft.Xna.Framework.Input.Keys.S))
                {
                    if ((int)textState < 1)
                        textState++;
                }
                else if (input.pressKey(Microsoft.Xna.Framework.Input.Keys.Enter) || input.pressKey(Microsoft.Xna.Framework.Input.Keys.Space))
                {
                    // Rematch resets round and scores and returns the game state to multiplayer
                    // mode. It does not set this mode's own State, so the tally state remains
                    // until something else changes it.
                    switch (textState)
                    {
                        case TextState.rematch:
                            multiMode.beginNewMatch();
                            break;
                        case TextState.exit:
                            // Exit stops the celebration and the paused sounds, as the pause menu
                            // exit does.
                            GameStateManager.state = GameStateManager.GameState.mainMenu;
                            Music.stopAll();
                            break;
                    }
                }
            }
            private void updateXbox(Game1 game1, MultiplayerMode multiMode, Input input)
            {
                if (input.pressButton(Buttons.DPadUp, 0) || input.pressUp(0))
                {
                    if ((int)textState > 0)
                        textState--;
                }
                else if (input.pressButton(Buttons.DPadDown, 0) || input.pressDown(0))
                {
                    if ((int)textState < 1)
                        textState++;
                }
                else if (input.pressButton(Buttons.A, 0))
                {
                    switch (textState)
                    {
                        case TextState.rematch:
                            multiMode.beginNewMatch();
                            break;
                        case TextState.exit:
                            GameStateManager.state = GameStateManager.GameState.mainMenu;
                            Music.stopAll();
                            break;
                    }
                }
            }
            public void draw(SpriteBatch spriteBatch)
            {
                for (int i = 0; i < text.Count; i++)
                {
                    text[i].draw(spriteBatch, Game1.dreamFont);
                }
                winText.draw(spriteBatch, Game1.dreamFont);
                for (int i = 0; i < scoreText.Count; i++)
                {
                    scoreText[i].draw(spriteBatch, Game1.dreamFont);
                }
            }
        }
        /// <summary>
        /// Full-screen black dimmer drawn over the match. Fade in rises to a partial darkness and
        /// holds there, and fade out lowers it to zero and then stops drawing.
        /// </summary>
        public class Overlay
        {
            public enum Phase { fadeIn, fadeOut, clear }

            private bool drawFlag;

            private float alpha;

            private Phase varPhase;
            /// <summary>
            /// The setter turns drawing on for both fade phases and off for clear, and alpha is
            /// left unchanged. Switching straight to clear hides the dimmer at once.
            /// </summary>
            public Phase phase
            {
                get { return varPhase; }
                set
                {
                    switch (value)
                    {
                        case Phase.clear:
                            drawFlag = false;
                            break;
                        case Phase.fadeIn:
                            drawFlag = true;
                            break;
                        case Phase.fadeOut:
                            drawFlag = true;
                            break;
                    }
                    varPhase = value;
                }
            }
            public Overlay()
            {
                alpha = 0;
                phase = Phase.clear;
            }
            public void update()
            {
                // Fade in moves alpha toward 140 of 255, about 55% black, in steps of 510 ×
                // Time.seconds. It then stays at 140 until another phase is set.
                switch (phase)
                {
                    case Phase.clear: break;
                    case Phase.fadeIn:
                        if (GlobalMethods.increaseTo(ref alpha, 140, 255 * Time.seconds * 2)) { }
                        break;
                    case Phase.fadeOut:
                        // Only fade out ends by itself. When decreaseTo reports that alpha has
                        // reached 0, the phase becomes clear and drawing stops.
                        if (GlobalMethods.decreaseTo(ref alpha, 0, 255 * Time.seconds * 2))
                        {
                            phase = Phase.clear;
                        }
                        break;
                }
            }
            public void draw(SpriteBatch spriteBatch)
            {
                if (drawFlag)
                {
                    // Color.Black multiplied by alpha/255 gives a premultiplied translucent black.
                    // At alpha 140 the factor is about 0.55.
                    spriteBatch.Draw(Game1.whitebox, ScreenDimensions.fullRect, Color.Black * (alpha / 255));
                }
            }
        }

        //CONTENT
        public static Kube.KubeType playerOneType, playerTwoType;
        /// <summary>
        /// Static, so the chosen level persists across MultiplayerMode instances. beginNewMatch
        /// overwrites it, and load() uses it to choose the background.
        /// </summary>
        public static Level level;
        public enum Level { kinetic, fire, ice, gum, lightning, magic, ninja, cowboy, atom, shadow, machine, isOver }
        /// <summary>
        /// The round-over arguments are stored here by EnterResolve and read by RoundFinished two
        /// seconds later, once the resolve timer ends.
        /// </summary>
        private Match.RoundOverArgs matchArgs;

        private State varState;
        /// <summary>
        /// Each assignment runs the state's side effects first and only then stores the value, even
        /// when the state is unchanged. Re-assigning paused resets the menu selection, and
        /// re-assigning fireworks restarts its timer. The fireworks case reads match.ball[0], so it
        /// needs load() to have run.
        /// </summary>
        public State state
        {
            get { return varState; }
            set
            {
                switch (value)
                {
                    case State.loading:
                        overlay.phase = Overlay.Phase.fadeOut;
                        break;
                    case State.showRound:
                        overlay.phase = Overlay.Phase.fadeIn;
                        break;
                    case State.showScore:
                        overlay.phase = Overlay.Phase.fadeIn;
                        break;
                    case State.showGame:
                        overlay.phase = Overlay.Phase.fadeOut;
                        break;
                    case State.paused:
                        overlay.phase = Overlay.Phase.fadeIn;
                        pauseManager.enter();
                        break;
                    case State.resolveRound:
                        overlay.phase = Overlay.Phase.fadeOut;
                        break;
                    case State.fireworks:
                        // The ball's position is read now, as the state starts, to decide which
                        // edge the fireworks come from.
                        fireWorkManager.enter(match.ball[ 0 ].position);
                        overlay.phase = Overlay.Phase.fadeOut;
                        break;
                    case State.tally:
                        // The Match's own round-over arguments are cast to int here.
                        // TallyManager.enter treats 0 as left and 1 as right.
                        tallyManager.enter((int)match.arguments.winner);
                        overlay.phase = Overlay.Phase.fadeIn;
                        break;
                }
                // Assigned last, so the getter still returns the previous state while the cases
                // above run.
                varState = value;
            }
        }
        public enum State
        {
            loading, showRound, showScore, showGame, paused, resolveRound, fireworks, tally
        }

        //CONTENT
        public Content content;

        //ELEMENTS
        public Match match;
        public Overlay overlay;

        //MANAGERS
        private LoadManager loadManager;
        private RoundManager roundManager;
        private ScoreManager scoreManager;
        private PauseManager pauseManager;
        private ResolveManager resolveManager;
        private FireWorkManager fireWorkManager;
        public TallyManager tallyManager;

        /// <summary>
        /// Creates the managers and subscribes to the match's round-over event. No match content is
        /// loaded here, and the State setter is not used until load().
        /// </summary>
        public MultiplayerMode(Game1 game1)
        {
            content = new Content(game1.Services);  

            match = new Match();

            overlay = new Overlay();

            // The Match's roundOver event is the only route into resolveRound. Without this
            // subscription, rounds would never be scored.
            match.roundOver += new EventHandler(EnterResolve);

            loadManager = new LoadManager();
            roundManager = new RoundManager();
            scoreManager = new ScoreManager();
            pauseManager = new PauseManager();
            resolveManager = new ResolveManager();
            fireWorkManager = new FireWorkManager();
            tallyManager = new TallyManager();

            // These statics are reset on every construction, so any player type chosen earlier is
            // replaced with kinetic.
            playerOneType = Kube.KubeType.kinetic;
            playerTwoType = Kube.KubeType.kinetic;
        }
        /// <summary>
        /// Rebuilds all paddles, kubes and the ball, and loads the specials and background through
        /// this mode's Content. It sets the loading state first, which starts the overlay fading
        /// out.
        /// </summary>
        public void load()
        {
            state = State.loading;

            match.paddle = new List<Paddle>();
            match.paddle.Add(new Paddle(0));
            match.paddle.Add(new Paddle(1));
            for (int i = 0; i < match.paddle.Count; i++)
            {
                match.paddle[i].load(content);
            }
            // Paddles sit at 17.5% and 82.5% of the width at mid-height, and the right one is
            // flipped horizontally to face left.
            match.paddle[0].initialize(GlobalMethods.getV2(ScreenDimensions.width * 0.175f, ScreenDimensions.center.Y), Color.White, 0, 255, Paddle.paddleScale, SpriteEffects.None);
            match.paddle[1].initialize(GlobalMethods.getV2(ScreenDimensions.width * 0.825f, ScreenDimensions.center.Y), Color.White, 0, 255, Paddle.paddleScale, SpriteEffects.FlipHorizontally);
            for (int i = 0; i < match.paddle.Count; i++)
            {
                // The AI difficulty depends on each side's kube type and the current round, which
                // is 1 at the start of a match.
                if (i == 0) { match.paddle[i].ai.setDifficulty(playerOneType, roundManager.getRound()); }
                else { match.paddle[i].ai.setDifficulty(playerTwoType, roundManager.getRound()); }
            }

            match.kube = new List<GameKube>();
            match.kube.Add(new GameKube(0, match.paddle[0]));
            match.kube.Add(new GameKube(1, match.paddle[1]));
            // Each kube is bound to the paddle at the same index. unload() and beginNewRound rely
            // on the two lists lining up by index.
            match.kube[0].load(content, (int)playerOneType, match.paddle[0]);
            match.kube[1].load(content, (int)playerTwoType, match.paddle[1]);

            match.ball = new List<Ball>();
            match.ball.Add(new Ball());
            match.ball[0].load(content);
            // One ball, at screen centre and scale 0.25. startSpawn begins its spawn sequence for
            // the first round.
            match.ball[0].initialize(ScreenDimensions.center, Color.White, 0, 255, 0.25f, SpriteEffects.None);
            match.ball[0].startSpawn();

            match.powerBallManager.setupMatch();
            // Player two's type is added before the loop that adds every type from 0 to 10, so
            // that type is entered twice.
            match.powerBallManager.addBall((PowerBall.BallType)playerTwoType);
            for (int i = 0; i < 11; i++)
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
            // The level is cast to Kube.KubeType, so its number chooses which background loads.
            match.backgrounds.load(content, (Kube.KubeType)level);
        }
        /// <summary>
        /// Does nothing unless content.AllowUnload() agrees. The single loop unloads paddle i and
        /// kube i together, so it assumes both lists have the same count.
        /// </summary>
        public void unload()
        {
            if (content.AllowUnload())
            {
                for (int i = 0; i < match.paddle.Count; i++)
                {
                    match.paddle[i].unload();
                    match.kube[i].unload();
                }

                match.powerBallManager.unload();
                match.kineticSpecial.unload();
                match.machineSpecial.unload();
                match.iceSpecial.unload();
                match.ninjaSpecial.unload();
                match.lightningSpecial.unload();
                match.cowboySpecial.unload();
                match.gumSpecial.unload();

                for (int i = 0; i < match.ball.Count; i++)
                {
                    match.ball[i].unload();
                }
            }
        }
        public void beginNewRound()
        {

            // Setting the state first starts the overlay fade-in. The round number is then raised,
            // so the banner shows the new round when showRound is first drawn.
            state = State.showRound;
            roundManager.increaseRound();

            for (int i = 0; i < match.kube.Count; i++)
            {
                match.kube[i].enterRound();
            }
            for (int i = 0; i < match.ball.Count; i++)
            {
                match.ball[i].startSpawn();
            }
            for (int i = 0; i < match.paddle.Count; i++)
            {
                // The difficulty is recalculated from the incremented round, so paddle AI can
                // change strength from round to round.
                match.paddle[i].ai.setDifficulty(match.kube[i].kubeType, roundManager.getRound());
            }
            match.powerBallManager.enterRound();
            match.shadowSpecial.reset();
        }
        /// <summary>
        /// Resets the round to 1 and both scores to 0, and resets each paddle and the specials for
        /// a fresh match. It also picks a random level and sets the global game state back to
        /// multiplayer mode.
        /// </summary>
        public void beginNewMatch()
        {
            // Random.Next(0, 12) returns 0 to 11, one index for each of the twelve Level members.
            Level nextLevel = (Level)Global.random.Next(0, 12);
            level = nextLevel;
            GameStateManager.state = GameStateManager.GameState.multiplayerMode;
            // Must run before the paddle loop, because that loop reads getRound() for the AI
            // difficulty.
            roundManager.startNewMatch();
            scoreManager.startNewMatch();
            for (int i = 0; i < match.paddle.Count; i++)
            {
                match.paddle[i].ai.setDifficulty(match.kube[i].kubeType, roundManager.getRound());
                match.paddle[i].resetMatch();
            }
            match.kineticSpecial.resetMatch();
            match.atomSpecial.reset();
            match.magicSpecial.resetMatch();
            match.iceSpecial.resetMatch();
            match.ninjaSpecial.reset();
            match.lightningSpecial.reset();
            match.cowboySpecial.reset();
            match.gumSpecial.reset();
        }

        /// <summary>
        /// One step of the state machine. Timed states move forward when their manager's timer
        /// ends, showGame and resolveRound drive the match, and the overlay's fade advances every
        /// frame whatever the state.
        /// </summary>
        public void update(Game1 game1)
        {
            switch (state)
            {
                case State.loading:
                    game1.podManager.update();
                    if (loadManager.update())
                    {
                        state = State.showRound;
                    }
                    break;

                case State.showRound:
                    if (roundManager.update())
                    {
                        state = State.showScore;
                    }
                    break;

                case State.showScore:
                    if (scoreManager.update())
                    {
                        state = State.showGame;
                    }
                    break;

                case State.showGame:
                    // Pausing is triggered by the pause input or by either controller
                    // disconnecting. While this check is true, match.update is skipped for the
                    // frame.
                    if (pressStart(game1, game1.input) || game1.input.controllerDisconnected(0) || game1.input.controllerDisconnected(1))
                    {
                        state = State.paused;
                    }
                    else
                    {
                        match.update(game1);
                    }
                    break;

                case State.paused:
                    pauseManager.update(game1, this);
                    break;

                case State.resolveRound:
                    // The match keeps running while the round resolves, so the scene keeps moving
                    // under the fade. Scoring waits until the resolve timer reports done.
                    match.update(game1);
                    if (resolveManager.update())
                    {
                        RoundFinished();
                    }
                    break;

                case State.fireworks:
                    fireWorkManager.update(game1, this);
                    break;

                case State.tally:
                    tallyManager.update(game1, this);
                    break;
            }

            // Runs after the switch so any fade started by a state change this frame takes its
            // first step straight away.
            overlay.update();
        }
        /// <summary>
        /// Returns true on Escape (pc) or Start on pad 0 (xbox), and pauses all music before
        /// returning. On wp7 or any other platform it never pauses.
        /// </summary>
        private bool pressStart(Game1 game1, Input input)
        {
            switch(SystemInfo.state)
            {
                case SystemInfo.State.pc:
                    if (input.pressKey(Microsoft.Xna.Framework.Input.Keys.Escape))
                    {
                        Music.pauseAll();
                        return true;
                    }
                    break;
                case SystemInfo.State.wp7: break;
                case SystemInfo.State.xbox:
                    if (input.pressButton(Buttons.Start, 0))
                    {
                        Music.pauseAll();
                        return true;
                    }
                    break;
                default: break;
            }
            return false;
        }
        /// <summary>
        /// Each state draws in its own order. Where overlay.draw comes after drawMatch, the dimmer
        /// covers the match and the state's text is drawn on top of both.
        /// </summary>
        public void draw(Game1 game1, SpriteBatch spriteBatch)
        {
            switch (state)
            {
                case State.loading:
                    overlay.draw(spriteBatch);
                    loadManager.draw(game1, spriteBatch);
                    // During loading the two kubes are drawn over the pod manager and the VS text,
                    // without the rest of the match.
                    match.kube[0].drawFromCenter(spriteBatch, match.kube[0].texture);
                    match.kube[1].drawFromCenter(spriteBatch, match.kube[1].texture);
                    break;
                case State.showRound:
                    drawMatch(game1, spriteBatch);
                    overlay.draw(spriteBatch);
                    roundManager.draw(spriteBatch);
                    break;

                case State.showScore:
                    drawMatch(game1, spriteBatch);
                    overlay.draw(spriteBatch);
                    scoreManager.draw(spriteBatch);
                    break;

                case State.showGame:
                    overlay.draw(spriteBatch);
                    drawMatch(game1, spriteBatch);
                    break;

                case State.paused:
                    drawMatch(game1, spriteBatch);
                    overlay.draw(spriteBatch);
                    pauseManager.draw(spriteBatch);
                    break;

                case State.resolveRound:
                    drawMatch(game1, spriteBatch);
                    overlay.draw(spriteBatch);
                    break;

                case State.fireworks:
                    drawMatch(game1, spriteBatch);
                    fireWorkManager.draw(this, spriteBatch);
                    overlay.draw(spriteBatch);
                    break;

                case State.tally:
                    drawMatch(game1, spriteBatch);
                    overlay.draw(spriteBatch);
                    tallyManager.draw(spriteBatch);
                    break;
            }
        }

        //DRAW
        private void drawMatch(Game1 game1, SpriteBatch spriteBatch)
        {
            // Layer order: background, paddles, kinetic effect, kubes, the lightning, ice, cowboy
            // and gum effects, power balls, balls, then the magic, machine and ninja effects and
            // the blinking button. With SpriteBatch's default sort mode, later calls cover earlier
            // ones.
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
            match.magicSpecial.draw(spriteBatch, match.ball[0].texture);
            match.machineSpecial.draw(spriteBatch);
            match.ninjaSpecial.draw(spriteBatch);
            BlinkingAButton.draw(spriteBatch);
        }

        //EVENTS
        public void EnterResolve(object sender, EventArgs args)
        {
            // The cast requires the Match to raise roundOver with a Match.RoundOverArgs. Other
            // EventArgs would make this throw.
            matchArgs = (Match.RoundOverArgs)args;
            state = State.resolveRound;
        }
        /// <summary>
        /// Runs once the resolve timer ends. It credits the round to left or right, and a winner
        /// that is neither scores nothing. It then either starts the fireworks for a finished match
        /// or begins the next round.
        /// </summary>
        public void RoundFinished()
        {
            if (matchArgs.winner == Match.RoundOverArgs.Winner.left)
            {
                scoreManager.increaseScore(0);
            }
            else if (matchArgs.winner == Match.RoundOverArgs.Winner.right)
            {
                scoreManager.increaseScore(1);
            }
            match.shadowSpecial.roundEnded();
            // When a side reaches 3, music is paused and the celebration track is played. The
            // State setter has already placed the fireworks at the ball's edge. Otherwise
            // beginNewRound raises the round and returns to showRound.
            if (scoreManager.checkWinner() == 0 || scoreManager.checkWinner() == 1)
            {
                state = State.fireworks;
                Music.pauseAll();
                Music.celebrate.play();
            }
            else
            {
                beginNewRound();
            }
        }
    }
}
