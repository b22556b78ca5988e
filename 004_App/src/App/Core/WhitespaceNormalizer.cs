/*
 * Collapses each run of whitespace in a string into one space. It rewrites the string's own char
 * array in place, with a write index that never passes the read index. Leading and trailing runs
 * also become one space and are not trimmed.
 */
namespace App.Core {
    public static class WhitespaceNormalizer {
        public static string NormalizeWhitespace(string text) {
            int length = text.Length;
            int writeIndex = 0;
            int readIndex = 0;
            char[] chars = text.ToCharArray();
            bool inWhitespace = false;
            for (; readIndex < length; readIndex++) {
                char current = chars[readIndex];
                // Only the characters listed here count as whitespace; others, such as zero-width
                // space U+200B, are copied unchanged.
                switch (current) {
                case '\t':
                case '\n':
                case '\u000B':
                case '\u000C':
                case '\r':
                case ' ':
                case '\u0085':
                case '\u00A0':
                case '\u1680':
                case '\u2000':
                case '\u2001':
                case '\u2002':
                case '\u2003':
                case '\u2004':
                case '\u2005':
                case '\u2006':
                case '\u2007':
                case '\u2008':
                case '\u2009':
                case '\u200A':
                case '\u2028':
                case '\u2029':
                case '\u202F':
                case '\u205F':
                case '\u3000':
                    // For "a\t\n b" the tab writes one space and the newline and space are
                    // skipped, giving "a b".
                    if (inWhitespace) {
                        continue;
                    }
                    chars[writeIndex++] = ' ';
                    inWhitespace = true;
                    continue;
                }
                inWhitespace = false;
                chars[writeIndex++] = current;
            }
            // Only the first writeIndex characters are kept, so an empty input gives an empty
            // string; a null input throws at text.Length.
            return new string(chars, 0, writeIndex);
        }
    }
}
