using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Moq;
using Workstation.i18N;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Properties;
using Workstation.ViewModel;
using Workstation.ViewModel.ConstantData;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;
using Workstation.Tests.Support;
using Workstation.Utils;
using Xunit;

namespace Workstation.Tests.Startup
{
    /// <summary>N2, N3, N4, N6: the language, help links, About box and message preferences, below their windows.</summary>
    public class ChromeTests
    {
        /// <summary>N2: the chosen language moves every server-facing locale with it; the number locale follows the settings locale.</summary>
        [Fact]
        public void SwitchingTheLanguageMovesTheLocales()
        {
            var globalization = new GlobalizationService();

            globalization.CurrentUILocale = new CultureInfo("fr-FR");
            globalization.CurrentSettingsLocale = new CultureInfo("de-DE");

            Assert.All(new[] { globalization.DisplayLocale, globalization.MessagesLocale, globalization.MetadataLocale, globalization.WarehouseDataLocale },
                       l => Assert.Equal("fr-FR", l.Name));
            Assert.Equal("de-DE", globalization.NumberLocale.Name);
            Assert.Equal("fr", LocalizationUtilities.DecodeLocaleLanguageChar(globalization.DisplayLocale));
        }

        /// <summary>N3: online help opens in the UI language, a regional variant falls back to its language, anything else to US English.</summary>
        [Theory]
        [InlineData("de-DE", 1031)]
        [InlineData("de-AT", 1031)]
        [InlineData("sv-SE", 1033)]
        public void OnlineHelpOpensInTheUiLanguage(string culture, int helpLanguage)
        {
            ExternalUrls.ExternalUrlData = new ExternalUrlData();
            var globalization = new GlobalizationService { CurrentUILocale = new CultureInfo(culture) };
            var browser = new Mock<IOpenExternalWebBrowserService>();

            HelpMenuHelper.DisplayOnlineHelp(browser.Object, globalization);

            browser.Verify(b => b.OpenWebBrowser($"https://www.vendor.example/producthelp/2020/Workstation/WebHelp/Lang_{helpLanguage}/index.htm", false, null, null));
        }

        /// <summary>N4: the About box reads the program's own assembly information.</summary>
        [WindowsFact("Reading the assembly's attributes loads its WPF ThemeInfo attribute, which Mono cannot load.")]
        public void AboutShowsTheProgramsAssemblyInformation()
        {
            var constants = new Mock<ILocalizedConstantsService>();
            constants.SetupGet(c => c.AboutWindowTitleFormat).Returns("About {0}");
            constants.SetupGet(c => c.VersionFormat).Returns("Version {0}");

            var about = new AboutViewModel(constants.Object);

            Assert.Equal("About Workstation", about.Title);
            Assert.Equal("Workstation", about.ProductInfo);
            Assert.Equal("Version 1.0.0.0", about.VersionInfo);
            Assert.Equal("Callavia Inc.", about.CompanyNameInfo);
        }

        /// <summary>N6: "don't show this again" is kept in the user settings and can be taken back.</summary>
        [Fact]
        public void DontShowAgainIsKeptInTheUserSettings()
        {
            var category = MessageCategory.OpenExternalApplicationQuery;
            new MessageManagementService(new Settings()).EscapeMessageNextTime(category);

            var reloaded = new MessageManagementService(new Settings());
            Assert.True(reloaded.ShouldEscapeMessage(category));
            reloaded.EscapeMessageNextTime(category, false);

            Assert.False(new MessageManagementService(new Settings()).ShouldEscapeMessage(category));
            Assert.False(reloaded.CanEscapeMessageNextTime(MessageCategory.Default));
        }

        /// <summary>Each member of every enum the views hand to LocalizedTextResourceConverter
        /// has a source text under the key the program builds for it, so no entry shows blank.</summary>
        [Fact]
        public void EveryEnumTheViewsLocalizeHasASourceText()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            var source = Path.Combine("src", "i18N", "Workstation.Localization.Source.xaml");
            while (!File.Exists(Path.Combine(dir.FullName, source))) dir = dir.Parent;
            var keys = XDocument.Load(Path.Combine(dir.FullName, source)).Root.Elements()
                .Select(e => (string)e.Attribute(XName.Get("Key", "http://schemas.microsoft.com/winfx/2006/xaml"))).ToList();

            var localized = new[] { typeof(UserManagementOption), typeof(TopologyMode), typeof(AuthenticationMode), typeof(ObjectFilterOptions),
                                    typeof(WorkstationMessageBoxResult), typeof(SmartFolder), typeof(ClientObjectType) };
            foreach (Enum member in localized.SelectMany(t => Enum.GetValues(t).Cast<Enum>()))
            {
                Assert.Contains(member.GetLocalizationKey(), keys);
            }
        }
    }
}
