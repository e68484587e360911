// The client of the online ontology template library (FluentEditor2015.RemoteTemplateService,
// its WCF client): searching templates and search hints.
// The endpoint comes from the program's configuration (none ships, so the library is off-line).
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace FluentEditor2015.RemoteTemplateService
{
    [DataContract]
    public class OntologyDescription
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string Author { get; set; }
        [DataMember] public DateTime PublicationDate { get; set; }
        [DataMember] public string IconLink { get; set; }
        [DataMember] public string DownloadLink { get; set; }
    }

    [ServiceContract(ConfigurationName = "RemoteTemplateService.IOntologiesLibrary")]
    public interface IOntologiesLibrary
    {
        [OperationContract]
        OntologyDescription[] Search(string text, int page, out int resultsCount);

        [OperationContract]
        string[] GetSearchHints(string text);
    }

    public class OntologiesLibraryClient : ClientBase<IOntologiesLibrary>, IOntologiesLibrary
    {
        public OntologiesLibraryClient() { }

        public OntologyDescription[] Search(string text, int page, out int resultsCount)
        {
            return Channel.Search(text, page, out resultsCount);
        }

        public string[] GetSearchHints(string text)
        {
            return Channel.GetSearchHints(text);
        }
    }
}
