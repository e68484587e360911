/*
 * Which items a transformation covers: all, the selected ones, or the newest.
 */
namespace Cake.Transformations.Enums
{
  public enum Scopes
  {
    All = 1,
    Selected = 2,
    Newest = 3
  }
}
