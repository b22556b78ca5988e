/*
 * Turns text holding one key=value pair per line into a dictionary, splitting each line at its
 * first equals sign and skipping lines that do not fit.
 */
using System.Collections.Generic;
using System.IO;

namespace App.Core {
    public static class KeyValueParser {
        public static System.Collections.Generic.Dictionary<string, string> ParseKeyValues(string text) {
            System.Collections.Generic.Dictionary<string, string> result = new System.Collections.Generic.Dictionary<string, string>();
            using (System.IO.StringReader reader = new System.IO.StringReader(text)) {
                string line = reader.ReadLine();
                while (line != null) {
                    int separator = line.IndexOf('=');
                    // A line with no '=' or one starting with '=' (an empty key) is skipped, and
                    // the value keeps any later '=' characters, so "a=b=c" gives key "a" and value
                    // "b=c".
                    if (separator > 0) {
                        // Dictionary.Add throws on a repeated key, so one duplicate key fails the
                        // whole parse.
                        result.Add(line.Substring(0, separator), line.Substring(separator + 1));
                    }
                    line = reader.ReadLine();
                }
            }
            return result;
        }
    }
}
