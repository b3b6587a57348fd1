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

        public unsafe string WorkID
        {
            get { return new string(Module1.CSorTaskResult_WorkID((CSorTaskResult*)Impl_)); }
        }

        public unsafe uint TablesCount
        {
            get { return Module1.CSorTaskResult_TablesCount((CSorTaskResult*)Impl_); }
        }

        /// <summary>
        /// An index past the last table gives a table whose IsInvalid is true.
        /// </summary>
        public unsafe SorTable IndexTable(uint index)
        {
            return new SorTable(Module1.CSorTaskResult_IndexTable((CSorTaskResult*)Impl_, index));
        }
    }
}
