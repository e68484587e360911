/*
 * Kinds of transformation; values run from zero to three.
 */
namespace Cake.Transformations.Enums
{
  public enum TransformationTypes
  {
    Textual_Generation = 0,
    Custom_Transformation = 1,
    Model_Transformation = 2,
    LTL_Transformation = 3
  }
}
