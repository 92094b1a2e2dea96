/*
 * Tests the static settings manager and the store class, each test starting from the clean state
 * that ManagerState sets up. The constructor hooks a recorder to every public event of the
 * manager, so a test can assert exactly which events a call raised and in what order. Tests clear
 * the record after their own setup, so only the call under test counts. Theories run each case
 * with ThrowErrors off and on, since the two modes report failure differently.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using Xunit;

using EvleLix;

namespace Tests {
    public class EvleLixTests : ManagerState {
        private readonly List<string> m_events = new List<string>();

        public EvleLixTests() {
            // The events are static, so handlers are attached with a null target; the cast to
            // SettingsEventHandler assumes every public event uses that delegate type.
            foreach(EventInfo ev in typeof(RalmeTroManager).GetEvents()) {
                string name = ev.Name;
                ev.AddEventHandler(null, new RalmeTroManager.SettingsEventHandler(args => this.m_events.Add(name)));
            }
        }

        [Fact]
        public void CreateMakesAnEmptyStore() {
            RalmeTroManager.CreateSettings();

            Assert.Empty(RalmeTroManager.Settings.All);
            Assert.Equal(new[] { "SettingsCreating", "SettingsCreated" }, this.m_events);
        }

        [Fact]
        public void ValuesAreAddedReplacedAndRead() {
            RalmeTro settings = new RalmeTro();
            settings["a"] = 1;
            settings["b"] = "two";
            // Replacing "a" keeps its first position and adds no second entry, so Keys stay a, b,
            // Values become 3, "two", and the count is 2.
            settings["a"] = 3;

            Assert.Equal(3, settings["a"]);
            Assert.True(settings.Contains("b"));
            Assert.Equal(new[] { "a", "b" }, settings.Keys);
            Assert.Equal(new object[] { 3, "two" }, settings.Values);
            Assert.Equal(2, settings.All.Count);
        }

        [Fact]
        public void SaveWritesTheFileAndMakesItCurrent() {
            RalmeTroManager.CreateSettings();
            Assert.True(RalmeTroManager.SaveSettings());
            Assert.True(File.Exists(RalmeTroManager.DefaultFileName));

            string file = Path.Combine(this.m_folder, "other.settings");
            this.m_events.Clear();
            Assert.True(RalmeTroManager.SaveSettings(file));
            // Saving to an explicit path makes it the current file, so the parameterless save
            // after the delete recreates that file instead of the default one.
            Assert.Equal(file, RalmeTroManager.CurrentFileName);
            Assert.Equal(new[] { "SettingsSaving", "SettingsSaved" }, this.m_events);

            File.Delete(file);
            Assert.True(RalmeTroManager.SaveSettings());
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void LoadReadsBackListAndFont() {
            Font font = new Font(FontFamily.GenericSerif, 11f, FontStyle.Bold);
            RalmeTroManager.CreateSettings();
            RalmeTroManager.Settings["list"] = new List<string> { "x", "y" };
            RalmeTroManager.Settings["font"] = font;
            RalmeTroManager.SaveSettings();
            // Clearing the current file and replacing the store with an empty one makes the load
            // read the values back from disk, and makes the parameterless load fall back to
            // DefaultFileName.
            RalmeTroManager.CurrentFileName = string.Empty;
            RalmeTroManager.CreateSettings();
            this.m_events.Clear();

            Assert.True(RalmeTroManager.LoadSettings());

            Assert.Equal(new List<string> { "x", "y" }, RalmeTroManager.Settings["list"]);
            Assert.Equal(font, RalmeTroManager.Settings["font"]);
            Assert.Equal(RalmeTroManager.DefaultFileName, RalmeTroManager.CurrentFileName);
            Assert.Equal(new[] { "SettingsLoading", "SettingsLoaded" }, this.m_events);
        }

        [Fact]
        public void ResetEmptiesTheStore() {
            RalmeTroManager.CreateSettings();
            RalmeTroManager.Settings["a"] = 1;
            this.m_events.Clear();

            RalmeTroManager.ResetSettings();

            Assert.Empty(RalmeTroManager.Settings.All);
            Assert.Equal(new[] { "SettingsReseting", "SettingsReseted" }, this.m_events);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MissingNameReadsNullOrThrows(bool throwErrors) {
            RalmeTroManager.ThrowErrors = throwErrors;
            RalmeTro settings = new RalmeTro();

            if(throwErrors) {
                Assert.Throws<KeyNotFoundException>(() => settings["missing"]);
            } else {
                Assert.Null(settings["missing"]);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LoadOfMissingOrForeignFileKeepsTheStore(bool throwErrors) {
            RalmeTroManager.CreateSettings();
            RalmeTro kept = RalmeTroManager.Settings;
            string foreign = Path.Combine(this.m_folder, "foreign.settings");
            // This file exists but does not hold a settings store, unlike missing.settings, which
            // does not exist at all.
            File.WriteAllText(foreign, "no settings here");
            RalmeTroManager.ThrowErrors = throwErrors;

            foreach(string file in new[] { Path.Combine(this.m_folder, "missing.settings"), foreign }) {
                Fails(throwErrors, () => RalmeTroManager.LoadSettings(file));
                Assert.Same(kept, RalmeTroManager.Settings);
            }
            // A failed load leaves both the store object and the empty current file name
            // untouched.
            Assert.Equal(string.Empty, RalmeTroManager.CurrentFileName);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SaveFailsWithoutStoreOrWritableFile(bool throwErrors) {
            RalmeTroManager.ThrowErrors = throwErrors;
            // With no store, save reports false in both modes instead of throwing, and writes no
            // file.
            Assert.False(RalmeTroManager.SaveSettings());
            Assert.False(File.Exists(RalmeTroManager.DefaultFileName));

            RalmeTroManager.CreateSettings();
            // The folder "no" does not exist, so the write fails and the current file name stays
            // empty.
            Fails(throwErrors, () => RalmeTroManager.SaveSettings(Path.Combine(this.m_folder, "no", "such.settings")));
            Assert.Equal(string.Empty, RalmeTroManager.CurrentFileName);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ResetWithoutStoreThrowsOnlyWithThrowErrors(bool throwErrors) {
            RalmeTroManager.ThrowErrors = throwErrors;

            if(throwErrors) {
                Assert.Throws<ArgumentNullException>(() => RalmeTroManager.ResetSettings());
            } else {
                RalmeTroManager.ResetSettings();
                Assert.Null(RalmeTroManager.Settings);
            }
            // In both modes the reset stops before raising SettingsReseting.
            Assert.DoesNotContain("SettingsReseting", this.m_events);
        }

        /// <summary>
        /// Asserts failure in the form the mode uses: any exception when ThrowErrors is on, a false
        /// return when it is off.
        /// </summary>
        private static void Fails(bool throwErrors, Func<bool> call) {
            if(throwErrors) {
                Assert.ThrowsAny<Exception>(() => call());
            } else {
                Assert.False(call());
            }
        }
    }
}
