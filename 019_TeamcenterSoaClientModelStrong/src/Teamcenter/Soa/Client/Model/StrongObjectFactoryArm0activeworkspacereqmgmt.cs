/*
 * Adds the constructors of the Arm0 strong classes to the base factory's shared constructor map,
 * each keyed by its type name string. Init takes a private lock, runs the base factory's Init, and
 * then fills the map only once, using a static flag.
 */
using Teamcenter.Soa.Client;
using Teamcenter.Soa.Client.Model;
using System;
using Teamcenter.Soa.Client.Model.Strong;
namespace Teamcenter.Soa.Client.Model
{
  /// <summary>
  /// This class is used to provide Strong classes.  Clients will only have a need to call the Init method.  
  /// </summary>
  public class StrongObjectFactoryArm0activeworkspacereqmgmt : StrongObjectFactory
  {
    /// <summary>
    /// Initialize the strong classe implementation.  Clients should call this method to ensure the strong classes implementation
    /// is loaded and initialized.  This should be called once per session at the start of the session.
    /// </summary>
    public static new void Init() 
    {
      // The lock makes the check of inited and the map writes one step, so two threads calling
      // Init together cannot both run the registration block.
      lock (singletonLock)
        {
          // Once inited is true, later calls do nothing; so calling Init more than once per
          // session is harmless.
          if (!inited) 
          {
            // The base factory's initialization runs before any entry is added to its map.
            StrongObjectFactory.Init();
  
            // This matches the (SoaType, string) constructor that each registered class declares;
            // GetConstructor finds the public constructor with exactly these parameter types.
            Type[] argsTypes = new Type[2]{typeof(SoaType), typeof(String)};
            // Each key is spelled the same as the class it maps to.
            StrongObjectFactory.objConstructorMap["Arm0HeaderFooterRevision"] = typeof(Arm0HeaderFooterRevision).GetConstructor(argsTypes);
            StrongObjectFactory.objConstructorMap["Arm0HtmlSpecTmplRevision"] = typeof(Arm0HtmlSpecTmplRevision).GetConstructor(argsTypes);
            StrongObjectFactory.objConstructorMap["Arm0HeaderFooterMaster"] = typeof(Arm0HeaderFooterMaster).GetConstructor(argsTypes);
            StrongObjectFactory.objConstructorMap["Arm0HtmlSpecTmplMaster"] = typeof(Arm0HtmlSpecTmplMaster).GetConstructor(argsTypes);
            StrongObjectFactory.objConstructorMap["Arm0HeaderFooterRevisionMaster"] = typeof(Arm0HeaderFooterRevisionMaster).GetConstructor(argsTypes);
            StrongObjectFactory.objConstructorMap["Arm0HtmlSpecTmplRevisionMaster"] = typeof(Arm0HtmlSpecTmplRevisionMaster).GetConstructor(argsTypes);
            StrongObjectFactory.objConstructorMap["Arm0SavedRule"] = typeof(Arm0SavedRule).GetConstructor(argsTypes);
            StrongObjectFactory.objConstructorMap["Arm0HeaderFooter"] = typeof(Arm0HeaderFooter).GetConstructor(argsTypes);
            StrongObjectFactory.objConstructorMap["Arm0HtmlSpecTmpl"] = typeof(Arm0HtmlSpecTmpl).GetConstructor(argsTypes);
            StrongObjectFactory.objConstructorMap["Arm0DerivedFrom"] = typeof(Arm0DerivedFrom).GetConstructor(argsTypes);
            StrongObjectFactory.objConstructorMap["Arm0HeaderFooterMasterS"] = typeof(Arm0HeaderFooterMasterS).GetConstructor(argsTypes);
            StrongObjectFactory.objConstructorMap["Arm0HtmlSpecTmplMasterS"] = typeof(Arm0HtmlSpecTmplMasterS).GetConstructor(argsTypes);
            StrongObjectFactory.objConstructorMap["Arm0HeaderFooterRevMasterS"] = typeof(Arm0HeaderFooterRevMasterS).GetConstructor(argsTypes);
            StrongObjectFactory.objConstructorMap["Arm0HtmlSpecTmplRevMasterS"] = typeof(Arm0HtmlSpecTmplRevMasterS).GetConstructor(argsTypes);
            StrongObjectFactory.objConstructorMap["Arm0ParagraphElement"] = typeof(Arm0ParagraphElement).GetConstructor(argsTypes);
            StrongObjectFactory.objConstructorMap["Arm0RequirementElement"] = typeof(Arm0RequirementElement).GetConstructor(argsTypes);
            StrongObjectFactory.objConstructorMap["Arm0RequirementSpecElement"] = typeof(Arm0RequirementSpecElement).GetConstructor(argsTypes);
  
            // The flag is set only after all seventeen entries are written.
            inited = true;
          }
        }
    }
    /// <summary>
    /// This lock object belongs to this class, so it serializes only this Init.
    /// </summary>
    private static readonly Object singletonLock = new object();
    private static bool inited = false; 
}
}
