/*
 * Checks TriviaLevelData's QuestionCount and TotalPoints on levels built in memory, including
 * empty and null question lists.
 */
using TriviaData;
using Xunit;

namespace TriviaGame.Tests
{
    public class TriviaDataTests
    {
        /// <summary>
        /// Builds a question with one answer for each points value given, in order.
        /// </summary>
        static QuestionData Question(params int[] points)
        {
            AnswerData[] answers = new AnswerData[points.Length];
            for (int i = 0; i < points.Length; i++)
                answers[i] = new AnswerData("answer " + i, points[i]);
            return new QuestionData("question", answers);
        }

        [Fact]
        public void QuestionCountCountsQuestionsAndIsZeroForNoneOrNull()
        {
            Assert.Equal(2, new TriviaLevelData("t", "lt", "st", new[] { Question(12), Question(0) }).QuestionCount);
            Assert.Equal(0, new TriviaLevelData().QuestionCount);
            // A null question array counts as zero, as does the default constructor.
            Assert.Equal(0, new TriviaLevelData("t", "lt", "st", null).QuestionCount);
        }

        [Fact]
        public void TotalPointsIsTwelveAQuestionWhateverTheAnswersHold()
        {
            TriviaLevelData level = new TriviaLevelData("t", "lt", "st",
                new[] { Question(0, 4), Question(100), Question() });
            // Three questions give 3 × 12 = 36, though their answers hold 0 and 4, 100, or
            // nothing.
            Assert.Equal(36, level.TotalPoints);
            level.Questions = null;
            // Setting Questions to null drops the total to 0.
            Assert.Equal(0, level.TotalPoints);
        }
    }
}
