/*
 * Holds a typed configuration passed to the constructor for derived transformations; disposal runs
 * the base disposal, then clears the reference, so Configuration returns null afterwards.
 */
namespace Cake.Transformations.Base
{
	internal abstract class TransformationBaseWithConfiguration<T> : TransformationBase where T : TransformationConfigurationBase
	{
		private T _Configuration;
		protected T Configuration
		{
			get
			{
				return _Configuration;
			}
		}

		public TransformationBaseWithConfiguration(T configuration)
		{
			_Configuration = configuration;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			_Configuration = null;
		}
	}
}
