/*
 * Lets the UI save and load Active Directory rules through the business-layer ADRulesManager.
 * Saving also tells the user the outcome in a message box. Loading returns the business-layer
 * collection without changes.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Cake.DomainReuser.BLL;
using Cake.SplashScreen;
using Cake.Utilities;
using Application = System.Windows.Forms.Application;

namespace ProxyManager.ActiveDirectoryIntegration
{
    internal static class ADRulesManager
    {
        internal static bool DoSaveAdRules(ObservableCollection<ADRule> rules)
        {
            string errorMessage;
            bool result = ProxyManager.Bll.ADRulesManager.SaveRules(rules, out errorMessage);

            // Only a failure that comes with error text is logged and shown as a warning. A
            // failure with a null or blank message just returns false, and the user sees nothing.
            if (!result && !string.IsNullOrWhiteSpace(errorMessage))
            {
                // write log
                LogV15.GetInstance().WriteEntry(ActiveDirectoryIntegrationResources.ERROR_CHANGING_ADRules_MSG);
                LogV15.GetInstance().WriteEntry(errorMessage);
                MessengerWithCloseSplash.ShowMessage(null, ActiveDirectoryIntegrationResources.UNABLE_CHANGE_ADRules_MSG,
                    Application.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // The success box is shown only after the business layer has reported a successful
            // save.
            if (result)
            {
                MessengerWithCloseSplash.ShowMessage(null, ActiveDirectoryIntegrationResources.CHANGED_ADRules_MSG, Application.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            return result;
        }

        internal static ObservableCollection<ADRule> GetAdRules()
        {
            return ProxyManager.Bll.ADRulesManager.GetAdRules();
        }
    }
}
