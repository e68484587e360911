// LordarioModuleManager's reading from the Lordario server: the module of the current signature
// (with the changes since the last sync), and the annotations the server holds for a signature.
using System;
using System.Collections.Generic;
using System.Linq;
using Lordario.Client;
using Lordario.CNL;

namespace FluentEditor2015.LordarioInterop
{
    public partial class LordarioModuleManager
    {
        /// <summary>Reads the module of the signature from the server (waiting for the job) and gives the sentence changes since the last sync.</summary>
        public Dictionary<ChangeType, List<string>> getModuleChanges(out List<string> module)
        {
            var client = connData.Lordario;
            var job = client.ReadModule(connData.dbName, signature.ToArray());
            var sentences = (string[])connData.DownloadFromLordarioSync(job, connData, id => client.IsProcessCompleted(id) ? client.GetReadModuleResult(id) : null);
            module = sentences.ToList();
            return findChangedSentences(module);
        }

        /// <summary>The annotations the server holds for the names (waiting for the job).</summary>
        internal AnnotationManager GetAnnotationsFromLordario(List<string> cnlNames)
        {
            var res = new AnnotationManager();
            if (cnlNames.Count == 0) return res;
            var client = connData.Lordario;
            var job = client.GetAnnotationsForSignature(connData.dbName, cnlNames);
            var annots = (List<AnnotationResult>)connData.DownloadFromLordarioSync(job, connData, id => client.IsProcessCompleted(id) ? client.GetAnnotationsForSignatureResult(id) : null);
            foreach (var a in annots)
                res.Add(a.Subject, a.SubjectType, new List<W3CAnnotation> { a.AnnotationObject });
            return res;
        }
    }
}
