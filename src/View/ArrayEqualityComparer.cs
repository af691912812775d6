/*
 * Compares string arrays element by element in order and builds a matching hash from each item, so
 * arrays with equal contents act as one key.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ixnenex.View
{
    internal class ArrayEqualityComparer : IEqualityComparer<string[]>
    {
        public bool Equals(string[] x, string[] y)
        {
            return x.SequenceEqual(y);
        }

        public int GetHashCode(string[] obj)
        {
            int hash = 17;
            foreach (string item in obj)
            {
                hash = hash * 23 + item.GetHashCode();
            }
            return hash;
        }
    }
}
