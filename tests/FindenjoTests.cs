/*
 * The tests drive a real FormMain and its settings dialog through their named controls, checking
 * both what the window shows and what ends up in the settings file. SaveFile writes a file and
 * then drops the manager's store and current file name. The FormMain constructor therefore starts
 * as on a fresh launch and has to load from the default file. Start opens the dialog through the
 * menu item. Dispose disposes every open form before the base class deletes the working folder.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

using EvleLix;
using Findenjo;

namespace Tests {
    /// <summary>
    /// Drives a real FormMain and its settings dialog; needs a display (xvfb-run).
    /// </summary>
    public class FindenjoTests : ManagerState {
        private readonly Font m_serif = new Font(FontFamily.GenericSerif, 11f, FontStyle.Bold);
        private FormMain m_main;

        public override void Dispose() {
            // The forms are copied first, since disposing a form removes it from
            // Application.OpenForms during the loop.
            foreach(Form form in Application.OpenForms.Cast<Form>().ToList()) {
                form.Dispose();
            }
            base.Dispose();
        }

        private void SaveFile(params string[] attributes) {
            RalmeTroManager.CreateSettings();
            RalmeTroManager.Settings["customAttributes"] = new List<string>(attributes);
            RalmeTroManager.Settings["font"] = this.m_serif;
            RalmeTroManager.SaveSettings();
            RalmeTroManager.Settings = null;
            RalmeTroManager.CurrentFileName = string.Empty;
        }

        private Form Start() {
            this.m_main = new FormMain();
            this.m_main.Show();
            return this.Open();
        }

        private Form Open() {
            MenuStrip menu = (MenuStrip)this.m_main.Controls.Find("menuStrip", false)[0];
            menu.Items["menuSettings"].PerformClick();
            // The dialog is looked up by its form name among the open forms.
            return Application.OpenForms["FormSettings"];
        }

        private static T Find<T>(Form form, string name) where T : Control {
            // Searches nested containers too; indexing throws if no control has that name.
            return (T)form.Controls.Find(name, true)[0];
        }

        private static void Click(Form form, string name) {
            Find<Button>(form, name).PerformClick();
        }

        private static string[] Items(Form form) {
            return Find<ListBox>(form, "lbAttributes").Items.Cast<string>().ToArray();
        }

        private static RalmeTro SavedFile() {
            // Reads the default file directly rather than the manager's store, so the checks see
            // what actually reached disk.
            return ZALRAVEXFormatter.Deserialize(RalmeTroManager.DefaultFileName);
        }

        [Fact]
        public void StartWithoutFileUsesDefaults() {
            Form dialog = this.Start();

            // No file exists, so loading fails and DefaultSettings puts Control.DefaultFont in
            // both the form and the store.
            Assert.Equal(Control.DefaultFont, this.m_main.Font);
            Assert.Equal(Control.DefaultFont, RalmeTroManager.Settings["font"]);
            Assert.Empty(Items(dialog));
        }

        [Fact]
        public void StartWithFileShowsFontAndAttributes() {
            this.SaveFile("a", "b");

            Form dialog = this.Start();

            Assert.Equal(this.m_serif, this.m_main.Font);
            Assert.Equal(new[] { "a", "b" }, Items(dialog));
        }

        [Fact]
        public void CancelAndCloseOnlyHideTheDialog() {
            Form dialog = this.Start();
            Assert.True(dialog.Visible);
            // An item added before Cancel stays listed after reopening and Close, showing that the
            // dialog's state is kept rather than rebuilt.
            Find<TextBox>(dialog, "txtAttributes").Text = "kept";
            Click(dialog, "btnAdd");

            Click(dialog, "btnCancel");
            Assert.False(dialog.Visible);
            Assert.Same(dialog, this.Open());
            Assert.True(dialog.Visible);
            dialog.Close();

            Assert.False(dialog.Visible);
            Assert.False(dialog.IsDisposed);
            Assert.Equal(new[] { "kept" }, Items(dialog));
        }

        [Fact]
        public void AddSkipsEmptyAndDuplicateTextAndClearsTheBox() {
            Form dialog = this.Start();
            TextBox box = Find<TextBox>(dialog, "txtAttributes");
            // OnKeyPress is protected, so it is invoked through reflection to simulate pressing
            // Enter in the box.
            MethodInfo keyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);

            // The empty text adds nothing, "id" is added, the second "id" is skipped as a
            // duplicate, and "class" is added. The box is cleared after every click, even a
            // skipped one. Enter then skips "id" again and adds "role".
            foreach(string text in new[] { "", "id", "id", "class" }) {
                box.Text = text;
                Click(dialog, "btnAdd");
                Assert.Equal("", box.Text);
            }
            box.Text = "id";
            keyPress.Invoke(box, new object[] { new KeyPressEventArgs('\r') });
            box.Text = "role";
            keyPress.Invoke(box, new object[] { new KeyPressEventArgs('\r') });

            Assert.Equal("", box.Text);
            Assert.Equal(new[] { "id", "class", "role" }, Items(dialog));
        }

        [Fact]
        public void ContextMenuEnablesRemoveAndClearAndRemoves() {
            this.SaveFile("a", "b");
            Form dialog = this.Start();
            ListBox list = Find<ListBox>(dialog, "lbAttributes");
            ToolStripItem remove = list.ContextMenuStrip.Items["contextRemove"];
            ToolStripItem clear = list.ContextMenuStrip.Items["contextClear"];

            // With items but no selection, Remove is disabled and Clear is enabled.
            list.ContextMenuStrip.Show(list, Point.Empty);
            Assert.False(remove.Enabled);
            Assert.True(clear.Enabled);
            list.ContextMenuStrip.Close();

            list.SelectedIndex = 0;
            list.ContextMenuStrip.Show(list, Point.Empty);
            Assert.True(remove.Enabled);
            remove.PerformClick();
            Assert.Equal(new[] { "b" }, Items(dialog));

            // Emptying the list disables both entries.
            list.Items.Clear();
            list.ContextMenuStrip.Show(list, Point.Empty);
            Assert.False(remove.Enabled);
            Assert.False(clear.Enabled);
        }

        [Fact]
        public void ApplySavesListAndFont() {
            this.SaveFile("a");
            Form dialog = this.Start();
            Find<TextBox>(dialog, "txtAttributes").Text = "b";
            Click(dialog, "btnAdd");

            Click(dialog, "btnApply");

            // Apply hides the dialog and writes the default file, keeping the font loaded from the
            // earlier file.
            Assert.False(dialog.Visible);
            RalmeTro saved = SavedFile();
            Assert.Equal(new List<string> { "a", "b" }, saved["customAttributes"]);
            Assert.Equal(this.m_serif, saved["font"]);
        }

        [Fact]
        public void DefaultSettingsThenApplySavesTheDefaultFont() {
            this.SaveFile("a");
            Form dialog = this.Start();

            Click(dialog, "btnDefault");
            Assert.Empty(Items(dialog));
            Click(dialog, "btnApply");

            // Default empties the list and restores the default font. Apply then saves both and
            // sets that font on the main window.
            Assert.Equal(Control.DefaultFont, this.m_main.Font);
            RalmeTro saved = SavedFile();
            Assert.Empty((List<string>)saved["customAttributes"]);
            Assert.Equal(Control.DefaultFont, saved["font"]);
        }
    }
}
