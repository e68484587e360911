/*
 * The two LTL implementation modes, Acacia and Strix.
 */
namespace Cake.Transformations.Transformations.LTL.Implementation
{
  public enum Modes
  {
    Acacia,
    Strix
  }
}
