/*
 * Tests how CommandLineParser splits a command line into parameters: whitespace outside quotes
 * separates them, quotes are stripped and keep spaces and the name separator inside one value, and
 * a name=value pair yields a name.
 */
using System.Linq;
using Ralbevel.Commandline;
using Xunit;

namespace PhotoMizer3.Tests
{
    public class CommandLineParserTests
    {
        [Fact]
        public void GetParameters_SplitsAtWhiteSpaceOutsideQuotes()
        {
            var parameters = new CommandLineParser("  app.exe \"C:\\My Pictures\\a b.jpg\"   size=\"10 px\" ").GetParameters().ToList();

            // Indexes count parameters from zero in order, and the runs of spaces at both ends and
            // in between produce no empty parameters.
            Assert.Equal(new[] { 0, 1, 2 }, parameters.Select(p => p.Index));
            Assert.Equal(new string[] { null, null, "size" }, parameters.Select(p => p.Name));
            Assert.Equal(new[] { "app.exe", "C:\\My Pictures\\a b.jpg", "10 px" }, parameters.Select(p => p.Value));
        }

        [Fact]
        public void GetParameters_SeparatorInsideQuotesDoesNotSplit()
        {
            var parameter = new CommandLineParser("\"a=b\"").GetParameters().Single();

            Assert.Null(parameter.Name);
            Assert.Equal("a=b", parameter.Value);
        }

        [Theory]
        [InlineData("")]
        [InlineData("\"\"")]
        public void GetParameters_EmptyTextGivesNoParameter(string text)
        {
            // Both an empty line and a bare pair of quotes give no parameter at all.
            Assert.Empty(new CommandLineParser(text).GetParameters());
        }
    }
}
