using System;
using System.Collections.Generic;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// The optimizing list removes auxiliary points just after adding them,  thus saving memory and
    /// optimizing the user experience at the same time.
    /// </summary>
    public class COptimizingLoggingList : IList<TGraphPoint>
    {
        /// <summary>
        /// All storage is delegated to this list; only Add runs the optimizer, so Remove,
        /// RemoveRange and Clear leave the remaining points untouched.
        /// </summary>
        private List<TGraphPoint> m_innerList = new List<TGraphPoint>();

        /// <summary>
        /// default constructor
        /// </summary>
        internal COptimizingLoggingList()
        {
            // Double.Epsilon means only y values that are exactly equal count as flat, so nothing
            // is dropped until precision is raised.
            precision = Double.Epsilon;
            // With a step back of 2 the middle point of the last three is probed, so a flat run
            // keeps its first and last point.
            optimizingStepBack = 2;
        }

        /// <summary>
        /// property which determines whether optimization is activated or not
        /// </summary>
        public bool isOptimizationEnabled { get; set; }

        /// <summary>
        /// precision which determines, how much two points may be resembled, that both of them are optimized (removed) 
        /// </summary>
        public double precision { get; set; }

        /// <summary>
        /// default value is 2, means that the last but-one point will be probed
        /// 1 means that only the last point will be removed in case it is auxiliary 
        /// 
        /// The easiest way to see the behaviour is to set optimisingStepBack to 1 and to watch/debug how the list grows with the addition of further points.
        /// In this case the optimisation is not really noticeable.
        /// If optimisingStepBack=2 the optimalization is indeed visible by inserting new points, which neighbouring points have the same y-value.
        /// Optimisation in this case means leaving out the points with the same y-value, while the first and the last points within the such a region will
        /// be left in place.
        /// </summary>
        public int optimizingStepBack { get; set; }

        public int IndexOf(TGraphPoint item)
        {
            return m_innerList.IndexOf(item);
        }

        /// <summary>
        /// Index writes are refused so that points only enter through Add, where the optimizer sees
        /// each new point at the end.
        /// </summary>
        public void Insert(int index, TGraphPoint item)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        public TGraphPoint this[int index]
        {
            get
            {
                return m_innerList[index];
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// the optimizer is automatically invoked after a point was added
        /// </summary>
        /// <param name="a_item"></param>
        public void Add(TGraphPoint a_item)
        {
            // The point must be in the list before optimize runs, because the check reads the
            // newest points by counting back from Count.
            m_innerList.Add(a_item);
            optimize();
        }

        public void Clear()
        {
            m_innerList.Clear();
        }

        public bool Contains(TGraphPoint item)
        {
            return m_innerList.Contains(item);
        }

        public void CopyTo(TGraphPoint[] array, int arrayIndex)
        {
            m_innerList.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return m_innerList.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(TGraphPoint item)
        {
            return m_innerList.Remove(item);
        }

        public IEnumerator<TGraphPoint> GetEnumerator()
        {
            return m_innerList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_innerList.GetEnumerator();
        }


        /// <summary>
        /// Checks whether last three points are ordered in the same line. If so, the middle one will be removed.
        /// </summary>
        private void optimize()
        {
            if (!isOptimizationEnabled)
            {
                return;
            }
            // The list needs more than optimizingStepBack points so that the index Count -
            // optimizingStepBack - 1 is not negative.
            if (m_innerList.Count > optimizingStepBack)
            {
                // With Count 5 and step back 2 this reads index 3, and its neighbours are index 2
                // and index 4.
                TGraphPoint last = m_innerList[m_innerList.Count - optimizingStepBack];
                TGraphPoint secondlast = m_innerList[m_innerList.Count - optimizingStepBack - 1];
                // With a step back of 1 there is no point after the probed one, so the probed
                // point is compared only with the point before it.
                TGraphPoint third = m_innerList.Count - optimizingStepBack + 1 < m_innerList.Count
                    ? m_innerList[m_innerList.Count - optimizingStepBack + 1]
                    : last;

                // Invisible points are never removed, so gaps in a curve survive the thinning.
                if (secondlast.isVisible && last.isVisible && third.isVisible &&
                    Math.Abs(last.y - secondlast.y) < precision &&
                    Math.Abs(last.y - third.y) < precision)
                {
                    // At most one point is removed per Add, so a flat run is thinned one point at
                    // a time as new points arrive.
                    m_innerList.RemoveAt(m_innerList.Count - optimizingStepBack);
                }
            }
        }


        public void RemoveRange(int a_nIndex, int a_nCount)
        {
            m_innerList.RemoveRange(a_nIndex, a_nCount);
        }
    }
}
