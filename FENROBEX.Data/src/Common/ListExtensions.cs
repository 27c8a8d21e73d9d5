/*
 * Splits a list into consecutive chunks by grouping on index / chunkSize; for example, 5 items
 * with chunkSize 2 give sizes 2, 2, 1. A chunkSize of 0 throws DivideByZeroException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Common
{
    public static class ListExtensions
    {
        public static List<List<T>> ChunkBy<T>(this List<T> source, int chunkSize)
        {
            return source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / chunkSize)
                .Select(x => x.Select(v => v.Value).ToList())
                .ToList();
        }
    }
}
