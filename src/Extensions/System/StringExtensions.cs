using System.Security.Cryptography;
using System.Text;

namespace Extensions.System
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns defaultValue when the text is not a whole number.
        /// </summary>
        public static long ToLong(this string text, long defaultValue)
        {
            long result;
            return long.TryParse(text, out result) ? result : defaultValue;
        }

        /// <summary>
        /// Turns the escape sequences \n, \t, \" and \\ written in data files into the characters.
        /// </summary>
        public static string UnescapeBasic(this string text)
        {
            var builder = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    char next = text[i + 1];
                    switch (next)
                    {
                        case 'n': builder.Append('\n'); i++; continue;
                        case 't': builder.Append('\t'); i++; continue;
                        case '"': builder.Append('"'); i++; continue;
                        case '\\': builder.Append('\\'); i++; continue;
                    }
                }
                builder.Append(text[i]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Lower-case hex MD5 of the UTF-8 text, usable as a file name.
        /// </summary>
        public static string MD5AsString(this string text)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                var builder = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }
}
