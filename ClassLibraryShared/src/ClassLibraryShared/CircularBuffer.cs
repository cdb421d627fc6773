using System;
using System.Linq;
using System.Windows.Forms;
using WaveLib; // necessary for audio

namespace ClassLibraryShared
{
    // Standard queue, first-in, first-out
    public class CircularBuffer<T>
    {
        // data storage
        protected int maxCapacity;                     // size of buffers
        /// <summary>
        /// numUnplottedElements never exceeds numElements, and the unplotted items are always the
        /// newest ones. Remove reads from oldestPtr and RemoveForPlot from oldestUnplottedPtr.
        /// </summary>
        protected int numElements;                     // number of elements currently stored in the buffer
        protected int numUnplottedElements;            // some elements may not be plotted; these need to be decremented if buffer overwrites them
        protected T[] dataArray;                   // data storage
        protected int oldestPtr;                        // last waveform spike in stored data
        protected int oldestUnplottedPtr;               // first unplotted waveform spike in data
        protected int nextItemPtr;						// next empty location in buffer == last item added
        public bool AutomaticallyDiscardOldestElements;
        public bool NoExceptions;

        /// <summary>
        /// _size is the fixed capacity; the array never grows.
        /// </summary>
        public CircularBuffer(int _size)
        {
            maxCapacity = _size;
            dataArray = new T[maxCapacity];
        }

        // add to buffer
        public void Add(T newData)
        {
            // All locked members lock on the instance, so outside code locking on the buffer
            // blocks them too.
            lock (this)
            {
                // When full with discarding on, the oldest item is overwritten. numElements stays
                // at maxCapacity while the new item still counts as unplotted.
                if (numElements == maxCapacity)
                {	// already full
                    if (!AutomaticallyDiscardOldestElements)
                        throw new Exception("Can't add data to full circular buffer");
                    // will replace oldest position and advance
                    if (oldestPtr == oldestUnplottedPtr && numUnplottedElements > 0)
                    {   // if we're overwriting a spike that has not been plotted yet, need to update the counts so plot within range doesn't crash
                        oldestUnplottedPtr++;
                        if (oldestUnplottedPtr == maxCapacity)
                            oldestUnplottedPtr = 0;
                        numUnplottedElements--;
                    }
                    oldestPtr++;	// move pointers
                    if (oldestPtr >= maxCapacity)
                        oldestPtr = 0;
                    dataArray[nextItemPtr] = newData;
                    nextItemPtr++;  // maybe binary ands would be faster everywhere
                    if (nextItemPtr >= maxCapacity)
                        nextItemPtr = 0;
                    numUnplottedElements++;
                }
                else
                {	// store waveform and move pointer one position
                    dataArray[nextItemPtr] = newData;
                    nextItemPtr++;
                    if (nextItemPtr >= maxCapacity)
                        nextItemPtr = 0;
                    numElements++;
                    numUnplottedElements++;
                }
            }
        }

        /// <summary>
        /// Resets indices only. Old values stay in dataArray and remain visible through DataArray.
        /// </summary>
        public void Clear()
        {
            lock (this)
                oldestPtr = oldestUnplottedPtr = nextItemPtr = numElements = numUnplottedElements = 0;
        }

        // remove from buffer
        public T Remove()
        {
            lock (this)
            {
                if (numElements == 0)
                    throw new Exception("Can't remove data from an empty circular buffer");
                T item = dataArray[oldestPtr];
                // Removing an item that was not plotted yet also drops it from the unplotted set.
                if (oldestPtr == oldestUnplottedPtr && numUnplottedElements > 0)
                {   // if we're overwriting a spike that has not been plotted yet, need to update the counts so plot within range doesn't crash
                    oldestUnplottedPtr++;
                    if (oldestUnplottedPtr >= maxCapacity)
                        oldestUnplottedPtr = 0;
                    numUnplottedElements--;
                }
                oldestPtr++;	// move pointers
                if (oldestPtr >= maxCapacity)
                    oldestPtr = 0;
                numElements--;
                return item;
            }
        }


