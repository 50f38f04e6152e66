/*
 * Extension helpers that regroup a sequence into overlapping neighbour groups or fixed-size
 * chunks, each built as lists.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quavevia.Revit.DB
{
    public static class CaltatraLinq
    {
        public static IEnumerable<IEnumerable<T>> Grouping_abc_ab_bc<T>(this IEnumerable<T> pnts)
        {
            List<List<T>> p = new List<List<T>>();
            List<T> pntsbase = new List<T>();
            pntsbase = pnts.ToList();

            // Makes consecutive pairs: [a,b,c] gives [a,b] and [b,c], and fewer than two items
            // give no pairs.
            for (int i = 0; i < pntsbase.Count() - 1; i++)
            {
                p.Add(new List<T> { pntsbase[i], pntsbase[i+1] });
            }
            return p;
        }

        public static IEnumerable<IEnumerable<T>> Grouping_abcd_abc_bcd<T>(this IEnumerable<T> pnts)
        {
            List<List<T>> p = new List<List<T>>();
            List<T> pntsbase = new List<T>();
            pntsbase.AddRange(pnts);

            // Appending the first item makes the last triple wrap: [a,b,c,d] gives abc, bcd and
            // cda, which is n-1 triples. Empty input throws from First.
            pntsbase.Add(pnts.First());

            for (int i = 0; i < pntsbase.Count - 2; i++)
            {
                p.Add(new List<T> { pntsbase[i], pntsbase[i + 1], pntsbase[i + 2] });
            }
            return p;
        }
    
    public static IEnumerable<IEnumerable<T>> Split<T>(this IEnumerable<T> source, int count)
        {
            // Items share a chunk when index / count matches, so five items with count 2 give
            // [1,2], [3,4] and [5].
            return source.Select((x,y)=> new { Index = y,Value = x})
                .GroupBy(x => x.Index / count)
                .Select(x=> x.Select(y => y.Value).ToList())
                .ToList();
        }

        public static IEnumerable<IEnumerable<T>> Split<T>(this List<T> source, int count)
        {
            return source.AsEnumerable().Split(count);
        }

    }

}
