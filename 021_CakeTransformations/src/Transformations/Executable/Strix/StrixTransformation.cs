using Cake.Engine;
using Cake.Transformations.Base;
using Cake.Transformations.Transformations.Executable.Resources;
using Cake.Transformations.Utils;
using Core.Logging;
using SRL.ResourceShape;
using SRL.Utils;
using Strix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Cake.Transformations.Transformations.Executable.Strix
{
	/// <summary>
	/// Transformation that runs Strix
	/// </summary>
	internal class StrixTransformation : TransformationBaseWithConfiguration<StrixTransformationConfiguration>
	{
		/// <summary>
		/// The {0} is filled with a freshly generated identifier, so each result artifact gets its
		/// own name.
		/// </summary>
		private const string ArtifactNameFormat = "Strix - Execution Result ({0})";

		public StrixTransformation(StrixTransformationConfiguration configuration) : base(configuration)
		{

		}

		/// <summary>
		/// Obtains and sets the inputVariables, outputVariables and ltlFormula parameters for the given
		/// transformation and artifacts configuration
		/// </summary>
		/// <param name="ltlFormula">The LTL formula being obtained</param>
		/// <param name="inputVariables">The input (uncontrollable) variables for the given formula, separated by ',' and
		/// in tool format</param>
		/// <param name="outputVariables">The output (controllable) variables for the given formula, separated by ',' and
		/// in tool format</param>
		/// <param name="variablesToParsed">A dictionary containing a map of the original names of the variables to the parsed</param>
		/// <param name="parsedToVariables">A dictionary containing a map of the parsed names of the variables to the original</param>
		/// <param name="log">The log of the operation performed</param>
		/// <returns>True if successful, false if something went wrong</returns>
		private bool GetInputAndOutputVariables(out string ltlFormula, out string inputVariables, out string outputVariables, out Dictionary<string, string> variablesToParsed, out Dictionary<string, string> parsedToVariables, out string log)
		{
			// Out parameters must be assigned on every path. Empty defaults mean a missing source
			// yields an empty list rather than null.
			inputVariables = string.Empty;
			outputVariables = string.Empty;
			log = string.Empty;

			//Initialize the two dictionaries
			variablesToParsed = new Dictionary<string, string>();
			parsedToVariables = new Dictionary<string, string>();

			//Gets the inputVariables and outputVariables
			if (Configuration.InputLTLFormulaAsSRLArtifacts?.Count() > 0)
			{
				// Each artifact contributes its whole property text, and ToHashSet drops only
				// identical strings. So "a,b" and "b" both survive here and are deduplicated
				// later, after splitting.
				inputVariables = string.Join(
					",",
					Configuration.InputLTLFormulaAsSRLArtifacts
					.Select(art => art.GetPropertyByKey("inputVariables")?.Value)
					.Where(s => !string.IsNullOrWhiteSpace(s))
					?.ToHashSet());

				outputVariables = string.Join(
					",",
					Configuration.InputLTLFormulaAsSRLArtifacts
					.Select(art => art.GetPropertyByKey("outputVariables")?.Value)
					.Where(s => !string.IsNullOrWhiteSpace(s))
					?.ToHashSet());
			}
			else if (Configuration.InputLTLFormulaAsCakeArtifacts?.Count() > 0)
			{
				inputVariables = string.Join(
					",",
					Configuration.InputLTLFormulaAsCakeArtifacts
					.Select(art => art.get_MetaPropertiesByTagFirstMeta("inputVariables", false)?.ValueAsString)
					.Where(s => !string.IsNullOrWhiteSpace(s))
					?.ToHashSet());

				outputVariables = string.Join(
					",",
					Configuration.InputLTLFormulaAsCakeArtifacts
					.Select(art => art.get_MetaPropertiesByTagFirstMeta("outputVariables", false)?.ValueAsString)
					.Where(s => !string.IsNullOrWhiteSpace(s))
					?.ToHashSet());
			}
			else
			{
				inputVariables = Configuration.InputLTLFormulaInputVariables;
				outputVariables = Configuration.InputLTLFormulaOutputVariables;
			}

			// Inputs are numbered before outputs, so inputs "x,y" with output "z" become var0,
			// var1 and var2. Both calls share the dictionaries so that numbering continues.
			inputVariables = VariablesToAcceptedFormat(
				inputVariables,
				ref variablesToParsed,
				ref parsedToVariables);

			outputVariables = VariablesToAcceptedFormat(
				outputVariables,
				ref variablesToParsed,
				ref parsedToVariables);

			//Obtains the ltlFormula and replace occurrences of the variables for the new names
			ltlFormula = Configuration.InputLTLFormulaAsString;
			if (variablesToParsed != null && variablesToParsed.Count > 0)
			{
				foreach (KeyValuePair<string, string> variable in variablesToParsed)
				{
					//Regular expression to replace variable oldName with newName without messing with words with similar names
					string regexStr = $"\\b{variable.Key}\\b";
					string replaceStr = variable.Value;
					// The 500 ms timeout makes a runaway match throw, and RunForString catches
					// that as an unexpected error.
					ltlFormula = Regex.Replace(
						ltlFormula,
						regexStr,
						replaceStr,
						RegexOptions.None,
						TimeSpan.FromMilliseconds(500));
				}
			}

			return true;
		}

		/// <summary>
		/// Parses a string containing variables separated by ',' to the accepted format
		/// Var1, Var2 => var0, var1
		/// Var1_1, Var2_1, Var1_2, Var2_2 => var0, var1, var2, var3 (without duplications)
		/// </summary>
		/// <param name="variablesString">The variables string to parse</param>
		/// <param name="variablesToParsed">A dictionary containing a map of the original names of the variables to the parsed</param>
		/// <param name="parsedToVariables">A dictionary containing a map of the parsed names of the variables to the original</param>
		/// <returns>The variables string in accepted input format</returns>
		private static string VariablesToAcceptedFormat(
			string variablesString,
			ref Dictionary<string, string> variablesToParsed,
			ref Dictionary<string, string> parsedToVariables)
		{
			// Null or whitespace input returns an empty string and leaves the dictionaries
			// unchanged.
			string str = string.Empty;

			// Only variablesToParsed is created when missing, so parsedToVariables must be
			// non-null on entry.
			if (variablesToParsed == null)
			{
				variablesToParsed = new Dictionary<string, string>();
			}

			if (!string.IsNullOrWhiteSpace(variablesString))
			{
				string[] variablesArr = null;
				// A list without commas is taken as one trimmed name.
				if (variablesString.Contains(","))
				{
					// Trimming comes after the whitespace filter and before deduplication, so " a"
					// and "a" collapse into one entry.
					variablesArr = variablesString
						.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries)
						.Where(s => !String.IsNullOrWhiteSpace(s))
						.Select(s => s.Trim())
						.ToHashSet()
						.ToArray();
				}
				else
				{
					variablesArr = new string[] { variablesString.Trim() };
				}

				string[] newVarsArray = new string[variablesArr.Length];

				int j = 0;
				int i = -1;
				foreach (var variable in variablesArr)
				{
					i++;

					// j only grows and skips numbers taken by an earlier call. After inputs used
					// var0 and var1, outputs start at var2.
					while (parsedToVariables.ContainsKey($"var{j.ToString()}"))
					{
						j++;
					}

					// If the variable doesn't already exists
					if (!variablesToParsed.ContainsKey(variable))
					{
						variablesToParsed.Add(variable, $"var{j.ToString()}");
						parsedToVariables.Add($"var{j.ToString()}", variable);
					}

					newVarsArray[i] = variablesToParsed[variable];
				}

				// The result is joined with ", " while the input was split on ",", so the output
				// parses again under the same rule.
				str = string.Join(", ", newVarsArray);
			}

			return str;
		}

		//Bolzano's Theorem
		private string BolzanoTheoremOverSpecifications(string specification, string inputVariables, string outputVariables, int numberOfFormulasToPartA, int numberOfFormulasToPartB, int limitOfElementsAlreadyAnalized, int comeFromRealizable, int discardedElements)
		{
			string log = string.Empty;
			string ltlFormula = string.Empty;

			if (!string.IsNullOrWhiteSpace(specification) &&
				!string.IsNullOrWhiteSpace(inputVariables) && !string.IsNullOrWhiteSpace(outputVariables))
			{
				//Dividing the set of requirements to divide recursively
				string[] delimiterSpecification1 = new string[] { "&&" };
				string[] delimiterSpecification2 = new string[] { "&" };
				// Only "&&" separates requirements; a single "&" stays inside one requirement.
				string[] setOfRequirements = specification.Split(delimiterSpecification1, StringSplitOptions.RemoveEmptyEntries);

				int numberOfElementesToComputeThisIteration = 0;
				// Selects how many elements this step works on, taken from the half that led here.
				if (comeFromRealizable == 2)
				{
					numberOfElementesToComputeThisIteration = numberOfFormulasToPartB;
				}
				else if (comeFromRealizable == 1)
				{
					numberOfElementesToComputeThisIteration = numberOfFormulasToPartA;
				}
				else if (comeFromRealizable == 0)
				{
					numberOfElementesToComputeThisIteration = setOfRequirements.Length;
				}
				// With one element left, that requirement is reported; the last element of the
				// split list is the one named.
				if (numberOfElementesToComputeThisIteration == 1)
				{
					log = string.Format(
						ExecutableResources.StrixUnrealizableErrorLogFormat,
						setOfRequirements[setOfRequirements.Length - 1]);
					return log;
				}

				// This is the ceiling of half: 5 elements give 3, 4 give 2, and 1 gives 1.
				int partition = (int)Math.Ceiling((decimal)numberOfElementesToComputeThisIteration / 2);
				string partA = string.Empty;
				string partB = string.Empty;
				string[] arrayA = new string[setOfRequirements.Length];
				string[] arrayB = new string[setOfRequirements.Length];

				int A_formula_to_A_end = 0;
				int B_formula_to_B_end = 0;
				// A partition below 2 means at most two elements are in play. Part B is then the
				// whole list, or its first two elements.
				if (partition < 2)
				{
					// The specification is reduced to one formula
					if (discardedElements != 0 && comeFromRealizable == 1)
					{
						A_formula_to_A_end = partition;
						partA = string.Join("&&", setOfRequirements, 0, discardedElements + A_formula_to_A_end);

						for (int i = 0; i < A_formula_to_A_end + discardedElements; i++)
						{
							arrayA[i] = setOfRequirements[i];
						}

						B_formula_to_B_end = (numberOfElementesToComputeThisIteration - partition);
						for (int i = 0; i < setOfRequirements.Length; i++)
						{
							arrayB[i] = setOfRequirements[i];
						}
						partB = string.Join("&&", setOfRequirements, 0, setOfRequirements.Length);
					}
					else if (discardedElements != 0 && comeFromRealizable != 1)
					{
						A_formula_to_A_end = partition;
						partA = string.Join("&&", setOfRequirements, 0, discardedElements + A_formula_to_A_end);

						for (int i = 0; i < A_formula_to_A_end + discardedElements; i++)
						{
							arrayA[i] = setOfRequirements[i];
						}

						B_formula_to_B_end = (numberOfElementesToComputeThisIteration - partition);
						for (int i = 0; i < setOfRequirements.Length; i++)
						{
							arrayB[i] = setOfRequirements[i];
						}
						partB = string.Join("&&", setOfRequirements, 0, setOfRequirements.Length);
					}
					else
					{
						A_formula_to_A_end = partition;
						// Join over a single string returns that string unchanged.
						partA = string.Join("&&", setOfRequirements[0]);
						arrayA[0] = partA;

						B_formula_to_B_end = (numberOfElementesToComputeThisIteration - partition);
						for (int i = 0; i < 2; i++)
						{
							arrayB[i] = setOfRequirements[i];
						}
						partB = string.Join("&&", setOfRequirements, 0, 2);
					}
				}
				else
				{
					A_formula_to_A_end = partition;
					// The B count overlaps A by one element: 5 elements give A=3 and B=3.
					B_formula_to_B_end = (numberOfElementesToComputeThisIteration - partition) + 1;
					if (comeFromRealizable == 2)
					{
						// Is recursive mode and part B unrealizableBool
						int partALength = 0;
						if (discardedElements != 0)
						{
							// The division is integer division. With A=3, B=3 and 2 discarded, the
							// prefix is 3+1+2=6 elements long.
							partALength = A_formula_to_A_end + B_formula_to_B_end / 2 + discardedElements;
						}
						else
						{
							partALength = A_formula_to_A_end + B_formula_to_B_end / 2;
						}

						for (int i = 0; i < partALength; i++)
						{
							arrayA[i] = setOfRequirements[i];
						}
						partA = string.Join("&&", setOfRequirements, 0, partALength);


						for (int i = 0; i < setOfRequirements.Length; i++)
						{
							arrayB[i] = setOfRequirements[i];
						}
						partB = string.Join("&&", setOfRequirements, 0, setOfRequirements.Length);
					}
					else if (comeFromRealizable == 0)
					{
						// Recursive mode activated
						for (int i = 0; i < partition; i++)
						{
							arrayA[i] = setOfRequirements[i];
						}
						partA = string.Join("&&", setOfRequirements, 0, partition);

						for (int i = 0; i < setOfRequirements.Length; i++)
						{
							arrayB[i] = setOfRequirements[i];
						}
						partB = string.Join("&&", setOfRequirements, 0, setOfRequirements.Length);
					}
					else if (discardedElements != 0)
					{
						for (int i = 0; i < partition + discardedElements; i++)
						{
							arrayA[i] = setOfRequirements[i];
						}
						partA = string.Join("&&", setOfRequirements, 0, partition + discardedElements);

						for (int i = 0; i < setOfRequirements.Length; i++)
						{
							arrayB[i] = setOfRequirements[i];
						}
						partB = string.Join("&&", setOfRequirements, 0, setOfRequirements.Length);
					}
					else
					{
						for (int i = 0; i < partition; i++)
						{
							arrayA[i] = setOfRequirements[i];
						}
						partA = string.Join("&&", setOfRequirements, 0, partition);

						for (int i = 0; i < setOfRequirements.Length; i++)
						{
							arrayB[i] = setOfRequirements[i];
						}
						partB = string.Join("&&", setOfRequirements, 0, setOfRequirements.Length);
					}
				}

				ltlFormula = StrixClient.Run(Configuration.IPMachine, Configuration.PublicKeyRSAPath, partA, inputVariables, outputVariables);
				//Parsing of the result
				if (string.IsNullOrWhiteSpace(ltlFormula))
				{
					StringBuilder strBuild = new StringBuilder();
					strBuild.AppendLine(ExecutableResources.StrixErrorInFormula);
					strBuild.AppendLine(ExecutableResources.StrixSpecification);
					strBuild.AppendLine(specification);
					strBuild.AppendLine(ExecutableResources.StrixInputVariables);
					strBuild.AppendLine(inputVariables);
					strBuild.AppendLine(ExecutableResources.StrixOutputVariables);
					strBuild.AppendLine(outputVariables);
					strBuild.AppendLine();
					strBuild.AppendLine(ExecutableResources.StrixInfoWhenSyntaxError);
					log = strBuild.ToString();
				}
				else
				{//Syntax is reached
					string patternRealizable = @"\b(REALIZABLE)\b";
					if (string.IsNullOrEmpty(Regex.Match(ltlFormula, patternRealizable, RegexOptions.None, TimeSpan.FromMilliseconds(500)).Value))
					{
						//Not realized, we're checking if there is no solution due to a formula
						//Searches were the real array ending is, because this is intended to be used with little arrays, this would have the same impact that to use arrays with a huge number of elements null
						int lastElementOfArray = 0;
						// FindIndex returns the first unused slot, which is the length of the
						// filled prefix. A result of -1 means every slot is filled.
						lastElementOfArray = Array.FindIndex(arrayA, i => i == null || i.Length == 0);
						if (lastElementOfArray == -1)
						{
							lastElementOfArray = arrayA.Length;
						}

						//Oneself formula that has no solution
						if (limitOfElementsAlreadyAnalized != 0 && lastElementOfArray - 1 - limitOfElementsAlreadyAnalized == 1)
						{
							log = string.Format(
								ExecutableResources.StrixUnrealizableErrorLogFormat,
								arrayA[lastElementOfArray - 1]);

						}
						else
						{
							log = this.BolzanoTheoremOverSpecifications(partA, inputVariables, outputVariables, A_formula_to_A_end, B_formula_to_B_end, limitOfElementsAlreadyAnalized, 1, discardedElements);
						}
					}
					else
					{
						//Realized, we are checking which of the two parts and carrying out the new partition
						//Searches were the real array ending is, because this is intended to be used with little arrays, this would have the same impact that to use arrays with a huge number of elements null
						int lastElementOfArray = 0;
						lastElementOfArray = Array.FindIndex(arrayA, i => i == null || i.Length == 0);
						if (lastElementOfArray == -1)
						{
							lastElementOfArray = arrayA.Length;
						}

						//If the realized occurred in the part A
						if (limitOfElementsAlreadyAnalized < lastElementOfArray - 1)
						{
							limitOfElementsAlreadyAnalized = lastElementOfArray - 1;
						}

						// Each realizable step adds A-1 to the discarded count, and that count
						// widens the prefixes built by later calls.
						discardedElements = discardedElements + A_formula_to_A_end - 1;
						log = this.BolzanoTheoremOverSpecifications(partB, inputVariables, outputVariables, A_formula_to_A_end, B_formula_to_B_end, limitOfElementsAlreadyAnalized, 2, discardedElements);
					}
				}
			}
			return log;
		}

		public override string RunForString(out string log, out IEnumerable<string> allTransformationsSoFar)
		{
			string executionResult = string.Empty;
			StringBuilder strBuild = new StringBuilder();

			allTransformationsSoFar = null;

			try
			{
				string inputVariables = string.Empty;
				string outputVariables = string.Empty;

				if (Configuration.IsConfigurationValid(out log))
				{
					string ltlFormula = string.Empty;
					if (GetInputAndOutputVariables(
						out ltlFormula,
						out inputVariables,
						out outputVariables,
						out var variablesToParsed,
						out var parsedToVariables,
						out log))
					{
						//Check if the request is realizable
						//Message given after ending the execution
						executionResult = StrixClient.Run(Configuration.IPMachine, Configuration.PublicKeyRSAPath, ltlFormula, inputVariables, outputVariables);
						string realizableBool = "\\b(REALIZABLE)\\b";
						// The bisection runs when Strix finds the whole specification not realizable.
						if (string.IsNullOrEmpty(Regex.Match(executionResult, realizableBool, RegexOptions.None, TimeSpan.FromMilliseconds(500)).Value))
						{
							//Recursive call
							executionResult = this.BolzanoTheoremOverSpecifications(ltlFormula, inputVariables, outputVariables, 0, 0, 0, 0, 0);
						}


						// A result equal to the formula-error text is treated as no result; the
						// comparison ignores case.
						if (!string.IsNullOrWhiteSpace(executionResult) &&
							string.Compare(executionResult, ExecutableResources.StrixErrorInFormula, ignoreCase: true) == 0)
						{
							executionResult = null;
						}

						if (string.IsNullOrWhiteSpace(executionResult))
						{
							strBuild.AppendLine(ExecutableResources.StrixErrorInFormula);
						}
						else
						{

							// Maps each varN back to its original name. The \b anchors stop var1
							// from matching inside var10.
							foreach (KeyValuePair<string, string> pair in variablesToParsed)
							{
								//Regular expression to replace variable pair.Value with pair.Key without messing with words with similar names
								string regexStr = $"\\b{pair.Value}\\b";
								string replaceStr = pair.Key;
								executionResult = Regex.Replace(
									executionResult,
									regexStr,
									replaceStr,
									RegexOptions.None,
									TimeSpan.FromMilliseconds(500));
							}
						}

						// The single string result is also the only entry of
						// allTransformationsSoFar; it stays null when there is no result.
						if (!string.IsNullOrWhiteSpace(executionResult))
						{
							allTransformationsSoFar = new List<string>() { executionResult };
						}
					}
					else
					{
						strBuild.AppendLine(string.Format(ExecutableResources.StrixErrorGettingInputAndOutputVariablesFormat, log));
					}
				}
				else
				{
					strBuild.AppendLine(string.Format(ExecutableResources.StrixInvalidConfigurationFormat, log));
				}
			}
			catch (Exception e)
			{
				CoreLog.GetInstance().WriteException(e);
				strBuild.AppendLine(ExecutableResources.StrixUnexpectedError);
			}
			finally
			{
				// The finally block replaces any log set earlier, so only the messages gathered in
				// strBuild reach the caller.
				log = strBuild.ToString();
			}

			return executionResult;
		}

		public override IEnumerable<string> RunForStrings(out string log, out IEnumerable<string> allTransformationsSoFar)
		{
			throw new NotSupportedException();
		}

		public override Cake.Engine.Artifact RunForCAKEArtifact(out string log, out IEnumerable<Cake.Engine.Artifact> allTransformationsSoFar)
		{
			throw new NotSupportedException();
		}

		public override IEnumerable<Cake.Engine.Artifact> RunForCAKEArtifacts(out string log, out IEnumerable<Cake.Engine.Artifact> allTransformationsSoFar)
		{
			throw new NotSupportedException();
		}

		public override SRL.ResourceShape.Artifact RunForSRLArtifact(out string log, out IEnumerable<SRL.ResourceShape.Artifact> allTransformationsSoFar)
		{
			IEnumerable<SRL.ResourceShape.Artifact> result = RunForSRLArtifacts(out log, out allTransformationsSoFar);
			// RunForSRLArtifacts returns an empty list instead of null, so this yields null when
			// no artifact was produced.
			if (result is null)
			{
				return null;
			}
			else
			{
				return result.FirstOrDefault();
			}
		}

		public override IEnumerable<SRL.ResourceShape.Artifact> RunForSRLArtifacts(out string log, out IEnumerable<SRL.ResourceShape.Artifact> allTransformationsSoFar)
		{
			List<SRL.ResourceShape.Artifact> artifacts = new List<SRL.ResourceShape.Artifact>();

			log = string.Empty;
			allTransformationsSoFar = null;
			SRL.ResourceShape.Artifact artifact;
			SRL.ResourceShape.Artifact allTransformationArtifact;
			List<SRL.ResourceShape.Artifact> allTransformationsArtifacts = null;

			string executionResult = string.Empty;

			StringBuilder strBuild = new StringBuilder();

			if (Configuration != null)
			{
				artifact = new SRL.ResourceShape.Artifact()
				{
					Type = SRLShapeConstants.EngineeringStudioWorkproductArtifactType
				};
				if (string.IsNullOrWhiteSpace(artifact.Identifier))
				{
					artifact.Identifier = Guid.NewGuid().ToString();
				}

				artifact.Name = string.Format(ArtifactNameFormat, artifact.Identifier);

				try
				{
					// Each description is wrapped in parentheses and joined with " && ", so the
					// later split sees one requirement per artifact.
					if (Configuration.InputLTLFormulaAsSRLArtifacts?.Count() > 0)
					{
						foreach (SRL.ResourceShape.Artifact art in Configuration.InputLTLFormulaAsSRLArtifacts)
						{
							if (!(art is null) && !string.IsNullOrWhiteSpace(art.Description))
							{
								if (strBuild.Length > 0)
								{
									strBuild.Append(" && ");
									strBuild.AppendFormat("({0})", art.Description);
								}
								else
								{
									strBuild.AppendFormat("({0})", art.Description);
								}

								// Inputs are marked as processed as they are read, before the run,
								// so they stay marked even if it fails.
								art.AddProperty(
									new Property(
										"ProcessedByTransformation", true.ToString()), false);
							}
						}
					}

					// The combined formula is given to the configuration before the run; it is
					// empty when no SRL artifact has a description.
					Configuration.SetInputAsString(strBuild.ToString());
					executionResult = RunForString(out log, out IEnumerable<string> allTransformationsArtifactsSoFar);
					if(!(allTransformationsArtifactsSoFar is null) && allTransformationsArtifactsSoFar.Count() > 0)
					{
						allTransformationsArtifacts = new List<SRL.ResourceShape.Artifact>();
						foreach (string s in allTransformationsArtifactsSoFar)
						{
							allTransformationArtifact = new SRL.ResourceShape.Artifact()
							{
								Type = SRLShapeConstants.EngineeringStudioWorkproductArtifactType
							};
							if (string.IsNullOrWhiteSpace(allTransformationArtifact.Identifier))
							{
								allTransformationArtifact.Identifier = Guid.NewGuid().ToString();
							}

							// Side artifacts reuse the main artifact's identifier in their name,
							// which ties them to that result.
							allTransformationArtifact.Name = string.Format(ArtifactNameFormat, artifact.Identifier);
							allTransformationArtifact.Description = s;
							allTransformationsArtifacts.Add(allTransformationArtifact);
						}
					}
				}
				catch (Exception e)
				{
					CoreLog.GetInstance().WriteException(e);
					log = e.Message;
				}

				// No artifact is added for an empty result, so the caller gets an empty list,
				// never null.
				if (!string.IsNullOrWhiteSpace(executionResult))
				{
					artifact.Description = executionResult;
					artifact.AddProperty(
						new Property(
							"fromArtifactIds",
							UtilsForTransformations.GetIdentifiersFromArtifacts(
								Configuration.InputLTLFormulaAsSRLArtifacts)),
						false);
					artifacts.Add(artifact);
				}

				allTransformationsSoFar = allTransformationsArtifacts;
			}

			return artifacts;
		}
	}
}
