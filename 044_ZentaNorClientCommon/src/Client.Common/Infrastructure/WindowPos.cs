/*
 * Mutable struct of a window handle, an insert-after handle, a position, a size and flag bits;
 * ToString prints each field and spells out the flags as the names GetFlags returns for
 * WindowPosFlags.
 */
using System;
using ZentaNor.Client.Common.Extensions;

namespace ZentaNor.Client.Common.Infrastructure
{
    public struct WindowPos
    {
        public IntPtr hwnd;
        public IntPtr hwndInsertAfter;
        public int x;
        public int y;
        public int cx;
        public int cy;
        public uint flags;

        public override string ToString()
        {
            return $"hwnd: {hwnd}; hwndInsertAfter: {hwndInsertAfter}; x: {x}; y: {y}; cx: {cx}; cy: {cy}; flags: {string.Join("; ", ((WindowPosFlags)flags).GetFlags())};";
        }
    }
}
