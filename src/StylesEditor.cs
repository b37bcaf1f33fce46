/*
 * A dialog for editing stylesheets. The combo box picks a stylesheet, the list box shows that
 * stylesheet's styles, and the property grid edits the selected style in place. All editing
 * happens on a working copy, and OK writes that copy back into the caller's collection.
 */
using System;
using System.Windows.Forms;
using System.Xml;

using Athenaeum.Styles;

namespace Athenaeum
{
	public class StylesEditor : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ComboBox cbStylesheets;
		private System.Windows.Forms.ListBox lbStyles;
		private System.Windows.Forms.PropertyGrid propertyGrid;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		private StylesheetCollection m_stylesheets;
		private StylesheetCollection m_editedStylesheets;

		public StylesEditor(StylesheetCollection stylesheets)
		{
			InitializeComponent();

			// The dialog edits a copy, so that Cancel changes nothing
			m_stylesheets = stylesheets;
			m_editedStylesheets = new StylesheetCollection();
			// The copy is made by writing to a fresh XmlDocument and reading it back, so only what
			// SaveToXml and RestoreFromXml carry survives into the editor.
			m_editedStylesheets.RestoreFromXml(stylesheets.SaveToXml(new XmlDocument()));

			foreach (Stylesheet stylesheet in m_editedStylesheets)
				cbStylesheets.Items.Add(stylesheet);
			// Setting SelectedIndex raises cbStylesheets_SelectedIndexChanged, which fills the
			// style list. With no stylesheets, the list and grid stay empty.
			if (cbStylesheets.Items.Count > 0)
				cbStylesheets.SelectedIndex = 0;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.cbStylesheets = new System.Windows.Forms.ComboBox();
			this.lbStyles = new System.Windows.Forms.ListBox();
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// cbStylesheets
			// 
			this.cbStylesheets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbStylesheets.Location = new System.Drawing.Point(8, 8);
			this.cbStylesheets.Name = "cbStylesheets";
			this.cbStylesheets.Size = new System.Drawing.Size(160, 21);
			this.cbStylesheets.TabIndex = 0;
			this.cbStylesheets.SelectedIndexChanged += new System.EventHandler(this.cbStylesheets_SelectedIndexChanged);
			// 
			// lbStyles
			// 
			this.lbStyles.IntegralHeight = false;
			this.lbStyles.Location = new System.Drawing.Point(8, 36);
			this.lbStyles.Name = "lbStyles";
			this.lbStyles.Size = new System.Drawing.Size(160, 320);
			this.lbStyles.TabIndex = 1;
			this.lbStyles.SelectedIndexChanged += new System.EventHandler(this.lbStyles_SelectedIndexChanged);
			// 
			// propertyGrid
			// 
			this.propertyGrid.Location = new System.Drawing.Point(176, 8);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.Size = new System.Drawing.Size(300, 348);
			this.propertyGrid.TabIndex = 2;
			this.propertyGrid.ToolbarVisible = false;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(320, 364);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(401, 364);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// 
			// StylesEditor
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(484, 396);
			this.Controls.Add(this.cbStylesheets);
			this.Controls.Add(this.lbStyles);
			this.Controls.Add(this.propertyGrid);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StylesEditor";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Styles";
			this.ResumeLayout(false);
		}
		#endregion

		#region Event Handlers
		private void cbStylesheets_SelectedIndexChanged(object sender, EventArgs e)
		{
			Stylesheet stylesheet = (Stylesheet)cbStylesheets.SelectedItem;

			lbStyles.Items.Clear();
			foreach (Style style in stylesheet.Styles)
				lbStyles.Items.Add(style);
			if (lbStyles.Items.Count > 0)
				lbStyles.SelectedIndex = 0;
		}

		private void lbStyles_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The grid edits the style object itself, which lives in m_editedStylesheets.
			propertyGrid.SelectedObject = lbStyles.SelectedItem;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// This runs before the dialog closes with its OK result. It pushes the edited state
			// into the same collection instance that was passed to the constructor, again via an
			// XML round trip.
			m_stylesheets.RestoreFromXml(m_editedStylesheets.SaveToXml(new XmlDocument()));
		}
		#endregion
	}
}
