/*
 * Holds one answer's text and its point value as plain mutable properties; QuestionData collects
 * these into an array of possible answers.
 */
namespace TriviaData
{
    public class AnswerData
    {
        string _answerText;
        int _points;

       
        /// <summary>
        /// Parameterless construction yields placeholder text and 12 points, the same per-question
        /// figure that TriviaLevelData.TotalPoints uses.
        /// </summary>
        public AnswerData() : this("NO ANSWER TEXT", 12)
        {
        }

        public AnswerData(string answerText, int points)
        {
            AnswerText = answerText;
            Points = points;
        }


        public string AnswerText
        {
            get
            {
                return _answerText;
            }
            set
            {
                _answerText = value;
            }
        }
        public int Points
        {
            get
            {
                return _points;
            }
            set
            {
                _points = value;
            }
        }
    }
}
