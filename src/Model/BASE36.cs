using System;
using System.Linq;
using System.Text;

namespace Ixnenex.Model
{
    class BASE36
    {
        const String _charList = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        static readonly char[] _charArray = _charList.ToCharArray();

        /// <summary>
        /// Decodes Base 36 back to a 64 bit integer
        /// </summary>
        /// <param name="input">input a Base36 string, seqCode postCode 헤당 코드를 숫자롤 바꾼다.</param>
        public static long Decode(string input)
        {
            // An empty input skips the loop and decodes as 0.
            long toRet = 0;
            double exp = 0;
            //Start from the right and go forwards
            for (int i = input.Length - 1; i >= 0; i--)
            {
                //Get the current char
                char curChar = input[i];
                //Find it's index in the charList
                int charIndex = _charList.IndexOf(curChar);
                // IndexOf is case-sensitive, so lowercase letters also return the -1 marker.
                if (charIndex > -1) //-1 Means char could not be found
                {
                    //Add value to the return value
                    toRet += charIndex * (long)Math.Pow(_charList.Length, exp);
                }
                else
                {
                    //Invalid character.
                    return -1;
                }
                exp++;
            }

            return toRet;
        }

        /// <summary>
        /// 10진수를 36진수로 바꾼다.
        /// </summary>
        /// <param name="input"> Decimal int</param>
        /// <returns>Base 36 string, seqCode post에 헤당 자리에서 최대 숫자를 문자로 바꾼다.</returns>
        public static string Encode(ulong input)
        {
            var builder = new StringBuilder();

            // A do-while runs at least once, so an input of 0 still encodes as "0" instead of an
            // empty string.
            do
            {
                builder.Append(_charArray[input % (ulong)_charList.Length]);
                input /= (ulong)_charList.Length;
            }
            while (input != 0);

            // Digits come out least significant first, so they are reversed. For example, 71 gives
            // 'Z' (remainder 35), then '1', which reverses to "1Z".
            return Reverse(builder.ToString());
        }

        private static string Reverse(string s)
        {
            var charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }
    }
}
