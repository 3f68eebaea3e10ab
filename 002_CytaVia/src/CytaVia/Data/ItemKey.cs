/*
 * Read-only pairing of an id with a value: both are set once in the constructor and are exposed
 * only through getters.
 */
namespace CytaVia.Data
{
    public class ItemKey<TID, TValue>
    {
        private readonly TID mId;
        private readonly TValue mValue;

        public ItemKey(TID id, TValue value)
        {
            this.mId = id;
            this.mValue = value;
        }

        public TID Id
        {
            get
            {
                return this.mId;
            }
        }

        public TValue Value
        {
            get
            {
                return this.mValue;
            }
        }
    }
}
