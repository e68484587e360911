/*SampleExendingCAKE*/
using System;
using System.Collections.Generic;
using System.Linq;
using SRLV2;
using Cake.Indexer.PatternsTree;
using Cake.Engine;

namespace Cake.Indexer.SampleExtensionLibrary
{
    /// <summary>
    /// Rewrites an artifact's relationships. It links the trigger and the reaction element along
    /// their parent-child chain. It replaces a "decelerate" kinematics relationship with explicit
    /// acceleration, zero and unit terms. It adds time facts when "immediately" is present.
    /// Messages are appended to log.
    /// </summary>
    public class CCCFormalization
    {
        /// <summary>
        /// Set from the artifact's engine on each call that gets past both null checks, and read
        /// for the hierarchy lookup; being static, it is shared by all callers and keeps the engine
        /// of the last such call.
        /// </summary>
        static CAKEEngine CAKEEngine;
        /// <summary>
        /// The same artifact reference comes back on every path, including null input; the problems
        /// this method checks for are reported by appending to log, not by throwing.
        /// </summary>
        public static Artifact Formalize(AuthoringInfo indexingInfo, Artifact artifactToUse, ref string log)
        {
            if ( indexingInfo != null)
            {
                if (artifactToUse != null)
                {
                    CAKEEngine = artifactToUse.Engine;

                    Cake.Engine.RSHP topologyRSHP = null;
                    Cake.Engine.RSHP kinematicsRSHP = null;
                    Cake.Engine.Term conceptTrigger = null;
                    Cake.Engine.Term conceptReactionElement = null;
                    Cake.Engine.KE quantifierDecelerate = null;
                    Cake.Engine.KE quantifierImmediately = null;
                    Cake.Engine.Term acceleration = null;
                    Cake.Engine.Term zero = null;
                    Cake.Engine.Term measurementUnit = null;

                    Cake.Engine.Term timeElement = null;
                    Cake.Engine.Term sec = null;

                    // If several relationships share one of these kind codes, the last one in
                    // RSHPs wins, because each match overwrites the variable.
                    foreach (Cake.Engine.RSHP item in artifactToUse.RSHPs)
                    {
                        if (item.Kind.JC == 5554)
                            topologyRSHP = item;
                        else if (item.Kind.JC == 1000231)
                            kinematicsRSHP = item;
                    }

                    // Every Term and KE read by the two later blocks is filled only inside this
                    // branch, so when it is skipped those blocks find their conditions unmet and
                    // add nothing.
                    if (topologyRSHP != null && kinematicsRSHP != null)
                    {
                        // Takes the first KE with concept order 1 that has a term; the break stops
                        // the loop at that match.
                        foreach (Cake.Engine.KE item in topologyRSHP.KEs)
                        {
                            if (item.Concept_order == 1)
                                if (item.Term != null)
                                {
                                    conceptTrigger = item.Term;
                                    break;
                                }
                        }

                        // This loop has no break, so for each order the last matching KE wins;
                        // orders 2 and 3 count only when the term's normalized name is exactly
                        // "decelerate" or "immediately".
                        foreach (Cake.Engine.KE item in kinematicsRSHP.KEs)
                        {
                            if (item.Concept_order == 1)
                                if (item.Term != null)
                                    conceptReactionElement = item.Term;
                            if (item.Concept_order == 2)
                                if (item.Term != null)
                                    if (item.Term.NormalizedName == "decelerate")
                                        quantifierDecelerate = item;

                            if (item.Concept_order == 3)
                                if (item.Term != null)
                                    if (item.Term.NormalizedName == "immediately")
                                        quantifierImmediately = item;
                        }


                        // The trigger is checked first, so when both are missing only the trigger
                        // message is logged.
                        if (conceptTrigger == null)
                            log += "\nTrigger Variable Not found\n";
                        else if (conceptReactionElement == null)
                            log += "\nReaction Element Not found\n";
                        else
                        {
                            // Uses the shared static engine assigned above to get the parent-child
                            // terms between the reaction element and the trigger.
                            HashSet<Cake.Engine.Term> hierarchy = CAKEEngine.SCM_Parent_ChildHierarchy(conceptReactionElement, conceptTrigger);

                            List<Cake.Engine.Term> hell = null;

                            // Needs at least two terms, since one aggregation is made per adjacent
                            // pair.
                            if (hierarchy != null && hierarchy.Count() != 0 && hierarchy.Count() != 1)
                            {
                                hell = hierarchy.ToList();

                                // Walks adjacent pairs: with 4 terms, i runs from 0 to 2 and
                                // creates 3 aggregations, each passing the later element first,
                                // e.g. (hell[1], hell[0]); null entries skip only their own pairs.
                                for (int i = 0; i <= hell.Count-2; i++)
                                {
                                    if (hell[i + 1] != null && hell[i] != null)
                                    {
                                        artifactToUse.Engine.CreateAggregationRSHP(hell[i + 1], hell[i], artifactToUse);
                                    }
                                }
                            }
                        }
                    }
                    else
                        log += "\nNot fullfilled Requirements\n";



                    // Runs even when the trigger was not found, but needs the reaction element.
                    if (kinematicsRSHP != null && quantifierDecelerate != null && conceptReactionElement != null)
                    {
                        // The three terms are fetched by name with the last argument false, and
                        // the relationship is rebuilt only when all three come back non-null.
                        acceleration = artifactToUse.Engine.Term("a", artifactToUse.Engine.MeasurementUnitType, false);
                        zero = artifactToUse.Engine.Term("0", artifactToUse.Engine.NumberType, false);
                        measurementUnit = artifactToUse.Engine.Term("m/s2", artifactToUse.Engine.MeasurementUnitType, false);

                        if (acceleration != null && zero != null && measurementUnit != null)
                        {
                            // The original kinematics relationship is removed before its
                            // replacement is built; the local variable still refers to it, so the
                            // "immediately" check below still sees it as non-null.
                            kinematicsRSHP.Remove();

                            // The replacement composition relationship pairs the reaction element
                            // with the acceleration term.
                            Cake.Engine.RSHP decelerateRSHP = new Cake.Engine.RSHP(artifactToUse, artifactToUse.Engine.Semantics_Composition);

                            Cake.Engine.KE accelerateConcept = new Cake.Engine.KE(decelerateRSHP, conceptReactionElement, 1, 1);
                            Cake.Engine.KE accelerateValue = new Cake.Engine.KE(decelerateRSHP, acceleration, 2, 2);

                            // Looked up by kind code; if it is null, the composition above stays
                            // but no description relationship is added.
                            Cake.Engine.SemanticItem decelerateSemantic = artifactToUse.Engine.SemanticItemFromJC(505);
                            
                            if (decelerateSemantic != null)
                            {
                                Cake.Engine.RSHP decelerateDescription = new Cake.Engine.RSHP(artifactToUse, decelerateSemantic);

                                // Describes acceleration with zero and the "m/s2" term; the unit
                                // KE gets 10 as its first number, as the "s" KE does in the
                                // dimension-value relationship below.
                                Cake.Engine.KE decelerateConcetp = new Cake.Engine.KE(decelerateDescription, acceleration, 1, 3);
                                Cake.Engine.KE decelerateInitialValue = new Cake.Engine.KE(decelerateDescription, zero, 2, 4);
                                Cake.Engine.KE decelerateFinalValue = new Cake.Engine.KE(decelerateDescription, measurementUnit, 10, 5);
                            }



                        }
                    }


                    if (kinematicsRSHP != null && quantifierImmediately != null)
                    {
                        // zero and acceleration keep the values from the deceleration block when
                        // it ran and are fetched here otherwise, so this block works whether or
                        // not that one did.
                        timeElement = artifactToUse.Engine.Term("t", artifactToUse.Engine.MeasurementUnitType, false);
                        if (zero == null)
                        {
                            zero = artifactToUse.Engine.Term("0", artifactToUse.Engine.NumberType, false);
                        }

                        if (acceleration == null)
                        {
                            acceleration = artifactToUse.Engine.Term("a", artifactToUse.Engine.MeasurementUnitType, false);
                        }

                        sec = artifactToUse.Engine.Term("s", artifactToUse.Engine.MeasurementUnitType, false);


                        // acceleration is not part of this check; it is tested only for the
                        // "since" relationship, so the dimension-value relationship can still be
                        // added without it.
                        if (timeElement != null && zero != null && sec != null)
                        {
                            Cake.Engine.SemanticItem sinceSemantic = artifactToUse.Engine.SemanticItemFromJC(1000264);
                            if (sinceSemantic != null && acceleration != null)
                            {
                                Cake.Engine.RSHP sinceRSHP = new Cake.Engine.RSHP(artifactToUse, sinceSemantic);

                                // acceleration is reused from the "decelerate" block, or fetched
                                // above when that block did not run.
                                Cake.Engine.KE accelerateKE = new Cake.Engine.KE(sinceRSHP, acceleration, 1, 1);
                                Cake.Engine.KE timeObjectKE = new Cake.Engine.KE(sinceRSHP, timeElement, 2, 2);
                                
                            }


                            // Links the time term to zero and the "s" term, independently of
                            // whether the "since" relationship was created.
                            Cake.Engine.SemanticItem DimensionValueSemantic = artifactToUse.Engine.SemanticItemFromJC(501);
                            if (DimensionValueSemantic != null)
                            {
                                Cake.Engine.RSHP DimensionValueRSHP = new Cake.Engine.RSHP(artifactToUse, DimensionValueSemantic);

                                Cake.Engine.KE timeObjectKE = new Cake.Engine.KE(DimensionValueRSHP, timeElement, 1, 1);
                                Cake.Engine.KE startValueKE = new Cake.Engine.KE(DimensionValueRSHP, zero, 2, 2);
                                Cake.Engine.KE valueTypeKE = new Cake.Engine.KE(DimensionValueRSHP, sec, 10, 3);
                            }
                        }
                    }
                }
                else
                    log += "\nEmpty artifact to use\n";
            }
            else
                log += "\nEmpty indexingInfo\n";

            // Because the artifact is returned on failure paths too, callers must read log to tell
            // whether anything changed.
            return artifactToUse;
        }
    }
}
