/*
 * Holds the CompanyCode app setting, parsed to an int when the class first loads.
 */
using System.Configuration;

namespace CalleriaSoft.Common
{
    public static class GlobalVariables
    {
        public static int companyCode = int.Parse(ConfigurationManager.AppSettings["CompanyCode"]);
    }
}
