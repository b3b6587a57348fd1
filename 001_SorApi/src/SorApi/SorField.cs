using System;

namespace SorApi
{
    public class SorField
    {
        internal unsafe void* Impl_ = null;
        public unsafe SorField(IntPtr impl)
        {
            Impl_ = impl.ToPointer();
        }
        /// <summary>
        /// Private so callers go through MakeSorField, which can return null.
        /// </summary>
        private unsafe SorField(CSorField* cFld)
        {
            Impl_ = cFld;
        }
        internal static unsafe SorField MakeSorField(CSorField* cFld)
        {
            // The first pointer-sized slot of the native field being null means no field, so null
            // is returned instead of a wrapper.
            if (*(void**)cFld == null)
                return null;
            return new SorField(cFld);
        }
        /// <summary>
        /// All bits set marks an index that does not exist.
        /// </summary>
        public static UInt32 InvalidIndex = 0xFFFFFFFF;
    }
}
