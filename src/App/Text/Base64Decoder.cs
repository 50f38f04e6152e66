/*
 * Decodes Base64 text and reads the resulting bytes as UTF-16 little-endian characters.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace App.Text
{
    internal partial class Base64Decoder
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string DecodeBase64(object a)
        {
            // Throws if the argument isn't a string or isn't valid Base64.
            byte[] bytes = Convert.FromBase64String((string)a);
            return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
        }
    }
}
