/*
 * Greedily packs the space-separated words of a string into lines whose font-measured width stays
 * under maxLength minus five pixels, and returns the lines joined by line breaks.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace TriviaGame
{
    public static class TextWrap
    {
        public static StringBuilder WrapText(string original, int maxLength, SpriteFont font)
        {
            StringBuilder returnValue = new StringBuilder();
            
            string[] text = original.Split(' ');

            string currentLine = "";

            for (int i = 0; i < text.Length; i++)
            {
                // Tests the trimmed line with this word added; reaching the limit emits the
                // current line and starts the next one with the word.
                if (font.MeasureString((currentLine + text[i]).Trim()).X >= (maxLength - 5))
                {
                    returnValue.AppendLine(currentLine);
                    currentLine = text[i] + " ";
                }
                else
                {
                    currentLine += text[i] + " ";
                }
            }

            if (!String.IsNullOrEmpty(currentLine))
                returnValue.AppendLine(currentLine);

            return returnValue;
        }
    }
}
