// The editor's materialized-graph and SWRL debugger panes: the
// materialized graph is the reasoner pane run for materialization only; the SWRL debugger pane
// hosts the SWRLDebuggerView.
using System.Windows.Controls;

namespace FluentEditor2015
{
    public class MaterializedGraphControl : ReasonerControl
    {
        /// <summary>Materializes the knowledge (flags as ReasonerControl.Materialize takes them).</summary>
        public void DoMaterializationOnly(bool forceRecompute, bool debugSWRLRuleOnce, bool debugActiveRuleOnce, bool runActiveRuleOnce)
        {
            Materialize(forceRecompute, debugSWRLRuleOnce, debugActiveRuleOnce, runActiveRuleOnce);
        }
    }

    public class SWRLDebuggerControl : UserControl
    {
        public readonly SWRLDebuggerView swrlDebuggerView = new SWRLDebuggerView();
        FluentEditor2Window owner;

        public SWRLDebuggerControl()
        {
            Content = swrlDebuggerView;
        }

        public void Initialize(FluentEditor2Window owner)
        {
            this.owner = owner;
        }

        /// <summary>Clears the last debugging result.</summary>
        public void clear()
        {
            swrlDebuggerView.assertedSWRLDebuggerView.DataContext = null;
        }
    }
}
