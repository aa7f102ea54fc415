/*
 * Declares two delegate types: one parameterless, one taking a single string argument.
 */
using System.Management;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace SMCommon
{
    public delegate void LANHostFinishedDelegate();
    public delegate void LANHostFoundDelegate(string s);
}
