// ExeQueryBuilder.cs names these namespaces in its using lines but takes nothing from them.
namespace Graph.Core.Data.Tables
{
}

namespace Lordario.Graph.CassandraUtils
{
}
