/*
 * Walks the format string once, left to right, and sends every character to exactly one of three
 * branches: a doubled brace, a "{n}" or "{n:fmt}" item, or a plain literal. Each item is rendered
 * by Append in the current culture. Format text reaches only arguments that implement
 * IFormattable.
 */
using System;
using System.Globalization;
using System.Text;

namespace StringExtensions {

	/// <summary>
	/// Appends a composite format ("{0}", "{1:N2}", "{{" ...) with up to four IConvertible
	/// arguments straight into the builder.
	/// </summary>
	public static class StringBuilderExtensions {

		public static StringBuilder ConcatFormat<A, B, C, D>(this StringBuilder builder, String format_string, A arg1, B arg2, C arg3, D arg4) where A : IConvertible where B : IConvertible where C : IConvertible where D : IConvertible {
			int i = 0;
			while (i < format_string.Length) {
				char c = format_string[i];
				// "{{" or "}}" writes one brace and skips both characters. A lone "}" falls
				// through to the literal branch and is copied as it is.
				if ((c == '{' || c == '}') && i + 1 < format_string.Length && format_string[i + 1] == c) {
					builder.Append(c);
					i += 2;
				} else if (c == '{') {
					// The item runs to the first "}" after the opening brace, so "{1:N2}" gives
					// item "1:N2", index 1 and format "N2".
					int end = format_string.IndexOf('}', i);
					if (end < 0) {
						throw new FormatException(format_string);
					}
					string item = format_string.Substring(i + 1, end - i - 1);
					int colon = item.IndexOf(':');
					string format = colon < 0 ? null : item.Substring(colon + 1);
					// A non-numeric index such as "{x}" makes int.Parse throw, and an index above
					// 3 throws FormatException.
					switch (int.Parse(colon < 0 ? item : item.Substring(0, colon), CultureInfo.InvariantCulture)) {
						case 0: Append(builder, arg1, format); break;
						case 1: Append(builder, arg2, format); break;
						case 2: Append(builder, arg3, format); break;
						case 3: Append(builder, arg4, format); break;
						default: throw new FormatException(format_string);
					}
					i = end + 1;
				} else {
					builder.Append(c);
					i++;
				}
			}
			return builder;
		}

		static void Append<T>(StringBuilder builder, T arg, string format) where T : IConvertible {
			IFormattable formattable = arg as IFormattable;
			// With no colon the format is null, so IFormattable arguments use their default
			// format.
			builder.Append(formattable != null ? formattable.ToString(format, CultureInfo.CurrentCulture) : arg.ToString(CultureInfo.CurrentCulture));
		}
	}
}
