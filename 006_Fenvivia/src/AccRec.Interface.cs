using System.Windows.Forms;
using Microsoft.Win32;

namespace Fenvivia
{
}
