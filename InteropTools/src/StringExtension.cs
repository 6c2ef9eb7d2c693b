using System.Collections.Generic;
using System.Linq;

namespace InteropTools
{
    public static class StringExtension
    {
        /// <summary>
        /// The text between start and the next end after it; empty when start is not found, and
        /// the rest of the text when end is not.
        /// </summary>
        public static string Extract(string text, string start, string end)
        {
            var begin = text.IndexOf(start);
            if (begin < 0)
                return "";

            begin += start.Length;
            var finish = text.IndexOf(end, begin);
            return finish < 0 ? text.Substring(begin) : text.Substring(begin, finish - begin);
        }

        /// <summary>
        /// The text after the separator, or the whole text when there is none.
        /// </summary>
        public static string Right(this string text, string separator)
        {
            var index = text.IndexOf(separator);
            return index < 0 ? text : text.Substring(index + separator.Length);
        }

        public static string Left(this string text, int count)
        {
            return text.Length <= count ? text : text.Substring(0, count);
        }

        public static bool InList(this string text, string[] list)
        {
            return list.Contains(text);
        }

        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        public static string NumbersOnly(this string text)
        {
            return new string(text.Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// Consecutive pieces of that size; the last one may be shorter.
        /// </summary>
        public static IEnumerable<string> Split(this string text, int size)
        {
            for (var i = 0; i < text.Length; i += size)
            {
                yield return text.Substring(i, System.Math.Min(size, text.Length - i));
            }
        }
    }
}
