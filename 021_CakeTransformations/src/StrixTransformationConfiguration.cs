using Cake.Engine;
using Cake.Transformations.Base;
using Cake.Transformations.Transformations.Executable.Resources;
using System;
using System.Collections.Generic;
using System.Text;

namespace Cake.Transformations
{
	/// <summary>
	/// The configuration for the StrixTransformation.
	/// </summary>
	/// <seealso cref="TransformationConfigurationBase" />
	public class StrixTransformationConfiguration : TransformationConfigurationBase
	{
		#region Fields

		/// <summary>
		/// The public key RSA path.
		/// </summary>
		private string _PublicKeyRSAPath;

		/// <summary>
		/// The PublicKeyRSAPath property name
		/// </summary>
		private const string PublicKeyRSAPathPropertyName = nameof(PublicKeyRSAPath);

		/// <summary>
		/// The IP machine.
		/// </summary>
		private string _IPMachine;

		/// <summary>
		/// The IPMachine property name
		/// </summary>
		private const string IPMachinePropertyName = nameof(IPMachine);

		/// <summary>
		/// The input LTL formula as string
		/// </summary>
		private string _InputLTLFormulaAsString;

		/// <summary>
		/// The InputLTLFormulaAsString property name
		/// </summary>
		private const string InputLTLFormulaAsStringPropertyName = nameof(InputLTLFormulaAsString);

		/// <summary>
		/// The input variables of the LTL formula
		/// </summary>
		private string _InputLTLFormulaInputVariables;

		/// <summary>
		/// The InputLTLFormulaInputVariables property name
		/// </summary>
		private const string InputLTLFormulaInputVariablesPropertyName = nameof(InputLTLFormulaInputVariables);

		/// <summary>
		/// The output variables of the LTL formula
		/// </summary>
		private string _InputLTLFormulaOutputVariables;

		/// <summary>
		/// The InputLTLFormulaOutputVariables property name
		/// </summary>
		private const string InputLTLFormulaOutputVariablesPropertyName = nameof(InputLTLFormulaOutputVariables);

		/// <summary>
		/// The input LTL formula as cake artifacts
		/// </summary>
		private IEnumerable<Artifact> _InputLTLFormulaAsCakeArtifacts;

		/// <summary>
		/// The InputLTLFormulaAsCakeArtifacts property name
		/// </summary>
		private const string InputLTLFormulaAsCakeArtifactsPropertyName = nameof(InputLTLFormulaAsCakeArtifacts);

		/// <summary>
		/// The input LTL formula as SRL artifacts
		/// </summary>
		private IEnumerable<SRL.ResourceShape.Artifact> _InputLTLFormulaAsSRLArtifacts;

		/// <summary>
		/// The InputLTLFormulaAsSRLArtifacts property name
		/// </summary>
		private const string InputLTLFormulaAsSRLArtifactsPropertyName = nameof(InputLTLFormulaAsSRLArtifacts);

		#endregion Fields

		#region Properties

		/// <summary>
		/// Gets the public key RSA path.
		/// </summary>
		/// <value>
		/// The public key RSA path.
		/// </value>
		public string PublicKeyRSAPath
		{
			get => _PublicKeyRSAPath;
			private set
			{
				_PublicKeyRSAPath = value;
				OnPropertyChanged(PublicKeyRSAPathPropertyName);
			}
		}

		/// <summary>
		/// Gets the IP machine.
		/// </summary>
		/// <value>
		/// The IP machine.
		/// </value>
		public string IPMachine
		{
			get => _IPMachine;
			private set
			{
				_IPMachine = value;
				OnPropertyChanged(IPMachinePropertyName);
			}
		}

		/// <summary>
		/// Gets the input LTL formula as string.
		/// </summary>
		/// <value>
		/// The input LTL formula as string.
		/// </value>
		public string InputLTLFormulaAsString
		{
			get => _InputLTLFormulaAsString;
			private set
			{
				_InputLTLFormulaAsString = value;
				OnPropertyChanged(InputLTLFormulaAsStringPropertyName);
			}
		}

		/// <summary>
		/// Gets or sets the input variables of the LTL formula.
		/// </summary>
		/// <value>
		/// The input variables of the LTL formula.
		/// </value>
		public string InputLTLFormulaInputVariables
		{
			get => _InputLTLFormulaInputVariables;
			// Unlike the other properties, this setter is public because the variables are
			// assigned from outside rather than through a Set method.
			set
			{
				_InputLTLFormulaInputVariables = value;
				OnPropertyChanged(InputLTLFormulaInputVariablesPropertyName);
			}
		}

