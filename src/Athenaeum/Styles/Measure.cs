/*
 * Holds an integer measure that is either absolute or relative, with a string form that
 * round-trips. The file also provides a drop-down editor for it. MeasureEditor shows a type list
 * (Inherit, Absolute, Relative) and a number box, and maps Inherit to a null Measure.
 * MeasureUiTypeEditor hosts that control in a property grid drop-down and reads the value back
 * once the drop-down closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace Athenaeum.Styles
{
	public class Measure
	{
		private int m_value;
		private bool m_isAbsolute;

		public Measure()
		{
			m_value = 0;
			m_isAbsolute = false;
		}

		public Measure(int value, bool isAbsolute)
		{
			m_value = value;
			m_isAbsolute = isAbsolute;
		}

		/// <summary>
		/// Text starting with a digit is absolute and a leading sign makes it relative: "12" is
		/// absolute 12, "+2" and "-2" are relative. Empty or blank text gives relative 0. Null text
		/// throws on Trim, and text that is not a number throws from Int32.Parse.
		/// </summary>
		public Measure(string size)
		{
			size = size.Trim();

			if (size.Length == 0)
			{
				m_value = 0;
				m_isAbsolute = false;
			}
			else
			{
				m_isAbsolute = Char.IsDigit(size, 0);
				m_value = Int32.Parse(size);
			}
		}

		public int Value
		{
			get
			{
				return m_value;
			}
			set
			{
				m_value = value;
			}
		}

		public bool IsAbsolute
		{
			get
			{
				return m_isAbsolute;
			}
			set
			{
				m_isAbsolute = value;
			}
		}

		public Measure Clone()
		{
			return new Measure(m_value, m_isAbsolute);
		}

		public override bool Equals(object obj)
		{
			if (obj == null || !(obj is Measure))
			{
				return false;
			}
			else
			{
				Measure other = (Measure)obj;

				return m_value == other.m_value && m_isAbsolute == other.m_isAbsolute;
			}
		}

		public override int GetHashCode()
		{
			return m_value.GetHashCode() ^ m_isAbsolute.GetHashCode();
		}

		/// <summary>
		/// A relative value of zero or more gets an explicit "+" so that the string constructor
		/// reads it back as relative.
		/// </summary>
		public override string ToString()
		{
			if (m_isAbsolute)
			{
				return m_value.ToString();
			}
			else if (m_value >= 0)
			{
				return "+" + m_value.ToString();
			}
			else
			{
				return m_value.ToString();
			}
		}
	}

	[
	DefaultProperty("Value"), 
	DefaultEvent("ValueChanged")
	]
	public class MeasureEditor : System.Windows.Forms.UserControl
	{
		private static readonly object EventValueChanged = new object();
		
		private System.Windows.Forms.ComboBox cbType;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private NumericUpDown seValue;

		/// <summary>
		/// Set while the Value setter changes the controls, so the combo's change handler does not
		/// rerun the range update in the middle of it.
		/// </summary>
		private bool m_updating = false;
	

		private System.ComponentModel.Container components = null;

		public MeasureEditor()
		{
			InitializeComponent();

			UpdateMaskAndFormat();
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		[
		DefaultValue(null),
		Category("Data")
		]
		public Measure Value 
		{
			get
			{
				// Index 0 (Inherit) yields null, index 1 an absolute measure, and index 2 a
				// relative one.
				if (cbType.SelectedIndex == 0)
				{
					return null;
				}
				else
				{
					return new Measure((int)seValue.Value, cbType.SelectedIndex == 1);
				}
			}
			set
			{
				m_updating = true;
				
				if (value == null)
				{
					cbType.SelectedIndex = 0;
					seValue.Value = 0;
					seValue.Enabled = false;
				}
				else
				{
					cbType.SelectedIndex = value.IsAbsolute ? 1 : 2;
					seValue.Value = value.Value;
					seValue.Enabled = true;
				}

				m_updating = false;

				// The range update runs once after both controls hold their final values.
				UpdateMaskAndFormat();
			}
		}

		[
		DefaultValue(false),
		Category("Behavior")
		]
		public bool ReadOnly
		{
			get
			{
				// This reports the number box's enabled state, so it also reads true while Inherit
				// is selected.
				return !seValue.Enabled;
			}
			set
			{
				cbType.Enabled = !value;
				seValue.Enabled = !value;
			}
		}

		private void InitializeComponent()
		{
			this.cbType = new System.Windows.Forms.ComboBox();
			this.seValue = new NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.seValue)).BeginInit();
			this.SuspendLayout();

			this.cbType.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.cbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbType.Items.AddRange(new object[] {
														"Inherit",
														"Absolute",
														"Relative"});
			this.cbType.Location = new Point(88, 4);
			this.cbType.Name = "cbType";
			this.cbType.Size = new System.Drawing.Size(108, 21);
			this.cbType.TabIndex = 1;
			this.cbType.SelectedIndexChanged += new System.EventHandler(this.cbType_SelectedIndexChanged);

			this.seValue.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.seValue.Location = new Point(88, 28);
			this.seValue.Minimum = new decimal(new int[] {
															 100,
															 0,
															 0,
															 -2147483648});
			this.seValue.Name = "seValue";
			this.seValue.Size = new System.Drawing.Size(108, 20);
			this.seValue.TabIndex = 3;
						
			this.label1.Location = new Point(8, 4);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(76, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Type:";
			this.label1.TextAlign = ContentAlignment.MiddleLeft;

			this.label2.Location = new Point(8, 28);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(76, 20);
			this.label2.TabIndex = 2;
			this.label2.Text = "Value:";
			this.label2.TextAlign = ContentAlignment.MiddleLeft;

			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.seValue);
			this.Controls.Add(this.cbType);
			this.Name = "MeasureEditor";
			this.Size = new Size(200, 52);
			((System.ComponentModel.ISupportInitialize)(this.seValue)).EndInit();
			this.ResumeLayout(false);		
		}

		private void seValue_EditValueChanged(object sender, EventArgs e)
		{
		}

		private void cbType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!m_updating)
			{
				UpdateMaskAndFormat();
			}
		}

		/// <summary>
		/// Inherit disables the number box. Absolute clamps the current number into 0..20 before
		/// narrowing the range, so -5 becomes 0. Relative allows -20..20.
		/// </summary>
		private void UpdateMaskAndFormat()
		{
			if (cbType.SelectedIndex == 0)
			{
				seValue.Enabled = false;
			}
			else
			{
				seValue.Enabled = true;

				if (cbType.SelectedIndex == 1)
				{
					if (seValue.Value < 0)
					{
						seValue.Value = 0;
					}
					if (seValue.Value > 20)
					{
						seValue.Value = 20;
					}
					seValue.Minimum = 0;
					seValue.Maximum = 20; 
				}
				else if (cbType.SelectedIndex == 2)
				{
					seValue.Minimum = -20;
					seValue.Maximum = 20;
				}				
			}
		}

		[
		Category("Data")
		]
		public event EventHandler ValueChanged
		{
			add
			{
				Events.AddHandler(EventValueChanged, value);
			}
			remove
			{
				Events.RemoveHandler(EventValueChanged, value);
			}
		}

		/// <summary>
		/// Handlers are stored in the control's Events list under a private key object, not in a
		/// delegate field.
		/// </summary>
		protected virtual void OnValueChanged(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[EventValueChanged];

			if (handler != null)
			{
				handler(this, e);
			}
		}
	}

	/// <summary>
	/// Shows MeasureEditor as a property grid drop-down and returns the edited value.
	/// </summary>
	public class MeasureUiTypeEditor : UITypeEditor
	{
		/// <summary>
		/// Kept in a field so the ValueChanged handler can close the drop-down that EditValue
		/// opened.
		/// </summary>
		private IWindowsFormsEditorService edSvc = null;

		public MeasureUiTypeEditor()
		{
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) 
		{
			// Without a context, an instance, a provider or the editor service, the incoming value
			// is returned unchanged.
			if (context != null && context.Instance != null && provider != null) 
			{
				edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

				if (edSvc != null) 
				{
					MeasureEditor editor = new MeasureEditor();
					editor.ValueChanged += new EventHandler(ValueChanged);
					editor.Value = (Measure)value;

					// This call blocks until the drop-down closes, so the editor's value is read
					// only afterwards.
					edSvc.DropDownControl(editor);

					value = editor.Value;
					editor.Dispose();
				}
			}

			return value;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) 
		{
			if (context != null && context.Instance != null) 
			{
				return UITypeEditorEditStyle.DropDown;
			}
			
			return base.GetEditStyle(context);
		}

		private void ValueChanged(object sender, EventArgs e)
		{
			if (edSvc != null)
			{
				edSvc.CloseDropDown();
			}
		}
	}
}
