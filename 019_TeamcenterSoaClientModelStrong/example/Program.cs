// Example: the strong model classes of Teamcenter's requirements management (019). It does the
// Teamcenter client's part: registers the strong classes, creates the objects of a server response
// through the object factory and fills their properties (the stand-in's SetPropertyValue in place
// of the server's answer), then reads them through the typed getters. The requirement's text may
// be given as argument.
using System;
using Teamcenter.Soa.Client.Model;
using Teamcenter.Soa.Client.Model.Strong;

static class Program
{
    static void Main(string[] args)
    {
        StrongObjectFactoryArm0activeworkspacereqmgmt.Init();
        ModelObject requirement = StrongObjectFactory.CreateObject(new SoaType("Arm0RequirementElement"), "req-1");
        requirement.SetPropertyValue("arm0Number", "REQ-001");
        requirement.SetPropertyValue("arm0ClearText", args.Length > 0 ? args[0] : "The pump shall stop when the tank is empty.");
        ModelObject rule = StrongObjectFactory.CreateObject(new SoaType("Arm0SavedRule"), "rule-1");
        rule.SetPropertyValue("arm0RuleScope", "Project");
        rule.SetPropertyValue("arm0RuleType", "Export");
        ModelObject derivedFrom = StrongObjectFactory.CreateObject(new SoaType("Arm0DerivedFrom"), "rel-1");
        derivedFrom.SetPropertyValue("arm0FulltextFrozenIndex", "3");

        var element = (Arm0RequirementElement)requirement;
        Console.WriteLine("{0} {1}: number {2}, text \"{3}\"", element.GetType().Name, element.Uid, element.Arm0Number, element.Arm0ClearText);
        var savedRule = (Arm0SavedRule)rule;
        Console.WriteLine("{0} {1}: scope {2}, type {3}", savedRule.GetType().Name, savedRule.Uid, savedRule.Arm0RuleScope, savedRule.Arm0RuleType);
        var relation = (Arm0DerivedFrom)derivedFrom;
        Console.WriteLine("{0} {1}: frozen index {2}", relation.GetType().Name, relation.Uid, relation.Arm0FulltextFrozenIndex);
    }
}
