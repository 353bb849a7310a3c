/*
 * Checks that CoolMainContent settings reach the registry and read back, and that LoginViewModel
 * writes the remembered login as JSON under ElririaMainPath and deletes it again. The static
 * constructor gives CommonViewModel a language before any test runs.
 */
using CymeTia.Common;
using CymeTia.Common.APSla;
using CymeTia.Helper;
using CymeTia.Langs.Localization;
using CymeTia.Model.Entity.Request;
using CymeTia.ViewModel;
using Newtonsoft.Json;
using System.IO;
using Xunit;

namespace CymeTia.Tests
{
    /// <summary>
    /// The program's start: settings kept in the registry, the remembered login.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Runs once before the class's first test, and the null check leaves a language already
        /// set elsewhere untouched.
        /// </summary>
        static StartTests()
        {
            // App sets the language before the registry is first read.
            if (CommonViewModel.Current.LanguageDefn == null)
            {
                CommonViewModel.Current.language = "en_us";
                CommonViewModel.Current.LanguageDefn = new UILanguageDefn("en_us");
            }
        }

        [Fact]
        public void SettingsSurviveSaveAndLoad()
        {
            CoolMainContent.nReminderTime = 25;
            CoolMainContent.IsBlackCountDown = true;
            CoolMainContent.SpotlightOpacity = 0.5;
            CoolMainContent.switchModel = eScreenModel.Digitallaser;

            // Reading the registry directly shows that the setter stored the number as the text
            // "25".
            Assert.Equal("25", RegistryHelper.GetValue("nReminderTime"));
            Assert.Equal(25, CoolMainContent.nReminderTime);
            Assert.True(CoolMainContent.IsBlackCountDown);
            Assert.Equal(0.5, CoolMainContent.SpotlightOpacity);
            Assert.Equal(eScreenModel.Digitallaser, CoolMainContent.switchModel);
            // The first start wrote the defaults: custom keys in the form CustomKeyViewModel reads.
            Assert.Equal("Default:,Default:,Default:", RegistryHelper.GetValue("DownKeyCustom"));
        }

        [Fact]
        public void RememberedLoginIsWrittenReadAndForgotten()
        {
            // A fresh random temp directory keeps a user.json from earlier runs out of this test.
            CoolMainContent.ElririaMainPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var vm = new LoginViewModel();
            // The backslash join assumes a Windows path.
            string path = CoolMainContent.ElririaMainPath + @"\user.json";

            vm.RememberPassword(new LoginRequest() { phone = "13800000000", password = "secret" });
            LoginRequest req = JsonConvert.DeserializeObject<LoginRequest>(File.ReadAllText(path));
            Assert.Equal("13800000000", req.phone);
            Assert.Equal("secret", req.password);

            vm.DeleteRememberPassword();
            // Forgetting the login removes the file rather than emptying it.
            Assert.False(File.Exists(path));
        }
    }
}
