using System.Runtime.InteropServices;

namespace SorApi
{
    public partial class SorTable
    {
        unsafe void* Impl_ = null;

        internal unsafe SorTable(CSorTable* cTable)
        {
            Impl_ = cTable;
        }

        /// <summary>
        /// Reads Properties on each call, so it needs a valid native table behind it.
        /// </summary>
        public override string ToString()
        {
            return Properties.DisplayText;

        }

        /// <summary>
        /// Returns a 1-byte bool for interop; true only when no native table was given.
        /// </summary>
        public unsafe bool IsInvalid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (Impl_ == null) ? true : false;
            }
        }

    }
}
