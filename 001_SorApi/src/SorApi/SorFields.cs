using System;

namespace SorApi
{
    public class SorFields
    {
        /// <summary>
        /// Holds the native pointer only; nothing here frees it.
        /// </summary>
        unsafe void* Impl_;

        public unsafe SorFields(IntPtr impl)
        {
            Impl_ = impl.ToPointer();
        }

        internal unsafe SorFields(CSorFields* cFlds)
        {
            Impl_ = cFlds;
        }

    }
}
