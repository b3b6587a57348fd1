/*
 * Writes values into one string, each followed by a '\x01' separator (PersistentBuilder), and
 * reads them back in the same order (PersistentSplitter).
 */
using System;
using System.Text;

namespace Fenvivia
{
    public class PersistentSplitter
    {
        private string[] Values_;
        private int Index_;

        public PersistentSplitter(string pstr)
        {
            // The trailing separator leaves a final empty element. For example, Append(5) and
            // Append("a") give "5\x01a\x01", which splits into "5", "a" and "".
            Values_ = pstr.Split('\x01');
        }

        public void Rewind()
        {
            Index_ = 0;
        }

        public string FetchStr()
        {
            // Reading past the end returns an empty string instead of throwing.
            return (Index_ < Values_.Length) ? Values_[Index_++] : string.Empty;
        }

        public int FetchInt(int defaultValue)
        {
            int val;
            // Empty or unparseable fields return defaultValue, and either way the read position
            // still moves forward.
            if (int.TryParse(FetchStr(), out val))
                return val;
            return defaultValue;
        }

        public long FetchLong(long defaultValue)
        {
            long val;
            if (long.TryParse(FetchStr(), out val))
                return val;
            return defaultValue;
        }
    }

    public class PersistentBuilder
    {
        protected StringBuilder Builder_ = new StringBuilder();

        public override string ToString()
        {
            return Builder_.ToString();
        }

        public void Append(object arg)
        {
            Builder_.AppendFormat("{0}\x01", arg);
        }
    }
}