        // remove from buffer
        public T RemoveForPlot()
        {
            T item;
            lock (this)
            {   // must not mark it as plotted until we're done
                // With NoExceptions, default(T) is returned, which cannot be told apart from a
                // stored default value.
                if (numUnplottedElements == 0)
                {
                    if (NoExceptions)
                        return default(T);
                    else
                        throw new Exception("No unplotted items remain");
                }
                // Plotting does not remove the item; numElements is unchanged.
                item = dataArray[oldestUnplottedPtr];
                oldestUnplottedPtr++;
                if (oldestUnplottedPtr >= maxCapacity)
                    oldestUnplottedPtr = 0;
                numUnplottedElements--;
            }
            return item;
        }

        // inverse of remove for plot - used during oscilloscope coordinate changes, or other times when we need to re-plot things
        public void RestoreUnplottedStatus()
        {
            // Same effect as MarkAllItemsUnplotted.
            lock (this)
            {
                numUnplottedElements = numElements;
                oldestUnplottedPtr = oldestPtr;
            }
        }

        // remove from buffer, but also give us a fake electrode voltage so we can test 
        public double RemoveTest(double sampleRate)
        {
            // Discards the oldest item unread and returns a 1 kHz sine of amplitude 32000.
            // removeCount keeps the phase continuous across calls, e.g. about 44.1 samples per
            // cycle at 44100 Hz.
            lock (this)
            {
                if (IsEmpty)
                    throw new Exception("Can't remove data from an empty circular buffer");
                if (oldestPtr == oldestUnplottedPtr && numUnplottedElements > 0)
                {   // as in Remove, an unplotted item that is discarded leaves the unplotted set
                    oldestUnplottedPtr++;
                    if (oldestUnplottedPtr >= maxCapacity)
                        oldestUnplottedPtr = 0;
                    numUnplottedElements--;
                }
                oldestPtr++;	// Remove without read
                if (oldestPtr >= maxCapacity)
                    oldestPtr = 0;
                numElements--;
                return 32000 * Math.Sin(removeCount++ * 1000 * 2 * 3.14159 / sampleRate); // 1KHz sine
            }
        }
        int removeCount = 0;


        public bool IsEmpty
        { get { lock (this) { return numElements == 0; } } }
        public bool IsFull
        { get { lock (this) { return numElements == maxCapacity; } } }

        /// <summary>
        /// Wraps to 0 at capacity, e.g. with capacity 8, 7 gives 0.
        /// </summary>
        protected int nextLocation(int currentLocation)
        {
            lock (this)
            {
                currentLocation++;
                if (currentLocation == maxCapacity)
                    return 0;
                return currentLocation;
            }
        }

        /// <summary>
        /// Read without the lock, so the value can change right after it is read.
        /// </summary>
        public int NumElements
        { get { return numElements; } }

        public int NumUnplottedElements
        { get { return numUnplottedElements; } }

        public void MarkAllItemsUnplotted()
        {
            lock (this)
            {
                oldestUnplottedPtr = oldestPtr;
                numUnplottedElements = numElements;
            }
        }
        public int MaxCapacity
        {
            get
            {
                return maxCapacity;
            }
        }
        public int RemainingCapacity
        {
            get
            {
                return maxCapacity - numElements;
            }
        }
        // If we add a spike while drawing the chart, the screen will be blank for a while while we get the lock
        // so we return a whole array of items to draw so we don't have the buffer locked for very long.  Lock contention is a problem!
        public T[] DataArray
        {
            // Returns the live backing array, not a copy. Contents are in slot order, not queue
            // order, and change as items are added.
            get { return dataArray; }
        }

        public T PeekFromNewest(int index)
        {
            lock (this)
            {
                if (index >= numElements)
                    throw new Exception("not enough elements in buffer to satisfy request");
                // nextItemPtr is the slot for the next Add, so the newest item is one before it.
                // With capacity 8 and next 3, index 0 gives 10, wrapped to 2.
                int location = nextItemPtr + maxCapacity - 1 - index;
                if (location >= maxCapacity)
                    location -= maxCapacity;
                return dataArray[location];
            }
        }

        public T PeekOldest
        {
            get
            {
                lock (this)
                {
                    if (numElements == 0)
                        throw new Exception("no data to peek");
                    else
                        return dataArray[oldestPtr];
                }
            }
        }

    }
}