		/// <summary>
		/// Gets or sets the output variables of the LTL formula.
		/// </summary>
		/// <value>
		/// The output variables of the LTL formula.
		/// </value>
		public string InputLTLFormulaOutputVariables
		{
			get => _InputLTLFormulaOutputVariables;
			set
			{
				_InputLTLFormulaOutputVariables = value;
				OnPropertyChanged(InputLTLFormulaOutputVariablesPropertyName);
			}
		}

		/// <summary>
		/// Gets the input LTL formula as cake artifacts.
		/// </summary>
		/// <value>
		/// The input LTL formula as cake artifacts.
		/// </value>
		public IEnumerable<Artifact> InputLTLFormulaAsCakeArtifacts
		{
			get => _InputLTLFormulaAsCakeArtifacts;
			private set
			{
				_InputLTLFormulaAsCakeArtifacts = value;
				OnPropertyChanged(InputLTLFormulaAsCakeArtifactsPropertyName);
			}
		}

		/// <summary>
		/// Gets the input LTL formula as SRL artifacts.
		/// </summary>
		/// <value>
		/// The input LTL formula as SRL artifacts.
		/// </value>
		public IEnumerable<SRL.ResourceShape.Artifact> InputLTLFormulaAsSRLArtifacts
		{
			get => _InputLTLFormulaAsSRLArtifacts;
			private set
			{
				_InputLTLFormulaAsSRLArtifacts = value;
				OnPropertyChanged(InputLTLFormulaAsSRLArtifactsPropertyName);
			}
		}
		#endregion Properties


		/// <summary>
		/// Initializes a new instance of the <see cref="StrixTransformationConfiguration"/> class.
		/// </summary>
		public StrixTransformationConfiguration(string name, string description) : base(null, name, description, true)
		{

		}

		/// <summary>
		/// Sets the public key path.
		/// </summary>
		/// <param name="publicKeyRSA">The public key path.</param>
		public void SetPublicKeyRSA(string publicKeyRSA)
		{
			PublicKeyRSAPath = publicKeyRSA;
		}
		/// <summary>
		/// Sets the IP machine.
		/// </summary>
		/// <param name="iPMachine">The ip machine.</param>
		public void SetIPMachine(string iPMachine)
		{
			IPMachine = iPMachine;
		}
		/// <summary>
		/// Determines whether [is configuration valid].
		/// </summary>
		/// <param name="log">The log.</param>
		/// <returns>
		///   <c>true</c> if [is configuration valid]; otherwise, <c>false</c>.
		/// </returns>
		public override bool IsConfigurationValid(out string log)
		{
			log = string.Empty;
			StringBuilder sb = new StringBuilder();


			// The additional check runs first and also refreshes IsAdditionalConfigurationCorrect
			// as a side effect.
			bool adaptionalCnfigurationIsCorrect = IsAdditionalConfigurationValid();
			bool isInputLTLFormulaAsStringValid = !string.IsNullOrWhiteSpace(InputLTLFormulaAsString);
			// The artifact inputs count as valid when they are non-null, even if empty; only the
			// string input is checked for content.
			bool isInputLTLFormulaAsCakeArtifactValid = InputLTLFormulaAsCakeArtifacts != null;
			bool isInputLTLFormulaAsSRLArtifactValid = InputLTLFormulaAsSRLArtifacts != null;

			// Any one of the three input forms is enough; they are alternatives, not all required.
			bool isInputLTLFormulaValid = isInputLTLFormulaAsStringValid
				|| isInputLTLFormulaAsCakeArtifactValid
				|| isInputLTLFormulaAsSRLArtifactValid;


			// Both the remote settings (key path and machine) and at least one formula input are
			// needed. Example: key path set, machine blank, string formula set gives false.
			IsCorrectlyConfigured = adaptionalCnfigurationIsCorrect && isInputLTLFormulaValid;
			if (!IsCorrectlyConfigured)
			{
				// Each blank remote setting adds its own log line, so both messages can appear
				// together.
				if (!adaptionalCnfigurationIsCorrect)
				{
					if (string.IsNullOrWhiteSpace(PublicKeyRSAPath))
					{
						_ = sb.AppendLine(ExecutableResources.StrixPublicKeyRSAPathEmpty);

					}
					if (string.IsNullOrWhiteSpace(IPMachine))
					{
						_ = sb.AppendLine(ExecutableResources.StrixIPMachineEmpty);

					}
				}

				if (!isInputLTLFormulaValid)
				{
					// These branches only run when all three input checks are false, so none of
					// the combinations below can match and no message about the formula input is
					// ever logged.
					if (!isInputLTLFormulaAsStringValid
						&& (isInputLTLFormulaAsCakeArtifactValid
						&& isInputLTLFormulaAsSRLArtifactValid))
					{
						_ = sb.AppendLine(ExecutableResources.StrixInputFormulaAsStringEmpty);
					}
					else
					{
						if ((isInputLTLFormulaAsStringValid == true)
							 && (isInputLTLFormulaAsCakeArtifactValid == false)
							 && (isInputLTLFormulaAsSRLArtifactValid == true))
						{
							_ = sb.AppendLine(ExecutableResources.StrixInputFormulaAsCakeArtifact);

						}
						else
						{
							if ((isInputLTLFormulaAsStringValid == true)
								&& (isInputLTLFormulaAsCakeArtifactValid == true)
								&& (isInputLTLFormulaAsSRLArtifactValid == false))
							{
								_ = sb.AppendLine(ExecutableResources.StrixInputFormulaAsSRLArtifact);

							}
						}
					}
				}
			}
			// Empty when the configuration is valid; otherwise it holds one line for each message
			// appended above.
			log = sb.ToString();
			return IsCorrectlyConfigured;
		}

