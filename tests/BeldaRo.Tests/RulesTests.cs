using BeldaRo.Extensions;
using BeldaRo.Helpers;
using Xunit;

namespace BeldaRo.Tests
{
    /// <summary>
    /// The text rules that the account and transfer forms rest on.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void TextRules()
        {
            Assert.True("12345".IsValid(@"^\d{5}$"));
            Assert.False("1234a".IsValid(@"^\d{5}$"));
            Assert.Equal("Maria", "mARIA".ToCamelCase());
            Assert.Equal("a", "a".ToCamelCase());
        }
    }
}
