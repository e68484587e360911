// Stand-in for DevExpress XPO (namespaces DevExpress.Xpo and DevExpress.Xpo.DB), which is not
// served. ProxyManager (011) only sets XPO's default data layer to an in-memory store before its
// grids load; nothing else of XPO is used, so the store only keeps its place.
namespace DevExpress.Xpo.DB
{
    /// <summary>A data store that keeps its data in memory.</summary>
    public interface IDataStore
    {
    }

    public class InMemoryDataStore : IDataStore
    {
    }
}

namespace DevExpress.Xpo
{
    public interface IDataLayer
    {
        DB.IDataStore ConnectionProvider { get; }
    }

    /// <summary>A data layer over one data store.</summary>
    public class SimpleDataLayer : IDataLayer
    {
        public SimpleDataLayer(DB.IDataStore provider)
        {
            ConnectionProvider = provider;
        }

        public DB.IDataStore ConnectionProvider { get; private set; }
    }

    public static class XpoDefault
    {
        /// <summary>The data layer used where none is given.</summary>
        public static IDataLayer DataLayer { get; set; }
    }
}
