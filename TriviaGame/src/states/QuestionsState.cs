/*
 * Runs one trivia level as a game state: it orders the level's questions, reveals each question a
 * letter at a time, and takes an X, Y or A pad press as the choice among up to three answers.
 * Update advances the timers and fades and reads the pad. SelectAnswer scores the choice, starts
 * an avatar animation, then moves to the next question or ends the level. Draw paints the frame,
 * the question, the answers and the progress bar from the same shared fields. Reset must run
 * before the first Update or Draw, since it builds the question order that both depend on.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TriviaGame.states
{
    public class QuestionsState : GameStateComponent
    {
        /// <summary>
        /// Pixel width of the progress bar fill when every question has been passed.
        /// </summary>
        const int MAX_BAR_LENGTH = 563;
        
        /// <summary>
        /// Seconds that must pass before the typewriter effect adds the next character of the
        /// question.
        /// </summary>
        float newCharTime = 0.05f;
        float newCharTimer = 0f;
        int characters = 0;

        /// <summary>
        /// fullQuestion holds the whole text of the current question; fragmQuestion holds the part
        /// revealed so far and is what gets drawn.
        /// </summary>
        string fullQuestion = string.Empty;
        string fragmQuestion = string.Empty;

        /// <summary>
        /// Starts true so that the first Update loads the question text; a chosen answer sets it
        /// again.
        /// </summary>
        bool questionChanged = true;

        /// <summary>
        /// Position in the shuffled order, not a question number; QuestionShuffleIndexes maps it to
        /// the index in CurrentLevel.Questions.
        /// </summary>
        int currentQuestion;
        private int CurrentQuestion
        {
            get
            {
                return currentQuestion;
            }
            set
            {
                // Clamps into 0 to QuestionCount - 1, so stepping past the last question leaves it
                // on the last one.
                if (value < 0)
                    value = 0;
                if (value >= CurrentLevel.QuestionCount)
                    value = CurrentLevel.QuestionCount - 1;
                currentQuestion = value;
            }
        }

        TriviaData.TriviaLevelData CurrentLevel
        {
            get { return Game.GameLevelData[Game.CurrentLevel]; }
        }

        int currentPoints;
        private int CurrentPoints
        {
            get
            {
                return currentPoints;
            }
            set
            {
                // Clamped at zero, so a negative Points value can never drive the total below 0.
                if (value < 0)
                    value = 0;
                currentPoints = value;
            }
        }

        /// <summary>
        /// textAlpha fades the question, image and answers in, and until titleLoaded is set it also
        /// fades the frame; input is ignored while it is below 1.
        /// </summary>
        float textAlpha = 0f;
        bool titleLoaded = false;

        /// <summary>
        /// Index 0, 1 or 2 of the answer whose button is pulsing; flashingAlpha is its current
        /// opacity.
        /// </summary>
        int currentFlashing = 0;
        float flashingAlpha = 1f;

        /// <summary>
        /// Set while the button has been seen held; starting true makes a button held when the
        /// state opens count only after it is released.
        /// </summary>
        bool xDown = true;
        bool yDown = true;
        bool aDown = true;

        bool flashFadeDown = true;

        int[] QuestionShuffleIndexes;
        Random random;

        int randomIndex;

        /// <summary>
        /// The "+points" popup starts at y 645 with full opacity, then drifts up and fades out.
        /// </summary>
        float floatingNumberAlpha = 0f;
        int floatingNumberY;
        int lastPoints = 0;

        AvatarManager avatarManager;

        public QuestionsState(TrivGame game, SpriteBatch spriteBatch)
            : base(game, spriteBatch)
        {
            avatarManager = new AvatarManager(Game);
            avatarManager.EffectAlpha = 1f;
            avatarManager.spriteBatch = spriteBatch;
            textAlpha = 0f;
            lastPoints = 0;
            floatingNumberAlpha = 0f;
        }


        /// <summary>
        /// Lays the answers out in a row of equal boxes above the bottom panel, each with its pad
        /// button icon. For example, a 1280 pixel wide screen gives answerWidth 1280 / 3 * 2 / 3 -
        /// 40 = 244 with integer division, so box i starts at x 395 + 259 * i.
        /// </summary>
        private void DrawAnswers()
        {
            int answerWidth = Game.Resolution.X / 3 * 2 /3 - 40;
            int answerHeight = Game.Resolution.Y / 3 - 100;

            int buttonWidth = 88;
            int buttonHeight = 88;

            // Letter i names the button textures for answer i; the order X, Y, A matches the
            // buttons that select answers 0, 1 and 2 in Update.
            char[] chars = "XYA".ToCharArray();

            for (int i = 0; i < CurrentLevel.Questions[QuestionShuffleIndexes[CurrentQuestion]].PossibleAnswers.Length; i++)
            {

                StringBuilder wrapped = TextWrap.WrapText(CurrentLevel.Questions[QuestionShuffleIndexes[CurrentQuestion]].PossibleAnswers[i].AnswerText, answerWidth - 10, Game.Content.Load<SpriteFont>("fonts\\Answers"));
                
                Rectangle rect = new Rectangle(395 + (answerWidth + 15) * i, Game.Resolution.Y - 200 - answerHeight, answerWidth, answerHeight);

                Rectangle buttonOuter = new Rectangle(445 + (buttonWidth + 114) * i, Game.Resolution.Y - 210 - buttonHeight, buttonWidth, buttonHeight);
    
                // Only the pulsing answer's box and glow take flashingAlpha; the others stay
                // opaque.
                SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\button_" + chars[i].ToString().ToLower()), rect, (currentFlashing == i) ? Color.White * flashingAlpha : Color.White);
                SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\buttons\\buttonGlow_" + chars[i].ToString().ToUpper()), buttonOuter, (currentFlashing == i) ? Color.White * flashingAlpha : Color.White);
                SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\buttons\\buttonOn_" + chars[i].ToString().ToUpper()), buttonOuter, Color.White);

                SpriteBatch.DrawString(Game.Content.Load<SpriteFont>("fonts\\Answers"), wrapped, new Vector2(rect.X + 10, rect.Y + 10), Color.White * textAlpha);
            }


        }

        /// <summary>
        /// Layers are drawn in order from back to front. Frame pieces use full opacity once
        /// titleLoaded is set, while the question image, question text and answers fade in again
        /// with textAlpha for every question.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\levels_title_bg"), new Rectangle(25, 25, Game.Resolution.X - 50, 150), titleLoaded ? Color.White : Color.White * textAlpha);
            SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\quiz_bottom"), new Rectangle(25, Game.Resolution.Y - 175, Game.Resolution.X - 50, 150), titleLoaded ? Color.White : Color.White * textAlpha);
            DrawProgressBar();
            
            SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\icon"), new Rectangle(35, 35, 115, 115), titleLoaded ? Color.White : Color.White * textAlpha);

            SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\question_image_bg"), new Rectangle(385, 185, Game.Resolution.X - 415, 400), titleLoaded ? Color.White : Color.White * textAlpha);
 
            SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\shadow"), new Rectangle(65, Game.Resolution.Y - 130, 100, 85), titleLoaded ? Color.White : Color.White * textAlpha);
 
            // Image names count from 1, so level index 0 and question index 2 load
            // level1_question3.
            Texture2D image = Game.Content.Load<Texture2D>("textures\\question_images\\level" + (Game.CurrentLevel + 1) + "_question" + (QuestionShuffleIndexes[CurrentQuestion] + 1));
            Rectangle sRect = new Rectangle();
            sRect.Width = 350;
            sRect.Height = 400;
            sRect.X = 27;
            sRect.Y = 185;
            SpriteBatch.Draw(image, sRect, Color.White * textAlpha);
            SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\level_images\\mask"), sRect, Color.White * textAlpha);

            // Each caption is drawn twice: first in black, 4 pixels down and right, as a shadow,
            // then in white on top.
            SpriteBatch.DrawString(Game.Content.Load<SpriteFont>("fonts\\Title"), Game.GameLevelData[Game.CurrentLevel].LongTitle, new Vector2(169, 54), titleLoaded ? Color.Black : Color.Black * textAlpha);
            SpriteBatch.DrawString(Game.Content.Load<SpriteFont>("fonts\\Title"), Game.GameLevelData[Game.CurrentLevel].LongTitle, new Vector2(165, 50), titleLoaded ? Color.White : Color.White * textAlpha);

            SpriteBatch.DrawString(Game.Content.Load<SpriteFont>("fonts\\Subtitle"), Game.GameLevelData[Game.CurrentLevel].SubTitle, new Vector2(169, 104), titleLoaded ? Color.Black : Color.Black * textAlpha);
            SpriteBatch.DrawString(Game.Content.Load<SpriteFont>("fonts\\Subtitle"), Game.GameLevelData[Game.CurrentLevel].SubTitle, new Vector2(165, 100), titleLoaded ? Color.White : Color.White * textAlpha);

            // Only the revealed fragment is wrapped, so the text grows in place as Update adds
            // characters.
            StringBuilder wrapped = TextWrap.WrapText(
                fragmQuestion, 
                600,
                Game.Content.Load<SpriteFont>("fonts\\Subtitle"));
            SpriteBatch.DrawString(Game.Content.Load<SpriteFont>("fonts\\Subtitle"), wrapped, new Vector2(395, 225), Color.White * textAlpha);

            SpriteBatch.DrawString(Game.Content.Load<SpriteFont>("fonts\\Subtitle"), CurrentPoints + " " + Game.GameStrings[TrivGame.GameStringKeys.POINTS_CAPTION], new Vector2(829, 649), titleLoaded ? Color.Black : Color.Black * textAlpha);
            SpriteBatch.DrawString(Game.Content.Load<SpriteFont>("fonts\\Subtitle"), CurrentPoints + " " + Game.GameStrings[TrivGame.GameStringKeys.POINTS_CAPTION], new Vector2(825, 645), titleLoaded ? Color.White : Color.White * textAlpha);
            DrawAnswers();
            DrawFloatingNumber();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Writes each entry of the shuffled order as a number in a row near the top, 50 pixels
        /// apart.
        /// </summary>
        private void DrawQuestionOrder()
        {
            int x = 200;
            
            for (int i = 0; i < QuestionShuffleIndexes.Length; i++)
            {
                SpriteBatch.DrawString(Game.Content.Load<SpriteFont>("fonts\\Subtitle"), QuestionShuffleIndexes[i].ToString(), new Vector2(x, 30), Color.White);
                x += 50;
            }
        }



        private void DrawFloatingNumber()
        {
            // A zero score leaves lastPoints at 0, so nothing is shown for it.
            if (floatingNumberAlpha > 0f && lastPoints != 0)
            {
                SpriteBatch.DrawString(Game.Content.Load<SpriteFont>("fonts\\Subtitle"), "+" + lastPoints, new Vector2(805, floatingNumberY), Color.White * floatingNumberAlpha); 
            }
        }

        /// <summary>
        /// The fill runs from x 415 with a corner cap at each end. With 10 questions at position 5,
        /// the length is (int)(563 * 0.5) = 281, and the right cap is placed at 978 - (563 - 281) =
        /// 696, which is 415 + 281, right where the fill ends.
        /// </summary>
        private void DrawProgressBar()
        {
            Texture2D endBar = Game.Content.Load<Texture2D>("textures\\progress_bar_corner");
            SpriteBatch.Draw(endBar, new Rectangle(405,610, 10, 108), Color.White);
            int length = (int)(MAX_BAR_LENGTH * PercentageComplete);
            SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\progress_bar1px"), new Rectangle(415, 609, length, 110), Color.White);
            SpriteBatch.Draw(endBar, new Rectangle(978 - (MAX_BAR_LENGTH - length), 610, 10, 108), null, Color.White, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);
        }

        private void CompleteLevel()
        {
            // Score is stored as a fraction of the level's total; for example, 30 of 120 points
            // gives 0.25.
            Game.LastScore = (float)CurrentPoints / CurrentLevel.TotalPoints;

            Game.GameState = TrivGame.GameStateEnum.Complete;
        }

        /// <summary>
        /// Counts only the questions already passed, so the bar is empty on the first question and
        /// reaches 1 only once the position equals QuestionCount.
        /// </summary>
        private float PercentageComplete
        {
            get
            {
                return (float)CurrentQuestion / CurrentLevel.QuestionCount;
            }
        }

        /// <summary>
        /// An index beyond the answers of the current question is ignored. Otherwise the answer's
        /// points are scored, the popup and sound start, the avatar reacts, and the position
        /// advances. On the last question the level completes instead.
        /// </summary>
        private void SelectAnswer(int index)
        {
            if (CurrentLevel.Questions[QuestionShuffleIndexes[CurrentQuestion]].PossibleAnswers.Length > index)
            {
                int points = CurrentLevel.Questions[QuestionShuffleIndexes[CurrentQuestion]].PossibleAnswers[index].Points;

                lastPoints = points;
                floatingNumberY = 645;
                floatingNumberAlpha = 1f;

                


                // If playing the sound named after the points throws, the four point sound is
                // played instead.
                try
                {
                    Game.PlaySound("plus" + points + "points");
                }
                catch
                {
                    Game.PlaySound("plus4points");
                }

                bool isMale = avatarManager.BodyType == AvatarBodyType.Male;

                // The avatar reacts only to 0, 4, 8 or 12 points; any other value leaves its
                // animation unchanged.
                switch (points)
                {
                    case 0:
                        if (isMale)
                        {
                            avatarManager.SetAnimation(AvatarAnimationPreset.MaleConfused);
                        }
                        else
                        {
                            avatarManager.SetAnimation(AvatarAnimationPreset.FemaleConfused);
                        }
                        break;
                    case 4:
                        if (isMale)
                        {
                            avatarManager.SetAnimation(AvatarAnimationPreset.MaleSurprised);
                        }
                        else
                        {
                            avatarManager.SetAnimation(AvatarAnimationPreset.FemaleLaugh);
                        }
                        break;
                    case 8:
                        avatarManager.SetAnimation(AvatarAnimationPreset.Clap);
                        break;
                    case 12:
                        avatarManager.SetAnimation(AvatarAnimationPreset.Celebrate);
                        break;
                }
                
                CurrentPoints += points;

                if (CurrentQuestion == CurrentLevel.QuestionCount - 1)
                {
                    CompleteLevel();
                }
                else
                    CurrentQuestion += 1;
                // Resetting the fade hides the next question and blocks input until it has faded
                // back in.
                textAlpha = 0f;
            }
        }

        /// <summary>
        /// Prepares a new run of the current level: avatar, score, question order and fades. It
        /// must run after Game.CurrentLevel is set, because the order is sized from that level.
        /// </summary>
        public override void Reset()
        {
            avatarManager.Initialize();

            CurrentPoints = 0;
            randomIndex = 0;
            Shuffle();
            // The first entry of the order is always 0, so this starts at position 0.
            CurrentQuestion = QuestionShuffleIndexes[0];
            textAlpha = 0f;
            yDown = xDown = aDown = true;
            floatingNumberAlpha = 0f;
            lastPoints = 0;
        }

        /// <summary>
        /// Question 0 stays in slot 0, and WriteList fills the other slots with random question
        /// indexes.
        /// </summary>
        private void Shuffle()
        {
            QuestionShuffleIndexes = new int[CurrentLevel.QuestionCount];
            random = new Random();
            QuestionShuffleIndexes[0] = 0;
            WriteList();
        }

        /// <summary>
        /// Keeps drawing random indexes until one is not already in slots 1 onward. Unfilled slots
        /// still hold 0, so 0 is always seen as taken, and every slot after the first gets a
        /// distinct index from 1 to QuestionCount - 1.
        /// </summary>
        private void WriteList()
        {
            for (int i = 1; i < CurrentLevel.QuestionCount; i++)
            {
                while (!NotDuplicate())
                {
                    Randomize();
                }
                QuestionShuffleIndexes[i] = randomIndex;
            }
        }

        private void Randomize()
        {
            randomIndex = random.Next(CurrentLevel.QuestionCount);
        }

        /// <summary>
        /// Slot 0 is not checked; zeros in the unfilled slots are what keep index 0 out of them.
        /// </summary>
        private bool NotDuplicate()
        {
            bool notDup = true;
            for (int j = 1; j < CurrentLevel.QuestionCount; j++)
            {
                if (QuestionShuffleIndexes[j] == randomIndex)
                {
                    notDup = false;
                }
            }
            return notDup;
        }

        public override void Update(GameTime gameTime)
        {
            // Loads the text of the new question and restarts the typewriter reveal from an empty
            // string.
            if (questionChanged)
            {
                fullQuestion = CurrentLevel.Questions[QuestionShuffleIndexes[CurrentQuestion]].QuestionText;
                fragmQuestion = string.Empty;
                characters = 0;
                questionChanged = false;                
            }

            if (characters < fullQuestion.Length  &&  fullQuestion != null)
            {

                // At most one character is added per frame, once more than newCharTime has built
                // up. At 60 frames per second that happens about every fourth frame.
                newCharTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (newCharTimer > newCharTime)
                {
                    fragmQuestion += fullQuestion[characters];
                    characters++;
                    newCharTimer = 0f;
                }
            }


            // The popup moves 2 pixels per frame, so its speed depends on the frame rate, while
            // its fade is timed: it falls 0.8 per second and is gone in about 1.25 seconds.
            if (floatingNumberAlpha > 0f)
            {
                floatingNumberAlpha -= 0.8f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                floatingNumberY -= 2;
            }
            
            // The pulse falls at 1 per second to 0.3, then rises until it passes 1, and then moves
            // to the next button in the order 0, 1, 2, 0. Each button pulses for about 1.4
            // seconds.
            if (flashingAlpha > 1f)
            {
                flashFadeDown = true;
                if (currentFlashing < 2)
                    currentFlashing++;
                else
                    currentFlashing = 0;
            }
            else if (flashingAlpha <= 0.3f)
                flashFadeDown = false;

            if (flashFadeDown)
            {
                flashingAlpha -= 1f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                flashingAlpha += 1f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            // It takes about 1.25 seconds to reach 1. After that the frame is treated as loaded
            // and answers can be chosen.
            if (textAlpha < 1f)
            {
                textAlpha += 0.8f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                titleLoaded = true;
                GamePadState padState = GamePad.GetState(Game.PlayerIndex);
                if (padState.IsConnected)
                {
                    // Only one button is handled per frame, in the order X, Y, A. A press counts
                    // only if that button was released before, so holding a button picks one
                    // answer only. Clearing all the flags and then setting the one held makes the
                    // same hold do nothing on the next question.
                    if (padState.IsButtonDown(Buttons.X))
                    {
                        if (!xDown)
                        {
                            SelectAnswer(0);
                            xDown = aDown = yDown = false;
                            questionChanged = true;
                        }
                        xDown = true;
                    }
                    else if (padState.IsButtonDown(Buttons.Y))
                    {
                        if (!yDown)
                        {
                            SelectAnswer(1);
                            xDown = aDown = yDown = false;
                            questionChanged = true;
                        }
                        yDown = true;
                    }
                    else if (padState.IsButtonDown(Buttons.A))
                    {
                        if (!aDown)
                        {
                            SelectAnswer(2);
                            xDown = yDown = aDown = false;
                            questionChanged = true;
                        }
                        aDown = true;
                    }
                    else
                        xDown = yDown = aDown = false;
                }
            }

            avatarManager.Update(gameTime);

            base.Update(gameTime);
        }
    }
}