		/// <summary>
		/// Determines whether [is additional configuration valid].
		/// </summary>
		/// <returns>
		///   <c>true</c> if [is additional configuration valid]; otherwise, <c>false</c>.
		/// </returns>
		public override bool IsAdditionalConfigurationValid()
		{
			// Both the key path and the machine must be non-blank; whitespace-only counts as
			// missing.
			IsAdditionalConfigurationCorrect = !string.IsNullOrWhiteSpace(PublicKeyRSAPath) && !string.IsNullOrWhiteSpace(IPMachine);

			return IsAdditionalConfigurationCorrect;
		}

		/// <summary>
		/// Sets the input LTL formula as string.
		/// </summary>
		/// <param name="inputLTLFormulaAsString">The input LTL formula as string.</param>
		public override void SetInputAsString(string inputLTLFormulaAsString)
		{
			InputLTLFormulaAsString = inputLTLFormulaAsString;
		}

		/// <summary>
		/// Input as strings is not supported by this configuration.
		/// </summary>
		/// <param name="inputAsStrings">The input as strings.</param>
		public override void SetInputAsStrings(IEnumerable<string> inputAsStrings)
		{
			// Only a single string formula or artifact lists can be used; callers that set a list
			// of strings get NotSupportedException.
			throw new NotSupportedException();
		}

		/// <summary>
		/// A single CAKE artifact is rejected; use SetInputAsCakeArtifacts with a one-element list
		/// instead.
		/// </summary>
		public override void SetInputAsCakeArtifact(Artifact inputAsCakeArtifact)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Sets the input LTL formula as cake artifacts.
		/// </summary>
		/// <param name="inputAsCakeArtifacts">The input as cake artifacts.</param>
		public override void SetInputAsCakeArtifacts(IEnumerable<Artifact> inputAsCakeArtifacts)
		{
			InputLTLFormulaAsCakeArtifacts = inputAsCakeArtifacts;
		}

		/// <summary>
		/// Input as a single SRL artifact is not supported by this configuration.
		/// </summary>
		/// <param name="inputAsSRLArtifact">The input as SRL artifact.</param>
		public override void SetInputAsSRLArtifact(SRL.ResourceShape.Artifact inputAsSRLArtifact)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Sets the input LTL formula as SRL artifacts.
		/// </summary>
		/// <param name="inputAsSRLArtifacts">The input as SRL artifacts.</param>
		public override void SetInputAsSRLArtifacts(IEnumerable<SRL.ResourceShape.Artifact> inputAsSRLArtifacts)
		{
			InputLTLFormulaAsSRLArtifacts = inputAsSRLArtifacts;
		}
	}
}
