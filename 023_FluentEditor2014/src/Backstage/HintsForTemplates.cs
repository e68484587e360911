/*
 * Asks a remote ontology library service for search hints that match the typed template text,
 * using a new client on each call.
 */
using System;
using Drasatro;
using FluentEditor2014.RemoteTemplateService;

namespace FluentEditor2014.Backstage
{
    public class HintsForTemplates : IHintsProvider
    {
        FluentEditor2Window _fluentWnd;

        public HintsForTemplates()
        {
        }

        /// <summary>
        /// Zwraca podpowiedzi dla szablonu
        /// </summary>
        object[] IHintsProvider.GetHintsForText(string text)
        {
            try
            {
                OntologiesLibraryClient remoteClient = new OntologiesLibraryClient();

                string[] hintProposeList = remoteClient.GetSearchHints(text);

                return hintProposeList;
            }
            catch (Exception)
            {
                // Any failure returns one empty-string entry instead of an empty array, so callers
                // always get a non-null result.
                return new object[] { "" };
            }
        }
    }
}
