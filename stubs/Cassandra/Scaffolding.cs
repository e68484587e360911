// Stand-in for the DataStax driver's Cassandra.Scaffolding namespace (part of the Cassandra
// stand-in): the client library (028) names it in a using directive and calls nothing of it.
namespace Cassandra.Scaffolding { }
