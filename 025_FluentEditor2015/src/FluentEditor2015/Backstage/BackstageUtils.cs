/*
 * Finds the Fluent.Backstage that contains a given element by walking up the Parent chain.
 */
using Fluent;
using System.Windows;

namespace FluentEditor2015.Backstage
{
    static class BackstageUtils
    {
        internal static Fluent.Backstage GetMyBackstage(System.Windows.FrameworkElement me) 
        {
            FrameworkElement item = me.Parent as FrameworkElement;

            // Stops at the first Backstage ancestor and returns null when the chain ends without
            // one.
            while((item != null) && !(item is Fluent.Backstage))
            {
                 item = item.Parent as FrameworkElement;
            }
            return item as Fluent.Backstage;

        }

    }

}
