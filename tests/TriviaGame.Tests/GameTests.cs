/*
 * Plays the real game end to end, one screen flow per test. Each test hands Session.Play a script
 * that runs beside the game loop, presses buttons on the virtual pad, and waits until the game
 * shows it has acted, through public state or private fields read by reflection. The scripts walk
 * the screens in the game's own order (intro, splash, level select, questions, level complete),
 * using Session's helpers to reach a screen before testing it. Session runs each test in a process
 * of its own, so the stub statics such as Guide.IsTrialMode and the signed-in list start fresh
 * every time. The field names given as strings must match the game's private fields, or Field
 * fails at run time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TriviaGame.states;
using Xunit;
using static TriviaGame.Tests.Session;
using GameState = TriviaGame.TrivGame.GameStateEnum;

namespace TriviaGame.Tests
{
    /// <summary>
    /// One test a job, each through the running game, pressing buttons on the stand-in pad.
    /// </summary>
    public class GameTests
    {
        [Fact]
        public void StartLoadsTheContentAndAnimatesTheIntro()
        {
            // Play runs this lambda on its own thread while the game runs; an exception here ends
            // the game and is rethrown once the game has exited.
            Play(game =>
            {
                Started(game);
                IntroState intro = State<IntroState>(game, GameState.Intro);
                Vector2 belt = Field<Vector2>(intro, "beltTopPos");
                // The belt position is read once and then polled, so a change proves Update is
                // animating the intro, not only that content has loaded.
                WaitFor(() => Field<Vector2>(intro, "beltTopPos") != belt, "the intro to move");

                Assert.Equal(GameState.Intro, game.GameState);
                Assert.Equal(new Point(1024, 768), new Point(game.GraphicsDevice.PresentationParameters.BackBufferWidth, game.GraphicsDevice.PresentationParameters.BackBufferHeight));
                Assert.Equal(7, game.GameStrings.Count);
                Assert.Equal(new[] { "Planet Earth", "Space", "Science", "History" }, game.GameLevelData.Select(l => l.Title));
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                // The cue returned by PlaySound carries the name of the sound that was asked for.
                Assert.Equal("button-press", game.PlaySound("button-press").Name);
            });
        }

        [Fact]
        public void IntroStartFadesToSplashAndBExits()
        {
            Play(game =>
            {
                bool exited = false;
                // This is subscribed before anything is pressed, so the exit cannot be missed.
                game.Exiting += (sender, args) => exited = true;
                Started(game);
                IntroState intro = State<IntroState>(game, GameState.Intro);
                // Start is held until the intro records the skip, then released.
                Press(Buttons.Start, () => Field<bool>(intro, "skipWasEntered"), "the intro to take Start");
                WaitFor(() => game.GameState == GameState.Splash, "the splash screen");
                // By the time the splash screen shows, the intro's exit fade has reached full
                // alpha.
                Assert.Equal(1f, Field<float>(intro, "exitAlpha"));

                // Back on the splash screen returns to the intro, and B on the intro exits the
                // game.
                Press(Buttons.Back, () => game.GameState == GameState.Intro, "the intro again");
                Press(Buttons.B, () => exited, "the game to exit");
            });
        }

        [Fact]
        public void SplashStartSignsInAndGoesToLevelSelect()
        {
            Play(game =>
            {
                ToSplash(game);
                // Nobody is signed in before Start is pressed on the splash screen.
                Assert.Empty(Gamer.SignedInGamers);
                Thread.Sleep(1200);
                Press(Buttons.Start, () => game.GameState == GameState.LevelSelect, "level select");

                Assert.Single(Gamer.SignedInGamers);
                Assert.Equal(PlayerIndex.One, Gamer.SignedInGamers[0].PlayerIndex);
                Assert.Equal(PlayerIndex.One, game.PlayerIndex);
                // The stub Guide starts in trial mode, so the game is not full.
                Assert.False(game.GameFull);
            });
        }

        [Fact]
        public void LevelSelectLocksLevelTwoInTrialAndBGoesBack()
        {
            Play(game =>
            {
                ToLevelSelect(game);
                LevelSelectState levels = State<LevelSelectState>(game, GameState.LevelSelect);
                // Each DPadRight press is held until _currentLevel moves by one: 0 to 1, then 1 to
                // 2.
                Press(Buttons.DPadRight, () => Field<int>(levels, "_currentLevel") == 1, "level 1");
                Press(Buttons.DPadRight, () => Field<int>(levels, "_currentLevel") == 2, "level 2");
                // A may still read as down from an earlier press, and the screen acts on A only
                // after it has seen A let go.
                Released(levels, "aDown");
                Press(Buttons.A, () => Field<bool>(levels, "dialogOnScreen"), "the trial dialog");
                // Level 2 is locked in trial, so A opens the dialog with trialExpired set.
                Assert.True(Field<bool>(levels, "trialExpired"));
                WaitFor(() => Field<bool>(levels, "stopSearch"), "the pad lights to settle");
                // Once the lights stop searching, only the first of the four is shown.
                Assert.Equal(new[] { true, false, false, false }, Field<bool[]>(levels, "showLeds"));

                Press(Buttons.B, () => !Field<bool>(levels, "dialogOnScreen"), "the dialog to close");
                Assert.Equal(GameState.LevelSelect, game.GameState);
                Released(levels, "yDown");
                // Y opens the same dialog without trialExpired set.
                Press(Buttons.Y, () => Field<bool>(levels, "dialogOnScreen"), "the dialog on Y");
                Assert.False(Field<bool>(levels, "trialExpired"));
                Released(levels, "bDown");
                Press(Buttons.B, () => !Field<bool>(levels, "dialogOnScreen"), "the dialog to close");
                // Each B press is latched, so the release is awaited again before the next B,
                // which leaves level select for the splash screen.
                Released(levels, "bDown");
                Press(Buttons.B, () => game.GameState == GameState.Splash, "the splash screen");
            });
        }

        [Fact]
        public void QuestionsAddPointsAndTheLastAnswerCompletesTheLevel()
        {
            Play(game =>
            {
                StartLevel(game, 0);
                QuestionsState questions = State<QuestionsState>(game, GameState.Questions);
                // QuestionShuffleIndexes holds each of the level's three question indexes once,
                // and its first entry stays 0.
                Assert.Equal(new[] { 0, 1, 2 }, Field<int[]>(questions, "QuestionShuffleIndexes").OrderBy(i => i));
                Assert.Equal(0, Field<int[]>(questions, "QuestionShuffleIndexes")[0]);

                // X answers the first question, which is worth 12 points here.
                Answer(game, Buttons.X);
                Assert.Equal(12, Field<int>(questions, "currentPoints"));
                Assert.Equal(1, Field<int>(questions, "currentQuestion"));
                // A positive alpha shows that the floating points number has appeared.
                Assert.True(Field<float>(questions, "floatingNumberAlpha") > 0);
                Answer(game, Buttons.X);
                Answer(game, Buttons.X);

                Assert.Equal(GameState.Complete, game.GameState);
                // Three questions at 12 points each make 36 possible. The X answers earned 12 and
                // then 4 more between them, so the score is 16/36.
                Assert.Equal(16f / 36f, game.LastScore);
                // The cues played (0.2 s silent waves) end, and the audio engine lets them go.
                WaitFor(() => Field<List<Cue>>(Field<AudioEngine>(game, "audioEngine"), "ActiveCues").Count == 0, "the played cues to end");
            });
        }

        [Fact]
        public void AvatarFollowsThePointsAndItsMaskFadesOut()
        {
            Play(game =>
            {
                StartLevel(game, 0);
                QuestionsState questions = State<QuestionsState>(game, GameState.Questions);
                AvatarManager avatar = Field<AvatarManager>(questions, "avatarManager");
                // This reads whichever AvatarAnimation the manager holds at the time of the call,
                // so each call sees the latest preset.
                Func<AvatarAnimationPreset> preset = () => Field<AvatarAnimation>(avatar, "avatarAnimation").Preset;
                // The stub description always reports a male body, hence the male presets below.
                Assert.Equal(AvatarBodyType.Male, avatar.BodyType);
                Assert.Equal(AvatarAnimationPreset.Stand0, preset());
                WaitFor(() => avatar.EffectAlpha == 0, "the mask to fade out");

                // Each answer picks the button worth the given points: 0 gives MaleConfused, 8
                // gives Clap and 12 gives Celebrate.
                AnswerWorth(game, 0);
                Assert.Equal(AvatarAnimationPreset.MaleConfused, preset());
                AnswerWorth(game, 8);
                Assert.Equal(AvatarAnimationPreset.Clap, preset());
                AnswerWorth(game, 12);
                Assert.Equal(AvatarAnimationPreset.Celebrate, preset());

                // The third answer completes the level, and A there retries it, which resets the
                // avatar to Stand0.
                LevelCompleteState complete = State<LevelCompleteState>(game, GameState.Complete);
                Released(complete, "aDown");
                Press(Buttons.A, () => game.GameState == GameState.Questions, "the retry");
                Assert.Equal(AvatarAnimationPreset.Stand0, preset());
                // An answer worth 4 points gives MaleSurprised.
                AnswerWorth(game, 4);
                Assert.Equal(AvatarAnimationPreset.MaleSurprised, preset());
            });
        }

        [Fact]
        public void LevelCompleteShowsThePercentRetriesAndReturns()
        {
            Play(game =>
            {
                StartLevel(game, 0);
                Answer(game, Buttons.X);
                Answer(game, Buttons.X);
                Answer(game, Buttons.X);
                LevelCompleteState complete = State<LevelCompleteState>(game, GameState.Complete);
                // percentCorrect stays null until the complete screen has drawn it, hence the
                // wait.
                WaitFor(() => Field<string>(complete, "percentCorrect") != null, "the percent to be drawn");
                // 16 of 36 points is 44.4 percent, shown as 44.
                Assert.Equal("44% correct", Field<string>(complete, "percentCorrect"));
                Assert.Equal("gamewon", Field<Cue>(complete, "gameWonMusic").Name);

                Released(complete, "aDown");
                Press(Buttons.A, () => game.GameState == GameState.Questions, "the retry");
                QuestionsState questions = State<QuestionsState>(game, GameState.Questions);
                // The retry resets both the points and the question number.
                Assert.Equal(0, Field<int>(questions, "currentPoints"));
                Assert.Equal(0, Field<int>(questions, "currentQuestion"));
                Answer(game, Buttons.Y);
                Answer(game, Buttons.Y);
                Answer(game, Buttons.Y);
                Released(complete, "bDown");
                // B on the complete screen returns to level select, with the level kept at 0.
                Press(Buttons.B, () => game.GameState == GameState.LevelSelect, "level select");
                Assert.Equal(0, game.CurrentLevel);
            });
        }

        [Fact]
        public void TextWrapBreaksLinesWithinThePixelWidth()
        {
            Play(game =>
            {
                Started(game);
                SpriteFont font = game.Content.Load<SpriteFont>("fonts\\Answers");
                string text = "Which gas do plants take from the air to make their food?";
                // The text is wrapped to 177 pixels and split into its lines, dropping empty
                // entries.
                string[] lines = TextWrap.WrapText(text, 177, font).ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

                Assert.True(lines.Length > 1);
                // Every trimmed line measures under 172 pixels, a little below the width asked
                // for.
                Assert.All(lines, line => Assert.True(font.MeasureString(line.Trim()).X < 172, line));
                // Joining the trimmed lines with spaces gives the text back, so no word is lost or
                // split.
                Assert.Equal(text, string.Join(" ", lines.Select(l => l.Trim())));

                // A word wider than the width stays whole on a line of its own, after an empty
                // first line when it comes first.
                string[] wide = TextWrap.WrapText("Photosynthesis is", 60, font).ToString().Split(Environment.NewLine);
                // Each word keeps its trailing space, and the final line break leaves an empty
                // last entry.
                Assert.Equal(new[] { "", "Photosynthesis ", "is ", "" }, wide);
            });
        }
    
        [Fact]
        public void TrialOffLetsALockedLevelStart()
        {
            Play(game =>
            {
                // Trial mode is switched off before the splash screen, and the wait below shows
                // the game has read the full licence.
                Guide.IsTrialMode = false;
                ToSplash(game);
                WaitFor(() => game.GameFull, "the licence to be read");
                // Level 2 now opens straight to the questions instead of the trial dialog.
                StartLevel(game, 2);
                Assert.Equal(2, game.CurrentLevel);
            });
        }

        [Fact]
        public void LevelWindowAndCurrentLevelClampAtBothEnds()
        {
            Play(game =>
            {
                ToLevelSelect(game);
                LevelSelectState levels = State<LevelSelectState>(game, GameState.LevelSelect);
                // Holding left at level 0 leaves the level at 0.
                Hold(Buttons.DPadLeft);
                Assert.Equal(0, Field<int>(levels, "_currentLevel"));
                Hold(Buttons.DPadRight);
                // Holding right stops at the last of the four levels, 0 to 3, with the window
                // scrolled by one.
                Assert.Equal(3, Field<int>(levels, "_currentLevel"));
                Assert.Equal(1, Field<int>(levels, "_offset"));
                Hold(Buttons.DPadLeft);
                Assert.Equal(0, Field<int>(levels, "_currentLevel"));
                Assert.Equal(0, Field<int>(levels, "_offset"));

                // The CurrentLevel setter clamps to 0..3: 9 gives 3 and -2 gives 0.
                game.CurrentLevel = 9;
                Assert.Equal(3, game.CurrentLevel);
                game.CurrentLevel = -2;
                Assert.Equal(0, game.CurrentLevel);
            });
        }

        /// <summary>
        /// Holds the button through several of Level select's polls.
        /// </summary>
        static void Hold(Buttons button)
        {
            VirtualPad.Pad.Press(button);
            // 1500 ms spans about seven of Level select's 200 ms polls, enough to move across all
            // four levels.
            Thread.Sleep(1500);
            VirtualPad.Pad.Release(button);
            // The 300 ms after release lets at least one more poll see the button up.
            Thread.Sleep(300);
        }
    }
}
