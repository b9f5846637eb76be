/*
 * A fixed-capacity ring buffer. Add writes at Tail and advances it, wrapping to zero, and once
 * Count reaches Size each new item overwrites the oldest. Data is exposed directly, and HeadIndex
 * locates items relative to Tail. Resize copies items into a new array, handling the wrapped and
 * unwrapped layouts separately.
 */
using System;



namespace GALLAREN.Utils
{
    #region cbuffer

    public class CBuffer<T>
    {
        // A queue implementation for storing (and optionally downsampling) responses
        // also provides an "indexer" for random access to items in the structure

        public int Tail { get; private set; } = 0;
        public int Count { get; private set; } = 0;
        public T[] Data { get; private set; } 
        /// <summary>
        /// Capacity of the buffer, as opposed to Count, the number of items held.
        /// </summary>
        public int Size { get { return Data.Length; } }

        public CBuffer(int size)
        {
            this.Tail = 0;
            this.Count = 0;
            this.Data = new T[size];
            Array.Clear(this.Data, 0, this.Data.Length);
        }

        public void Resize(int newSize)
        {
            if (this.Size == newSize) return;

            T[] newData = new T[newSize];
            Array.Clear(newData, 0, newData.Length);

            int newCount = Math.Min(this.Count, newSize);
            int newTail = this.Tail;
            // Tail equal to Count means nothing has wrapped yet, so the items sit in order at 0 to
            // Count-1.
            if (this.Tail == this.Count)
            {
                Array.Copy(this.Data, 0, newData, 0, newCount);
                // The modulo sends a completely filled new buffer back to index 0, for example 5
                // items in a new size of 5 gives a tail of 0.
                newTail = newCount % newSize;
            }
            else // (_tail < _count) - wrapping has occurred
            {
                int tailLen = this.Tail;
                int headLen = this.Count - this.Tail;

                // clamp head/tail lens to the new specification of length
                if(tailLen > newSize)
                {
                    tailLen = newSize;
                    headLen = 0;
                }
                else if(headLen > (newSize - tailLen))
                {
                    headLen = (newSize - tailLen);
                }

                // Example: Size 8, Tail 3, Count 8, resized to 5. tailLen is 3, and headLen is
                // clamped from 5 to 2. Data[0..2] goes to new[0..2], Data[6..7] goes to new[3..4],
                // and the new Tail is 3 with Count 5.
                Array.Copy(this.Data, (this.Tail - tailLen), newData, 0, tailLen);
                Array.Copy(this.Data, this.Size - headLen, newData, newSize - headLen, headLen);
                newTail = tailLen % newSize;
            }

            this.Data = newData;
            this.Tail = newTail;
            this.Count = newCount;
        }



        public int HeadIndex(int step = 1)
        { // returns the index of the head +/- step offset
            // Adding Size keeps the dividend non-negative before the modulo. Step 1 is the newest
            // item and step 0 is the next write slot, so Size 8 with Tail 0 and step 1 gives index
            // 7.
            return (this.Size + this.Tail - step) % this.Size;
        }

        public void Add(T data)
        {
            this.Data[this.Tail++] = data;
            if (!(this.Tail < this.Size)) this.Tail = 0;
            // Count saturates at Size, and from then on each Add replaces the oldest item.
            if (this.Count < this.Size) this.Count++;
        }

        public void Add(T data, int count)
        {
            for(int i = 0; i < count; i++)
            {
                Add(data);
            }
        }

        /// <summary>
        /// Copies src[source_start_index] to src[source_start_index + len - 1] in order, one Add
        /// per element.
        /// </summary>
        public void Add(T[] src, int source_start_index, int len)
        {
            for (int i = 0; i < len; i++) 
            {
                this.Add(src[source_start_index + i]);
            }
        }
    }

    #endregion // cbuffer

}
