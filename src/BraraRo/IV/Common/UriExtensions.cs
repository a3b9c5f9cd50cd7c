/*
 * Turns the query part of a URI into a dictionary of unescaped keys and values.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Linq;

namespace BraraRo.IV.Common
{
    public static class UriExtensions
    {
        /// <summary>
        /// Each match begins at ? or &amp;. Group 2 is the key and group 3 is the value, which
        /// stops at &amp;, = or #.
        /// </summary>
        private static readonly Regex regex = new Regex(@"[\?&](([^&=]+)=([^&=#]*))");

        public static Dictionary<string, string> Params(this Uri uri)
        {
            var matches = regex.Matches(uri.AbsoluteUri);
            // ToDictionary throws when a key repeats, for example "?a=1&a=2".
            return matches.Cast<Match>().ToDictionary
                (
                    m => Uri.UnescapeDataString(m.Groups[2].Value),
                    m => Uri.UnescapeDataString(m.Groups[3].Value)
                );
        }
    }
}
