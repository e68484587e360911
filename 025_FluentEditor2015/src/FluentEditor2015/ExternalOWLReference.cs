/*
 * Keeps the application-wide list of external OWL references, each a Url and a Prefix, and
 * persists it in the ExternalOWLReferfences user setting as "url;prefix" strings. The list is
 * created and filled on the first read of ExternalOWLReferences. MakeCopy moves items between it
 * and an editing copy, and Save writes it back and then sorts it by prefix. The Sort extension
 * reorders an ObservableCollection in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace FluentEditor2015
{
    public class ExternalOWLReference : IComparable
    {
        [Required(AllowEmptyStrings = false)]
        public string Url { get; set; }
        public string Prefix { get; set; }
        /// <summary>
        /// Null until Load runs; GetList, MakeCopy(src), Save, Add and Contains use the field
        /// directly, so they depend on Load having run first.
        /// </summary>
        private static ObservableCollection<ExternalOWLReference> _externalOWLReferences;

        /// <summary>
        /// Keeps an existing collection instance rather than replacing it, so bound views go on
        /// observing the same object.
        /// </summary>
        public static void Load()
        {
            if (_externalOWLReferences == null)
            {
                _externalOWLReferences = new ObservableCollection<ExternalOWLReference>( );
            }
            _externalOWLReferences.Clear();
            foreach (string refList in FluentEditor2015.Properties.Settings.Default.ExternalOWLReferfences)
            {
                // Splits each entry on ';', so "a;b" gives Url a and Prefix b; an entry without
                // ';' is skipped, and parts after the second are ignored.
                string[] _refList = refList.Split(';');
                if (_refList.Length > 1)
                {
                    ExternalOWLReference owlRef = new ExternalOWLReference{Url = _refList[0],Prefix = _refList[1]};
                    _externalOWLReferences.Add(owlRef);
                }
            }
        }

        /// <summary>
        /// Writes entries in the current list order and only then sorts in memory, so the stored
        /// order matches the sorted order only from the next save on.
        /// </summary>
        public static void Save()
        {
            FluentEditor2015.Properties.Settings.Default.ExternalOWLReferfences.Clear();

            foreach (ExternalOWLReference refrence in _externalOWLReferences)
            {
                FluentEditor2015.Properties.Settings.Default.ExternalOWLReferfences.Add(String.Format("{0};{1}", refrence.Url, refrence.Prefix));
            }

            FluentEditor2015.Properties.Settings.Default.Save();
            _externalOWLReferences.Sort();
        }

        public static ObservableCollection<ExternalOWLReference> ExternalOWLReferences
        {
            get
            {
                if (_externalOWLReferences  == null)
                {
                    Load();
                }
                return _externalOWLReferences ;
            }
        }
        
        /// <summary>
        /// Adds srcList's item objects themselves, so both lists end up sharing the same instances.
        /// </summary>
        public static void MakeCopy(ref ObservableCollection<ExternalOWLReference> destList, ObservableCollection<ExternalOWLReference> srcList)
        {
            destList.Clear();
            foreach (ExternalOWLReference item in srcList)
            {
                destList.Add(item);
            }
        }

        /// <summary>
        /// Replaces the shared list's contents in place with srcList's items.
        /// </summary>
        public static void MakeCopy(ObservableCollection<ExternalOWLReference> srcList)
        {
            _externalOWLReferences.Clear();
            foreach (ExternalOWLReference item in srcList)
            {
                _externalOWLReferences.Add(item);
            }
        }

        public static ObservableCollection<ExternalOWLReference> GetList()
        {
            return _externalOWLReferences;
        }
        public static void Add(string _url, string _namespace)
        {
            ExternalOWLReference item = new ExternalOWLReference() { Url = _url, Prefix = _namespace };
            _externalOWLReferences.Add(item); 
        }
        /// <summary>
        /// Returns a "[Prefix]" line and a "[Url]" line for each entry whose Url matches, or null
        /// if none match.
        /// </summary>
        public static string Contains(string _url, string _namespace)
        {
            IEnumerable<ExternalOWLReference> abx = _externalOWLReferences.Where(item => item.Url == _url);

            if (!abx.Any())
                return null;
            
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach(var owlReference in abx.ToList())
            {
                sb.Append("[Prefix] ");
                sb.Append(owlReference.Prefix);
                sb.Append('\n');
				sb.Append("[Url] ");
                sb.Append(owlReference.Url);
                sb.Append('\n');
            }

            return sb.ToString();
        }
        /// <summary>
        /// Orders references by Prefix using the culture-sensitive string comparison; Save's Sort
        /// call depends on this.
        /// </summary>
        public int CompareTo(object other) 
        {
            return Prefix.CompareTo(((ExternalOWLReference)other).Prefix);
        }
        
    }
    static class Extensions
    {
        /// <summary>
        /// Sorts in place with Move calls, so observers see moves rather than a reset. For each
        /// target index i, it moves the i-th sorted item from its current position; for example,
        /// [c,a,b] becomes [a,c,b] and then [a,b,c]. IndexOf finds items by Equals, which for
        /// ExternalOWLReference, lacking an Equals override, means reference identity.
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> collection) where T : IComparable
        {
            List<T> sorted = collection.OrderBy(x => x).ToList();
            for (int i = 0; i < sorted.Count(); i++)
                collection.Move(collection.IndexOf(sorted[i]), i);
        }
    }
}
