/*
 * Holds the current game state and the state being drawn. Assigning state calls BlackScreen.begin,
 * so every change, including the first one in initialize, starts a transition. Game1 later calls
 * load, which loads the screen for the new state and only then copies it into drawstate.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

namespace KubeBallv2
{
    public static class GameStateManager
    {
        public enum GameState
        {
            splash,
            mainMenu,
            arcadeMode,
            multiplayerMode,
            gameOver,
            online,
        }
        static GameState varState;
        public static GameState state
        {
            get
            {
                return varState;
            }
            set
            {
                BlackScreen.begin();
                varState = value;
            }
        }

        /// <summary>
        /// Lags behind state until load runs, so Game1.Draw keeps showing the old screen during a
        /// transition.
        /// </summary>
        public static GameState drawstate;

        public static void initialize()
        {
            state = GameState.splash;
        }
        /// <summary>
        /// Pods are reset before the main menu loads. The pod manager is loaded with the main menu
        /// and each match mode, but not with splash or game over.
        /// </summary>
        public static void load(Game1 game1)
        {
            switch (state)
            {
                case GameState.splash:
                    game1.splash.load();
                break;

                case GameState.mainMenu:
                    game1.podManager.resetPods();
                    game1.mainMenu.load();
                    game1.podManager.load();
                    game1.mainMenu.enter();
                break;

                case GameState.arcadeMode:
                    game1.arcadeMode.load();
                    game1.podManager.load();
                break;

                case GameState.multiplayerMode:
                    game1.multiplayerMode.load();
                    game1.podManager.load();
                break;
                case GameState.gameOver:
                    game1.gameOver.load();
                break;
                case GameState.online:
                    game1.onlineMatch.load();
                    game1.podManager.load();
                break;
            }

            drawstate = state;
        }
    }
}
