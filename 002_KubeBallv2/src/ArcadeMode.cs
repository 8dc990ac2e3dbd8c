/*
 * Runs one arcade match as a frame-driven state machine. load fills the shared Match with two
 * paddles, two kubes, one ball, power balls and specials, and update and draw then switch on state
 * every frame. Setting state also sets the Overlay fade and calls enter on the pause, retry or
 * firework helper. Play goes loading, showRound, showScore, showGame; the Match roundOver event
 * leads to resolveRound, then RoundFinished scores the round and picks fireworks, retry or the
 * next round. The static level, playerType and cpuType fields are shared with the nested helpers,
 * which reach back into ArcadeMode to change its state or start a new match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DreamLibrary2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace KubeBallv2
{
	public class ArcadeMode
	{
		#region arcade class variables
		/// <summary>
		/// Screen phases of a match. The state setter and the update and draw switches each handle
		/// all eight values.
		/// </summary>
		public enum State
		{
			loading,
			showRound,
			showScore,
			showGame,
			paused,
			resolveRound,
			retry,
			fireworks
		}
		#endregion

		#region public variables
		public Content content;
		public Match match;
		public Overlay overlay;
		#endregion

		#region variables
		private State varState;
		/// <summary>
		/// The setter's side effects run before the new value is stored, so the helper it calls
		/// still sees the old state. The fireworks case reads match.ball[0], so load must have
		/// created the ball before a match can end. The retry case stops all music, and the paused
		/// case resets the pause menu so it opens on RESUME.
		/// </summary>
		public State state
		{
			get { return varState; }
			set
			{
				switch (value)
				{
					case State.loading: overlay.phase = Overlay.Phase.fadeOut; break;
					case State.showRound: overlay.phase = Overlay.Phase.fadeIn; break;
					case State.showScore:overlay.phase = Overlay.Phase.fadeIn; break;
					case State.showGame:overlay.phase = Overlay.Phase.fadeOut; break;
					case State.paused:
						overlay.phase = Overlay.Phase.fadeIn;
						pauseManager.enter();
						break;
					case State.resolveRound: overlay.phase = Overlay.Phase.fadeOut; break;
					case State.retry: 
						Music.stopAll();
						retryManager.enter();
						overlay.phase = Overlay.Phase.fadeIn; break;
					case State.fireworks: 
						fireWorkManager.enter(match.ball[0].position);
						overlay.phase = Overlay.Phase.fadeOut; break;
				}
				varState = value;
			}
		}
		/// <summary>
		/// playerType and cpuType are static, so they keep their values across ArcadeMode
		/// instances. The constructor resets both to kinetic, and beginNewMatch replaces cpuType
		/// with the number of the chosen level.
		/// </summary>
		public static Kube.KubeType playerType;
		public static Kube.KubeType cpuType;
		public static ArcadeMode.Level level;
		/// <summary>
		/// Stored by EnterResolve when Match raises roundOver, and read later by RoundFinished once
		/// the resolve delay ends.
		/// </summary>
		private Match.RoundOverArgs matchArgs;
		/// <summary>
		/// Index 0 labels the player's kube and index 1 the CPU's, the same order as match.kube.
		/// </summary>
		private PlayerTitle[] playerTitle;

		private LoadManager loadManager;
		private RoundManager roundManager;
		private ScoreManager scoreManager;
		private PauseManager pauseManager;
		private ResolveManager resolveManager;
		private RetryManager retryManager;
		private FireWorkManager fireWorkManager;
		#endregion

		#region constructor
		/// <summary>
		/// Builds every helper once, so their timers and texts live for the whole ArcadeMode.
		/// Subscribing to match.roundOver here is what lets a round end move the state to
		/// resolveRound.
		/// </summary>
		public ArcadeMode(Game1 game1)
		{
			content = new Content(game1.Services);
			match = new Match();
			overlay = new Overlay();
			match.roundOver += EnterResolve;

			loadManager = new LoadManager();
			roundManager = new RoundManager();
			scoreManager = new ScoreManager();
			pauseManager = new PauseManager();
			resolveManager = new ResolveManager();
			retryManager = new RetryManager();
			fireWorkManager = new FireWorkManager();

			playerType = Kube.KubeType.kinetic;
			cpuType = Kube.KubeType.kinetic;

			playerTitle = new PlayerTitle[2];
			for (int i = 0; i < playerTitle.Length; i++)
				playerTitle[i] = new PlayerTitle(i);
		}
		#endregion

		#region load and unload
		/// <summary>
		/// Setting State.loading first starts the overlay fading out. The rest assumes a fixed
		/// two-sided layout, with index 0 for the player on the left and index 1 for the CPU on the
		/// right.
		/// </summary>
		public void load()
		{
			state = State.loading;

			match.paddle = new List<Paddle>();
			match.paddle.Add(new Paddle(0));
			match.paddle.Add(new Paddle(1));
			for (int i = 0; i < match.paddle.Count; i++)
				match.paddle[i].load(content);

			// Paddles sit at 17.5% and 82.5% of the screen width, so on a 1280 wide screen that is
			// x 224 and x 1056, both at the vertical center. The right paddle is flipped to face
			// left.
			match.paddle[0].initialize(
				GlobalMethods.getV2(ScreenDimensions.width * 0.175f, ScreenDimensions.center.Y),
				Color.White, 0, 255, Paddle.paddleScale, SpriteEffects.None);
			match.paddle[1].initialize(
				GlobalMethods.getV2(ScreenDimensions.width * 0.825f, ScreenDimensions.center.Y),
				Color.White, 0, 255, Paddle.paddleScale, SpriteEffects.FlipHorizontally);
			// Each paddle's AI difficulty depends on its side's kube type and the current round
			// number.
			for (int i = 0; i < match.paddle.Count; i++)
				if (i == 0)
					match.paddle[i].ai.setDifficulty(playerType, roundManager.getRound());
				else
					match.paddle[i].ai.setDifficulty(cpuType, roundManager.getRound());

			match.kube = new List<GameKube>();
			// Each kube is built with its own paddle, and the kube type's number selects what it
			// loads.
			match.kube.Add(new GameKube(0, match.paddle[0]));
			match.kube.Add(new GameKube(1, match.paddle[1]));
			match.kube[0].load(content, (int)playerType, match.paddle[0]);
			match.kube[1].load(content, (int)cpuType, match.paddle[1]);

			match.ball = new List<Ball>();
			match.ball.Add(new Ball());
			match.ball[0].load(content);
			match.ball[0].initialize(ScreenDimensions.center, Color.White, 0, 255, .25f, SpriteEffects.None);
			// The single ball starts at the screen center with scale 0.25 and begins its spawn
			// sequence.
			match.ball[0].startSpawn();

			// Power ball types are added as the CPU's type, then every type numbered below it,
			// then the player's type. For example, with cpuType 3 the order is 3, 0, 1, 2, then
			// playerType. This relies on Kube.KubeType and PowerBall.BallType sharing the same
			// numbering.
			match.powerBallManager.setupMatch();
			match.powerBallManager.addBall((PowerBall.BallType)cpuType);
			for (int i = 0; i < (int)cpuType; i++)
				match.powerBallManager.addBall((PowerBall.BallType)i);
			match.powerBallManager.addBall((PowerBall.BallType)playerType);

			match.powerBallManager.load(content);
			match.kineticSpecial.load(content);
			match.machineSpecial.load(content);
			match.iceSpecial.load(content);
			match.ninjaSpecial.load(content);
			match.lightningSpecial.load(content);
			match.cowboySpecial.load(content);
			match.gumSpecial.load(content);

			match.firework.load();
			// The background is chosen by the CPU kube's type, so each level gets its opponent's
			// backdrop.
			match.backgrounds.load(content, match.kube[1].kubeType);

			// Title positions need the kube positions, so this must run after the kubes are
			// loaded.
			for (int i = 0; i < playerTitle.Length; i++)
				playerTitle[i].updatePositions(match.kube[i].position);
		}

		/// <summary>
		/// Nothing is released unless content.AllowUnload() agrees. One loop unloads paddles and
		/// kubes together by paddle count, so the two lists must stay the same length, as load
		/// makes them.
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
					match.ball[i].unload();
			}
		}
		#endregion

		#region new round new match
		/// <summary>
		/// Moves to the round banner and raises the round counter, then resets the kubes, ball
		/// spawn, AI difficulty and power balls for the new round. Difficulty is set after
		/// increaseRound so the AI uses the new round number.
		/// </summary>
		public void beginNewRound()
		{

			state = State.showRound;
			roundManager.increaseRound();
			for (int i = 0; i < match.kube.Count; i++)
				match.kube[i].enterRound();
			for (int i = 0; i < match.ball.Count; i++)
				match.ball[i].startSpawn();
			for (int i = 0; i < match.paddle.Count; i++)
			{
				match.paddle[i].ai.setDifficulty(match.kube[i].kubeType, roundManager.getRound());
			}
			match.powerBallManager.enterRound();
			match.shadowSpecial.reset();
		}

		/// <summary>
		/// Stores the level in the static field so the retry and firework helpers can replay it or
		/// advance from it. The CPU kube type is the level's number cast to Kube.KubeType, so
		/// Level.ice (2) gives KubeType 2. Round and score reset here, and each paddle's AI is
		/// reset to round 1.
		/// </summary>
		public void beginNewMatch(Level newLevel)
		{
			level = newLevel;

			GameStateManager.state = GameStateManager.GameState.arcadeMode;
			cpuType = (Kube.KubeType)newLevel;
			roundManager.startNewMatch();
			scoreManager.startNewMatch();
			for (int i = 0; i < match.paddle.Count; i++)
			{
				match.paddle[i].ai.setDifficulty(match.kube[i].kubeType, roundManager.getRound());
				match.paddle[i].resetMatch();
				// Resets each title's one-second display timer and moves it above its kube.
				playerTitle[i].startNewMatch(match.kube[i].position);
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
		#endregion

		#region check winner
		public void checkWinner()
		{

		}
		#endregion

		#region update
		/// <summary>
		/// Called once per frame by the game. Each state polls its helper, and the helper returns
		/// true when its timer is done or the step is finished. overlay.update runs in every state,
		/// so fades continue whatever the state.
		/// </summary>
		public void update(Game1 game1)
		{
			switch (state)
			{
				case State.loading:
					// While loading, the pods from Game1 keep animating behind the VS screen.
					game1.podManager.update();
					if (loadManager.update())
						state = State.showRound;
					break;
				case State.showRound:
					if (roundManager.update())
						state = State.showScore;
					break;
				case State.showScore:
					if (scoreManager.update())
						state = State.showGame;
					break;
				case State.showGame:
					// A pause request or controller 0 disconnecting leaves play for the pause menu
					// before the match is updated that frame.
					if (pressStart(game1, game1.input) || game1.input.controllerDisconnected(0))
						state = State.paused;
					else
					{
						match.update(game1);
						for (int i = 0; i < playerTitle.Length; i++)
							playerTitle[i].update(match.kube[i].position);
					}
					break;
				case State.paused:
					pauseManager.update(game1, this);
					break;
				// The match keeps updating during the resolve delay, so the scene stays live until
				// RoundFinished runs.
				case State.resolveRound:
					match.update(game1);
					if (resolveManager.update())
						RoundFinished();
					break;
				case State.retry:
					retryManager.update(game1, this);
					break;
				case State.fireworks:
					fireWorkManager.update(game1, this);
					break;
			}

			overlay.update();
		}

		/// <summary>
		/// Start is checked only for the current platform: Escape on PC, or Start on pad 0 on Xbox.
		/// Music is paused here, and the pause menu resumes it when play returns.
		/// </summary>
		private bool pressStart(Game1 game1, Input input)
		{
			switch (SystemInfo.state)
			{
				case SystemInfo.State.pc:
					if (input.pressKey(Keys.Escape))
					{
						Music.pauseAll();
						return true;
					}
					break;
				case SystemInfo.State.xbox:
					if (input.pressButton(Buttons.Start, 0))
					{
						Music.pauseAll();
						return true;
					}
					break;
			}
			return false;
		}
		#endregion

		#region draw
		/// <summary>
		/// Draw order sets the layers. In most states the match is drawn first, then the darkening
		/// overlay, then that state's text on top. In showGame the overlay is drawn under the
		/// match, so the fade-out sits behind the play field.
		/// </summary>
		public void draw(Game1 game1, SpriteBatch spriteBatch)
		{
			switch (state)
			{
				case State.loading:
					overlay.draw(spriteBatch);

					loadManager.draw(game1, spriteBatch);
					// The kubes are drawn after the loading screen's text so they appear over it.
					match.kube[0].drawFromCenter(spriteBatch, match.kube[0].texture);
					match.kube[1].drawFromCenter(spriteBatch, match.kube[1].texture);
					break;
				case State.showRound:
					drawMatch(game1, spriteBatch);
					overlay.draw(spriteBatch);

					roundManager.draw(spriteBatch);
					drawTitles(spriteBatch);
					break;
				case State.showScore:
					drawMatch(game1, spriteBatch);
					overlay.draw(spriteBatch);

					scoreManager.draw(spriteBatch);
					drawTitles(spriteBatch);
					break;
				case State.showGame:
					overlay.draw(spriteBatch);

					drawMatch(game1, spriteBatch);
					drawTitles(spriteBatch);
					break;
				case State.paused:
					drawMatch(game1, spriteBatch);
					overlay.draw(spriteBatch);

					pauseManager.draw(spriteBatch);
					drawTitles(spriteBatch);
					break;
				case State.resolveRound:
					drawMatch(game1, spriteBatch);
					overlay.draw(spriteBatch);
					break;
				case State.retry:
					drawMatch(game1, spriteBatch);
					overlay.draw(spriteBatch);

					match.kube[0].drawFromCenter(spriteBatch, match.kube[0].texture);
					match.kube[1].drawFromCenter(spriteBatch, match.kube[1].texture);
					retryManager.draw(spriteBatch);
					break;
				case State.fireworks:
					drawMatch(game1, spriteBatch);

					fireWorkManager.draw(this, spriteBatch);
					overlay.draw(spriteBatch);
					break;
			}
		}

		/// <summary>
		/// Layer order, back to front: background, paddles, kinetic special, kubes, lightning, ice,
		/// cowboy and gum specials, power balls, the ball, the magic special drawn with the ball
		/// texture, the machine and ninja specials, then the blinking A button.
		/// </summary>
		private void drawMatch(Game1 game1, SpriteBatch spriteBatch)
		{
			match.backgrounds.draw(spriteBatch);

			#region paddle
			for (int i = 0; i < match.paddle.Count; i++)
				match.paddle[i].drawFromCenter(spriteBatch, match.paddle[i].texture);
			#endregion

			#region kineticSpecial
			match.kineticSpecial.draw(spriteBatch);
			#endregion

			#region draw kube
			for (int i = 0; i < match.kube.Count; i++)
				match.kube[i].drawFromCenter(spriteBatch, match.kube[i].texture);
			#endregion

			#region lightning special
			match.lightningSpecial.draw(spriteBatch);
			#endregion
			#region ice special
			match.iceSpecial.draw(spriteBatch);
			#endregion
			#region cowboy special
			match.cowboySpecial.draw(spriteBatch);
			#endregion
			#region gum special
			match.gumSpecial.draw(spriteBatch);
			#endregion

			#region powerBalls
			match.powerBallManager.draw(spriteBatch);
			#endregion

			#region draw ball
			for (int i = 0; i < match.ball.Count; i++)
				match.ball[i].draw(spriteBatch, match.ball[i].texture, match);
			#endregion

			#region magic special
			match.magicSpecial.draw(spriteBatch, match.ball[0].texture);
			#endregion

			#region machine special
			match.machineSpecial.draw(spriteBatch);
			#endregion

			#region ninja special
			match.ninjaSpecial.draw(spriteBatch);
			#endregion

			#region blinking Abutton
			BlinkingAButton.draw(spriteBatch);
			#endregion
		}

		/// <summary>
		/// Only index 0, the player's title, is drawn. The CPU title is still updated.
		/// </summary>
		private void drawTitles(SpriteBatch spriteBatch)
		{
			for (int i = 0; i < 1; i++)
				playerTitle[i].draw(spriteBatch);
		}
		#endregion

		#region round over functions
		/// <summary>
		/// Handler for Match.roundOver. It assumes the args are Match.RoundOverArgs, since the cast
		/// throws for any other EventArgs type.
		/// </summary>
		public void EnterResolve(object sender, EventArgs args)
		{
			matchArgs = (Match.RoundOverArgs)args;
			state = State.resolveRound;
		}

		/// <summary>
		/// A left win scores side 0 and a right win scores side 1. Any other winner value changes
		/// no score, so the round is simply replayed.
		/// </summary>
		public void RoundFinished()
		{
			if (matchArgs.winner == Match.RoundOverArgs.Winner.left)
				scoreManager.increaseScore(0);
			else if (matchArgs.winner == Match.RoundOverArgs.Winner.right)
				scoreManager.increaseScore(1);

			match.shadowSpecial.roundEnded();

			// checkWinner returns 0 when the player reaches 3, which plays the celebration and
			// fireworks. It returns 1 when the CPU reaches 3, which goes to the retry screen.
			// Anything else starts another round.
			if (scoreManager.checkWinner() == 0)
			{
				state = State.fireworks;
				Music.celebrate.play();
			}
			else if (scoreManager.checkWinner() == 1)
			{
				state = State.retry;
			}
			else
			{
				beginNewRound();
			}
		}
		#endregion

		#region class- LoadManager
		/// <summary>
		/// The timed VS screen shown while the match loads.
		/// </summary>
		class LoadManager
		{
			private SString vsText;
			private SString rulesText;
			private Timer timer;
			public LoadManager()
			{
				// update reports done once this 4 second timer is over.
				timer = new Timer(TimeSpan.FromSeconds(4));
				vsText = new SString();
				// The VS text is centered on the screen by offsetting half its measured width and
				// height.
				vsText.INIT("VS", Color.Red, ScreenDimensions.center, .5f);
				vsText.updatePosition(
					GlobalMethods.getV2(
					ScreenDimensions.center.X - vsText.getWidth() / 2,
					ScreenDimensions.center.Y - vsText.getHeight() / 2));
				rulesText = new SString();
				// Centered horizontally, one text height below 10% of the screen height.
				rulesText.INIT("FIRST TO 3", Colors.coolBlue(), ScreenDimensions.center, .5f);
				rulesText.updatePosition(
					GlobalMethods.getV2(
					ScreenDimensions.center.X - rulesText.getWidth() / 2,
					ScreenDimensions.height * .1f + rulesText.getHeight()));
			}

			public bool update()
			{
				return timer.isOver();
			}

			public void draw(Game1 game1, SpriteBatch spriteBatch)
			{
				game1.podManager.draw(spriteBatch);
				vsText.draw(spriteBatch, Game1.dreamFont);
				rulesText.draw(spriteBatch, Game1.dreamFont);
			}
		}
		#endregion

		#region class- RoundManager
		/// <summary>
		/// Keeps the round number and its banner. The banner is rebuilt whenever the number
		/// changes, so its centering matches the new text width.
		/// </summary>
		class RoundManager
		{
			private int round;
			private SString text;
			private Timer timer;
			public RoundManager()
			{
				round = 1;
				text = new SString();
				setText(round);
				timer = new Timer(TimeSpan.FromSeconds(2));
			}

			/// <summary>
			/// The banner is built from the round field, not the parameter. It is centered
			/// horizontally, with its top two text heights above the screen center.
			/// </summary>
			private void setText(int i)
			{
				text.INIT(
					"ROUND  " + round.ToString(),
					Color.White, ScreenDimensions.center, .5f);
				text.updatePosition(
					ScreenDimensions.center + GlobalMethods.getV2(
					-text.getWidth() / 2,
					-text.getHeight() * 2));
			}

			public void startNewMatch()
			{
				round = 1;
				setText(round);
			}

			/// <summary>
			/// Called at the start of every round after the first, so the first banner of a match
			/// reads ROUND 2 unless startNewMatch set it back to 1 first.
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

			public int getRound() { return round; }

			public void draw(SpriteBatch spriteBatch)
			{
				text.draw(spriteBatch, Game1.dreamFont);
			}
		}
		#endregion

		#region class- ScoreManager
		/// <summary>
		/// Keeps both sides' scores for a first-to-3 match, along with their score labels.
		/// </summary>
		class ScoreManager
		{
			private SString[] text;
			private int[] score;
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

			/// <summary>
			/// Side 0's label is centered at a quarter of the screen width and side 1's at three
			/// quarters, both at the vertical center. The position given to INIT is replaced right
			/// away by updatePosition.
			/// </summary>
			private void setText(int i)
			{
				text[i].INIT(
					"SCORE  " + score[i].ToString(),
					Color.White, ScreenDimensions.center * .5f + i * ScreenDimensions.center, .5f);
				if(i == 0)
					text[i].updatePosition(
					GlobalMethods.getV2(
					ScreenDimensions.center.X * .5f,
					ScreenDimensions.center.Y)
					+ GlobalMethods.getV2(
					(float)-text[i].getWidth() / 2,
					(float) - text[i].getHeight() / 2));
				else
					text[i].updatePosition(
					GlobalMethods.getV2(
					ScreenDimensions.center.X * 1.5f,
					ScreenDimensions.center.Y)
					+ GlobalMethods.getV2(
					(float)-text[i].getWidth() / 2,
					(float) - text[i].getHeight() / 2));
			}

			/// <summary>
			/// Adds one to a side's score and rebuilds its label. It returns true when that side
			/// has reached 3.
			/// </summary>
			public bool increaseScore(int side)
			{
				score[side]++;
				setText(side);
				if (score[side] >= 3)
					return true;
				return false;
			}

			public bool update()
			{
				return timer.isOver();
			}

			/// <summary>
			/// Side 0 is checked first, so if both sides had 3 the player wins. The value 5 means
			/// nobody has won yet.
			/// </summary>
			public int checkWinner()
			{
				if (score[0] >= 3)
					return 0;
				else if (score[1] >= 3)
					return 1;
				return 5;
			}

			public void draw(SpriteBatch spriteBatch)
			{
				for (int i = 0; i < text.Length; i++)
				{
					text[i].draw(spriteBatch, Game1.dreamFont);
				}
			}
		}
		#endregion

		#region class- PauseManager
		/// <summary>
		/// Pause menu with six rows. Up and Down move the highlight between rows, Left and Right
		/// change the four setting bars, and confirming a row acts on resume or exit.
		/// </summary>
		class PauseManager
		{
			/// <summary>
			/// The numeric order matches the text list: 0 RESUME, 1 MUSIC, 2 SOUND, 3 VIBRATION, 4
			/// BALL SPEED, 5 EXIT. Both the highlight and the Up and Down limits depend on this
			/// order.
			/// </summary>
			public enum Phase
			{
				resume,
				music,
				sound,
				vibration,
				speed,
				exit,
			}

			private List<SString> text;
			private Phase phase;
			private MusicScaler musicScaler;
			private SoundScaler soundScaler;
			private VibrationScaler vibrationScaler;
			private SpeedScaler speedScaler;

			public PauseManager()
			{
				phase = Phase.resume;
				text = new List<SString>();
				for (int i = 0; i < 6; i++)
					text.Add(new SString());
				text[0].INIT("RESUME", Color.White, ScreenDimensions.center, .5f);
				text[1].INIT("MUSIC", Color.White, ScreenDimensions.center, .5f);
				text[2].INIT("SOUND", Color.White, ScreenDimensions.center, .5f);
				text[3].INIT("VIBRATION", Color.White, ScreenDimensions.center, .5f);
				text[4].INIT("BALL SPEED", Color.White, ScreenDimensions.center, .5f);
				text[5].INIT("EXIT", Color.White, ScreenDimensions.center, .5f);
				// Each label's right edge sits 50 px left of the screen center. The first row's
				// top is at y 150, and each later row starts at the bottom of the row above.
				for (int i = 0; i < text.Count; i++)
				{
					if (i == 0)
					{
						text[i].updatePosition(
							GlobalMethods.getV2((float)(ScreenDimensions.width / 2 - text[i].getWidth() - 50), 150));
					}
					else
					{
						text[i].updatePosition(
							GlobalMethods.getV2((float)(ScreenDimensions.width / 2 - text[i].getWidth() - 50), (float)text[i - 1].bottom()));
					}
				}
				// Each bar starts 50 px right of its label and is centered on the label's height,
				// with box scales of 0.2 small and 0.4 large.
				musicScaler = new MusicScaler(
					GlobalMethods.getV2(text[1].position.X + text[1].getWidth() + 50, text[1].position.Y + text[1].getHeight() / 2),
					.2f,
					.4f);
				soundScaler = new SoundScaler(
					GlobalMethods.getV2(text[2].position.X + text[2].getWidth() + 50, text[2].position.Y + text[2].getHeight() / 2),
					.2f,
					.4f);
				vibrationScaler = new VibrationScaler(
					GlobalMethods.getV2(text[3].position.X + text[3].getWidth() + 50, text[3].position.Y + text[3].getHeight() / 2),
					.2f,
					.4f);
				speedScaler = new SpeedScaler(
					GlobalMethods.getV2(text[4].position.X + text[4].getWidth() + 50, text[4].position.Y + text[4].getHeight() / 2),
					.2f,
					.4f);
			}

			/// <summary>
			/// Reloads every bar from its current global setting, so changes made elsewhere show
			/// when the menu opens.
			/// </summary>
			public void enter()
			{
				phase = Phase.resume;
				musicScaler.enter();
				soundScaler.enter();
				vibrationScaler.enter();
				speedScaler.enter();
			}

			/// <summary>
			/// Input is handled first, so the highlight drawn this frame matches any move made this
			/// frame. The selected row turns orange, and so does its bar when it has one.
			/// </summary>
			public void update(Game1 game1, ArcadeMode arcadeMode)
			{
				updateInput(game1, arcadeMode);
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
					switch (phase)
					{
						case Phase.music: musicScaler.updateColor(Color.Orange); break;
						case Phase.sound: soundScaler.updateColor(Color.Orange); break;
						case Phase.vibration: vibrationScaler.updateColor(Color.Orange); break;
						case Phase.speed: speedScaler.updateColor(Color.Orange); break;
					}
				}
			}

			private void updateInput(Game1 game1, ArcadeMode arcadeMode)
			{
				switch (SystemInfo.state)
				{
					case SystemInfo.State.pc: updateInput_Keyboard(game1, game1.input, arcadeMode); break;
					case SystemInfo.State.xbox: updateInput_Xbox(game1, game1.input, arcadeMode); break;
				}
			}

			/// <summary>
			/// Up and Down use pressKey and move one row per press, stopping at the first and last
			/// rows. Left and Right use IsKeyDown, so holding a key changes the bar by 0.02 every
			/// frame.
			/// </summary>
			private void updateInput_Keyboard(Game1 game1, Input input, ArcadeMode arcadeMode)
			{
				if (input.pressKey(Keys.Escape))
				{
					Music.resumeAll();
					arcadeMode.state = State.showGame;
				}
				else if (input.pressKey(Keys.Up))
				{
					if ((int)phase > 0)
						phase = (Phase)((int)phase - 1);
				}
				else if (input.pressKey(Keys.Down))
				{
					if ((int)phase < (int)Phase.exit)
						phase = (Phase)((int)phase + 1);
				}
				else if (input.keys.IsKeyDown(Keys.Right))
				{
					switch (phase)
					{
						case Phase.music: musicScaler.increase(); break;
						case Phase.sound: soundScaler.increase(); break;
						case Phase.vibration: vibrationScaler.increase(); break;
						case Phase.speed: speedScaler.increase(); break;
					}
				}
				else if (input.keys.IsKeyDown(Keys.Left))
				{
					switch (phase)
					{
						case Phase.music: musicScaler.decrease(); break;
						case Phase.sound: soundScaler.decrease(); break;
						case Phase.vibration: vibrationScaler.decrease(); break;
						case Phase.speed: speedScaler.decrease(); break;
					}
				}
				else if (input.pressKey(Keys.Enter) || input.pressKey(Keys.Space))
				{
					switch (phase)
					{
						case Phase.resume:
							Music.resumeAll();
							arcadeMode.state = State.showGame;
							break;
						case Phase.music: break;
						case Phase.sound: break;
						case Phase.vibration: break;
						case Phase.speed: break;
						case Phase.exit:
							GameStateManager.state = GameStateManager.GameState.mainMenu;
							Music.stopAll();
							break;
					}
				}
			}

			/// <summary>
			/// Same menu for pad 0. Start or B resumes play. The stick or D-pad moves the highlight
			/// once per press, and holding left or right changes the bar every frame.
			/// </summary>
			private void updateInput_Xbox(Game1 game1, Input input, ArcadeMode arcadeMode)
			{
				if (input.pressButton(Buttons.Start, 0) || input.pressButton(Buttons.B, 0))
				{
					Music.resumeAll();
					arcadeMode.state = State.showGame;
				}
				else if (input.pressButton(Buttons.DPadUp, 0) || input.pressUp(0))
				{
					if ((int)phase > 0)
						phase = (Phase)((int)phase - 1);
				}
				else if (input.pressButton(Buttons.DPadDown, 0) || input.pressDown(0))
				{
					if ((int)phase < (int)Phase.exit)
						phase = (Phase)((int)phase + 1);
				}
				else if (input.holdRight(0) || input.holdButton(Buttons.DPadRight, 0))
				{
					switch (phase)
					{
						case Phase.music: musicScaler.increase(); break;
						case Phase.sound: soundScaler.increase(); break;
						case Phase.vibration: vibrationScaler.increase(); break;
						case Phase.speed: speedScaler.increase(); break;
					}
				}
				else if (input.holdLeft(0) || input.holdButton(Buttons.DPadLeft, 0))
				{
					switch (phase)
					{
						case Phase.music: musicScaler.decrease(); break;
						case Phase.sound: soundScaler.decrease(); break;
						case Phase.vibration: vibrationScaler.decrease(); break;
						case Phase.speed: speedScaler.decrease(); break;
					}
				}
				else if (input.pressButton(Buttons.A, 0))
				{
					switch (phase)
					{
						case Phase.resume:
							arcadeMode.state = State.showGame;
							Music.resumeAll();
							break;
						case Phase.music: break;
						case Phase.sound: break;
						case Phase.vibration: break;
						case Phase.speed: break;
						case Phase.exit:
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
				vibrationScaler.draw(spriteBatch);
				musicScaler.draw(spriteBatch);
				soundScaler.draw(spriteBatch);
				speedScaler.draw(spriteBatch);
			}

			/// <summary>
			/// Ball speed bar with three boxes. Its value is turned into one of three exclusive
			/// Ball difficulty flags.
			/// </summary>
			class SpeedScaler
			{
				public float increment;
				public float current;
				public float max;
				private List<Box> boxes;

				public SpeedScaler(Vector2 startPos, float _smallScale, float _bigScale)
				{
					increment = .02f;
					// This start value is replaced right away by enter, which reads the Ball
					// difficulty flags.
					current = Music.soundVolume;
					max = 1;

					boxes = new List<Box>();
					for (int i = 0; i < 3; i++)
					{
						boxes.Add(new Box(startPos, _smallScale, _bigScale));
						startPos.X += (int)(100 * _bigScale) + 5;
					}

					enter();
				}

				/// <summary>
				/// Easy maps to 0, normal to 0.5 and hard to 1. If no flag is set, current keeps
				/// its previous value.
				/// </summary>
				public void enter()
				{
					if (Ball.gameEasyMode)
						current = 0;
					else if (Ball.gameNormalMode)
						current = max / 2;
					else if (Ball.gameHardMode)
						current = max;

					scaleBoxes();
				}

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
						boxes[i].changeColor(_color);
				}

				/// <summary>
				/// Box i is large when current is at least i/3, so the limits are 0, 0.33 and 0.67.
				/// current never goes below 0, so box 0 is always large. For example, 0.2 gives 1
				/// large box (easy), 0.5 gives 2 (normal), and 1 gives 3 (hard). Exactly one flag
				/// is set each time.
				/// </summary>
				private void scaleBoxes()
				{
					int numBig = 0;
					for (int i = 0; i < boxes.Count; i++)
					{
						if (current >= i / 3f)
						{
							numBig++;
							boxes[i].changeSize(true);
						}
						else
						{
							boxes[i].changeSize(false);
						}
					}

					if (numBig == 0 || numBig == 1)
					{
						Ball.gameHardMode = false;
						Ball.gameNormalMode = false;
						Ball.gameEasyMode = true;
					}
					else if (numBig == 2)
					{
						Ball.gameHardMode = false;
						Ball.gameNormalMode = true;
						Ball.gameEasyMode = false;
					}
					else if (numBig == 3)
					{
						Ball.gameHardMode = true;
						Ball.gameNormalMode = false;
						Ball.gameEasyMode = false;
					}
				}

				public void draw(SpriteBatch spriteBatch)
				{
					for (int i = 0; i < boxes.Count; i++)
						boxes[i].draw(spriteBatch);
				}
			}

			/// <summary>
			/// Five-box bar that reads and writes the global Vibration.strength in steps of 0.02
			/// within 0 to 1.
			/// </summary>
			class VibrationScaler
			{
				public float increment;
				public float current;
				public float max;
				private List<Box> boxes;

				public VibrationScaler(Vector2 startPos, float _smallScale, float _bigScale)
				{
					increment = .02f;
					current = Vibration.strength;
					max = 1;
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
						boxes[i].changeColor(_color);
				}

				/// <summary>
				/// Box i is large when i × 0.2 is below the strength. For example, 0.5 lights boxes
				/// 0, 1 and 2 (limits 0, 0.2, 0.4), 0 lights none, and 1 lights all five.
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
						boxes[i].draw(spriteBatch);
				}
			}

			/// <summary>
			/// Ten-box bar for Music.soundVolume, clamped to 0 to 1 and changed in steps of 0.02.
			/// </summary>
			class SoundScaler
			{
				public float increment;
				public float current;
				public float max;
				private List<Box> boxes;

				public SoundScaler(Vector2 startPos, float _smallScale, float _bigScale)
				{
					increment = .02f;
					current = Music.soundVolume;
					max = 1;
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
						boxes[i].changeColor(_color);
				}

				/// <summary>
				/// Box i is large when i × 0.1 is below the volume, so 0.35 lights boxes 0 to 3 and
				/// 0 lights none.
				/// </summary>
				private void scaleBoxes()
				{
					for (int i = 0; i < boxes.Count; i++)
					{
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
						boxes[i].draw(spriteBatch);
				}
			}

			/// <summary>
			/// Ten-box bar that reads and writes MediaPlayer.Volume directly, so a change is heard
			/// at once.
			/// </summary>
			class MusicScaler
			{
				public float increment;
				public float current;
				public float max;
				private List<Box> boxes;
				public MusicScaler(Vector2 startPos, float _smallScale, float _bigScale)
				{
					increment = .02f;
					current = MediaPlayer.Volume;
					max = 1;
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
						boxes[i].changeColor(_color);
				}

				private void scaleBoxes()
				{
					for (int i = 0; i < boxes.Count; i++)
					{
						// Like SoundScaler, this compares against the live MediaPlayer.Volume
						// rather than current.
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
						boxes[i].draw(spriteBatch);
				}
			}

			/// <summary>
			/// General integer version of the bars. It only draws and colors, since it has no
			/// increase or decrease.
			/// </summary>
			class Scaler
			{
				public int increment;
				private int current;
				private int max;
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
						boxes[i].changeColor(_color);
				}

				private void scaleBoxes()
				{
					for (int i = 0; i < boxes.Count; i++)
					{
						// max / boxes.Count is integer division, so with max 10 and 4 boxes the
						// step is 2. If max is smaller than the box count the step is 0, and every
						// box is large whenever current is above 0.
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
						boxes[i].draw(spriteBatch);
				}
			}

			/// <summary>
			/// One square of a bar. It switches between two scales and keeps a fixed spot on
			/// screen.
			/// </summary>
			class Box
			{
				private bool isLarge;
				private Color color;
				private Vector2 position;
				private Vector2 center;
				private float scale;
				private float smallScale;
				private float bigScale;

				public Box(Vector2 _position, float _smallScale, float _bigScale)
				{
					isLarge = false;
					color = Color.White;
					position = _position;
					smallScale = _smallScale;
					bigScale = _bigScale;
					scale = smallScale;
					// Origin (50, 50) is the center point used for scaling and placing the
					// squareBox texture.
					center = new Vector2(50, 50);
				}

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

				public void draw(SpriteBatch spriteBatch)
				{
					// A black copy at 1.1 times the scale is drawn first, so it shows as an
					// outline around the colored square.
					spriteBatch.Draw(Game1.squareBox, position, null, Color.Black, 0, center, scale * 1.1f, SpriteEffects.None, 0);
					spriteBatch.Draw(Game1.squareBox, position, null, color, 0, center, scale, SpriteEffects.None, 0);
				}
			}
		}
		#endregion

		#region class- ResolveManager
		/// <summary>
		/// Holds the delay between the end of a round and its scoring.
		/// </summary>
		class ResolveManager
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
		#endregion

		#region class- RetryManager
		/// <summary>
		/// Shown after a CPU win. It offers to replay the same level or leave for the main menu.
		/// </summary>
		class RetryManager
		{
			public enum Phase
			{
				retry,
				exit,
			}

			private SString title;
			private List<SString> text;
			private Phase phase;
			public RetryManager()
			{
				phase = Phase.retry;

				title = new SString();
				// The title is placed 400 px left of and 300 px above the screen center.
				title.INIT("YOU LOST", Color.White,
					ScreenDimensions.center - GlobalMethods.getV2(400, 300), .5f);

				text = new List<SString>();
				for (int i = 0; i < 2; i++)
					text.Add(new SString());

				text[0].INIT("RETRY", Color.White, ScreenDimensions.center, .5f);
				// RETRY sits just above the screen center and EXIT just below it, both centered
				// horizontally.
				text[0].updatePosition(
					GlobalMethods.getV2(
					ScreenDimensions.center.X - text[0].getWidth() / 2,
					ScreenDimensions.center.Y - text[0].getHeight()));
				text[1].INIT("EXIT", Color.White, ScreenDimensions.center, .5f);
				text[1].updatePosition(
					GlobalMethods.getV2(
					ScreenDimensions.center.X - text[1].getWidth() / 2,
					ScreenDimensions.center.Y));
			}

			public void enter()
			{
				phase = Phase.retry;
			}

			public void update(Game1 game1, ArcadeMode arcadeMode)
			{
				updateInput(game1, arcadeMode);
				// The selected row is shown in aqua and the other row in white.
				for (int i = 0; i < text.Count; i++)
				{
					if (i == (int)phase)
					{
						text[i].updateColor(Color.Aqua);
					}
					else
					{
						text[i].updateColor(Color.White);
					}
				}
			}

			private void updateInput(Game1 game1, ArcadeMode arcadeMode)
			{
				switch (SystemInfo.state)
				{
					case SystemInfo.State.pc: updateInput_Keyboard(game1, arcadeMode, game1.input); break;
					case SystemInfo.State.xbox: updateInput_Xbox(game1, arcadeMode, game1.input); break;
				}
			}

			private void updateInput_Keyboard(Game1 game1, ArcadeMode arcadeMode, Input input)
			{
				// The Escape branch (Start on Xbox) is empty, but it still blocks the other checks
				// that frame.
				if (input.pressKey(Keys.Escape))
				{
				}
				else if (input.pressKey(Keys.Up))
				{
					if ((int)phase > 0)
						phase = (Phase)((int)phase - 1);
				}
				else if (input.pressKey(Keys.Down))
				{
					if ((int)phase < (int)Phase.exit)
						phase = (Phase)((int)phase + 1);
				}
				else if (input.pressKey(Keys.Enter) || input.pressKey(Keys.Space))
				{
					switch (phase)
					{
						case Phase.retry:
							// Replays the stored level. beginNewMatch resets scores and rounds and
							// leaves level unchanged.
							arcadeMode.beginNewMatch(level);
							break;
						case Phase.exit:
							GameStateManager.state = GameStateManager.GameState.mainMenu;
							break;
					}
				}
			}

			private void updateInput_Xbox(Game1 game1, ArcadeMode arcadeMode, Input input)
			{
				if (input.pressButton(Buttons.Start, 0))
				{
				}
				else if (input.pressButton(Buttons.DPadUp, 0) || input.pressUp(0))
				{
					if ((int)phase > 0)
						phase = (Phase)((int)phase - 1);
				}
				else if (input.pressButton(Buttons.DPadDown, 0) || input.pressDown(0))
				{
					if ((int)phase < (int)Phase.exit)
						phase = (Phase)((int)phase + 1);
				}
				else if (input.pressButton(Buttons.A, 0))
				{
					switch (phase)
					{
						case Phase.retry:
							arcadeMode.beginNewMatch(level);
							break;
						case Phase.exit:
							GameStateManager.state = GameStateManager.GameState.mainMenu;
							break;
					}
				}
			}

			public void draw(SpriteBatch spriteBatch)
			{
				title.draw(spriteBatch, Game1.dreamFont);
				for (int i = 0; i < text.Count; i++)
					text[i].draw(spriteBatch, Game1.dreamFont);
			}
		}
		#endregion

		#region class- FireWorkManager
		/// <summary>
		/// Plays the win celebration and then chooses between the next level and game over.
		/// </summary>
		class FireWorkManager
		{
			public Vector2 fireSpawn;
			public Timer timer;
			public FireWorkManager()
			{
				timer = new Timer(TimeSpan.FromSeconds(5));
			}

			/// <summary>
			/// The fireworks spawn at the ball's height but at the right edge of the screen, since
			/// X is replaced by the screen width. The timer is reset so each celebration lasts the
			/// full 5 seconds.
			/// </summary>
			public void enter(Vector2 ballVector)
			{
				fireSpawn = ballVector;
				timer.reset();
				fireSpawn.X = ScreenDimensions.width;
			}

			public bool update(Game1 game1, ArcadeMode arcadeMode)
			{
				// Fireworks are updated every frame of this state, with -1f as their third
				// argument.
				arcadeMode.match.firework.update(arcadeMode.match, fireSpawn, -1f);
				if (timer.isOver())
				{
					decideWhatToDo(game1, arcadeMode);
					return true;
				}
				return false;
			}

			/// <summary>
			/// Levels numbered below 10, kinetic through shadow, save progress when they beat the
			/// best recorded level and then load the next level. In trial mode, once level 4 or
			/// higher is beaten and saved, the main menu's trial handling runs instead. Beating
			/// machine (10) saves and goes to game over.
			/// </summary>
			private void decideWhatToDo(Game1 game1, ArcadeMode arcadeMode)
			{
				if ((int)level < 10)
				{
					if ((int)level > XmlSaveReader.highestLevelBeat())
					{
						XmlSaveReader.xbox_save(game1, (int)level);
					}
					if (TrialManager.isTrial && XmlSaveReader.highestLevelBeat() >= 4 && (int)level >= 4)
					{
						game1.mainMenu.enterFromArcadeTrial(game1);
					}
					else
						arcadeMode.beginNewMatch(level + 1);
				}
				else if (level == Level.machine)
				{
					if ((int)level > XmlSaveReader.highestLevelBeat())
					{
						XmlSaveReader.xbox_save(game1, (int)level);
					}
					GameStateManager.state = GameStateManager.GameState.gameOver;
				}
				else
				{
					// Only isOver can reach this branch.
					throw new Exception();//should never happen...
				}
			}

			public void draw(ArcadeMode arcadeMode, SpriteBatch spriteBatch)
			{
				arcadeMode.match.firework.draw(spriteBatch);
			}
		}
		#endregion

		#region class- PlayerTitle
		/// <summary>
		/// A PLAYER or CPU label that follows its kube for one second after a match starts, then
		/// hides.
		/// </summary>
		class PlayerTitle
		{
			private Timer timer;
			private bool alive;
			private SString playerTitle;
			public PlayerTitle(int side)
			{
				if (side == 0)
				{
					playerTitle = new SString();
					playerTitle.INIT("PLAYER", Colors.coolBlue(), Vector2.Zero, .4f);
					// These fixed positions hold until updatePositions or update moves the label
					// over the kube.
					playerTitle.updatePosition(GlobalMethods.getV2(170, 240));
				}
				else
				{
					playerTitle = new SString();
					playerTitle.INIT("CPU", Colors.coolBlue(), Vector2.Zero, .4f);
					playerTitle.updatePosition(GlobalMethods.getV2(820, 300));

				}
				timer = new Timer(TimeSpan.FromSeconds(1));
				alive = true;
			}

			public void updatePositions(Vector2 position)
			{
				// Centered horizontally on the kube, with its top three text heights above the
				// kube position.
				playerTitle.updatePosition(
					GlobalMethods.getV2(
					position.X - playerTitle.getWidth() / 2,
					position.Y - playerTitle.getHeight() * 3));
			}

			public void startNewMatch(Vector2 position)
			{
				alive = true;
				playerTitle.updatePosition(
					GlobalMethods.getV2(
					position.X - playerTitle.getWidth() / 2,
					position.Y - playerTitle.getHeight() * 3));
				// A new one-second timer restarts the display for the new match.
				timer = new Timer(TimeSpan.FromSeconds(1));
			}

			public void update(Vector2 position)
			{
				playerTitle.updatePosition(
					GlobalMethods.getV2(
					position.X - playerTitle.getWidth() / 2,
					position.Y - playerTitle.getHeight() * 3));
				// Once alive is false it stays false until startNewMatch, even though the position
				// keeps being updated.
				if (alive)
				{
					if (timer.isOver())
						alive = false;
				}
			}

			public void draw(SpriteBatch spriteBatch)
			{
				if (alive)
					playerTitle.draw(spriteBatch, Game1.dreamFont);
			}
		}
		#endregion

		#region class- OverLay
		/// <summary>
		/// A full-screen black layer used to darken the screen behind menus and banners, and to
		/// fade it back.
		/// </summary>
		public class Overlay
		{
			public enum Phase
			{
				fadeIn,
				fadeOut,
				clear,
			}

			private bool drawFlag;
			private float alpha;
			private Phase varPhase;
			/// <summary>
			/// Setting fadeIn or fadeOut turns drawing on, and only clear turns it off. The alpha
			/// value is kept, so a new fade starts from the current darkness.
			/// </summary>
			public Phase phase
			{
				get { return varPhase; }
				set
				{
					switch (value)
					{
						case Phase.clear: drawFlag = false; break;
						case Phase.fadeIn: drawFlag = true; break;
						case Phase.fadeOut: drawFlag = true; break;
					}
					varPhase = value;
				}
			}

			public Overlay()
			{
				alpha = 0f;
				// Starts fully transparent and not drawn.
				phase = Phase.clear;
			}

			public void update()
			{
				switch (phase)
				{
					case Phase.clear: break;
					case Phase.fadeIn:
						// Alpha rises toward 140 at 255 × Time.seconds × 2 per update and then
						// holds there. Fade-in has no end of its own and lasts until another phase
						// is set.
						if (GlobalMethods.increaseTo(ref alpha, 140, 255 * Time.seconds * 2))
						{
						}
						break;
					case Phase.fadeOut:
						// When alpha reaches 0 the overlay switches to clear and stops drawing.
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
					// Alpha is turned into opacity, so the darkest fade of 140 draws black at
					// about 55%.
					spriteBatch.Draw(Game1.whitebox, ScreenDimensions.fullRect, Color.Black * (alpha / 255));
				}
			}
		}
		#endregion

		#region levels
		/// <summary>
		/// Level numbers double as Kube.KubeType numbers in beginNewMatch and are compared with
		/// saved progress. FireWorkManager treats values below 10 as levels that lead to another,
		/// and machine (10) as the last.
		/// </summary>
		public enum Level
		{
			kinetic,
			fire,
			ice,
			gum,
			lightning,
			magic,
			ninja,
			cowboy,
			atom,
			shadow,
			machine,
			isOver//this last level is the beating of the machine, then game goes to gameover
		}
		#endregion
	}
}
