/*
 * Offers ForEachExt over any sequence, and Wait, which combines several enumerators into one. The
 * combined enumerator advances them side by side until every one is finished, so a group of
 * coroutine-style enumerators can be awaited as one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Allalor.Igloo.ExtensionMethods.Dotnet
{
    public static class EnumeratorExtension
    {
        public static void ForEachExt<T>(this IEnumerable<T> aList, Action<T> aAction)
        {
            foreach (var element in aList)
            {
                aAction(element);
            }
        }

        /// <summary>
        /// Help to wait for a list of IEnumerator.
        /// </summary>
        /// <param name="aEnumeratorList">The list of IEnumerator to wait for.</param>
        public static System.Collections.IEnumerator Wait<T>(this IList<T> aEnumeratorList) where T : class, System.Collections.IEnumerator
        {
            return new WaitIEnumeratorInternal<T>(aEnumeratorList);
        }
        
        private class WaitIEnumeratorInternal<T> : System.Collections.IEnumerator where T : class, System.Collections.IEnumerator
        {
            private IList<T> m_EnumeratorList;
            /// <summary>
            /// Holds one completion flag per list slot, sized from the list's Count at
            /// construction; a flag is set once its entry is null or exhausted.
            /// </summary>
            private List<bool> m_CompleteList;
 
            public WaitIEnumeratorInternal(IList<T> aEnumeratorList)
            {
                m_EnumeratorList = aEnumeratorList;
                m_CompleteList = new List<bool>(new bool[m_EnumeratorList.Count]);
            }
                       
            public bool MoveNext()
            {
                // Each call steps every unfinished enumerator once; for example, with A yielding
                // one item and B three, calls one to three return true and the fourth returns
                // false.
                int notComplete = m_CompleteList.Count;
                for (int i=0; i<m_CompleteList.Count; ++i)
                {
                    if (m_CompleteList[i]) --notComplete;
                    else
                    {
                        // The inner enumerators' Current values are never read, so only their
                        // MoveNext results matter.
                        m_CompleteList[i] = m_EnumeratorList[i] == null || !m_EnumeratorList[i].MoveNext();
                        if (m_CompleteList[i]) --notComplete;
                    }
                }
                return notComplete > 0;
            }
         
            public void Reset()
            {
                m_EnumeratorList = null;
                m_CompleteList.Clear();
                m_CompleteList = null;
            }
         
            public object Current
            {
                get { return null; }
            }
        }
    }
}
