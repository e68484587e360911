/*
 * Finds the Fluent Backstage that hosts an element by climbing the logical Parent chain.
 */
using Fluent;
using System.Windows;
using System.Windows.Controls;

namespace FluentEditor2014.Backstage
{
    static class BackstageUtils
    {
        internal static Fluent.Backstage GetMyBackstage(FrameworkElement me)
        {
            // The search starts at the parent, so the element itself is never tested. If no
            // ancestor is a Backstage, or a parent is not a FrameworkElement, the result is null.
            FrameworkElement result = me.Parent as FrameworkElement;

            while (result != null && !(result is Fluent.Backstage))
            {
                result = result.Parent as FrameworkElement;
            }
            return result as Fluent.Backstage;
        }
    }
}
