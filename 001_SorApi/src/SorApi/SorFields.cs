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


        public unsafe uint Count
        {
            get { return Module1.CSorFields_Count((CSorFields*)Impl_); }
        }

        /// <summary>
        /// Null when the table has no field of that name.
        /// </summary>
        public unsafe SorField NameField(string name)
        {
            byte[] bytes = System.Text.Encoding.Default.GetBytes((name ?? string.Empty) + "\0");
            fixed (byte* p = bytes)
            {
                return SorField.MakeSorField(Module1.CSorFields_NameField((CSorFields*)Impl_, (sbyte*)p));
            }
        }
    }
}
