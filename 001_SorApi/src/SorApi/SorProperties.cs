using System;

namespace SorApi
{
    public class SorProperties
    {

        unsafe void* Impl_ = null;
        /// <summary>
        /// Wraps a native pointer without owning or freeing it.
        /// </summary>
        public unsafe SorProperties(IntPtr impl)
        {
            Impl_ = impl.ToPointer();
        }
        internal unsafe SorProperties(CSorProperties* cProp)
        {
            Impl_ = cProp;
        }

        public unsafe string DisplayText
        {
            get { return new string(Module1.CSorProperties_DisplayText((CSorProperties*)Impl_)); }
        }
    }
}
