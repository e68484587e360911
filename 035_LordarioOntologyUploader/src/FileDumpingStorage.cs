/*
 * Spills statements of one class to a text file in the temp folder, one per line. The writer is
 * created on the first Add. GetNextStatements, called after the Adds, closes the writer and reads
 * the file back line by line. Dispose closes the writer and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lordario.OntologyUploader
{
    public class FileDumpingStorage : IDumpingStorage, IDisposable
    {
        #region [ Properties ]
        
        public StatementClass ClassOfStatementsToStore { get; private set; }

        #endregion [ Properties ]

        #region [ Private members ]

        private string _tempFilePath;

        TextWriter tw;

        #endregion [ Private members ]

        #region [ Public methods ]

        public FileDumpingStorage(StatementClass statementsClass, string fileName = null)
        {
            this.ClassOfStatementsToStore = statementsClass;
            // Default names join the class name with a new Guid, so each storage writes its own
            // file; a given name is used as is.
            _tempFilePath = string.Format("{0}{1}.txt", Path.GetTempPath(), 
                fileName == null ? string.Format("{0}{1}", statementsClass.ToString(), Guid.NewGuid().ToString()) : fileName);
        }

        public void Add(string statement)
        {
            if (tw == null)
            {
                tw = File.CreateText(_tempFilePath);
            }
            // Statements already ending in a newline are written unchanged, so they don't leave an
            // empty line.
            if (!statement.EndsWith("\n"))
            {
                tw.WriteLine(statement);
            }
            else
            {
                tw.Write(statement);
            }
        }

        public void Remove(string statement)
        {
            throw new NotImplementedException("You cannot remove from the dumping storage!");
        }

        /// <summary>
        /// As an iterator, nothing is flushed, closed or read until enumeration begins.
        /// </summary>
        public IEnumerable<string> GetNextStatements()
        {
            tw.Flush();
            this.CloseTextWriter();
            using (TextReader tr = File.OpenText(_tempFilePath))
            {
                string statement;
                while ((statement = tr.ReadLine()) != null)
                {
                    yield return statement;
                }
            }
        }

        private void CloseTextWriter()
        {
            if (tw != null)
            {
                tw.Close();
            }
        }

        /// <summary>
        /// Removes from disk storage file.
        /// </summary>
        public void Dispose()
        {
            CloseTextWriter();
            if(File.Exists(_tempFilePath))
            {
                File.Delete(_tempFilePath);
            }
        } 

        #endregion [ Public methods ]
    }
}
