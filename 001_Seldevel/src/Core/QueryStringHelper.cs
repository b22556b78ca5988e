/*
 * Turns a query string into a NameValueCollection and back, URL-decoding or URL-encoding names and
 * values. ResolveLastSegment maps the last dot-separated part of a file name to one of several
 * constants and throws ArgumentException for any other part.
 */
using Progress;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;

namespace Core
{
	public static class QueryStringHelper
	{
		public static NameValueCollection ParseQuery(string url)
		{
			NameValueCollection parameters = new NameValueCollection();
			// Text after the first '?' is parsed, and a string without '?' is parsed whole. An
			// empty string yields one entry with an empty name.
			string[] pairs = url.Split('?', 2).Last().Split('&');
			foreach (string pair in pairs)
			{
				// Only the first '=' separates name from value; a value may contain '='.
				string[] nameAndValue = pair.Split('=', 2);
				if (nameAndValue.Length != 0)
				{
					string name = WebUtility.UrlDecode(nameAndValue[0]);
					// A pair without '=' gets an empty value rather than null. Repeated names are
					// kept because Add appends, so a=1&a=2 stores both values under a.
					string value = nameAndValue.Length > 1 ? WebUtility.UrlDecode(nameAndValue[1]) : string.Empty;
					parameters.Add(name, value);
				}
			}
			return parameters;
		}

		public static string BuildQuery(NameValueCollection collection)
		{
			// Each value of a multi-valued key becomes its own pair, with bG() between name and
			// value and the pairs joined by FN().
			return string.Join(HubSettings.HubConstants.FN(), collection.AllKeys.SelectMany((string key) => (from value in collection.GetValues(key)
																							select WebUtility.UrlEncode(key) + HubSettings.HubConstants.bG() + WebUtility.UrlEncode(value))));
		}

        public static string ResolveLastSegment(string webFileName)
        {
            // Only the text after the last '.' counts, trimmed on both sides, and a name with no
            // dot is compared whole. The comparisons below are ordinal and case-sensitive.
            string text = webFileName.Trim().Split('.').Last().Trim();
            if (text == HubSettings.HubConstants.Fn())
            {
                return HubSettings.HubConstants.FS();
            }
            // Some checks accept either of two constants and map both to the same result.
            if (text == HubSettings.HubConstants.FO() || text == HubSettings.HubConstants.Fo())
            {
                return HubSettings.HubConstants.Fs();
            }
            if (text == HubSettings.HubConstants.FP())
            {
                return HubSettings.HubConstants.FT();
            }
            if (text == HubSettings.HubConstants.Fp())
            {
                return HubSettings.HubConstants.Ft();
            }
            if (text == HubSettings.HubConstants.FQ())
            {
                return HubSettings.HubConstants.FU();
            }
            if (text == HubSettings.HubConstants.Fq())
            {
                return HubSettings.HubConstants.Fu();
            }
            if (text == HubSettings.HubConstants.FR() || text == HubSettings.HubConstants.Fr())
            {
                return HubSettings.HubConstants.FV();
            }
            throw new ArgumentException(HubSettings.HubConstants.Fv());
        }
	}
}
