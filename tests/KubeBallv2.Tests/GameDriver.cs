using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KubeBallv2.Tests
{
    /// <summary>
    /// Runs the game a frame at a time, as Program.Main joins it, with SDL virtual pads for the
    /// player's hands and its save in a folder of its own.
    /// </summary>
    public class GameDriver : IDisposable
    {
        const string sdl = "libSDL2-2.0.so.0";
        [DllImport(sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        static readonly Buttons[] sdlButtons = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };

        public Game1 game;
        public string storage;
        IntPtr[] pads;

        public GameDriver(int padCount = 1, bool paid = false, string storageFolder = null)
        {
            storage = storageFolder ?? Path.Combine(Path.GetTempPath(), "kubeball-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("KUBEBALL_STORAGE", storage);
            Guide.setPaidForTest(paid);
            // A game of an earlier test leaves the screen it drew, and its invite handler, in
            // statics: a process of the program holds only one game.
            GameStateManager.drawstate = GameStateManager.GameState.splash;
            typeof(NetworkSession).GetField("InviteAccepted", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            game = new Game1();
            game.RunOneFrame();
            pads = new IntPtr[padCount];
            for (int i = 0; i < padCount; i++)
                pads[i] = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
            frames(2);
        }

        /// <summary>
        /// One pass of the platform's run loop: its events (pads coming and going) are read, then
        /// the game's frame runs.
        /// </summary>
        public void frame()
        {
            object platform = field(game, "Platform");
            platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
            game.RunOneFrame();
        }

        /// <summary>
        /// The save file, where the game's storage keeps it.
        /// </summary>
        public string savePath
        {
            get { return Path.Combine(storage, "LevelInfoKubeBall.xml", "LevelInfoKubeBall.xml"); }
        }

        /// <summary>
        /// A save with the given levels open, for the game to find at PRESS START.
        /// </summary>
        public void writeSave(bool[] levelUnlocked)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(savePath));
            using (Stream file = File.Create(savePath))
                new XmlSerializer(typeof(SaveData)).Serialize(file, new SaveData { levelUnlocked = levelUnlocked });
        }

        public void frames(int count)
        {
            for (int i = 0; i < count; i++)
                frame();
        }

        /// <summary>
        /// Runs frames until the condition holds, failing after the given seconds of game time.
        /// </summary>
        public void until(Func<bool> condition, double seconds = 20)
        {
            for (int i = 0; i < seconds * 60; i++)
            {
                if (condition())
                    return;
                frame();
            }
            Assert.True(condition(), "condition not reached in " + seconds + " s");
        }

        public void hold(int pad, Buttons button, bool down)
        {
            SDL_JoystickSetVirtualButton(pads[pad], Array.IndexOf(sdlButtons, button), (byte)(down ? 1 : 0));
        }

        /// <summary>
        /// Down for the given frames, then up.
        /// </summary>
        public void press(Buttons button, int pad = 0, int framesDown = 2)
        {
            hold(pad, button, true);
            frames(framesDown);
            hold(pad, button, false);
            frames(2);
        }

        /// <summary>
        /// The left stick, in the game's sense: y 1 is up.
        /// </summary>
        public void stick(int pad, float x, float y)
        {
            SDL_JoystickSetVirtualAxis(pads[pad], 0, (short)(x * 32767));
            SDL_JoystickSetVirtualAxis(pads[pad], 1, (short)(-y * 32767));
        }

        /// <summary>
        /// Through the logo and the movie, then Start on the first pad, to the title menu.
        /// </summary>
        public void toTitleMenu()
        {
            until(() => splashState() == "showPressStart", 30);
            press(Buttons.Start);
            until(() => on(GameStateManager.GameState.mainMenu) && field(game.mainMenu.showTitle, "phase").ToString() == "active");
        }

        /// <summary>
        /// A field of the game's that it keeps to itself, or a field of that field, and so on.
        /// </summary>
        public static object field(object owner, params string[] path)
        {
            foreach (string name in path)
                owner = owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
            return owner;
        }

        /// <summary>
        /// The screen is loaded and the fade over it has cleared.
        /// </summary>
        public bool on(GameStateManager.GameState state)
        {
            object phase = typeof(BlackScreen).GetField("phase", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return GameStateManager.drawstate == state && GameStateManager.state == state && phase.ToString() == "clear";
        }

        public string splashState()
        {
            return field(game.splash, "state").ToString();
        }

        public void Dispose()
        {
            game.Dispose();
            Guide.setPaidForTest(false);
        }
    }
}
