/*
 * Formats up to four IConvertible arguments into one StringBuilder kept per thread and reused on
 * every call; the shorter overloads fill the unused arguments with Int32 zeros and forward to the
 * four-argument version.
 */
using System;
using System.Text;

namespace StringExtensions {

	public static class GarbageFreeStringBuilder {

		[ThreadStatic]
		private static StringBuilder s_stringBuilder = new StringBuilder();

		public static String Format<A>(String format_string, A arg1) where A : IConvertible {
			return Format<A, Int32, Int32, Int32>(format_string, arg1, 0, 0, 0);
		}

		public static String Format<A, B>(String format_string, A arg1, B arg2) where A : IConvertible where B : IConvertible {
			return Format<A, B, Int32, Int32>(format_string, arg1, arg2, 0, 0);
		}

		public static String Format<A, B, C>(String format_string, A arg1, B arg2, C arg3) where A : IConvertible where B : IConvertible where C : IConvertible {
			return Format<A, B, C, Int32>(format_string, arg1, arg2, arg3, 0);
		}

		public static String Format<A, B, C, D>(String format_string, A arg1, B arg2, C arg3, D arg4) where A : IConvertible where B : IConvertible where C : IConvertible where D : IConvertible {
			// ThreadStatic field initialisers run only on the first thread to use the class, so
			// other threads find null here and create their own builder.
			if (s_stringBuilder == null) {
				s_stringBuilder = new StringBuilder();
			}
			s_stringBuilder.Length = 0;
			StringBuilderExtensions.ConcatFormat(s_stringBuilder, format_string, arg1, arg2, arg3, arg4);
			return s_stringBuilder.ToString();
		}
	}
}
