/*
 * An abstract disposable base declares six run operations, each returning a string, several
 * strings, one or more engine artifacts, or one or more resource-shape artifacts, and handing back
 * a log and the results gathered so far through out parameters. Derived classes implement the runs
 * and extend disposal by overriding the protected Dispose(bool) hook, which the public Dispose
 * calls with true.
 */
using Cake.Engine;
using System;
using System.Collections.Generic;

namespace Cake.Transformations.Base
{
	/// <summary>
	/// Base class for Transformations, defines the extension points the Transformations must override.
	/// </summary>
	public abstract class TransformationBase : IDisposable
	{
		/// <summary>
		/// Set by the first Dispose(bool) call, so later calls do nothing in this class.
		/// </summary>
		private bool disposedValue;

		public abstract string RunForString(out string log, out IEnumerable<string> allTransformationsSoFar);
		public abstract IEnumerable<string> RunForStrings(out string log, out IEnumerable<string> allTransformationsSoFar);
		public abstract Artifact RunForCAKEArtifact(out string log, out IEnumerable<Artifact> allTransformationsSoFar);
		public abstract IEnumerable<Artifact> RunForCAKEArtifacts(out string log, out IEnumerable<Artifact> allTransformationsSoFar);
		public abstract SRL.ResourceShape.Artifact RunForSRLArtifact(out string log, out IEnumerable<SRL.ResourceShape.Artifact> allTransformationsSoFar);
		public abstract IEnumerable<SRL.ResourceShape.Artifact> RunForSRLArtifacts(out string log, out IEnumerable<SRL.ResourceShape.Artifact> allTransformationsSoFar);

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
		}
	}
}
