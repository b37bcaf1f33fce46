/*
 * Displays the description metadata of a FictionBook document in a dialog with Title, Document,
 * Publish, Annotation and History tabs. The constructor only stores the document and a stylesheet
 * holder, and OnLoad fills the title, document and publish tabs in that order. The annotation and
 * history sections are rendered by ReadingPane controls driven by a Formatter that uses the
 * holder's "Text" stylesheet. Their tabs are removed when the section is absent or has no
 * children. The form also serves as the host of those panes: it supplies the stylesheet holder and
 * discards status and page updates.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using FictionBook;
using Athenaeum.Formatting;

namespace Athenaeum
{
	/// <summary>
	/// Implements IReadingPaneHost because each ReadingPane it creates is constructed with this
	/// form as its host.
	/// </summary>
	public class DescriptionViewer : System.Windows.Forms.Form, IReadingPaneHost
	{
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.TabPage tpTitle;
		private System.Windows.Forms.TabPage tpDocument;
		private System.Windows.Forms.TabPage tpPublish;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TreeView treeTitleSequences;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.TreeView treePublishSequences;
		private System.Windows.Forms.TabPage tpAnnotation;
		private System.Windows.Forms.TabPage tpHistory;
		private System.Windows.Forms.TextBox txtBookTitle;
		private System.Windows.Forms.TextBox txtTitleSourceLanguage;
		private System.Windows.Forms.TextBox txtTitleDate;
		private System.Windows.Forms.TextBox txtTitleGenres;
		private System.Windows.Forms.TextBox txtTitleKeywords;
		private System.Windows.Forms.ListBox lbTitleTranslators;
		private System.Windows.Forms.TextBox txtDocumentId;
		private System.Windows.Forms.TextBox txtDocumentVersion;
		private System.Windows.Forms.TextBox txtDocumentDate;
		private System.Windows.Forms.TextBox txtDocumentProgramUsed;
		private System.Windows.Forms.TextBox txtDocumentSourceOcr;
		private System.Windows.Forms.ListBox lbDocumentAuthors;
		private System.Windows.Forms.ListBox lbDocumentSourceUrls;
		private System.Windows.Forms.TextBox txtPublishBookName;
		private System.Windows.Forms.TextBox txtPublishIsbn;
		private System.Windows.Forms.TextBox txtPublishCity;
		private System.Windows.Forms.TextBox txtPublishYear;
		private System.Windows.Forms.TextBox txtTitleLanguage;
		private System.Windows.Forms.ListBox lbTitleAuthors;
		private System.Windows.Forms.TextBox txtPublishPublisher;
		/// <summary>
		/// Source of every displayed value; the fill methods dereference its Description with no
		/// null check, so it must be non-null by the time the form loads.
		/// </summary>
		private FictionBook.Document	m_document;
		/// <summary>
		/// Used both to fetch the "Text" stylesheet for the formatters and to answer the
		/// StylesheetHolder query from the panes.
		/// </summary>
		private IStylesheetHolder		m_holder;
		/// <summary>
		/// Created only when the annotation has children; otherwise it stays null.
		/// </summary>
		private ReadingPane				m_paneAnnotation;
		/// <summary>
		/// Created only when the history has children; otherwise it stays null.
		/// </summary>
		private ReadingPane				m_paneHistory;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Nothing is read from the document here, so the controls are filled from its state at
		/// load time, not at construction.
		/// </summary>
		public DescriptionViewer(FictionBook.Document document, IStylesheetHolder holder)
		{
			InitializeComponent();

			m_document = document;
			m_holder = holder;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tpTitle = new System.Windows.Forms.TabPage();
			this.txtTitleKeywords = new System.Windows.Forms.TextBox();
			this.txtTitleGenres = new System.Windows.Forms.TextBox();
			this.txtTitleDate = new System.Windows.Forms.TextBox();
			this.txtTitleSourceLanguage = new System.Windows.Forms.TextBox();
			this.txtTitleLanguage = new System.Windows.Forms.TextBox();
			this.txtBookTitle = new System.Windows.Forms.TextBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.lbTitleAuthors = new System.Windows.Forms.ListBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lbTitleTranslators = new System.Windows.Forms.ListBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.treeTitleSequences = new System.Windows.Forms.TreeView();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.tpDocument = new System.Windows.Forms.TabPage();
			this.txtDocumentSourceOcr = new System.Windows.Forms.TextBox();
			this.txtDocumentProgramUsed = new System.Windows.Forms.TextBox();
			this.txtDocumentDate = new System.Windows.Forms.TextBox();
			this.txtDocumentVersion = new System.Windows.Forms.TextBox();
			this.txtDocumentId = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.lbDocumentSourceUrls = new System.Windows.Forms.ListBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.lbDocumentAuthors = new System.Windows.Forms.ListBox();
			this.tpPublish = new System.Windows.Forms.TabPage();
			this.txtPublishYear = new System.Windows.Forms.TextBox();
			this.txtPublishCity = new System.Windows.Forms.TextBox();
			this.txtPublishIsbn = new System.Windows.Forms.TextBox();
			this.txtPublishPublisher = new System.Windows.Forms.TextBox();
			this.txtPublishBookName = new System.Windows.Forms.TextBox();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.treePublishSequences = new System.Windows.Forms.TreeView();
			this.label14 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.tpAnnotation = new System.Windows.Forms.TabPage();
			this.tpHistory = new System.Windows.Forms.TabPage();
			this.btnClose = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.tpTitle.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tpDocument.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.tpPublish.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tpTitle);
			this.tabControl.Controls.Add(this.tpDocument);
			this.tabControl.Controls.Add(this.tpPublish);
			this.tabControl.Controls.Add(this.tpAnnotation);
			this.tabControl.Controls.Add(this.tpHistory);
			this.tabControl.Location = new System.Drawing.Point(8, 8);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(532, 428);
			this.tabControl.TabIndex = 0;
			// 
			// tpTitle
			// 
			this.tpTitle.Controls.Add(this.txtTitleKeywords);
			this.tpTitle.Controls.Add(this.txtTitleGenres);
			this.tpTitle.Controls.Add(this.txtTitleDate);
			this.tpTitle.Controls.Add(this.txtTitleSourceLanguage);
			this.tpTitle.Controls.Add(this.txtTitleLanguage);
			this.tpTitle.Controls.Add(this.txtBookTitle);
			this.tpTitle.Controls.Add(this.groupBox3);
			this.tpTitle.Controls.Add(this.groupBox2);
			this.tpTitle.Controls.Add(this.groupBox1);
			this.tpTitle.Controls.Add(this.label6);
			this.tpTitle.Controls.Add(this.label5);
			this.tpTitle.Controls.Add(this.label4);
			this.tpTitle.Controls.Add(this.label3);
			this.tpTitle.Controls.Add(this.label2);
			this.tpTitle.Controls.Add(this.label1);
			this.tpTitle.Location = new System.Drawing.Point(4, 22);
			this.tpTitle.Name = "tpTitle";
			this.tpTitle.Size = new System.Drawing.Size(524, 402);
			this.tpTitle.TabIndex = 0;
			this.tpTitle.Text = "Title";
			// 
			// txtTitleKeywords
			// 
			this.txtTitleKeywords.Location = new System.Drawing.Point(4, 172);
			this.txtTitleKeywords.Name = "txtTitleKeywords";
			this.txtTitleKeywords.Size = new System.Drawing.Size(516, 20);
			this.txtTitleKeywords.TabIndex = 20;
			this.txtTitleKeywords.Text = "";
			// 
			// txtTitleGenres
			// 
			this.txtTitleGenres.Location = new System.Drawing.Point(4, 124);
			this.txtTitleGenres.Name = "txtTitleGenres";
			this.txtTitleGenres.Size = new System.Drawing.Size(516, 20);
			this.txtTitleGenres.TabIndex = 19;
			this.txtTitleGenres.Text = "";
			// 
			// txtTitleDate
			// 
			this.txtTitleDate.Location = new System.Drawing.Point(356, 76);
			this.txtTitleDate.Name = "txtTitleDate";
			this.txtTitleDate.Size = new System.Drawing.Size(164, 20);
			this.txtTitleDate.TabIndex = 18;
			this.txtTitleDate.Text = "";
			// 
			// txtTitleSourceLanguage
			// 
			this.txtTitleSourceLanguage.Location = new System.Drawing.Point(180, 76);
			this.txtTitleSourceLanguage.Name = "txtTitleSourceLanguage";
			this.txtTitleSourceLanguage.Size = new System.Drawing.Size(168, 20);
			this.txtTitleSourceLanguage.TabIndex = 17;
			this.txtTitleSourceLanguage.Text = "";
			// 
			// txtTitleLanguage
			// 
			this.txtTitleLanguage.Location = new System.Drawing.Point(4, 76);
			this.txtTitleLanguage.Name = "txtTitleLanguage";
			this.txtTitleLanguage.Size = new System.Drawing.Size(168, 20);
			this.txtTitleLanguage.TabIndex = 16;
			this.txtTitleLanguage.Text = "";
			// 
			// txtBookTitle
			// 
			this.txtBookTitle.Location = new System.Drawing.Point(4, 28);
			this.txtBookTitle.Name = "txtBookTitle";
			this.txtBookTitle.Size = new System.Drawing.Size(516, 20);
			this.txtBookTitle.TabIndex = 15;
			this.txtBookTitle.Text = "";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.lbTitleAuthors);
			this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox3.Location = new System.Drawing.Point(4, 200);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(252, 108);
			this.groupBox3.TabIndex = 12;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Authors";
			// 
			// lbTitleAuthors
			// 
			this.lbTitleAuthors.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lbTitleAuthors.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbTitleAuthors.IntegralHeight = false;
			this.lbTitleAuthors.Location = new System.Drawing.Point(3, 16);
			this.lbTitleAuthors.Name = "lbTitleAuthors";
			this.lbTitleAuthors.Size = new System.Drawing.Size(246, 89);
			this.lbTitleAuthors.TabIndex = 0;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.lbTitleTranslators);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(268, 200);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(252, 108);
			this.groupBox2.TabIndex = 13;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Translators";
			// 
			// lbTitleTranslators
			// 
			this.lbTitleTranslators.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lbTitleTranslators.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbTitleTranslators.IntegralHeight = false;
			this.lbTitleTranslators.Location = new System.Drawing.Point(3, 16);
			this.lbTitleTranslators.Name = "lbTitleTranslators";
			this.lbTitleTranslators.Size = new System.Drawing.Size(246, 89);
			this.lbTitleTranslators.TabIndex = 1;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.treeTitleSequences);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(4, 312);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(516, 87);
			this.groupBox1.TabIndex = 14;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Sequences";
			// 
			// treeTitleSequences
			// 
			this.treeTitleSequences.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeTitleSequences.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeTitleSequences.ImageIndex = -1;
			this.treeTitleSequences.Location = new System.Drawing.Point(3, 16);
			this.treeTitleSequences.Name = "treeTitleSequences";
			this.treeTitleSequences.SelectedImageIndex = -1;
			this.treeTitleSequences.ShowRootLines = false;
			this.treeTitleSequences.Size = new System.Drawing.Size(510, 68);
			this.treeTitleSequences.TabIndex = 0;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(4, 152);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(516, 19);
			this.label6.TabIndex = 10;
			this.label6.Text = "Keywords";
			this.label6.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(4, 104);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(516, 20);
			this.label5.TabIndex = 8;
			this.label5.Text = "Genres";
			this.label5.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(356, 56);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(164, 20);
			this.label4.TabIndex = 6;
			this.label4.Text = "Date";
			this.label4.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(180, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(168, 20);
			this.label3.TabIndex = 4;
			this.label3.Text = "Source Language";
			this.label3.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(4, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(168, 20);
			this.label2.TabIndex = 2;
			this.label2.Text = "Language";
			this.label2.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(516, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Book Title";
			this.label1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// tpDocument
			// 
			this.tpDocument.Controls.Add(this.txtDocumentSourceOcr);
			this.tpDocument.Controls.Add(this.txtDocumentProgramUsed);
			this.tpDocument.Controls.Add(this.txtDocumentDate);
			this.tpDocument.Controls.Add(this.txtDocumentVersion);
			this.tpDocument.Controls.Add(this.txtDocumentId);
			this.tpDocument.Controls.Add(this.label11);
			this.tpDocument.Controls.Add(this.label10);
			this.tpDocument.Controls.Add(this.label9);
			this.tpDocument.Controls.Add(this.label8);
			this.tpDocument.Controls.Add(this.label7);
			this.tpDocument.Controls.Add(this.groupBox5);
			this.tpDocument.Controls.Add(this.groupBox4);
			this.tpDocument.Location = new System.Drawing.Point(4, 22);
			this.tpDocument.Name = "tpDocument";
			this.tpDocument.Size = new System.Drawing.Size(524, 402);
			this.tpDocument.TabIndex = 1;
			this.tpDocument.Text = "Document";
			// 
			// txtDocumentSourceOcr
			// 
			this.txtDocumentSourceOcr.Location = new System.Drawing.Point(4, 124);
			this.txtDocumentSourceOcr.Name = "txtDocumentSourceOcr";
			this.txtDocumentSourceOcr.Size = new System.Drawing.Size(516, 20);
			this.txtDocumentSourceOcr.TabIndex = 16;
			this.txtDocumentSourceOcr.Text = "";
			// 
			// txtDocumentProgramUsed
			// 
			this.txtDocumentProgramUsed.Location = new System.Drawing.Point(4, 76);
			this.txtDocumentProgramUsed.Name = "txtDocumentProgramUsed";
			this.txtDocumentProgramUsed.Size = new System.Drawing.Size(516, 20);
			this.txtDocumentProgramUsed.TabIndex = 15;
			this.txtDocumentProgramUsed.Text = "";
			// 
			// txtDocumentDate
			// 
			this.txtDocumentDate.Location = new System.Drawing.Point(404, 28);
			this.txtDocumentDate.Name = "txtDocumentDate";
			this.txtDocumentDate.Size = new System.Drawing.Size(116, 20);
			this.txtDocumentDate.TabIndex = 14;
			this.txtDocumentDate.Text = "";
			// 
			// txtDocumentVersion
			// 
			this.txtDocumentVersion.Location = new System.Drawing.Point(316, 28);
			this.txtDocumentVersion.Name = "txtDocumentVersion";
			this.txtDocumentVersion.Size = new System.Drawing.Size(84, 20);
			this.txtDocumentVersion.TabIndex = 13;
			this.txtDocumentVersion.Text = "";
			// 
			// txtDocumentId
			// 
			this.txtDocumentId.Location = new System.Drawing.Point(4, 28);
			this.txtDocumentId.Name = "txtDocumentId";
			this.txtDocumentId.Size = new System.Drawing.Size(308, 20);
			this.txtDocumentId.TabIndex = 12;
			this.txtDocumentId.Text = "";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(4, 104);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(516, 20);
			this.label11.TabIndex = 8;
			this.label11.Text = "Source OCR";
			this.label11.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(4, 56);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(516, 20);
			this.label10.TabIndex = 6;
			this.label10.Text = "Program used";
			this.label10.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(404, 8);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(116, 20);
			this.label9.TabIndex = 4;
			this.label9.Text = "Date";
			this.label9.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(316, 8);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(84, 20);
			this.label8.TabIndex = 2;
			this.label8.Text = "Version";
			this.label8.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(4, 8);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(308, 20);
			this.label7.TabIndex = 0;
			this.label7.Text = "ID";
			this.label7.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.lbDocumentSourceUrls);
			this.groupBox5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox5.Location = new System.Drawing.Point(268, 152);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(252, 108);
			this.groupBox5.TabIndex = 11;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "Source URLs";
			// 
			// lbDocumentSourceUrls
			// 
			this.lbDocumentSourceUrls.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lbDocumentSourceUrls.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbDocumentSourceUrls.IntegralHeight = false;
			this.lbDocumentSourceUrls.Location = new System.Drawing.Point(3, 16);
			this.lbDocumentSourceUrls.Name = "lbDocumentSourceUrls";
			this.lbDocumentSourceUrls.Size = new System.Drawing.Size(246, 89);
			this.lbDocumentSourceUrls.TabIndex = 1;
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.lbDocumentAuthors);
			this.groupBox4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox4.Location = new System.Drawing.Point(4, 152);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(252, 108);
			this.groupBox4.TabIndex = 10;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Authors";
			// 
			// lbDocumentAuthors
			// 
			this.lbDocumentAuthors.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lbDocumentAuthors.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbDocumentAuthors.IntegralHeight = false;
			this.lbDocumentAuthors.Location = new System.Drawing.Point(3, 16);
			this.lbDocumentAuthors.Name = "lbDocumentAuthors";
			this.lbDocumentAuthors.Size = new System.Drawing.Size(246, 89);
			this.lbDocumentAuthors.TabIndex = 1;
			// 
			// tpPublish
			// 
			this.tpPublish.Controls.Add(this.txtPublishYear);
			this.tpPublish.Controls.Add(this.txtPublishCity);
			this.tpPublish.Controls.Add(this.txtPublishIsbn);
			this.tpPublish.Controls.Add(this.txtPublishPublisher);
			this.tpPublish.Controls.Add(this.txtPublishBookName);
			this.tpPublish.Controls.Add(this.groupBox6);
			this.tpPublish.Controls.Add(this.label14);
			this.tpPublish.Controls.Add(this.label15);
			this.tpPublish.Controls.Add(this.label16);
			this.tpPublish.Controls.Add(this.label13);
			this.tpPublish.Controls.Add(this.label12);
			this.tpPublish.Location = new System.Drawing.Point(4, 22);
			this.tpPublish.Name = "tpPublish";
			this.tpPublish.Size = new System.Drawing.Size(524, 402);
			this.tpPublish.TabIndex = 2;
			this.tpPublish.Text = "Publish";
			// 
			// txtPublishYear
			// 
			this.txtPublishYear.Location = new System.Drawing.Point(448, 124);
			this.txtPublishYear.Name = "txtPublishYear";
			this.txtPublishYear.Size = new System.Drawing.Size(72, 20);
			this.txtPublishYear.TabIndex = 15;
			this.txtPublishYear.Text = "";
			// 
			// txtPublishCity
			// 
			this.txtPublishCity.Location = new System.Drawing.Point(296, 124);
			this.txtPublishCity.Name = "txtPublishCity";
			this.txtPublishCity.Size = new System.Drawing.Size(144, 20);
			this.txtPublishCity.TabIndex = 14;
			this.txtPublishCity.Text = "";
			// 
			// txtPublishIsbn
			// 
			this.txtPublishIsbn.Location = new System.Drawing.Point(4, 124);
			this.txtPublishIsbn.Name = "txtPublishIsbn";
			this.txtPublishIsbn.Size = new System.Drawing.Size(284, 20);
			this.txtPublishIsbn.TabIndex = 13;
			this.txtPublishIsbn.Text = "";
			// 
			// txtPublishPublisher
			// 
			this.txtPublishPublisher.Location = new System.Drawing.Point(4, 76);
			this.txtPublishPublisher.Name = "txtPublishPublisher";
			this.txtPublishPublisher.Size = new System.Drawing.Size(516, 20);
			this.txtPublishPublisher.TabIndex = 12;
			this.txtPublishPublisher.Text = "";
			// 
			// txtPublishBookName
			// 
			this.txtPublishBookName.Location = new System.Drawing.Point(4, 28);
			this.txtPublishBookName.Name = "txtPublishBookName";
			this.txtPublishBookName.Size = new System.Drawing.Size(516, 20);
			this.txtPublishBookName.TabIndex = 11;
			this.txtPublishBookName.Text = "";
			// 
			// groupBox6
			// 
			this.groupBox6.Controls.Add(this.treePublishSequences);
			this.groupBox6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox6.Location = new System.Drawing.Point(4, 152);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.Size = new System.Drawing.Size(516, 246);
			this.groupBox6.TabIndex = 10;
			this.groupBox6.TabStop = false;
			this.groupBox6.Text = "Sequences";
			// 
			// treePublishSequences
			// 
			this.treePublishSequences.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treePublishSequences.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treePublishSequences.ImageIndex = -1;
			this.treePublishSequences.Location = new System.Drawing.Point(3, 16);
			this.treePublishSequences.Name = "treePublishSequences";
			this.treePublishSequences.SelectedImageIndex = -1;
			this.treePublishSequences.ShowRootLines = false;
			this.treePublishSequences.Size = new System.Drawing.Size(510, 227);
			this.treePublishSequences.TabIndex = 0;
			// 
			// label14
			// 
			this.label14.Location = new System.Drawing.Point(448, 104);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(72, 20);
			this.label14.TabIndex = 8;
			this.label14.Text = "Year";
			this.label14.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label15
			// 
			this.label15.Location = new System.Drawing.Point(296, 104);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(144, 20);
			this.label15.TabIndex = 6;
			this.label15.Text = "City";
			this.label15.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label16
			// 
			this.label16.Location = new System.Drawing.Point(4, 104);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(284, 20);
			this.label16.TabIndex = 4;
			this.label16.Text = "ISBN";
			this.label16.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(4, 56);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(516, 20);
			this.label13.TabIndex = 2;
			this.label13.Text = "Publisher";
			this.label13.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(4, 8);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(516, 20);
			this.label12.TabIndex = 0;
			this.label12.Text = "Book name";
			this.label12.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// tpAnnotation
			// 
			this.tpAnnotation.Location = new System.Drawing.Point(4, 22);
			this.tpAnnotation.Name = "tpAnnotation";
			this.tpAnnotation.Size = new System.Drawing.Size(524, 402);
			this.tpAnnotation.TabIndex = 3;
			this.tpAnnotation.Text = "Annotation";
			// 
			// tpHistory
			// 
			this.tpHistory.Location = new System.Drawing.Point(4, 22);
			this.tpHistory.Name = "tpHistory";
			this.tpHistory.Size = new System.Drawing.Size(524, 402);
			this.tpHistory.TabIndex = 4;
			this.tpHistory.Text = "History";
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnClose.Location = new System.Drawing.Point(464, 444);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			// 
			// DescriptionViewer
			// 
			this.AcceptButton = this.btnClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(549, 476);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DescriptionViewer";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Book Description";
			this.tabControl.ResumeLayout(false);
			this.tpTitle.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.tpDocument.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.tpPublish.ResumeLayout(false);
			this.groupBox6.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The base handler runs first, then the three fill steps, each independent of the others.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			FillTitleInfo();
			FillDocumentInfo();
			FillPublishInfo();
		}

		private void FillTitleInfo()
		{
			FictionBook.TitleInfo titleInfo = m_document.Description.TitleInfo;
			// With no title info, only the Annotation tab is removed; the Title tab stays with
			// empty fields.
			if (titleInfo == null)
			{
				tabControl.TabPages.Remove(tpAnnotation);
				return;
			}

			if (titleInfo.Title != null)
				txtBookTitle.Text = titleInfo.Title.Text;
			if (titleInfo.Language != null)
				txtTitleLanguage.Text = titleInfo.Language;

			// Genres are joined with commas, and the match is appended only when it differs from
			// 100, e.g. A at 100 and B at 80 give "A, B (80%)".
			string sGenres = string.Empty;
			foreach (FictionBook.Genre genre in titleInfo.Genres)
			{
				if (sGenres.Length > 0) sGenres += ", ";
				sGenres += genre.Name;
				if (genre.Match != 100)
					sGenres += " (" + genre.Match + "%)";
			}
			txtTitleGenres.Text = sGenres;

			if (titleInfo.SourceLanguage != null)
				txtTitleSourceLanguage.Text = titleInfo.SourceLanguage;
			if (titleInfo.Date != null)
				txtTitleDate.Text = titleInfo.Date.Text;
			if (titleInfo.Keywords != null)
				txtTitleKeywords.Text = titleInfo.Keywords.Text;

			lbTitleAuthors.DataSource = m_document.Description.TitleInfo.Authors;
			lbTitleTranslators.DataSource = m_document.Description.TitleInfo.Translators;

			FillSequences(treeTitleSequences.Nodes, m_document.Description.TitleInfo.Sequences);
			treeTitleSequences.ExpandAll();

			// The tab is kept only when an annotation exists and has at least one child node.
			if (titleInfo.Annotation != null && titleInfo.Annotation.Childs.Count > 0)
			{
				m_paneAnnotation = new ReadingPane(this, "Text");
				m_paneAnnotation.Dock = DockStyle.Fill;
				tpAnnotation.Controls.Add(m_paneAnnotation);

				// Formats just the annotation node of the document with the same "Text" stylesheet
				// key the pane was created with.
				Formatter formatter = new Formatter(m_document, titleInfo.Annotation, m_holder.Stylesheets["Text"]);
				m_paneAnnotation.SetFormatter(formatter, null);
			}
			else
				tabControl.TabPages.Remove(tpAnnotation);
		}

		private void FillDocumentInfo()
		{
			FictionBook.DocumentInfo documentInfo = m_document.Description.DocumentInfo;
			// With no document info, the History tab is removed but the Document tab stays, left
			// blank.
			if (documentInfo == null)
			{
				tabControl.TabPages.Remove(tpHistory);
				return;
			}

			if (documentInfo.Id != null)
				txtDocumentId.Text = documentInfo.Id;
			txtDocumentVersion.Text = documentInfo.Version.ToString();
			if (documentInfo.Date != null)
				txtDocumentDate.Text = documentInfo.Date.Text;
			if (documentInfo.ProgramUsed != null)
				txtDocumentProgramUsed.Text = documentInfo.ProgramUsed.Text;
			if (documentInfo.SourceOcr != null)
				txtDocumentSourceOcr.Text = documentInfo.SourceOcr.Text;

			lbDocumentAuthors.DataSource = documentInfo.Authors;
			lbDocumentSourceUrls.DataSource = documentInfo.SourceUrls;

			// Same rule as the annotation: the History tab survives only when history has at least
			// one child.
			if (documentInfo.History != null && documentInfo.History.Childs.Count > 0)
			{
				m_paneHistory = new ReadingPane(this, "Text");
				m_paneHistory.Dock = DockStyle.Fill;
				tpHistory.Controls.Add(m_paneHistory);

				Formatter formatter = new Formatter(m_document, documentInfo.History, m_holder.Stylesheets["Text"]);
				m_paneHistory.SetFormatter(formatter, null);
			}
			else
				tabControl.TabPages.Remove(tpHistory);
		}

		private void FillPublishInfo()
		{
			FictionBook.PublishInfo publishInfo = m_document.Description.PublishInfo;
			// The Publish tab is never removed; missing publish info just leaves its fields and
			// tree empty.
			if (publishInfo == null) return;

			if (publishInfo.BookName != null)
				txtPublishBookName.Text = publishInfo.BookName.Text;
			if (publishInfo.Publisher != null)
				txtPublishPublisher.Text = publishInfo.Publisher.Text;
			if (publishInfo.Isbn != null)
				txtPublishIsbn.Text = publishInfo.Isbn.Text;
			if (publishInfo.City != null)
				txtPublishCity.Text = publishInfo.City.Text;
			// A year of 0 is treated as absent and leaves the box empty.
			if (publishInfo.Year != 0)
				txtPublishYear.Text = publishInfo.Year.ToString();

			FillSequences(treePublishSequences.Nodes, publishInfo.Sequences);
			treePublishSequences.ExpandAll();
		}

		/// <summary>
		/// Builds the tree recursively: each sequence becomes a node whose nested sequences become
		/// its children, filled before the node is added. A number is appended only when positive,
		/// so "Saga" numbered 3 shows "Saga - 3" and numbered 0 shows "Saga".
		/// </summary>
		private void FillSequences(TreeNodeCollection nodes, SequenceCollection sequences)
		{
			TreeNode node;
			foreach (Sequence seq in sequences)
			{
				node = new TreeNode();
				node.Text = seq.Name;
				if (seq.Number > 0)
					node.Text += " - " + seq.Number.ToString();
				FillSequences(node.Nodes, seq.Sequences);
				nodes.Add(node);
			}
		}

		#region IReadingPaneHost Members

		/// <summary>
		/// Returns the holder passed to the constructor, so the panes share the stylesheets this
		/// form uses.
		/// </summary>
		public IStylesheetHolder StylesheetHolder
		{
			get { return m_holder; }
		}

		/// <summary>
		/// Status and page reports from the panes are discarded by this host.
		/// </summary>
		public void SetStatusText(string format, params object [] args)
		{
		}

		public void SetStatusReady()
		{
		}

		public void SetPageNumber(int pageNumber, int totalPages, bool percent)
		{
		}

		/// <summary>
		/// Implemented explicitly so that the interface's WindowState returns the form's own
		/// WindowState.
		/// </summary>
		FormWindowState IReadingPaneHost.WindowState
		{
			get { return this.WindowState;}
		}


		#endregion
	}
}
