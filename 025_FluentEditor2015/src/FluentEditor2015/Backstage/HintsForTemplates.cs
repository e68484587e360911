/*
 * Supplies search hints for typed text by calling the remote ontologies library service, falling
 * back to a single empty hint when the call fails.
 */
using Drasatro;
using FluentEditor2015.RemoteTemplateService;
using System;

namespace FluentEditor2015.Backstage
{
    public class HintsForTemplates : IHintsProvider
    {
        // constructor
        public HintsForTemplates()
        {
        }


        FluentEditor2Window _fluentWnd;
        #region IHintsProvider Members

        object[] IHintsProvider.GetHintsForText(string text)
        {
            //call web service here:
            try
            {
                OntologiesLibraryClient api = new OntologiesLibraryClient();
                return api.GetSearchHints(text);
            }
            catch (Exception)
            {
              // Any exception from creating the client or from the call is caught and replaced by
              // a one-element array holding an empty string.
              return new object[] { "" };
            }

        }

        #endregion
    }
}
