using System;

namespace SorApi
{
    public class SorTaskResult
    {
        unsafe void* Impl_ = null;

        /// <summary>
        /// Wraps a native task result as a raw pointer, with no ownership taken.
        /// </summary>
        public unsafe SorTaskResult(IntPtr impl)
        {
            Impl_ = impl.ToPointer();
        }

        public unsafe SorTaskResult(CSorTaskResult* cTaskResult)
        {
            Impl_ = cTaskResult;
        }
    }
}
