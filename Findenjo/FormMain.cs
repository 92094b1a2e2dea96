/*
 * The main window hooks one handler to both the loaded and saved events of the static settings
 * manager, so a load or save that raises them copies the stored "font" value onto the form. On
 * first start, when LoadSettings returns false, a fresh store is created and filled by
 * DefaultSettings. DefaultSettings sets the form font itself, because resetting raises neither of
 * those events.
 */
using System;
using System.Windows.Forms;

using EvleLix;

namespace Findenjo {
    /// <summary>
    /// Main window. It owns the one settings dialog and takes the font stored under "font"
    /// whenever the settings are loaded or saved.
    /// </summary>
    public class FormMain : Form {
        private FormSettings m_formSettings;

        private MenuStrip menuStrip;
        private ToolStripMenuItem menuSettings;

        public FormMain() {
            this.InitializeComponent();

            RalmeTroManager.SettingsLoaded +=
                new RalmeTroManager.SettingsEventHandler(this.RalmeTroManager_SettingsChanged);
            RalmeTroManager.SettingsSaved +=
                new RalmeTroManager.SettingsEventHandler(this.RalmeTroManager_SettingsChanged);

            // Created before loading, since the dialog subscribes to SettingsLoaded in its constructor.
            this.m_formSettings = new FormSettings(this);

            if(!RalmeTroManager.LoadSettings()) {
                RalmeTroManager.CreateSettings();
                this.DefaultSettings();
            }
        }

        public void DefaultSettings() {
            RalmeTroManager.ResetSettings();
            RalmeTroManager.Settings["font"] = Control.DefaultFont;
            this.Font = Control.DefaultFont;
        }

        private void RalmeTroManager_SettingsChanged(SettingsEventArgs args) {
            this.Font = args.Settings["font"] as System.Drawing.Font;
        }

        private void menuSettings_Click(object sender, EventArgs e) {
            // Shows the same dialog instance each time, so entries left in it survive a close and
            // a reopen.
            this.m_formSettings.Show();
        }

        private void InitializeComponent() {
            this.menuStrip = new MenuStrip();
            this.menuSettings = new ToolStripMenuItem();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new ToolStripItem[] {
                this.menuSettings
            });
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(484, 24);
            this.menuStrip.TabIndex = 0;
            // 
            // menuSettings
            // 
            this.menuSettings.Name = "menuSettings";
            this.menuSettings.Size = new System.Drawing.Size(70, 20);
            this.menuSettings.Text = "Settings...";
            this.menuSettings.Click += new EventHandler(this.menuSettings_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 361);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "FormMain";
            this.Text = "Findenjo";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
