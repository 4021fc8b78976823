/*
 * Static helpers that split text into words. Each scanner walks the string one character at a
 * time, builds up currWord, flushes it at separators, and flushes any remainder at the end.
 * TextToWordCount counts runs of non-whitespace. TextToWords collects them and ties each line
 * break to the word before it. TextToTextResponseItems also reads {BR} breaks, {a,b} groups of
 * correct options and ampersands.
 */
using System;
using System.Windows.Forms;
using System.Collections.Specialized;

using Evsanor.IIEditor.Framework;

namespace Evsanor.IIEditor.Components
{
	public class ProcessText
	{
		public static int TextToWordCount(string text)
		{
			int wordCount	= 0;
			string currWord	= string.Empty;
			for (int charCount = 0 ; charCount < text.Length ; charCount++)
			{
				if (ProcessText.IsWhitespace(text[charCount]))
				{
					// A word is counted only when whitespace ends a non-empty run, so "a  b"
					// counts 2: the second space sees an empty currWord.
					if (currWord != string.Empty && currWord != Environment.NewLine)
					{
						wordCount++;
						currWord = string.Empty;
					}
				}
				else
				{
					currWord += text[charCount];
				}
			}

			if (currWord != string.Empty)
			{
				wordCount++;
			}
			
			return wordCount;
		}

		public static ResponseItem[] TextToTextResponseItems(string text )
		{
			bool inCorrectMarkup			= false;
			string currWord					= string.Empty;
			System.Collections.ArrayList li	= new System.Collections.ArrayList();
		
			
			for (int charCount = 0 ; charCount < text.Length ; charCount++)
			{
				// Outside braces, a newline pair becomes one item (the word plus the newline, even
				// when the word is empty), and the second character is skipped. Inside braces
				// nothing is done here, so the first character is dropped and the second is kept
				// as markup text on the next pass.
				if (charCount < text.Length - 1 && 
					(text[charCount].ToString() + text[charCount + 1].ToString()) == Environment.NewLine)
				{
					if (!inCorrectMarkup)
					{
						li.Add(new ResponseItem(currWord + Environment.NewLine));
						currWord = string.Empty;
						charCount++;
					}
				}
				else if (text[charCount] == '&')
				{
					//--already in doubles
					if (charCount < text.Length - 1 && text[charCount+1] == '&')
						charCount++;
					// A lone '&' and an existing "&&" both end up as "&&", so "a&b" and "a&&b"
					// both give "a&&b".
					currWord += "&&";
				}
				else if (text[charCount] == '{')
				{
					if (!inCorrectMarkup)
					{
						if (charCount + 3 < text.Length && (text[charCount].ToString() + 
							text[charCount + 1].ToString() + text[charCount + 2].ToString() + text[charCount + 3].ToString()) == "{BR}")
						{
							li.Add(new ResponseItem(currWord + Environment.NewLine));
							currWord = string.Empty;
							// Adding 2 plus the loop step skips "BR". The closing '}' is then read
							// with inCorrectMarkup false, so it is ignored.
							charCount +=2;
						}
						else
						{
							// Any other '{' flushes the pending word and starts a group; the brace
							// itself is never kept.
							if (currWord != string.Empty && currWord != Environment.NewLine)
							{
								li.Add(new ResponseItem(currWord));
								currWord = string.Empty;
							}
							inCorrectMarkup = true;
						}
					}
				}
				else if (text[charCount] == '}')
				{
					if (inCorrectMarkup)
					{
						inCorrectMarkup = false;
						// The group text is split on commas into one ResponseItem. "{cat,dog}"
						// gives "cat" and "dog", but "{cat, dog}" keeps " dog" with its space, and
						// "{}" adds nothing.
						if (currWord != string.Empty) 
						{
							ResponseItemCollection allCorrectOptions = new ResponseItemCollection();
							allCorrectOptions.AddRange(currWord.Split(','));
							li.Add(new ResponseItem(allCorrectOptions));
							currWord = string.Empty;
						}
					}
				}
				else if (ProcessText.IsWhitespace(text[charCount]) && !inCorrectMarkup)
				{
					if (currWord != string.Empty)
					{
						li.Add(new ResponseItem(currWord));
						currWord = string.Empty;
					}
				}
				else
				{
					currWord += text[charCount];
				}
			}

			// An unclosed group such as "{abc" at the end is added as a plain item, not as a list
			// of options.
			if (currWord != string.Empty)
			{
				li.Add(new ResponseItem(currWord));
			}

			return (ResponseItem[])li.ToArray(typeof(ResponseItem));
		}

		public static StringCollection TextToWords(string text)
		{
			string currWord						= string.Empty;
			StringCollection allWords			= new StringCollection();
					
			for (int charCount = 0 ; charCount < text.Length ; charCount++)
			{
				if (charCount < text.Length - 1 && 
					(text[charCount].ToString() + text[charCount + 1].ToString()) == Environment.NewLine)
				{
					// The second character of the pair is whitespace and meets an empty currWord,
					// so "a\r\nb" yields "a\r\n" and "b".
					allWords.Add(currWord + Environment.NewLine);
					currWord = string.Empty;						
				}
				else if (ProcessText.IsWhitespace(text[charCount]))
				{
					if (currWord != string.Empty)
					{
						allWords.Add(currWord);
						currWord = string.Empty;
					}
				}
				else
				{
					currWord += text[charCount];
				}
			}
			
			if (currWord != string.Empty)
			{
				allWords.Add(currWord);
			}

			return allWords;
		}

		
		public static bool IsWhitespace(char input)
		{
			return (char.IsWhiteSpace(input));
		}

		public static bool IsComma(char input)
		{
			return (input == ',');
		}

		/// <summary>
		/// Symbols such as '+' or '$' count as separators here, as well as punctuation.
		/// </summary>
		public static bool IsPunctuationOrWhitespace(char input)
		{
			return (char.IsPunctuation(input) ||
					char.IsWhiteSpace(input)||
					char.IsSymbol(input));
		}		
	}
}
