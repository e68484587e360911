/*
 * Forwards saving and reading the validation-system setting to
 * ProxyManager.Bll.ValidationSystemManager. It also holds "AD", the configured value meaning
 * Active Directory validation.
 */
using ProxyManager.Bll;

namespace ProxyManager.ActiveDirectoryIntegration
{
    internal static class ValidationSystemManager
    {
        #region Fields

        internal const string ValidationSystemConfigADValue = "AD";

        #endregion Fields

        #region Methods

        /// <summary>
        /// The user control passes this method as the save callback for its validation-system
        /// selector.
        /// </summary>
        internal static bool SaveValidationSystem(string validationSystem, out string errorMessage)
        {
            return ProxyManager.Bll.ValidationSystemManager.SaveValidationSystem(validationSystem, out errorMessage);
        }

        internal static void ReadConfigurations(out bool useBuiltinValidationSystem)
        {
            ProxyManager.Bll.ValidationSystemManager.ReadConfigurations(out useBuiltinValidationSystem);
        }
        #endregion Methods
    }
}
