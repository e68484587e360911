/*
 * Checks that each command and result type in Lordario.XmlCommand that ToXml can write survives
 * ToXml followed by ParseXml. The types are found by reflection and built with defaults, and the
 * result is compared by its XML. Field values are then checked for one filled SaveChanges.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Lordario.XmlCommand;
using Xunit;

namespace Lordario.Tests
{
    public class XmlCommandTests
    {
        /// <summary>A default instance, its enum properties set to a defined value.</summary>
        static object NewCommand(Type type)
        {
            var command = Activator.CreateInstance(type);
            foreach (var p in type.GetProperties().Where(p => p.PropertyType.IsEnum && p.CanWrite))
                p.SetValue(command, Enum.GetValues(p.PropertyType).GetValue(0), null);
            return command;
        }

        [Fact]
        public void EachCommandAndResultRoundTrips()
        {
            var registered = typeof(LordarioCommands).Assembly.GetTypes()
                .Where(t => t.Namespace == "Lordario.XmlCommand" && t.IsDefined(typeof(DataContractAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(NewCommand).Where(o => LordarioCommands.ToXml(o) != "").ToList();
            // Requiring more than 30 types makes the test fail if the reflection filter matches
            // almost nothing.
            Assert.True(registered.Count > 30);
            foreach (var command in registered)
            {
                var parsed = LordarioCommands.ParseXml(LordarioCommands.ToXml(command));
                Assert.IsType(command.GetType(), parsed);
                // Comparing the two XML texts checks the round trip without relying on equality
                // members of the command types.
                Assert.Equal(LordarioCommands.ToXml(command), LordarioCommands.ToXml(parsed));
            }

            var save = (SaveChanges)LordarioCommands.ParseXml(LordarioCommands.ToXml(new SaveChanges { ToAdd = new[] { "Every cat is an animal." }, IsRepair = true }));
            Assert.Equal("Every cat is an animal.", save.ToAdd.Single());
            Assert.True(save.IsRepair);
        }
    }
}
