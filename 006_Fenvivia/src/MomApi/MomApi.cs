/*
 * Value types that hold raw native pointers for interop. TMsCliMessage exposes its text by reading
 * Message_ as a null-terminated ANSI string, or as a raw pointer with a length. TMsCliDestSub
 * treats two instances as equal when their handle values match.
 */
using System;
using System.Runtime.InteropServices;

namespace MomApi
{
    #region Interface structures

    struct TMsCliHandle  
    {
        public IntPtr Impl_;

        public bool IsInvalid
        {
            get { return false; }
        }
    };

    public struct TMsCliMessage
    {
        IntPtr Handle_;
        IntPtr Message_;
        uint MessageLength_;

        public string Message
        {
            // Stops at the first zero byte and ignores MessageLength_. Use MessageBytes with
            // MessageLength to read the full payload.
            get { return Marshal.PtrToStringAnsi(Message_); }
        }

        public IntPtr MessageBytes
        {
            get { return Message_; }
        }

        public uint MessageLength
        {
            get { return MessageLength_; }
        }
    }

    public struct TMsCliDestSub
    {
        IntPtr Handle_;

        public override bool Equals(object obj)
        {
            if (obj is TMsCliDestSub)
            {
                TMsCliDestSub cmp = (TMsCliDestSub)obj;
                return Handle_ == cmp.Handle_;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Hashes the same handle value that Equals compares, so equal instances hash alike.
            return Handle_.GetHashCode();
        }

    }

    #endregion
}
