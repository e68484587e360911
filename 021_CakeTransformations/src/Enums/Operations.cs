/*
 * How a transformation's output is applied: add, replace or synchronize.
 */
namespace Cake.Transformations.Enums
{
  public enum Operations
  {
    Add = 1,
    Replace = 2,
    Synchronize = 3
  }
}
