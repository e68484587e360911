/*
 * Three named failover levels the client can choose between, ordered strong, normal, weak.
 */
namespace Lordario.Client
{
    public enum ClientFailover
    {
        Strong,
        Normal,
        Weak
    }
}
