/*
 * Defines a three-level tree of reference elements for display. A RefTotal root named "Reference
 * Elements" holds one RefNodeTotal per namespace, and each of those holds RefNodeGroup entries
 * that keep member names, as strings, under a type label. Each level uses an ObservableCollection,
 * so bound views update as items are added.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Lordario.CNL.DL;
using ARS = Lordario.ARS;


namespace FluentEditor2015
{
   #region Document Element Implementations

    public class RefTotal
    {
        public string Name { get; set; }
        public ObservableCollection<RefNodeTotal> Refs { get; set; }

        public RefTotal()
        {
            this.Name = "Reference Elements";
            this.Refs = new ObservableCollection<RefNodeTotal>();
        }
    }
    
    public class RefNodeTotal
    {
        public string Namespace { get; set; }
        public ObservableCollection<RefNodeGroup> Groups { get; set; }

        /// <summary>
        /// Sets only Namespace; Groups stays null until a caller assigns it.
        /// </summary>
        public RefNodeTotal(string ns)
        {
            this.Namespace = ns;
        }
    }
    
    public class RefNodeGroup
    {
        public string Type { get; set; }
        public ObservableCollection<string> Members { get; set; } // from 1 to x members. For now treating them as Strings

        public RefNodeGroup(string type)
        {
            this.Type = type;
            this.Members = new ObservableCollection<string>();
        }
    }
  
    #endregion
}
