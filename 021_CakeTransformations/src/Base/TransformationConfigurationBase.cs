/*
 * Abstract base for a transformation's settings. It holds the engine, a name, a description and
 * three status flags, and each property setter raises PropertyChanged with that property's name so
 * bound views can refresh. Subclasses supply the two validation checks and six input setters,
 * which take a string, a Cake.Engine artifact or an SRL.ResourceShape artifact, either singly or
 * as a sequence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Cake.Engine;

using SRL.ResourceShape;

namespace Cake.Transformations.Base
{
  public abstract class TransformationConfigurationBase : INotifyPropertyChanged, IDisposable
  {
    /// <summary>
    /// Engine given to the constructor; internal, so other code in this assembly can reach it.
    /// </summary>
    internal CAKEEngine _Engine;

    private String _Name;

    private const String NamePropertyName = "Name";

    private String _Description;

    private const String DescriptionPropertyName = "Description";

    private bool _NeedsAdditionalConfiguration = default;

    public const string NeedsAdditionalConfigurationPropertyName = "NeedsAdditionalConfiguration";

    private bool _IsCorrectlyConfigured = default;

    public const string IsCorrectlyConfiguredPropertyName = "IsCorrectlyConfigured";

    private bool _IsAdditionalConfigurationCorrect = default;

    private const string IsAdditionalConfigurationCorrectPropertyName = "IsAdditionalConfigurationCorrect";

    /// <summary>
    /// Subclasses decide whether the main configuration is valid and return their message text
    /// through log.
    /// </summary>
    public abstract bool IsConfigurationValid(out string log);

    public abstract bool IsAdditionalConfigurationValid();

    public abstract void SetInputAsString(string inputAsString);

    public abstract void SetInputAsStrings(IEnumerable<string> inputAsStrings);

    public abstract void SetInputAsCakeArtifact(Cake.Engine.Artifact inputAsCakeArtifact);

    public abstract void SetInputAsCakeArtifacts(IEnumerable<Cake.Engine.Artifact> inputAsCakeArtifacts);

    public abstract void SetInputAsSRLArtifact(SRL.ResourceShape.Artifact inputAsSRLArtifact);

    public abstract void SetInputAsSRLArtifacts(IEnumerable<SRL.ResourceShape.Artifact> inputAsSRLArtifacts);

    public String Name
    {
      get => this._Name;
      set
      {
        this._Name = value;
        this.OnPropertyChanged(NamePropertyName);
      }
    }
    public String Description
    {
      get => this._Description;
      set
      {
        this._Description = value;
        this.OnPropertyChanged(DescriptionPropertyName);
      }
    }
    public bool NeedsAdditionalConfiguration
    {
      get => this._NeedsAdditionalConfiguration;
      // Private setter that only the constructor uses, so the value stays fixed after
      // construction.
      private set
      {
        this._NeedsAdditionalConfiguration = value;
        this.OnPropertyChanged(NeedsAdditionalConfigurationPropertyName);
      }
    }

    public bool IsCorrectlyConfigured
    {
      get => this._IsCorrectlyConfigured;
      set
      {
        this._IsCorrectlyConfigured = value;
        this.OnPropertyChanged(IsCorrectlyConfiguredPropertyName);
      }
    }

    public bool IsAdditionalConfigurationCorrect
    {
      get => this._IsAdditionalConfigurationCorrect;
      set
      {
        this._IsAdditionalConfigurationCorrect = value;
        this.OnPropertyChanged(IsAdditionalConfigurationCorrectPropertyName);
      }
    }

    public TransformationConfigurationBase(CAKEEngine engine, String name, String description, bool needsAdditionalConfiguration)
    {
      this._Engine = engine;
      this.Name = name;
      this.Description = description;
      this.NeedsAdditionalConfiguration = needsAdditionalConfiguration;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The null-conditional call skips raising the event when no handler is attached, as during
    /// construction.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #region IDisposable Support
    /// <summary>
    /// Set once, on the first Dispose; later calls do nothing.
    /// </summary>
    private bool disposedValue = false; // To detect redundant calls

    /// <summary>
    /// Only marks the object disposed; overrides can release their own resources and then call
    /// this.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!this.disposedValue)
      {
        this.disposedValue = true;
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
    }
    #endregion
  }
}
