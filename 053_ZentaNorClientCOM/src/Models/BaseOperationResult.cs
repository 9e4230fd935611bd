/*
 * Holds the shared Result code and a ResultReady flag, which stays false until a derived
 * InitializeResult calls SetResultReadyState.
 */
namespace ZentaNor.Client.COM.Models
{
    public abstract class BaseOperationResult
    {
        public bool ResultReady { get; protected set; }
        public int Result { get; protected set; }

        /// <summary>
        /// Each derived InitializeResult calls this after storing its values, so ResultReady
        /// becomes true only once the payload is filled; nothing sets it back to false.
        /// </summary>
        protected void SetResultReadyState()
        {
            ResultReady = true;
        }
    }
}
