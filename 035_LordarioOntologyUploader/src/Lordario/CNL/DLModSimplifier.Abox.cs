using System.Collections.Generic;
using System.Linq;
using Lordario.CNL.DL;

// The tests call the simplifier, which is internal to the library.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo( "Lordario.Tests" )]

namespace Lordario.CNL
{
    partial class DLModSimplifier
    {
        /// <summary>
        /// Restates "{I} ⊑ D" as assertions about I: a conjunction gives one assertion per
        /// conjunct, ∃R.{J} gives R(I, J), ∃R with a single equal value V gives R(I, V), and any
        /// other concept D gives D(I). Each assertion keeps the modality of the subsumption.
        /// </summary>
        private object ConvertToAbox( NamedInstance I, Statement.Modality modality, Node D )
        {
            if ( D is ConceptAnd )
            {
                var result = new List<Statement>();
                foreach ( var c in ( D as ConceptAnd ).Exprs )
                {
                    object r = ConvertToAbox( I, modality, c );
                    if ( r is Statement ) result.Add( ( Statement ) r );
                    else result.AddRange( ( IEnumerable<Statement> ) r );
                }
                return result;
            }

            if ( D is SomeRestriction )
            {
                NamedInstance J = getSingleNamgedInstance( ( D as SomeRestriction ).C );
                if ( J != null )
                {
                    // Visiting the new assertion turns an inverted role round.
                    var related = new RelatedInstances( null ) { R = ( D as SomeRestriction ).R, I = I, J = J };
                    related.modality = modality;
                    return Visit( related );
                }
            }

            if ( D is SomeValueRestriction )
            {
                Value V = getSingleEqualValue( ( D as SomeValueRestriction ).B );
                if ( V != null )
                    return new InstanceValue( null ) { R = ( D as SomeValueRestriction ).R, I = I, V = V, modality = modality };
            }

            return new InstanceOf( null ) { C = D, I = I, modality = modality };
        }
    }
}
