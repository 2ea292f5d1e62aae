/*
 * Classifies block types and converts them to and from layout characters; the color types are the
 * non-negative enum values.
 */
using System;
using UnityEngine;


namespace MelvaTia.JuicyBlocks.Games.Grids
{


	public static class BlockTypesExtensions
	{
		public static int ColorCount = 10;

		static BlockTypesExtensions() {
			// The enum values are cached once, on first use of the class.
			Values = (BlockTypes[])Enum.GetValues(typeof(BlockTypes));
			Count = Values.Length;
		}

		public static BlockTypes[] Values { get; private set; }
		public static int Count { get; private set; }


		public static bool IsColor(this BlockTypes self) {
			return self >= 0;
		}

		public static bool IsStatic(this BlockTypes self) {
			return self == BlockTypes.StaticBlocker;
		}

		public static bool IsSwappable(this BlockTypes self) {
			return self.IsColor();
		}

		public static bool IsMatchable(this BlockTypes self) {
			return self.IsColor();
		}

		public static char ToChar(this BlockTypes type) {
			if (type.IsColor()) {
				// A color maps to a letter by its value, so color 2 becomes 'C'.
				return (char)('A' + (int)type);
			} else if (type == BlockTypes.Blocker) {
				return '?';
			} else if (type == BlockTypes.StaticBlocker) {
				return '!';
			}

			return ' ';
		}

		public static BlockTypes FromChar(char c) {
			// Colors are accepted as lowercase letters, uppercase letters or digits counted from
			// '1', each range ColorCount long, so 'c', 'C' and '3' all give color 2; any other
			// unrecognised character gives Null.
			if (c >= 'a' && c < 'a' + ColorCount) {
				return (BlockTypes)(c - 'a');
			} else if (c >= 'A' && c < 'A' + ColorCount) {
				return (BlockTypes)(c - 'A');
			} else if (c >= '1' && c < '1' + ColorCount) {
				return (BlockTypes)(c - '1');
			} else if (c == '?') {
				return BlockTypes.Blocker;
			} else if (c == '!') {
				return BlockTypes.StaticBlocker;
			}

			return BlockTypes.Null;
		}
	}
}
