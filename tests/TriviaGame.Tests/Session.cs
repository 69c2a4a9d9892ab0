using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using TriviaGame.states;
using VirtualPad;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TriviaGame.Tests
{
    /// <summary>
    /// Runs TrivGame as Program does (new TrivGame, Run), with the stand-in pad attached, while
    /// the test's script plays it from another thread. MonoGame runs one game a process (a second
    /// one crashes in native code), so each test runs again in a process of its own.
    /// </summary>
    static class Session
    {
        const string ChildVariable = "TRIVIA_TEST_CHILD";

        /// <summary>
        /// The child process: runs the one test named on the command line.
        /// </summary>
        static int Main(string[] args)
        {
            MethodInfo test = typeof(Session).Assembly.GetTypes().SelectMany(t => t.GetMethods()).Single(m => m.Name == args[0]);
            try
            {
                test.Invoke(Activator.CreateInstance(test.DeclaringType), null);
                return 0;
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return 1;
            }
        }

        public static void Play(Action<TrivGame> script, [CallerMemberName] string test = "")
        {
            if (Environment.GetEnvironmentVariable(ChildVariable) == null)
            {
                RunInChild(test);
                return;
            }
            Exception failure = null;
            using (TrivGame game = new TrivGame())
            {
                Thread driver = new Thread(() =>
                {
                    try
                    {
                        Pad.Attach();
                        script(game);
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    game.Exit();
                });
                driver.Start();
                game.Run();
                driver.Join();
            }
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        static void RunInChild(string test)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet");
            start.ArgumentList.Add(typeof(Session).Assembly.Location);
            start.ArgumentList.Add(test);
            // LoadLevels reads Content/data/levels from the current folder.
            start.WorkingDirectory = AppContext.BaseDirectory;
            start.Environment[ChildVariable] = "1";
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process child = Process.Start(start))
            {
                Task<string> output = child.StandardOutput.ReadToEndAsync();
                Task<string> errors = child.StandardError.ReadToEndAsync();
                if (!child.WaitForExit(120000))
                    child.Kill(true);
                child.WaitForExit();
                Assert.True(child.ExitCode == 0, output.Result + errors.Result);
            }
        }

        public static void WaitFor(Func<bool> condition, string what, double seconds = 15)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("Waited in vain for " + what);
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Holds the button until the game shows that it has seen it, then lets it go.
        /// </summary>
        public static void Press(Buttons button, Func<bool> seen, string what)
        {
            Pad.Press(button);
            try
            {
                WaitFor(seen, what);
            }
            finally
            {
                Pad.Release(button);
                Thread.Sleep(50);
            }
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static T State<T>(TrivGame game, TrivGame.GameStateEnum state) where T : GameStateComponent
        {
            return (T)Field<Dictionary<TrivGame.GameStateEnum, GameStateComponent>>(game, "gameStates")[state];
        }

        /// <summary>
        /// LoadContent has run to its end, where it loads the sound banks.
        /// </summary>
        public static void Started(TrivGame game)
        {
            WaitFor(() => Field<WaveBank>(game, "waveBank") != null, "the game to load");
        }

        public static void ToSplash(TrivGame game)
        {
            Press(Buttons.A, () => game.GameState == TrivGame.GameStateEnum.Splash, "the splash screen");
        }

        public static void ToLevelSelect(TrivGame game)
        {
            ToSplash(game);
            Press(Buttons.Start, () => game.GameState == TrivGame.GameStateEnum.LevelSelect, "level select");
        }

        /// <summary>
        /// Browses right to the level and presses A there.
        /// </summary>
        public static void StartLevel(TrivGame game, int level)
        {
            ToLevelSelect(game);
            LevelSelectState levels = State<LevelSelectState>(game, TrivGame.GameStateEnum.LevelSelect);
            while (Field<int>(levels, "_currentLevel") < level)
            {
                int from = Field<int>(levels, "_currentLevel");
                Press(Buttons.DPadRight, () => Field<int>(levels, "_currentLevel") != from, "the next level");
            }
            Released(levels, "aDown");
            Press(Buttons.A, () => game.GameState == TrivGame.GameStateEnum.Questions, "the questions");
        }

        /// <summary>
        /// A screen acts on a button only after it has seen it let go: waits for that.
        /// </summary>
        public static void Released(object screen, string latch)
        {
            Func<bool> down = () =>
            {
                object value = Field<object>(screen, latch);
                return value is bool[] ? ((bool[])value)[0] : (bool)value;
            };
            WaitFor(() => !down(), "the screen to see " + latch + " let go");
        }

        /// <summary>
        /// Answers the question on screen with the button of its answer worth these points.
        /// </summary>
        public static void AnswerWorth(TrivGame game, int points)
        {
            QuestionsState questions = State<QuestionsState>(game, TrivGame.GameStateEnum.Questions);
            int question = Field<int[]>(questions, "QuestionShuffleIndexes")[Field<int>(questions, "currentQuestion")];
            int answer = Array.FindIndex(game.GameLevelData[game.CurrentLevel].Questions[question].PossibleAnswers, a => a.Points == points);
            Answer(game, new[] { Buttons.X, Buttons.Y, Buttons.A }[answer]);
        }

        public static void Answer(TrivGame game, Buttons button)
        {
            QuestionsState questions = State<QuestionsState>(game, TrivGame.GameStateEnum.Questions);
            int from = Field<int>(questions, "currentQuestion");
            Released(questions, button.ToString().ToLower() + "Down");
            Press(button, () => Field<int>(questions, "currentQuestion") != from || game.GameState != TrivGame.GameStateEnum.Questions, "the answer to count");
        }
    }
}
