/*
 * Orders strings naturally. Each string is split into alternating runs of digits and non-digits,
 * and the runs are compared pair by pair. Two digit runs compare as numbers; any other pair uses
 * string CompareTo. For example, "level2" and "level10" give equal "level" runs, then 2 against
 * 10, so "level2" sorts first.
 */
using System;
using System.Collections.Generic;

namespace MelvaTia.JuicyBlocks.Utils
{
	public class AlphaNumericComparer : IComparer<string>
	{
		static AlphaNumericComparer()
		{
			Default = new AlphaNumericComparer();
		}

		public static AlphaNumericComparer Default
		{
			get;
			private set;
		}

		public int Compare(string s1, string s2)
		{
			int s1Len = s1.Length;
			int s2Len = s2.Length;
			int s1Idx = 0;
			int s2Idx = 0;

			while (s1Idx < s1Len && s2Idx < s2Len)
			{
				var ch1 = s1[s1Idx];
				var ch2 = s2[s2Idx];

				// Each run buffer is sized to the whole string, so any run fits.
				var space1 = new char[s1Len];
				int space1Idx = 0;

				var space2 = new char[s2Len];
				int space2Idx = 0;

				do
				{
					space1[space1Idx++] = ch1;
					s1Idx++;

					if (s1Idx < s1Len)
					{
						ch1 = s1[s1Idx];
					}
					else
					{
						break;
					}
				} while (Char.IsDigit(ch1) == Char.IsDigit(space1[0]));

				do
				{
					space2[space2Idx++] = ch2;
					s2Idx++;

					if (s2Idx < s2Len)
					{
						ch2 = s2[s2Idx];
					}
					else
					{
						break;
					}
				} while (Char.IsDigit(ch2) == Char.IsDigit(space2[0]));

				var str1 = new string(space1);
				var str2 = new string(space2);

				int result;

				if (Char.IsDigit(space1[0]) && Char.IsDigit(space2[0]))
				{
					// A digit run outside the int range makes Int32.Parse throw.
					int thisNumericChunk = Int32.Parse(str1);
					int thatNumericChunk = Int32.Parse(str2);
					result = thisNumericChunk.CompareTo(thatNumericChunk);
				}
				else
				{
					result = str1.CompareTo(str2);
				}

				if (result != 0)
				{
					return result;
				}
			}

			// When every compared run is equal, the shorter string sorts first.
			return s1Len - s2Len;
		}
	}
}
