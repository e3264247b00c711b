/*
 * A plain data holder whose constructor stores both strings unchecked, nulls included.
 */
using System.Windows;
using System.Windows.Controls;

namespace Vault
{
    public class LangOption
    {
        public string Code;
        public string NativeName;
        public LangOption(string code, string nativeName) { Code = code; NativeName = nativeName; }
    }
}
