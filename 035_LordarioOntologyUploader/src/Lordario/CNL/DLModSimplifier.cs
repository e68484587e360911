/*
 * Rewrites a parsed DL paragraph one statement at a time, putting each statement's visitor result
 * in its place. Subsumptions whose left side is a single named instance become instance
 * assertions. Related-instance assertions wrapped in an odd number of role inversions become
 * assertions on the bare role with subject and object swapped.
 */
using System.Collections.Generic;
using Lordario.CNL.DL;
using System.Linq;

namespace Lordario.CNL
{
    partial class DLModSimplifier : GenericVisitor
    {

        /// <summary>
        /// Returns the instance only when C is an InstanceSet holding exactly one element and that
        /// element is a NamedInstance, as in {a}. A set of two instances, or any other node, gives
        /// null.
        /// </summary>
        private NamedInstance getSingleNamgedInstance( Node C )
        {

            if ( C is InstanceSet && ( C as InstanceSet ).Instances.Count == 1 && ( C as InstanceSet ).Instances[ 0 ] is NamedInstance )
                return ( C as InstanceSet ).Instances[ 0 ] as NamedInstance;

            return null;

        }


        /// <summary>
        /// Returns the one value a bound fixes by equality, or null. A BoundOr or BoundAnd with a
        /// single member recurses into it, so an Or around one "=" facet still yields that facet's
        /// value.
        /// </summary>
        private Value getSingleEqualValue( AbstractBound C )
        {
            if ( C is ValueSet )
            {
                if ( ( C as ValueSet ).Values.Count == 1 ) return ( C as ValueSet ).Values[ 0 ];
            }
            else if ( C is BoundFacets )
            {
                if ( ( C as BoundFacets ).FL.List.Count == 1 && ( C as BoundFacets ).FL.List[ 0 ].Kind == "=" ) return ( C as BoundFacets ).FL.List[ 0 ].V;
            }
            else if ( C is BoundVal )
            {
                if ( ( C as BoundVal ).Kind == "=" ) return ( C as BoundVal ).V;
            }
            else if ( C is BoundOr )
            {
                if ( ( C as BoundOr ).List.Count == 1 ) return getSingleEqualValue( ( C as BoundOr ).List.First() );
            }
            else if ( C is BoundAnd )
            {
                if ( ( C as BoundAnd ).List.Count == 1 ) return getSingleEqualValue( ( C as BoundAnd ).List.First() );
            }

            return null;
        }


        public override object Visit( Paragraph e )
        {
            var newStatements = new List<Statement>();

            foreach ( var s in e.Statements )
            {

                // A result that is a sequence of statements is spliced into the new list; a result
                // that is neither a Statement nor such a sequence is dropped.
                object result = s.accept( this );

                if ( result is Statement )
                    newStatements.Add( ( Statement ) result );

                if ( result is IEnumerable<Statement> )
                    newStatements.AddRange( ( IEnumerable<Statement> ) result );

            }


            return new Paragraph( null ) { Statements = newStatements };
        }


        public override object Visit( Subsumption e )
        {
            NamedInstance cInstance = getSingleNamgedInstance( e.C );
            NamedInstance dInstance = getSingleNamgedInstance( e.D );


            // {a} ⊑ {b} becomes a SameInstances assertion of a and b that keeps the modality. {a}
            // ⊑ D with a non-instance D goes to ConvertToAbox. Every other subsumption is returned
            // unchanged.
            if ( cInstance != null )
                if ( dInstance != null )
                    return new SameInstances( null, new InstanceList( null ) { List = new List<Instance>() { cInstance, dInstance } }, e.modality );
                else
                    return ConvertToAbox( cInstance, e.modality, e.D );

            return e;


        }


        public override object Visit( RelatedInstances e )
        {

            Node R = e.R;
            bool inverted = false;

            while ( R is RoleInversion )
            {
                R = ( R as RoleInversion ).R;
                inverted = !inverted;
            }

            if ( !inverted ) return e;

            var inverse = new RelatedInstances( null )
            {

                R = R, J = e.I, I = e.J

            };

            // Set separately because the initializer sets only the role and the two instances.
            inverse.modality = e.modality;

            return inverse;


        }






    }
}
