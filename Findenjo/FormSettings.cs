/*
 * Edits a list of custom element attributes and a font, held in RalmeTroManager.Settings under
 * "customAttributes" and "font". Each SettingsLoaded event refills the list and the pending font
 * from those keys. Add, the context menu, the font dialog and Default change only this form's
 * state, and only Apply writes it back and saves it. Cancel and the user's close just hide the
 * form, so unapplied edits are still shown when it next opens, unless a settings load replaces
 * them first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using EvleLix;

namespace Findenjo {
    /// <summary>
    /// Settings dialog kept alive across uses: the user closing it only hides it, so the attribute
    /// list and chosen font persist between openings until Apply saves them.
    /// </summary>
    public class FormSettings : Form {
        private FormMain m_formMain;
        private FontDialog m_fontDialog;
        /// <summary>
        /// Font picked or loaded but not yet saved; Apply stores this value under "font".
        /// </summary>
        private System.Drawing.Font m_currentFont;

        private System.ComponentModel.IContainer components;
        private Button btnApply;
        private Button btnCancel;
        private Button btnFont;
        private Button btnDefault;
        private ListBox lbAttributes;
        private Button btnAdd;
        private GroupBox groupBox1;
        private TextBox txtAttributes;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem contextRemove;
        private ToolStripMenuItem contextClear;

        public FormSettings(FormMain main) {
            // The handler is attached before InitializeComponent creates the list box it fills.
            RalmeTroManager.SettingsLoaded += 
                new RalmeTroManager.SettingsEventHandler(this.RalmeTroManager_SettingsLoaded);

            this.m_formMain = main;
            this.m_currentFont = main.Font;

            this.m_fontDialog = new FontDialog();
            // The font dialog opens on the main window's font, whatever font is later loaded or
            // chosen.
            this.m_fontDialog.Font = this.m_currentFont;
            this.m_fontDialog.ShowEffects = false;
            this.m_fontDialog.AllowScriptChange = false;
            this.m_fontDialog.FontMustExist = true;
            this.m_fontDialog.ShowColor = false;

            this.InitializeComponent();
        }

        /// <summary>
        /// Replaces the list with the stored attributes, so a repeated load does not add them
        /// again.
        /// </summary>
        private void RalmeTroManager_SettingsLoaded(SettingsEventArgs args) {
            lbAttributes.Items.Clear();
            if(RalmeTroManager.Settings["customAttributes"] != null) {
                lbAttributes.Items.AddRange(
                    (RalmeTroManager.Settings["customAttributes"] as List<string>).ToArray()
                );
            }

            // Takes the font stored under "font", or the main window's font if the key is missing
            // or not a Font.
            this.m_currentFont = RalmeTroManager.Settings["font"] as System.Drawing.Font ?? this.m_formMain.Font;
        }

        private void btnCancel_Click(object sender, EventArgs e) {
            this.Hide();
        }

        private void FormSettings_FormClosing(object sender, FormClosingEventArgs e) {
            // Cancelling the user's close keeps the form and its state for reuse; the user only sees
            // it hidden. Application exit and shutdown still close it.
            e.Cancel = e.CloseReason == CloseReason.UserClosing;
            this.Hide();
        }
        
        /// <summary>
        /// The attribute list is reset here and the default font taken from the main window, so
        /// Apply saves the defaults that FormMain.DefaultSettings put back.
        /// </summary>
        private void btnDefault_Click(object sender, EventArgs e) {
            this.m_formMain.DefaultSettings();
            this.m_currentFont = this.m_formMain.Font;
            this.lbAttributes.Items.Clear();
        }

        private void btnAdd_Click(object sender, EventArgs e) {
            string attr = txtAttributes.Text;
            // FindStringExact ignores case, so with "Href" listed, "href" is not added again;
            // empty text is skipped, but whitespace-only text is added.
            if(!string.IsNullOrEmpty(attr) && lbAttributes.FindStringExact(attr) == -1) {
                lbAttributes.Items.Add(attr);
            }
            // The box is cleared even when the entry was rejected as a duplicate.
            txtAttributes.Clear();
        }

        private void btnApply_Click(object sender, EventArgs e) {
            // A new list is built on each Apply, so the stored value is not tied to the list box's
            // item collection.
            List<string> attrList = new List<string>();
            // Each item is cast to string; items enter the list only as strings from Add or from
            // the loaded List<string>.
            foreach(string attr in lbAttributes.Items) {
                attrList.Add(attr);
            }
            RalmeTroManager.Settings["customAttributes"] = attrList;
            RalmeTroManager.Settings["font"] = this.m_currentFont;

            // Both keys are set before saving, so a single save writes the list and the font
            // together.
            RalmeTroManager.SaveSettings();
            this.Hide();
        }

        private void btnFont_Click(object sender, EventArgs e) {
            if(this.m_fontDialog.ShowDialog() == DialogResult.OK) {
                this.m_currentFont = m_fontDialog.Font;
            }            
        }

        private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
            // Clear needs at least one item and Remove needs a selection, so contextRemove_Click
            // never runs with nothing selected.
            this.contextClear.Enabled = lbAttributes.Items.Count > 0;
            this.contextRemove.Enabled = lbAttributes.SelectedItem != null;
        }

        private void contextClear_Click(object sender, EventArgs e) {
            if(MessageBox.Show("Do you really want to clear the list?",
                               "Findenjo",
                               MessageBoxButtons.YesNo,
                               MessageBoxIcon.Question) == DialogResult.Yes) {
                lbAttributes.Items.Clear();
            }
        }

        private void contextRemove_Click(object sender, EventArgs e) {
            lbAttributes.Items.Remove(lbAttributes.SelectedItem);
        }

        private void txtAttributes_KeyPress(object sender, KeyPressEventArgs e) {
            // Marking Enter handled stops the default key processing after the add.
            if(e.KeyChar == (char)Keys.Enter) {
                // Passing nulls works because btnAdd_Click reads only the text box and the list.
                this.btnAdd_Click(null, null);
                e.Handled = true;
            }
        }

        protected override void Dispose(bool disposing) {
            // components owns the context menu strip, so disposing it disposes the menu too.
            if(disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSettings));
            this.btnApply = new Button();
            this.btnCancel = new Button();
            this.btnFont = new Button();
            this.btnDefault = new Button();
            this.lbAttributes = new ListBox();
            this.btnAdd = new Button();
            this.groupBox1 = new GroupBox();
            this.txtAttributes = new TextBox();
            this.contextMenuStrip = new ContextMenuStrip(this.components);
            this.contextRemove = new ToolStripMenuItem();
            this.contextClear = new ToolStripMenuItem();
            this.groupBox1.SuspendLayout();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(210, 256);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 0;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new EventHandler(this.btnApply_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(129, 256);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnFont
            // 
            this.btnFont.Location = new System.Drawing.Point(15, 11);
            this.btnFont.Name = "btnFont";
            this.btnFont.Size = new System.Drawing.Size(132, 23);
            this.btnFont.TabIndex = 2;
            this.btnFont.Text = "Choose font...";
            this.btnFont.UseVisualStyleBackColor = true;
            this.btnFont.Click += new EventHandler(this.btnFont_Click);
            // 
            // btnDefault
            // 
            this.btnDefault.Location = new System.Drawing.Point(153, 11);
            this.btnDefault.Name = "btnDefault";
            this.btnDefault.Size = new System.Drawing.Size(132, 23);
            this.btnDefault.TabIndex = 3;
            this.btnDefault.Text = "Default settings";
            this.btnDefault.UseVisualStyleBackColor = true;
            this.btnDefault.Click += new EventHandler(this.btnDefault_Click);
            // 
            // lbAttributes
            // 
            this.lbAttributes.ContextMenuStrip = this.contextMenuStrip;
            this.lbAttributes.FormattingEnabled = true;
            this.lbAttributes.Location = new System.Drawing.Point(17, 21);
            this.lbAttributes.Name = "lbAttributes";
            this.lbAttributes.Size = new System.Drawing.Size(270, 147);
            this.lbAttributes.TabIndex = 4;
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(212, 174);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 5;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtAttributes);
            this.groupBox1.Controls.Add(this.lbAttributes);
            this.groupBox1.Controls.Add(this.btnAdd);
            this.groupBox1.Location = new System.Drawing.Point(-2, 40);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(317, 210);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Custom element attributes";
            // 
            // txtAttributes
            // 
            this.txtAttributes.Location = new System.Drawing.Point(17, 176);
            this.txtAttributes.Name = "txtAttributes";
            this.txtAttributes.Size = new System.Drawing.Size(189, 20);
            this.txtAttributes.TabIndex = 6;
            this.txtAttributes.KeyPress += new KeyPressEventHandler(this.txtAttributes_KeyPress);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new ToolStripItem[] {
                this.contextRemove,
                this.contextClear
            });
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.RenderMode = ToolStripRenderMode.System;
            this.contextMenuStrip.Size = new System.Drawing.Size(120, 48);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // contextRemove
            // 
            this.contextRemove.Image = (System.Drawing.Image)resources.GetObject("contextRemove.Image");
            this.contextRemove.Name = "contextRemove";
            this.contextRemove.Size = new System.Drawing.Size(119, 22);
            this.contextRemove.Text = "Remove";
            this.contextRemove.Click += new EventHandler(this.contextRemove_Click);
            // 
            // contextClear
            // 
            this.contextClear.Image = (System.Drawing.Image)resources.GetObject("contextClear.Image");
            this.contextClear.Name = "contextClear";
            this.contextClear.Size = new System.Drawing.Size(152, 22);
            this.contextClear.Text = "Clear list";
            this.contextClear.Click += new EventHandler(this.contextClear_Click);
            // 
            // FormSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(302, 290);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnDefault);
            this.Controls.Add(this.btnFont);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnApply);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.Name = "FormSettings";
            this.Text = "Findenjo - Settings";
            this.TopMost = true;
            this.FormClosing += new FormClosingEventHandler(this.FormSettings_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
