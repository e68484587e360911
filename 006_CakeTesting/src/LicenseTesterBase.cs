/*
 * Base class for NUnit test classes that sets a license source when an instance is built, plus
 * static helpers that delete folders kept under the roaming application data folder. The
 * constructor hands a resource string to FeatureManager.SetLicenseSource and then runs the
 * fixture-start hook. The cleanup helpers build their paths from the assembly's AssemblyCompany
 * attribute, and from its simple name or AssemblyTitle. NUnit asserts guard each lookup, so
 * missing metadata fails the calling test instead of returning a value.
 */
#region Using Directives

using Cake.Testing.Properties;

using NUnit.Framework;

using System.IO;
using System.Reflection;
using System.Windows;

using Trc.Licensing;

#endregion

namespace Cake.Testing
{
  public class LicenseTesterBase
  {
    public LicenseTesterBase()
    {
      // The license source is set before the fixture-start hook runs, so anything that hook
      // triggers already sees it.
      FeatureManager.SetLicenseSource( Resources.LICENSE_SOURCE );
      OnTestFixtureStarting();
    }

    public void OnTestFixtureStarting()
    {
      InitializeUriResolver();
    }

    private static void InitializeUriResolver()
    {
      var app = Application.Current;
    }

    public void OnTestStarting()
    {
    }

    /// <summary>
    /// Deletes the whole company folder, such as ApplicationData\Acme, which includes the subfolder
    /// of every assembly under it. If that folder is absent, nothing happens.
    /// </summary>
    public static void RemoveAllTemporaryFilesFromCompanyAssembly( Assembly assembly, bool throwExceptionInCaseOfErrorWhileDeleting )
    {
      Assert.IsNotNull( assembly );
      var companyName = GetCompanyNameFromAssemblyInfo( assembly );
      Assert.IsFalse( string.IsNullOrWhiteSpace( companyName ) );
      var folderbase = System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData );
      Assert.IsNotNull( folderbase );
      var fullLanreroTemporalFolder = Path.Combine( folderbase, companyName );
      if ( Directory.Exists( fullLanreroTemporalFolder ) )
      {
        SafeDeleteFolder( fullLanreroTemporalFolder, throwExceptionInCaseOfErrorWhileDeleting );
      }
    }

    /// <summary>
    /// Tries ApplicationData\Company\AssemblyName first. Only when that folder is missing does it
    /// try the title path, so at most one folder is deleted. For example, with name Foo.Tests and
    /// title Foo Tests, the second path is checked only if the first does not exist.
    /// </summary>
    public static void RemoveAllTemporaryFilesFromAssembly( Assembly assembly, bool throwExceptionInCaseOfErrorWhileDeleting )
    {
      Assert.IsNotNull( assembly );
      var companyName = GetCompanyNameFromAssemblyInfo( assembly );
      Assert.IsFalse( string.IsNullOrWhiteSpace( companyName ) );
      var assemblyName = GetAssemblyName( assembly );

      var folderbase = System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData );
      Assert.IsNotNull( folderbase );
      var fullLanreroTemporalFolder = Path.Combine( folderbase, companyName, assemblyName );
      if ( Directory.Exists( fullLanreroTemporalFolder ) )
      {
        SafeDeleteFolder( fullLanreroTemporalFolder, throwExceptionInCaseOfErrorWhileDeleting );
      }
      else
      {
        // The title lookup asserts that an AssemblyTitle attribute exists, so an assembly without
        // one fails here. A blank title is only skipped.
        var assemblyTitle = GetTitleFromAssemblyInfo( assembly );
        if ( !string.IsNullOrWhiteSpace( assemblyTitle ) )
        {
          fullLanreroTemporalFolder = Path.Combine( folderbase, companyName, assemblyTitle );
          if ( Directory.Exists( fullLanreroTemporalFolder ) )
          {
            SafeDeleteFolder( fullLanreroTemporalFolder, throwExceptionInCaseOfErrorWhileDeleting );
          }
        }
      }
    }

    /// <summary>
    /// The delete is recursive. When the flag is false, any exception is swallowed and the folder
    /// may be left partly deleted.
    /// </summary>
    private static void SafeDeleteFolder( string fullLanreroTemporalFolder, bool throwExceptionInCaseOfErrorWhileDeleting )
    {
      try
      {
        Directory.Delete( fullLanreroTemporalFolder, true );
      }
      catch
      {
        if ( throwExceptionInCaseOfErrorWhileDeleting )
        {
          // A bare throw rethrows the original exception with its stack trace intact.
          throw;
        }
      }
    }

    protected static string GetAssemblyName( Assembly assembly )
    {
      var assemblyName = assembly.GetName();
      Assert.IsNotNull( assemblyName );
      var assemblyNameStr = assemblyName.Name;
      Assert.IsNotNull( assemblyNameStr );
      return assemblyNameStr;
    }

    protected static string GetCompanyNameFromAssemblyInfo( Assembly assembly )
    {
      // Inherited attributes are included and only the first one is used. A failed assert throws
      // NUnit's assertion exception, which fails the calling test.
      var attributes = assembly.GetCustomAttributes( typeof ( AssemblyCompanyAttribute ), true );
      Assert.IsTrue( attributes != null && attributes.Length > 0 && attributes[0] != null );
      var companyAttribute = attributes[ 0 ] as AssemblyCompanyAttribute;
      Assert.IsNotNull( companyAttribute );
      return companyAttribute.Company;
    }

    protected static string GetTitleFromAssemblyInfo( Assembly assembly )
    {
      var attributes = assembly.GetCustomAttributes( typeof ( AssemblyTitleAttribute ), true );
      Assert.IsTrue( attributes != null && attributes.Length > 0 && attributes[0] != null );
      var assemblyTitleAttribute = attributes[ 0 ] as AssemblyTitleAttribute;
      Assert.IsNotNull( assemblyTitleAttribute );
      return assemblyTitleAttribute.Title;
    }
  }
}
