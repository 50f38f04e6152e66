/*
 * String helpers for wrapping a name to build a parameter descriptor, splitting on several
 * separators, swapping the decimal separator, deriving stable Guids from text by MD5, replacing
 * characters and right-padding with zeros. FamilyID finds the family behind an instance or symbol
 * and carries the link along.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    #region Mc string
    public class McStringTo
    {
        public string Value { get; }
        public McStringTo(string value)
        {
            Value = value;
        }
    }
    public static class McString
    {
        /// <summary>
        /// Wraps the string so that Parameter below can take it together with a category, as in
        /// "Name".Mc().Parameter(bic).
        /// </summary>
        public static McStringTo Mc(this string value)
        {
            return new McStringTo(value);
        }
        public static McParameter Parameter(this McStringTo name,BuiltInCategory bic)
        {
            return new McParameter(name.Value, bic);
        }
        #endregion
        public static List<string> Split(this string value, string sep)
        {
            // StringSplitOptions.None keeps empty entries: "a;;b".Split(";") gives "a", "", "b".
            return value.Split(new string[] { sep }, StringSplitOptions.None).ToList();
        }
        public static List<string> Split(this string value, string sep, string sep2)
        {
            return value.Split(new string[] { sep, sep2 }, StringSplitOptions.None).ToList();
        }
        public static List<string> Split(this string value, List<string> lst_sep)
        {
            return value.Split(lst_sep.ToArray(), StringSplitOptions.None).ToList();
        }
        public static string FamilyID(this McElement elink)
        {
            var element = elink.Element;
            var link = elink.LinkElement;
            if(element is FamilyInstance)
            {
                // An instance is traced through its symbol to its family's id.
                return CaltatraElement.ToMc(((FamilyInstance)element).Symbol.Family.Id, link).Id;
            }
            if (element is FamilySymbol)
            {
                return CaltatraElement.ToMc(((FamilySymbol)element).Family.Id, link).Id;
            }
            // Anything other than an instance or a symbol gets "-1".
            return "-1";
        }
        public static string ToRvt(this string val)
        {
            // Every occurrence is swapped. With a comma separator "1.5" becomes "1,5"; otherwise
            // "1,5" becomes "1.5". Thousands separators are swapped too.
            if (McConstant.Rvt_Separator == ',')
            {
                return val.Replace('.', ',');
            }
            else
            {
                return val.Replace(',', '.');
            }
        }
        public static string ToWin(this string val)
        {
            if (McConstant.Win_Separator == ',')
            {
                return val.Replace('.', ',');
            }
            else
            {
                return val.Replace(',', '.');
            }
        }
        public static System.Guid GetGuid(this string s)
        {

            // The fixed prefix is prepended and the text is encoded as UTF-16 before hashing, so
            // the same input always gives the same Guid.
            byte[] data = System.Text.Encoding.Unicode.GetBytes("MIRAcleCad" + s);
            using (System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
            {
                byte[] bytes = md5.ComputeHash(data);
                string raw = string.Empty;
                // The 16 hash bytes become 32 lowercase hex digits, a form the Guid constructor
                // parses.
                foreach (byte b in bytes)
                    raw += string.Format("{0:x2}", b);
                return new Guid(raw);
            }
        }
        public static Guid GetGuid(this string s,ParameterType typePar)
        {
            string c = "";
            // Text parameters add no suffix, so their Guid equals the plain GetGuid of the name.
            // Other types append the type name, so "Width" with Length hashes "WidthLength".
            if (typePar != ParameterType.Text)
            {
                c = typePar.ToString();
            }
            return (s + c).GetGuid();
        }
        public static Guid GetGuid(this string s,ParameterType typePar, bool isInstance)
        {
            string c = "";
            if (typePar != ParameterType.Text)
            {
                c = typePar.ToString();
            }
            // Type parameters add "TYPE" after any type suffix, so a Text type parameter "Mark"
            // hashes "MarkTYPE".
            if (!isInstance)
            {
                c = c + "TYPE";
            }
            return (s + c).GetGuid();
        }
        public static string RevitSymbolsValid(this string str)
        {
            return str.RevitSymbolsValid('_');
        }
        public static string RevitSymbolsValid(this string str, char symbol)
        {
            var c = symbol.ToString();
            // Each listed character is replaced one for one, so the length stays the same.
            str = str.Replace("\\", c);
            str = str.Replace(":", c);
            str = str.Replace("{", c);                            
            str = str.Replace("}", c);                               
            str = str.Replace("[", c);                            
            str = str.Replace("]", c);
            str = str.Replace("|", c);
            str = str.Replace(";", c);
            str = str.Replace("<", c);
            str = str.Replace(">", c);
            str = str.Replace("?", c);
            str = str.Replace("`", c);
            str = str.Replace("~", c);
            return str;
        }
        internal static string PostZero(this string str,int count0)
        {
            // Pads on the right: "12".PostZero(4) gives "1200". Strings already at or over the
            // count come back unchanged.
            var long_str = count0 - str.Count();
            string zero = "";
            if (long_str > 0)
            {
                for (var i = 0; i < long_str; i++)
                {
                    zero += "0";
                }
            }
            return str + zero;
        }

    }
}
