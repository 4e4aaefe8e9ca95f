using System;
using System.Text;
using ATV212SystemServices.Identification;

namespace ATV212SystemServices.Common
{
    public partial class GetCompatibilityData
    {
        /// <summary>
        /// The product type as hex text of its ASCII codes, two upper-case digits a character: "ATV212" gives
        /// "415456323132".
        /// </summary>
        private string GetASCIIStringFromVGP()
        {
            return Convert.ToHexString(Encoding.ASCII.GetBytes(Constants.DEVICE_TYPE));
        }
    }
}
