/*
 * Returns true only when ASPNETCORE_ENVIRONMENT equals "Development" exactly; the comparison is
 * case-sensitive, and an unset variable gives false.
 */
using System;

namespace EvneZa.Core.Commom
{
    public class CommonSystem
    {
        public static bool IsDevelopment()
        {
            return Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") == "Development";
        }
    }
}
