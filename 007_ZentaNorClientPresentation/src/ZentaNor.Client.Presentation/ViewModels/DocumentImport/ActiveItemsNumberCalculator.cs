/*
 * Keeps a running count of active items, with every read and write taken under one lock so that
 * calls from different threads do not interleave. Each call to UpdateItemsCount moves the count by
 * one and returns the new value.
 */
namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    public class ActiveItemsNumberCalculator
    {
        private object activeItemsCountChangeLocker = new object();
        private volatile int activeItemsCount;

        public int UpdateItemsCount(bool isItemActive)
        {
            lock (activeItemsCountChangeLocker)
            {
                if (isItemActive)
                {
                    activeItemsCount++;
                }
                else
                {
                    // A decrement stops at zero, so if the count is 0 and an inactive item is
                    // reported, the method returns 0 rather than -1.
                    if(activeItemsCount > 0)
                        activeItemsCount--;
                }

                return activeItemsCount;
            }
        }

        public void ResetItemsCount()
        {
            lock (activeItemsCountChangeLocker)
            {
                activeItemsCount = 0;
            }
        }
        
        /// <summary>
        /// The value is stored as given, without the zero floor that UpdateItemsCount applies.
        /// </summary>
        public void SetItemsCount(int activeItemsCount)
        {
            lock (activeItemsCountChangeLocker)
            {
                this.activeItemsCount = activeItemsCount;
            }
        }

        public int GetItemsCount()
        {
            lock (activeItemsCountChangeLocker)
            {
                return activeItemsCount;
            }
        }
    }
}
