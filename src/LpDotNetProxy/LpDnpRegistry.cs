/*
 * Joins registry key names with a backslash: CreatePath("A", "B", "C") gives A\B\C, a single key
 * comes back unchanged, and null or no keys give an empty string.
 */
namespace LpDotNetProxy
{
    class LpDnpRegistry
    {
        public const string cRegistryKeySeperator = "\\";

        public const string cAssemblyRegistryLocation = "SOFTWARE\\Microsoft\\.NETFramework\\AssemblyFolders";

        public static string CreatePath(params string[] keys)
        {
            string fullPath = "";

            if( keys == null || keys.Length == 0 )
            {
                return fullPath;
            }

            fullPath = keys[0];

            for (short i = 1; i < keys.Length; i++)
            {
                fullPath = fullPath + cRegistryKeySeperator + keys[i];
            }

            return fullPath;
        }
    }
}
