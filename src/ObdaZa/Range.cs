using UnityEngine;
using UnityEngine.Networking;
using System;

namespace ObdaZa
{
    /// <summary>octets
    /// Class representing an HTTP range, as per RFC2616 section 14.35.
    /// </summary>
    public class Range
    {
        /// <summary>
        /// Constructor used when parsing invalid ranges
        /// </summary>
        internal Range(int contentLength)
        {
            ContentLength = contentLength;
            IsValid = false;
        }

        /// <summary>
        /// Internal constructor by parsing result
        /// </summary>
        /// <param name="firstBytePos"></param>
        /// <param name="lastBytePos"></param>
        internal Range(int firstBytePosition, int lastBytePosition)
        {
            FirstBytePos = firstBytePosition;
            LastBytePos = lastBytePosition;
        }
        /// <summary>
        /// Internal constructor by parsing result
        /// </summary>
        /// <param name="firstBytePos"></param>
        /// <param name="lastBytePos"></param>
        /// <param name="contentLength"></param>
        internal Range(int firstBytePosition, int lastBytePosition, int contentLength)
        {
            FirstBytePos = firstBytePosition;
            LastBytePos = lastBytePosition;
            ContentLength = contentLength;
            // Valid only for a non-empty, in-bounds range: first <= last < length. A 0-99 range on
            // length 100 is valid, 0-100 is not.
            IsValid = FirstBytePos <= LastBytePos && ContentLength > LastBytePos;
        }

        /// <summary>
        /// Byte position where this range starts; always positive or zero.
        /// </summary>
        public int FirstBytePos { get; private set; }
        /// <summary>
        /// Byte position where this range ends.
        /// </summary>
        public int LastBytePos { get; private set; }
        /// <summary>
        /// Length of the total content of this range
        /// </summary>
        public int ContentLength { get; private set; }

        /// <summary>
        /// The two-position constructor leaves IsValid false, so only the three-argument form can
        /// be valid.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Only called when client knows it has no more data for this range
        /// </summary>
        public Range Next()
        {
            // Moves forward in place: 0-100 with a size of 100 becomes 101-201. Nothing is bounded
            // by ContentLength or checked again.
            FirstBytePos = LastBytePos + 1;
            LastBytePos = LastBytePos + 1 + WebConfig.STREAM_RES_MINSIZE;

            return this;
        }

        /// <summary>
        /// Overriden, returns FirstBytePosition-LastBytePosition/ContentLength
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("{0}-{1}/{2} (valid: {3})", FirstBytePos, LastBytePos, ContentLength, IsValid);
        }
    }

}
