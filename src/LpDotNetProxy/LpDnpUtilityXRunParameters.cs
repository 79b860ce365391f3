using System;

namespace LpDotNetProxy
{
    /// <summary>
    /// This class allows the user to set the xRun parameters for the application running in the application domain.
    /// This class should never be created directly, the user should use LpDnpUtility.GetDomain to create and delegate
    /// management for the appdomain.
    /// </summary>
    public class LpDnpUtilityXRunParameters : MarshalByRefObject
    {
        private static char msHashCharacter;

        /// <summary>
        /// Sets a static field, so the last construction in a domain wins for every reader in that
        /// domain.
        /// </summary>
        public LpDnpUtilityXRunParameters(char hashCharacter)
        {
            msHashCharacter = hashCharacter;
        }

        /// <summary>
        /// Return the xrun hash character.
        /// </summary>
        public static char HashCharacter
        {
            get { return msHashCharacter; }
        }
    }
}
