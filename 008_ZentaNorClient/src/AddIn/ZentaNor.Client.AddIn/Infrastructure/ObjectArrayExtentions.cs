/*
 * Reads an array element by index and returns Type.Missing instead of throwing when the index is
 * out of range.
 */
using System;

namespace ZentaNor.Client.AddIn
{
    public static class ObjectArrayExtentions
    {
        public static object GetValueOrMissing(this object[] source, int index)
        {
            // Any index below zero or at or past the length is out of range: for a three-element
            // array, index 3 or -1 gives Type.Missing.
            if (index < 0 || index >= source.Length)
            {
                return Type.Missing;
            }
            return source[index];
        }
    }
}
