/*
 * Tests the reference manager that the import and reference dialogs use to load an ontology. A CNL
 * file is written to a temporary path with a namespace line, a reference line and two sentences,
 * loaded, and its parse, references, tags and cached AST are read back. An OWL path cannot be
 * loaded as CNL without the OWL API, which sets a flag and records an error per file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lordario;
using Lordario.CNL;
using Lordario.CNL.DL;
using Xunit;

namespace Editor.Tests
{
    /// <summary>The import and reference dialogs load an ontology through the reference manager.</summary>
    public class ImportTests
    {
        readonly CNLTools tools = new CNLTools("EN");

        [Fact]
        public void ImportedCnlFileGivesItsSentencesReferencesAndNames()
        {
            var file = Path.Combine(Path.GetTempPath(), "imp" + Guid.NewGuid().ToString("N") + ".encnl");
            // The reference gives the alias pets, a file name and a namespace.
            File.WriteAllText(file, "Namespace: 'http://zoo.example/animals#'.\r\nReferences: [pets] 'pets.encnl' ('http://pets.example/pets#').\r\nEvery cat is a mammal.\r\nTom is a cat.\r\n");
            try
            {
                // The function passed in returns each word as its only form.
                var refs = new ReferenceManager(w => new[] { w });
                HashSet<string> imported;
                ReferenceManager.ReferenceTags tags;
                Paragraph dl;

                Assert.True(refs.LoadOntology(ReferenceManager.WhatToLoad.CNL, tools, file, out imported, out tags, out dl));
                // Only the two sentences count as statements, not the namespace or reference
                // lines.
                Assert.Equal(2, dl.Statements.Count);
                Assert.Equal("http://pets.example/pets#", refs.AllReferences["pets"]);
                Assert.Contains("mammal", tags.concepts);
                Assert.Contains("Tom", tags.instances);
                // The parse is kept under the file path it was loaded from.
                Assert.Same(dl, refs.LoadedDlAsts[file]);
                // The referenced file comes back as a pair of its name and true.
                Assert.Equal(new[] { Tuple.Create("pets.encnl", true) }, refs.GetReferencedOntologies(file, true));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void OwlFileCannotBeReadWithoutTheOwlApi()
        {
            var refs = new ReferenceManager(w => new[] { w });
            HashSet<string> imported;
            ReferenceManager.ReferenceTags tags;
            Paragraph dl;

            // An .owl path cannot be read on the CNL path, so loading fails and the error is filed
            // under that path.
            Assert.False(refs.LoadOntology(ReferenceManager.WhatToLoad.CNL, tools, "/tmp/pizza.owl", out imported, out tags, out dl));
            Assert.True(refs.OWLReferencesProblem);
            Assert.Contains("OWL API", refs.GetErrorsOnImports("/tmp/pizza.owl").Single());
        }
    }
}
