namespace SorApi
{
    public partial class SorTable
    {
        public unsafe uint RecordsCount
        {
            get { return Module1.CSorTable_RecordsCount((CSorTable*)Impl_); }
        }

        public unsafe SorFields Fields
        {
            get { return new SorFields(Module1.CSorTable_Fields((CSorTable*)Impl_)); }
        }

        public unsafe SorProperties Properties
        {
            get { return new SorProperties(Module1.CSorTable_Properties((CSorTable*)Impl_)); }
        }

        /// <summary>
        /// The cell of record recIndex in field fld; null when the field is null (a field the
        /// table does not have) or the record does not exist.
        /// </summary>
        public unsafe string RecordField(uint recIndex, SorField fld)
        {
            if (fld == null)
                return null;
            sbyte* cstr = Module1.CSorTable_RecordField((CSorTable*)Impl_, recIndex, (CSorField*)fld.Impl_);
            return cstr == null ? null : new string(cstr);
        }

        public unsafe string RecordIndexField(uint recIndex, uint fldIndex)
        {
            sbyte* cstr = Module1.CSorTable_RecordIndexField((CSorTable*)Impl_, recIndex, fldIndex);
            return cstr == null ? null : new string(cstr);
        }
    }
}
