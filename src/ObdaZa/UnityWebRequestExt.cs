/*
 * Adds UnityWebRequest helpers that write Range request headers, read the Content-Range and
 * Content-Length response headers, and adjust connection headers that are already present.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace ObdaZa
{
    public static class UnityWebRequestExt
    {

        public static bool HasHeader(this UnityWebRequest request, string header)
        {
            return !string.IsNullOrEmpty(request.GetRequestHeader(header));
        }

        public static void SetRangeHeader(this UnityWebRequest request, int firstBytePos, int lastBytePos)
        {
            // HTTP range ends are inclusive, so 0 and 99 give "bytes=0-99", which asks for the
            // first 100 bytes.
            request.SetRequestHeader("Range", string.Format("bytes={0}-{1}",
                firstBytePos, lastBytePos));
        }

        public static void SetRangeHeader(this UnityWebRequest request, Range range)
        {
            request.SetRequestHeader("Range", string.Format("bytes={0}-{1}",
                range.FirstBytePos, range.LastBytePos));
        }

        public static void SetRangeHeader(this UnityWebRequest request, int firstBytePos)
        {
            // Leaves the end open, so 500 gives "bytes=500-", which asks for everything from byte
            // 500 on.
            request.SetRequestHeader("Range", string.Format("bytes={0}-",
                firstBytePos));
        }

        public static Range GetRange(this UnityWebRequest request)
        {
            string contentRangeResults = request.GetResponseHeader("content-range");

            // With no Content-Range header, every response header is logged to help diagnose the
            // reply, and null is returned.
            if (string.IsNullOrEmpty(contentRangeResults))
            {
                foreach (var header in request.GetResponseHeaders())
                {
                    Debug.Log(string.Format("{0} : {1}", header.Key, header.Value));
                }

                return null;
            }

            // Content-Range: bytes 42-1233/1234
            string[] splitResults = contentRangeResults.Split(new char[] { ' ', '-', '/' },
                System.StringSplitOptions.RemoveEmptyEntries);

            if (splitResults[1] == "*")
                return new Range(int.Parse(splitResults[2]));

            // For "bytes 42-1233/1234" the split gives bytes, 42, 1233, 1234; a total written as
            // "*" becomes -1.
            return new Range(int.Parse(splitResults[1]), int.Parse(splitResults[2]),
                (splitResults[3] != "*") ? int.Parse(splitResults[3]) : -1);
        }

        public static int GetDownloadLength(this UnityWebRequest request)
        {
            string contentLengthResult = request.GetResponseHeader("Content-Length");

            if (!string.IsNullOrEmpty(contentLengthResult))
            {
                int downloadedLen = 0;
                // A Content-Length that is not an integer falls back to the Content-Range header,
                // the same as when it is absent.
                if(int.TryParse(contentLengthResult, out downloadedLen))
                    return downloadedLen;

                Range parsedRange = GetRange(request);
                return parsedRange != null ? parsedRange.ContentLength : -1;
            }

            // Content-Range: bytes 42-1233/1234
            Range range = GetRange(request);
            return range != null ? range.ContentLength : -1;
        }

        public static void SetKeepAlive(this UnityWebRequest request, bool iskeepAlive)
        {
            // Connection is checked before Proxy-Connection, and when neither header is present
            // nothing is set.
            if (request.HasHeader("Connection"))
            {
                request.SetRequestHeader("Connection", 
                    iskeepAlive ? "Keep-Alive, TE" : "Close, TE");
            }
            else if (request.HasHeader("Proxy-Connection"))
            {
                request.SetRequestHeader("Proxy-Connection", 
                    iskeepAlive ? "Keep-Alive" : "Close");
            }
        }
    }
}
