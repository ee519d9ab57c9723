/*
 * Re-indents a JSON string by scanning it one character at a time. The scan tracks nesting depth
 * and whether it is inside a string literal. Outside strings, an opening bracket starts a new line
 * one level deeper and a closing bracket drops to a new line one level shallower. A comma breaks
 * the line at the current depth, and a colon gets a trailing space. Every other character is
 * copied as is, so existing whitespace is kept and the input is not validated.
 */
using System.Text;

namespace Soldabex.Common.Helpers
{
    /// <summary>
    /// Json序列化辅助类
    /// </summary>
    public class JsonHelper
    {
        /// <summary>
        /// 换行和缩进的style
        /// </summary>
        private const string INDENT_STRING = "    ";

        /// <summary>
        /// 返回格式化好的Json字符串
        /// </summary>
        /// <param name="str">Json字符串</param>
        public static string FormatJson(string str)
        {
            int indent = 0;
            // True between unescaped double quotes; brackets, commas and colons inside strings are
            // copied without layout.
            bool quoted = false;
            var sb = new StringBuilder();
            // A null str throws a NullReferenceException at str.Length.
            for (int i = 0;i < str.Length; i++)
            {
                var ch = str[i];
                switch (ch)
                {
                    case '{':
                    case '[':
                        sb.Append(ch);
                        if (!quoted)
                        {
                            sb.AppendLine();
                            ++indent;
                            for (int j = 0; j < indent; j++)
                            {
                                sb.Append(INDENT_STRING);
                            }
                        }
                        break;
                    case '}':
                    case ']':
                        if (!quoted)
                        {
                            sb.AppendLine();
                            // Depth drops before the padding, so a closing bracket lines up with
                            // the line that opened its block; unbalanced input can drive indent
                            // negative, and then no padding is written.
                            --indent;
                            for (int j = 0; j < indent; j++)
                            {
                                sb.Append(INDENT_STRING);
                            }
                        }
                        sb.Append(ch);
                        break;
                    case '"':
                        sb.Append(ch);
                        bool escaped = false;
                        int index = i;
                        // Counts the backslashes just before the quote, where an odd count means
                        // escaped: in \" one backslash leaves the string open, while in \\" two
                        // backslashes close it.
                        while (index > 0 && str[--index] == '\\')
                        {
                            escaped = !escaped;
                        }
                        if (!escaped)
                        {
                            quoted = !quoted;
                        }
                        break;
                    case ',':
                        sb.Append(ch);
                        if (!quoted)
                        {
                            sb.AppendLine();
                            for (int j = 0; j < indent; j++)
                            {
                                sb.Append(INDENT_STRING);
                            }
                        }
                        break;
                    case ':':
                        sb.Append(ch);
                        if (!quoted)
                            sb.Append(" ");
                        break;
                    default:
                        sb.Append(ch);
                        break;
                }
            }
            return sb.ToString();
        }

    }
}
