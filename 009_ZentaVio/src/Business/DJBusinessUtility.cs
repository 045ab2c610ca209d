/*
 * Computes one check digit over a 6-character bid joined to a 6-character aid. Each of the 12
 * characters is weighted by the repeating pattern 1, 3, 7, the last digit of each product is
 * summed, and the result is the tens complement of that sum. Letters count as their position in
 * the alphabet modulo 10.
 */
#region

using System;

#endregion

namespace ZentaVio.Business
{
    public class DJBusinessUtility
    {
        /// <summary>
        /// 取得TSE AID Check Sum
        /// </summary>
        /// <param name="bid">證券分行Bid 6碼</param>
        /// <param name="aid">證券分行帳號 6碼</param>
        /// <returns>TSE AID Check Sum</returns>
        public static string GetTSEAIDCheckSum(string bid, string aid)
        {
            string RetValue = string.Empty;
            int[] pattern = new int[] {1, 3, 7};

            // Bid is padded with '0' on the right and aid on the left. An input longer than 6
            // characters fails the length check below, and the method then returns string.Empty.
            bid = FenroDex.GetDataValue(bid, "0").PadRight(6, '0');
            aid = FenroDex.GetDataValue(aid, "0").PadLeft(6, '0');

            if (bid.Length == 6 && aid.Length == 6)
            {
                aid = bid + aid;
                char[] aidChars = aid.ToCharArray();

                int nPatternCount = 0;
                char ch;
                string chTemp;
                int patternLen = pattern.Length;

                for (int i = 0; i < aidChars.Length; i++)
                {
                    ch = aidChars[i];

                    if (ch >= '0' && ch <= '9')
                    {
                        chTemp = ch.ToString();
                    }
                    else if (ch >= 'A' && ch <= 'Z')
                    {
                        // Upper-case letters map as A=1 ... I=9, J=0, the same as lower-case
                        // letters below, which start at a=1.
                        chTemp = (((int)(ch + 1 - 'A')) % 10).ToString();
                    }
                    else if (ch >= 'a' && ch <= 'z')
                    {
                        // For example 'k' gives 11 % 10 = 1, the same digit as 'a'.
                        chTemp = ((int)(ch + 1 - 'a') % 10).ToString();
                    }
                    else
                    {
                        chTemp = ch.ToString();
                    }

                    // Only the last digit of each product is added. For example bid "123456" and
                    // aid "1" give "123456000001", the products mod 10 are
                    // 1,6,1,4,5,2,0,0,0,0,0,7, and the sum is 26.
                    nPatternCount = nPatternCount + (pattern[i % patternLen] * System.Convert.ToInt32(chTemp) % 10);
                }
                // Tens complement of the last digit of the sum: 26 gives 10 - 6 = 4, and a last
                // digit of 0 gives "0" rather than "10".
                RetValue = (((10 - (nPatternCount % 10)) % 10)).ToString();
            }
            return RetValue;
        }
    }
}
