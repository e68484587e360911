/*
 * Keeps statement lines in memory until a size limit is reached, then moves them all into an
 * IDumpingStorage and sends every later line there. Add, Remove and Get each check the flushed
 * flag to choose between the in-memory list and the storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Lordario.OntologyUploader
{
    

    public abstract class StatementsBuffer
    {

        public int NumberOfElements { get; private set; }

        internal IDumpingStorage     DumpingStorage;
        private long                _bufferMaxSize;
        private List<string>        _buffer;
        private bool                _flushed;


        public StatementsBuffer( long maxBufferSize = -1, IDumpingStorage dumpingStorage = null )
        {
            _flushed        = false;
            DumpingStorage  = dumpingStorage;
            // -1 means no limit: it becomes long.MaxValue, so the count check in Add never
            // triggers a flush.
            _bufferMaxSize  = maxBufferSize == -1 ? long.MaxValue : maxBufferSize;
            _buffer         = new List<string>();
        }


        public void Add( string textLine )
        {
            if (!_flushed)
            {
                // With a max size of 2, the third Add flushes the two buffered lines and then
                // writes the third line straight to storage.
                if (_buffer.Count < _bufferMaxSize)
                {
                    _buffer.Add(textLine);
                }
                else
                {
                    FlushBuffer();
                    DumpingStorage.Add(textLine);
                }
            }
            else
            {
                DumpingStorage.Add(textLine);
            }
            // Counts every added line, whether it went to memory or to storage; Remove leaves this
            // count unchanged.
            NumberOfElements++;
        }


        public void Remove( string textLine )
        {
            if ( _flushed ) 
                DumpingStorage.Remove( textLine );
            else
                for (int i = 0; i < _buffer.Count(); i++)
                    if (_buffer[i].Equals(textLine)) { _buffer.RemoveAt(i); return; }
        }
                

        private void FlushBuffer()
        {
            // Flushing needs a storage, so without one the first Add that exceeds the limit throws
            // here.
            if ( DumpingStorage == null ) throw new ArgumentException( "There is no dumping storage specified!" );
            foreach ( string line in _buffer ) DumpingStorage.Add( line );
            // From here on the list is gone, and _flushed sends all further Add, Remove and Get
            // calls to the storage.
            _buffer         = null;
            _flushed        = true;
        }
        


        public IEnumerable<string> Get()
        {

            if (_flushed)
            {
                foreach (string s in DumpingStorage.GetNextStatements())
                    yield return s;
            }
            else
            {
                foreach (string s in _buffer) yield return s;
            }

        }
    }
}
