// Stand-in for the Teamcenter SOA client's strong classes (a host system that can't be had here):
// only the parent classes the generated strong model classes derive from.
namespace Teamcenter.Soa.Client.Model.Strong
{
    public class ImanRelation : ModelObject
    {
        public ImanRelation(SoaType type, string uid) : base(type, uid) { }
    }

    public class Dataset : ModelObject
    {
        public Dataset(SoaType type, string uid) : base(type, uid) { }
    }

    public class Awb0ConditionalElement : ModelObject
    {
        public Awb0ConditionalElement(SoaType type, string uid) : base(type, uid) { }
    }

    public class ExportTemplate : ModelObject
    {
        public ExportTemplate(SoaType type, string uid) : base(type, uid) { }
    }

    public class ExportTemplateMaster : ModelObject
    {
        public ExportTemplateMaster(SoaType type, string uid) : base(type, uid) { }
    }

    public class ExportTemplateMasterS : ModelObject
    {
        public ExportTemplateMasterS(SoaType type, string uid) : base(type, uid) { }
    }

    public class ExportTemplateRevision : ModelObject
    {
        public ExportTemplateRevision(SoaType type, string uid) : base(type, uid) { }
    }

    public class ExportTemplateRevisionMaster : ModelObject
    {
        public ExportTemplateRevisionMaster(SoaType type, string uid) : base(type, uid) { }
    }

    public class ExportTemplateRevMasterS : ModelObject
    {
        public ExportTemplateRevMasterS(SoaType type, string uid) : base(type, uid) { }
    }
}
