using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace IxsaNia.Tests
{
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>
    /// The one Game1 of the test run, started in a fresh XDG_DATA_HOME and run to the main menu.
    /// Its GL context belongs to the thread that made it, so everything that touches the game
    /// runs on that thread, through Run. Game time follows real time (fixed 1/60 s updates).
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        List<Keys> keys;
        readonly Stopwatch sinceDraw = Stopwatch.StartNew();

        public Game1 Game { get; private set; }
        public string DataFolder { get; private set; }
        /// <summary>
        /// Type names of the screens that came on top, in turn, while the game started.
        /// </summary>
        public List<string> StartScreens { get; private set; }

        public GameFixture()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "ixsania-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            Thread thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
            thread.IsBackground = true;
            thread.Start();

            Run(() =>
            {
                Game = new Game1();
                StartScreens = new List<string>();
                GameScreen last = null;
                Until(() =>
                {
                    if (Top != last && Top != null)
                        StartScreens.Add(Top.GetType().Name);
                    last = Top;
                    return IsMenuReady();
                }, 30);
                // MonoGame's own key list, which SDL events would fill; RunOneFrame polls no events.
                keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                // As a player would set it on the options screen: no power-up balls, so no random
                // power-up or power-down gets into the level rules under test.
                Game.Options.IsPowerupsOn = false;
            });
        }

        public GameScreen Top
        {
            get { return Game.Components.OfType<ScreenManager>().Single().GetScreens().LastOrDefault(); }
        }

        /// <summary>
        /// Runs the action on the game's thread and rethrows what it throws.
        /// </summary>
        public void Run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                if (!done.Wait(TimeSpan.FromSeconds(120)))
                    throw new TimeoutException("The game thread did not finish.");
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// One tick of the game loop. Software GL draws a frame in about 0.3 s, so only one tick
        /// a second draws; the rest update alone, at 60 a second.
        /// </summary>
        public void Step()
        {
            if (sinceDraw.Elapsed.TotalSeconds < 1)
                Game.SuppressDraw();
            else
                sinceDraw.Restart();
            Game.RunOneFrame();
        }

        public void Frames(double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
                Step();
        }

        public bool Until(Func<bool> isDone, double timeoutSeconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!isDone())
            {
                if (watch.Elapsed.TotalSeconds > timeoutSeconds)
                    return false;
                Step();
            }
            return true;
        }

        /// <summary>
        /// Holds the key down for one tick, then lets it go for one.
        /// </summary>
        public void Press(Keys key)
        {
            keys.Add(key);
            try { Step(); }
            finally { keys.Remove(key); }
            Step();
        }

        /// <summary>
        /// Draws into a black target of the given size, on the game's thread, and returns its
        /// pixels row by row.
        /// </summary>
        public Color[] DrawPixels(int width, int height, Action<SpriteBatch> draw)
        {
            GraphicsDevice device = Game.GraphicsDevice;
            using (RenderTarget2D target = new RenderTarget2D(device, width, height))
            using (SpriteBatch spriteBatch = new SpriteBatch(device))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                spriteBatch.Begin();
                draw(spriteBatch);
                spriteBatch.End();
                device.SetRenderTarget(null);

                Color[] pixels = new Color[width * height];
                target.GetData(pixels);
                return pixels;
            }
        }

        bool IsMenuReady()
        {
            GameScreen top = Top;
            return top != null && top.GetType().Name == "MainMenuScreen" && !top.IsExiting &&
                top.ScreenState == ScreenState.Active && Game.isFileHandlingInitialised;
        }

        /// <summary>
        /// Leaves whatever is on screen the way a player would: pause and quit a level, and go on
        /// from the next-level screen.
        /// </summary>
        public void BackToMainMenu()
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!IsMenuReady())
            {
                Assert.True(watch.Elapsed.TotalSeconds < 40, "Stuck on " + Top.GetType().Name);
                switch (Top.GetType().Name)
                {
                    case "GameplayScreen":
                        Press(Keys.Enter);  // pause, once the level has run a second
                        break;
                    case "NewPauseScreen":
                        Press(Keys.Back);   // leave
                        break;
                    case "NewMessageBoxScreen":
                        Press(Keys.Space);  // "QUIT GAME?" yes
                        break;
                    case "NextLevelScreen":
                        Press(Keys.Space);
                        break;
                }
                Frames(0.25);
            }
        }

        /// <summary>
        /// Joins and readies player one on the main menu, which starts the game of the type the
        /// options hold, and waits for the first level to run.
        /// </summary>
        public GameLevelManager StartGame()
        {
            BackToMainMenu();
            GameLevelManager previous = Game.GameLevelManager;
            Press(Keys.Space);  // join
            Press(Keys.Enter);  // ready: every joined player is ready, so the game starts
            Assert.True(Until(() => Top is GameplayScreen && Game.GameLevelManager != previous, 15), "No level started");
            // The level manager only starts updating after its 0.3 s delay.
            Frames(0.5);
            return Game.GameLevelManager;
        }

        public void Dispose()
        {
            Run(() => Game.Dispose());
            work.CompleteAdding();
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }
}
