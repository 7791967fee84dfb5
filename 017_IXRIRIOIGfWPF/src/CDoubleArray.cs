/*
 * Presents a double array as a fixed-size, read-only IList<double>: lookups, enumeration and
 * copying are passed to the array da, and every member that would change the size throws. da must
 * be assigned before any member is used, because each member reads it. The exporter reads rows
 * through this view.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace IXRIRIO.IGfWPF
{
    internal class CDoubleArray : IList<double>
    {
        public double[] da { get; set;  }

        public int IndexOf(double item)
        {
            return ((IList<double>)da).IndexOf(item);
        }

        public void Insert(int index, double item)
        {
            // Unlike the other size-changing members, this one throws InvalidOperationException
            // rather than NotSupportedException.
            throw new InvalidOperationException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        public double this[int index]
        {
            get
            {
                // An index at or past the end gives NaN instead of throwing, so callers can read
                // past the end of a short row. A negative index still throws from the array.
                if (index >= da.Length)
                    return double.NaN;
                return da[index];
            }
            set
            {
                // Writes go straight into da even though IsReadOnly reports true; only
                // size-changing members are blocked.
                da[index] = value;
            }
        }

        public void Add(double item)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(double item)
        {
            return ((IList<double>)da).Contains(item);
        }

        public void CopyTo(double[] array, int arrayIndex)
        {
            ((IList<double>)da).CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return da.Length;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        public bool Remove(double item)
        {
            throw new NotSupportedException();
        }

        public IEnumerator<double> GetEnumerator()
        {
            return ((IList<double>)da).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)da).GetEnumerator();
        }
    }
}
