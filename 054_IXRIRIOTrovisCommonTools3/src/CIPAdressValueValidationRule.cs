using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Windows.Controls;

namespace IXRIRIO.TrovisCommonTools3
{
    public class CIPAdressValueValidationRule : ValidationRule
    {
        /// <summary>
        /// TRUE if and only if the value shall be used as a ip network mask
        /// </summary>
        public Boolean isNetworkMask
        {
            get;
            set;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // first of all - exactly *3* dots are allowed
            if (value.ToString().Count(c => c == '.') != 3)
            {
                return new ValidationResult(false, "Invalid IP-Address");
            }

            // try to parse the value to an IP-Address
            IPAddress address;
            if (IPAddress.TryParse(value.ToString(), out address))
            {
                if (isNetworkMask)
                {
                    // the value is an IP adress for a network mask
                    if (!checkNetworkMark(BitConverter.ToUInt32(address.GetAddressBytes().Reverse().ToArray(), 0)))
                    {
                        // It isn't a valid network mask
                        return new ValidationResult(false, "Invalid IP-Address-Mask");
                    }
                }
                return ValidationResult.ValidResult;
            }
            return new ValidationResult(false, "Invalid IP-Address");
        }

        private static bool checkNetworkMark(UInt32 a_nValue)
        {
            UInt32 nVal = a_nValue;
            int count = 0;
            while (nVal > 0)
            {
                count += (int)nVal & 1;
                nVal >>= 1;
            }
            // /31 and /32 masks are rejected. Capping at 30 also keeps 1 << count inside the
            // positive int range.
            if (count >= 31)
            {
                return false;
            }

            nVal = (UInt32)((1 << count) - 1);
            // For example, count 24 gives 0xFFFFFF << 8 = 0xFFFFFF00. Any hole or low-order bit
            // makes the comparison fail.
            nVal = nVal << (32 - count);
            if (a_nValue != nVal)
            {
                return false;
            }

            return true;
        }
    }
}
