// Namespaces the client (028) and the uploader (035) name in using directives while nothing of
// theirs is called: declared here so that the directives resolve.
namespace Lordario.Data { }
namespace Lordario.Clauses { }
namespace Lordario.CNLPartsClassification { }
namespace Lordario.Solution.Cassandra { }
namespace Lordario.OWL.OWLXmlTools { }
namespace Lordario.CassandraTools { }
namespace Lordario.Configuration.Cassandra { }
namespace Lordario.CNL.UI { }
namespace Lordario.CNL.Query { }
namespace Lordario.CNL.Import { }
namespace Lordario.CNL.FOL { }
namespace Lordario.CNL.Tools { }
namespace Lordario.Graph.Abox { }
namespace Lordario.Graph.Directory { }
namespace Lordario.OntologyUploader.Visual { }
namespace Lordario.Client.TransferClasses { }

// the driver namespace 028 names in a using directive (an empty namespace of a referenced assembly is not seen)
namespace Cassandra.Scaffolding { }
