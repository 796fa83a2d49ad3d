/*
 * Exercises LicenseOverviewViewModel.LoadLicenses against a catalogue file whose path comes from
 * the REGSYS_LICENSE_INFO environment variable. xUnit builds a new instance for each test and
 * calls Dispose afterwards, so every test gets its own temporary file and view model, and Dispose
 * clears the variable and deletes the file. The view model starts with one licence, so a test can
 * tell whether a load replaced, cleared or kept its lists.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Ralbevel.ApplicationUtils;
using SyreFen.ViewModels;
using Xunit;

namespace PhotoMizer3.Tests
{
    public class LicenseOverviewViewModelTests : IDisposable
    {
        /// <summary>
        /// Retro has both a currency-specific price and a plain price, Tilt only a plain price plus
        /// licence requirements, and one teaser app sits outside the data section.
        /// </summary>
        private const string Catalogue =
            "<Catalogue><Data>" +
            "<Item><Name>Retro</Name><Id>RetroPackage</Id><Currency>EUR</Currency><Url_EUR>9,99 EUR</Url_EUR><Price>12.99</Price><Url>http://buy.example/retro</Url></Item>" +
            "<Item><Name>Tilt</Name><Id>TiltShiftPackage</Id><Currency>USD</Currency><Price>4.99</Price><Url>http://buy.example/tilt</Url>" +
            "<req_any_licenses>A;B</req_any_licenses><req_all_licenses>C</req_all_licenses></Item>" +
            "</Data><Teasers><App><Name>Cam</Name><Id>CamApp</Id><Price>1.99</Price><Url>http://buy.example/cam</Url></App></Teasers></Catalogue>";

        /// <summary>
        /// Path.GetTempFileName creates an empty file, so the path exists before a test writes to
        /// it.
        /// </summary>
        private readonly string file = Path.GetTempFileName();
        private readonly LicenseOverviewViewModel viewModel = new LicenseOverviewViewModel
        {
            Licenses = new ObservableCollection<LicenseViewModel> { new LicenseViewModel(0, true) },
            Teasers = new ObservableCollection<LicenseViewModel>()
        };

        public LicenseOverviewViewModelTests()
        {
            Environment.SetEnvironmentVariable("REGSYS_LICENSE_INFO", file);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("REGSYS_LICENSE_INFO", null);
            File.Delete(file);
        }

        [Fact]
        public void LoadLicenses_ReadsLicensesAndTeasersOfTheCatalogue()
        {
            File.WriteAllText(file, Catalogue);

            // Only the version 4 model reads the catalogue, and the parameterless call in the next
            // test leaves the lists as they were.
            viewModel.LoadLicenses(EMREGSYSMODEL.EMRegSysModelVersion4);

            Assert.Equal(new[] { "Retro", "Tilt" }, viewModel.Licenses.Select(l => l.Id));
            // The currency price wins over the plain price, which stands in when it is missing.
            Assert.Equal(new[] { "9,99 EUR", "4.99" }, viewModel.Licenses.Select(l => l.Price));
            Assert.Equal("http://buy.example/tilt", viewModel.Licenses[1].BuyLink);
            // The licence server's stand-in grants nothing and fulfils no condition.
            Assert.Empty(viewModel.BoughtLicenses);
            Assert.Equal(2, viewModel.AvailableLicenses.Count);
            // Retro has no requirements and stays visible, while Tilt's requirements are unmet, so
            // it is hidden.
            Assert.Equal(new[] { true, false }, viewModel.Licenses.Select(l => l.Visibility));
            var teaser = Assert.Single(viewModel.Teasers);
            Assert.Equal(new object[] { "Cam", "1.99", false }, new object[] { teaser.Id, teaser.Price, teaser.Bought });
        }

        [Fact]
        public void LoadLicenses_OtherModelLeavesTheListsUntouched()
        {
            File.WriteAllText(file, Catalogue);

            viewModel.LoadLicenses();

            Assert.Single(viewModel.Licenses);
        }

        [Fact]
        public void LoadLicenses_FailuresAreTracedAndStopTheLoad()
        {
            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            // The listener captures what LoadLicenses traces, and the finally block removes it
            // again, so the shared tracer doesn't keep writing into this test's buffer.
            AppHelper.Instance.Tracer.Listeners.Add(listener);
            try
            {
                // No catalogue: the lists keep what they showed.
                Environment.SetEnvironmentVariable("REGSYS_LICENSE_INFO", null);
                viewModel.LoadLicenses(EMREGSYSMODEL.EMRegSysModelVersion4);
                Assert.Single(viewModel.Licenses);

                // Malformed XML: the lists are cleared and nothing is read.
                Environment.SetEnvironmentVariable("REGSYS_LICENSE_INFO", file);
                File.WriteAllText(file, "<Catalogue><Data><Item><Name>Retro</Name></Item>");
                viewModel.LoadLicenses(EMREGSYSMODEL.EMRegSysModelVersion4);
                Assert.Empty(viewModel.Licenses);
            }
            finally
            {
                AppHelper.Instance.Tracer.Listeners.Remove(listener);
            }
            // Flush moves any buffered output into the StringWriter before its text is checked.
            listener.Flush();
            // Together the two failures must leave both a Critical and an Error entry in the
            // trace.
            Assert.Contains("Critical", trace.ToString());
            Assert.Contains("Error", trace.ToString());
        }
    }
}
