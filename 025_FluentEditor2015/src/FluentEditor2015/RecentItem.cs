/*
 * Plain data items for the recent-files, recent-folders and recent-server lists, each adding one
 * computed string for display or opening.
 */
using System.Windows;

namespace FluentEditor2015
{
    public class RecentFileItem
    {
        public string FileTitle { get; set; }
        public string FilePath { get; set; }

        /// <summary>
        /// Joins FilePath and FileTitle with a backslash; for example, C:\docs and a.encnl give
        /// C:\docs\a.encnl.
        /// </summary>
        public string FileFullPath
        {
            get { return FilePath + "\\" +FileTitle; }
        }  
    }

    public class RecentFolderItem
    {
        public string FolderName { get; set; }
        public string FolderPath { get; set; }

        public string FolderFullPath
         {
             get { return FolderPath + "\\" + FolderName; }
         }
    }

    public class RecentLordarioItem
    { 
        public string Endpoint { get; set; }
        public string UserName { get; set; }
        public string DbName { get; set; }

        /// <summary>
        /// Builds labelled display text from the three fields, not a parsable connection string.
        /// </summary>
        public string FullConnectionString
        {
            get { return "Endpoint: "+Endpoint+ " User: "+UserName+ " DbName: "+DbName; }
        }        
    }
}
