using System.ComponentModel;
using System.Linq;
using Xunit;

namespace Mivifen.Isp.Tests
{
    /// <summary>
    /// The options page as the host uses it: its grid, file pickers and resolved tool locations.
    /// </summary>
    public class ToolsOptionsTests
    {
        [Fact]
        public void GridShowsEverySettingWithTextFromResources()
        {
            var properties = TypeDescriptor.GetProperties(new ToolsOptions()).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable).ToList();

            Assert.Equal(17, properties.Count);
            foreach (var property in properties)
            {
                Assert.DoesNotContain("ToolsOptions_", property.DisplayName + property.Description);
                Assert.False(string.IsNullOrEmpty(property.DisplayName), property.Name);
                Assert.False(string.IsNullOrEmpty(property.Description), property.Name);
                Assert.Contains(property.Category, new[] { "General", "Paths", "Checker options" });
            }
        }
    }
}
