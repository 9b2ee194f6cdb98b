/*
 * Checks that building a DescriptionSetter writes the runtime text into all three
 * WelcomeContainers made before it, including one made while IsInDesignTool was true, and that
 * only the last of them raises PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using HelloSilverlight.Ext;
using HelloSilverlight.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class HelloSilverlightTests
    {
        [Fact]
        public void DescriptionSetterPutsTheClientTextIntoEveryContainerAndNotifiesTheLast()
        {
            // The first container keeps designer data after the flag is reset, so the flag counts
            // when a container is built.
            DesignerProperties.IsInDesignTool = true;
            var designed = new WelcomeContainer();
            DesignerProperties.IsInDesignTool = false;
            var first = new WelcomeContainer { Description = "first" };
            var last = new WelcomeContainer { Description = "last" };
            var changes = new List<string>();
            foreach (var container in new[] { designed, first, last })
            {
                container.PropertyChanged += (sender, e) => changes.Add((sender == last ? "last " : "other ") + e.PropertyName);
            }
            Assert.Equal("This is designer-friendly data.", designed.Description);
            Assert.Equal("first", first.Description);

            // Only the construction matters. Afterwards all three containers hold the runtime
            // text, yet the changes list gets a single entry, from the last container.
            new DescriptionSetter();

            Assert.Equal(new[] { "last Description" }, changes);
            Assert.All(new[] { designed, first, last }, container => Assert.Equal("This is the Silverlight runtime.", container.Description));
            Assert.Equal("This is the server runtime.", DescriptionSource.GetDescription(false));
        }
    }
}
