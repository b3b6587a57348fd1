/*
 * Declares the account record contract (a persistent string and a key) and an account-created
 * handler.
 */
using System.Windows.Forms;
using Microsoft.Win32;


namespace Fenvivia
{
    public interface IAccRec
    {
        string PersistentString { get; }
        string AccKey { get; }
    }

    public delegate void AccRecCreatedHandler(AccRec accRec);
}
