/*
 * Describes one trivia level as three display strings and an array of QuestionData. QuestionCount
 * reads the array length, treating null as zero, and TotalPoints builds on that count at a fixed
 * 12 points per question without reading any AnswerData.Points.
 */
namespace TriviaData
{
    public class TriviaLevelData
    {
        string _title;
        string _longTitle;
        string _subtitle;
        QuestionData[] _questions;

        /// <summary>
        /// init with defaults
        /// </summary>
        public TriviaLevelData() : this("NO TITLE", "NO LONGTITLE", "NO SUBTITLE", new QuestionData[0])
        {
        }

        /// <summary>
        /// init with values
        /// </summary>
        public TriviaLevelData(string title, string longTitle, string subtitle, QuestionData[] questions)
        {
            // Values go through the property setters unchecked, so a null questions array is
            // accepted here.
            Title       = title;
            LongTitle   = longTitle;
            SubTitle    = subtitle;
            Questions   = questions;
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public string LongTitle
        {
            get
            {
                return _longTitle;
            }
            set
            {
                _longTitle = value;
            }
        }

        public string SubTitle
        {
            get
            {
                return _subtitle;
            }
            set
            {
                _subtitle = value;
            }
        }

        public QuestionData[] Questions
        {
            get
            {
                return _questions;
            }
            set
            {
                _questions = value;
            }
        }
        public int QuestionCount
        {
            get
            {
                // The null guard keeps a level built with null questions reporting 0 instead of
                // throwing.
                if (Questions != null)
                    return Questions.Length;
                else
                    return 0;
            }
        }

        public int TotalPoints
        {
            get
            {
                // For example, 5 questions give 5 * 12 = 60, and an empty or null array gives 0.
                return QuestionCount * 12;
            }
        }
    }
}
