/*
 * Holds only the newest items, up to a set count.
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.DataStruct
{
    /// <summary>
    /// 用于记录最新的 n 个数据的数据对象
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class QueueWithLength<T> : Queue<T>
    {
        private int length = 1;

        public QueueWithLength(int length) : base(length)
        {
            this.length = length;
        }

        /// <summary>
        /// Hides Queue.Enqueue, so only calls typed as QueueWithLength drop the oldest item; with
        /// length 2, a queue holding 1,2 that receives 3 ends up holding 2,3.
        /// </summary>
        public new void Enqueue(T item)
        {
            if (Count == length) { Dequeue(); }
            base.Enqueue(item);
        }
    }
}
