// The editor's own small types: the kinds of
// module change, reference status, Lordario work and status, and the event and worker contracts
// the window, panes and wait boxes share.
using System;
using Lordario.ARS;

namespace FluentEditor2015
{
    /// <summary>How a module differs between the editor and the Lordario server.</summary>
    public enum ChangeType
    {
        AddedLocally, DeletedLocally, AddedRemotely, DeletedRemotely,
        AnnotationAddedLocally, AnnotationDeletedLocally, AnnotationAddedRemotely, AnnotationDeletedRemotely,
        ReferencesAddedLocally, ReferencesDeletedLocally, ReferencesAddedRemotely, ReferencesDeletedRemotely
    }

    /// <summary>The state of the document's references (imports).</summary>
    public enum ReferenceStatus { OK, Warning, Error, Processing, AmbiguousPrefix }

    /// <summary>The state shown in the Lordario status bar item.</summary>
    public enum LordarioStatus { OK, Connected, Processing, Synced, ResyncNeeded, Error }

    /// <summary>A pane of the main window that hears when it is activated or left.</summary>
    public interface IFEControl
    {
        void ActiveChanged(object sender, EventArgs e);
    }

    /// <summary>The word (and its kind) whose annotations a tree asks to show.</summary>
    public class LoadAnnotationsArgs : EventArgs
    {
        public string wordToShow;
        public EntityKind type;
    }

    /// <summary>A job run by a wait box on its own thread (connect, get a module, export).</summary>
    public interface IWorkerThread
    {
        bool isThreadStarted { get; }
        bool WorkSucceded { get; }
        object[] Result { get; }
        Exception ErrorException { get; }
        void Start(object[] data);
        void Abort();
    }
}

namespace FluentEditor2015.LordarioInterop
{
    /// <summary>The job a Lordario wait box runs.</summary>
    public enum WorkType { CONNECTION, GETMODULE, EXPORTTOLORDARIO, IMPORTATION }

    /// <summary>Raised when the connection to the Lordario server is lost.</summary>
    public delegate void LordarioDisconnectedHandler(object sender, Exception ex);
}
