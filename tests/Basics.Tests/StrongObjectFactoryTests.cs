/*
 * Checks the Teamcenter strong-type factory: after the Init call, CreateObject given a type name
 * and a uid returns an object that casts to the matching strong class. Property values set as
 * strings read back typed, so "7" comes back as the int 7.
 */
using Teamcenter.Soa.Client.Model;
using Teamcenter.Soa.Client.Model.Strong;
using Xunit;

namespace Basics.Tests
{
    public class StrongObjectFactoryTests
    {
        [Fact]
        public void CreatedObjectAnswersItsTypedProperties()
        {
            StrongObjectFactoryArm0activeworkspacereqmgmt.Init();
            var rule = (Arm0SavedRule)StrongObjectFactory.CreateObject(new SoaType("Arm0SavedRule"), "rule1");
            rule.SetPropertyValue("arm0RuleScope", "global");
            var relation = (Arm0DerivedFrom)StrongObjectFactory.CreateObject(new SoaType("Arm0DerivedFrom"), "rel1");
            relation.SetPropertyValue("arm0FulltextFrozenIndex", "7");
            Assert.Equal("global", rule.Arm0RuleScope);
            Assert.Equal(7, relation.Arm0FulltextFrozenIndex);
        }
    }
}
