using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using FenriTro;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FenriTro.Tests
{
    /// <summary>
    /// One game for all tests, started as Program starts it, on a thread of its own that runs the
    /// engine calls the tests hand it and MonoGame's queue of work from loader threads. The pad is
    /// the virtual pad stand-in, attached in this process.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public EscapeEngine Engine;
        public bool IdentifiedAtStart;
        public readonly string SaveFolder;
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread thread;
        Action runUIQueue;
        Action pumpEvents;

        public GameFixture()
        {
            SaveFolder = Directory.CreateTempSubdirectory().FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveFolder);
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            StartupHook.Initialize();
            ManualResetEventSlim ready = new ManualResetEventSlim();
            Exception failure = null;
            thread = new Thread(() =>
            {
                try
                {
                    Engine = new EscapeEngine();
                    Engine.RunOneFrame();
                    IdentifiedAtStart = Engine.mainMenu.identifyControler.controlerIdentified;
                    MethodInfo run = typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                    runUIQueue = (Action)Delegate.CreateDelegate(typeof(Action), run);
                    object platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Engine);
                    pumpEvents = (Action)Delegate.CreateDelegate(typeof(Action), platform, platform.GetType().GetMethod("SdlRunLoop", BindingFlags.Instance | BindingFlags.NonPublic));
                }
                catch (Exception e)
                {
                    failure = e;
                }
                ready.Set();
                while (failure == null && !work.IsCompleted)
                {
                    Action action;
                    if (work.TryTake(out action, 5))
                    {
                        action();
                    }
                    runUIQueue();
                }
            });
            thread.Start();
            ready.Wait();
            if (failure != null)
            {
                throw failure;
            }
        }

        public T Do<T>(Func<EscapeEngine, T> call)
        {
            T result = default(T);
            Exception failure = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            work.Add(() =>
            {
                try
                {
                    result = call(Engine);
                }
                catch (Exception e)
                {
                    failure = e;
                }
                done.Set();
            });
            done.Wait();
            if (failure != null)
            {
                throw new Exception("engine call failed", failure);
            }
            return result;
        }

        public void Do(Action<EscapeEngine> call)
        {
            Do<bool>(e => { call(e); return true; });
        }

        /// <summary>
        /// One frame as the game's own loop runs it: SDL events, Update and Draw, queued work.
        /// </summary>
        public void Tick()
        {
            Do(e => { pumpEvents(); e.Tick(); runUIQueue(); });
        }

        public void TickFor(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Tick();
            }
        }

        /// <summary>
        /// Ticks until the condition holds, failing after the timeout.
        /// </summary>
        public void TickUntil(Func<EscapeEngine, bool> condition, int timeout = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!Do(condition))
            {
                Assert.True(watch.ElapsedMilliseconds < timeout, "timed out waiting for the game");
                Tick();
            }
        }

        /// <summary>
        /// Waits, without ticking, while loader threads run on the queue this fixture serves.
        /// </summary>
        public void WaitFor(Func<EscapeEngine, bool> condition, int timeout = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!Do(condition))
            {
                Assert.True(watch.ElapsedMilliseconds < timeout, "timed out waiting for the game");
                Thread.Sleep(10);
            }
        }

        public void Pad(params string[] lines)
        {
            foreach (string line in lines)
            {
                StartupHook.Apply(line);
            }
        }

        double now = 1000000;

        /// <summary>
        /// One menu frame as EscapeEngine.Update runs it, with the pad state given and the menu
        /// clock moved on by the milliseconds given.
        /// </summary>
        public void Step(GamePadState pad, double milliseconds = 300)
        {
            now += milliseconds;
            Do(e =>
            {
                e.gameTime = new GameTime(TimeSpan.FromMilliseconds(now), TimeSpan.FromMilliseconds(16));
                e.lastGamepadState = e.currentGamepadState;
                e.currentGamepadState = pad;
                e.mainMenu.Update();
            });
        }

        /// <summary>
        /// A press: released for one frame, then held.
        /// </summary>
        public void Press(params Buttons[] buttons)
        {
            Step(new GamePadState());
            Step(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons));
        }

        public static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        public static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// Start on the pad, as a player identifies the controlling pad.
        /// </summary>
        public void Identify()
        {
            if (Do(e => e.mainMenu.identifyControler.controlerIdentified))
            {
                return;
            }
            Pad("hold start");
            TickUntil(e => e.mainMenu.identifyControler.controlerIdentified);
            Pad("release start");
            Tick();
        }

        /// <summary>
        /// Plays a cell of the level grid: A on the (unlocked) cell, the level loading, A to play.
        /// </summary>
        public void Play(int cell)
        {
            Identify();
            Pad("stick 0 0", "trigger left 0", "trigger right 0");
            Do(e =>
            {
                e.bMenuMode = true;
                e.mainMenu.currentMenuMode = FenriTro.Menu.MainMenu.menuModeEnum.LevelSelectionMode;
                e.mainMenu.levelSelectScreen.levelsLockedArray[cell] = true;
                SetField(e.mainMenu.levelSelectScreen, "SelectionX", cell % 3);
                SetField(e.mainMenu.levelSelectScreen, "SelectionY", cell / 3);
                e.mainMenu.loadingScreen.bLoadingComplete = false;
            });
            Press(Buttons.A);
            WaitFor(e => e.mainMenu.loadingScreen.bLoadingComplete);
            Press(Buttons.A);
            Do(e => e.bulletManager.bulletArray.Clear());
            Tick();
        }

        public void Dispose()
        {
            Do(e => { e.Exit(); e.Tick(); e.Dispose(); });
            work.CompleteAdding();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
