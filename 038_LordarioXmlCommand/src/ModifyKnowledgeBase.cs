namespace Lordario.XmlCommand
{
    /// <summary>
    /// This class has no [DataContract] and is not registered in LordarioCommands, so ToXml writes
    /// nothing for it and ParseXml never returns it.
    /// </summary>
    public class ModifyKnowledgeBase
    {
        public string OldScript { get; set; }
        public string NewScript { get; set; }
        public string NewAnnotations { get; set; }
        public string OldAnnotations { get; set; }
        public string[] Rules { get; set; }
        public string[] Constrains { get; set; }

        public string[] ToAdd;
        public string[] ToDel;

        public bool checkModalities;
        public string[] Affected;
        public bool IsMonotonicChange { get; set; }
        public bool IsAboxInsertOnly { get; set; }
        public int BulkUploadPhase;
        public bool IsRepair;

        public bool NoInstances { get; set; }
        public bool NotDeep { get; set; }
    }
}
