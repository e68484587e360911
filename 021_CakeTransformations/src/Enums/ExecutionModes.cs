/*
 * Two ways a transformation can run: automatically or on demand.
 */
namespace Cake.Transformations.Enums
{
  public enum ExecutionModes
  {
    Automatic = 1,
    On_demand = 2
  }
}
