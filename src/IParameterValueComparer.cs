/*
 * Compares parameter values of matching kinds: strings character by character, and ints and
 * doubles numerically. Any other pairing, including an int against a double, counts as equal.
 */
using System;
using System.Collections.Generic;

namespace Quavevia.Revit.DB
{
    public class IParameterValueComparer : IComparer<object>
    {
        public int Compare(object xx, object yy)
        {
            if (xx is string && yy is string)
            {
                string x = (string)xx;
                string y = (string)yy;
                int maxLen = Math.Min(x.Length, y.Length);
                int index = 0;

                // maxLen is the shorter length, and the first differing position decides. "A1"
                // against "AB" gives 1, because a digit sorts after a non-digit.
                while (index < maxLen)
                {
                    int result = this.Compare(x[index], y[index]);
                    if (result != 0)
                    {
                        return result;
                    }
                    index = index + 1;
                }


                // When one string is a prefix of the other, String.Compare decides, so "AB" sorts
                // before "ABC".
                return String.Compare(x, y);
            }
            else if (xx is int && yy is int)
            {
                int i1= (int)xx;
                int i2 = (int)yy;
                return i1.CompareTo(i2);
            }
            else if (xx is double && yy is double)
            {
                double i1 = (double)xx;
                double i2 = (double)yy;
                return i1.CompareTo(i2);
            }
            return 0;
        }
        private int Compare(char x, char y)
        {
            if (Char.IsDigit(x) && !Char.IsDigit(y))
            {
                return 1;
            }
            if (!Char.IsDigit(x) && Char.IsDigit(y))
            {
                return -1;
            }
            // Two digits, or two non-digits, compare by character code.
            return Comparer<char>.Default.Compare(x, y);
        }
    }
}
