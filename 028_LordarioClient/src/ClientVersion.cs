/*
 * A serializable four-part version number. The public fields are the data members, and the
 * constructor sets them in the order major, minor, build, revision.
 */
using System.Runtime.Serialization;

namespace Lordario.Client
{
    [DataContract]
    public class ClientVersion
    {
        [DataMember]
        public int Major;
        [DataMember]
        public int Minor;
        [DataMember]
        public int Build;
        [DataMember]
        public int Revision;

        public ClientVersion(int major, int minor, int build, int revision)
        {
            this.Major = major;
            this.Minor = minor;
            this.Build = build;
            this.Revision = revision;
        }
    }
}
