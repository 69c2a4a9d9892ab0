/*
 * Pairs a question's text with an array of possible AnswerData entries, both freely replaceable
 * through property setters, and TriviaLevelData collects these questions into a level.
 */
namespace TriviaData
{
    public class QuestionData
    {
        string _questionText;
        AnswerData[] _possibleAnswers;

        /// <summary>
        /// Defaults to an empty array rather than null, so PossibleAnswers.Length is 0; the setter
        /// still accepts null.
        /// </summary>
        public QuestionData() : this("NO QUESTION TEXT", new AnswerData[0])
        {
        }

        public QuestionData(string qText, AnswerData[] answers)
        {
            QuestionText = qText;
            PossibleAnswers = answers;
        }

        public string QuestionText
        {
            get
            {
                return _questionText;
            }
            set
            {
                _questionText = value;
            }
        }

        public AnswerData[] PossibleAnswers
        {
            get
            {
                return _possibleAnswers;
            }
            set
            {
                _possibleAnswers = value;
            }
        }
    }
}
