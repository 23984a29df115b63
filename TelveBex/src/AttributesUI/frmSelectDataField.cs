/*
 * Lists data fields and formal parameters that a caller supplies as DataTables and returns the IDs
 * of the rows the user checks. A row is left out when its ID is already the RefId of one of the
 * shape's parameters, which Load reads through the AttributesHelper. Callers set SourceDataFields
 * and SourceFormalParameters before showing the form. OK copies the checked IDs into SelectedDFIDs
 * and SelectedFParamsIDs before its DialogResult closes the form, so after Cancel both remain
 * null.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

using TelveBex.Engine.Attributes;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.AttributesUI
{
	/// <summary>
	/// Dialog that picks data fields and formal parameters to add as parameters of the edited
	/// shape. Those the shape's parameters already refer to are not offered again.
	/// </summary>
	public class frmSelectDataField : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblDataFields;
		private System.Windows.Forms.ListView lwDataFields;
		private System.Windows.Forms.Label lblFormalParams;
		private System.Windows.Forms.ListView lwFormalParams;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Supplies the shape's current parameters through CreateDSParameters when the form loads.
		/// </summary>
		private AttributesHelper attrHelper;
		private DataTable _SourceDataFields;
		private DataTable _SourceFormalParameters;
		private ArrayList _SelectedDFIDs;
		private ArrayList _SelectedFParamsIDs;

		public frmSelectDataField(AttributesHelper attrHelper)
		{
			InitializeComponent();
			this.attrHelper = attrHelper;
			GUILanguage.Instance.LoadLanguageStrings(this);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblDataFields = new System.Windows.Forms.Label();
			this.lwDataFields = new System.Windows.Forms.ListView();
			this.lblFormalParams = new System.Windows.Forms.Label();
			this.lwFormalParams = new System.Windows.Forms.ListView();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// lblDataFields
			this.lblDataFields.Location = new System.Drawing.Point(8, 8);
			this.lblDataFields.Name = "lblDataFields";
			this.lblDataFields.Size = new System.Drawing.Size(200, 16);
			this.lblDataFields.TabIndex = 0;
			this.lblDataFields.Text = "Data Fields";
			// lwDataFields
			this.lwDataFields.CheckBoxes = true;
			this.lwDataFields.FullRowSelect = true;
			this.lwDataFields.Location = new System.Drawing.Point(8, 24);
			this.lwDataFields.Name = "lwDataFields";
			this.lwDataFields.Size = new System.Drawing.Size(456, 136);
			this.lwDataFields.TabIndex = 1;
			this.lwDataFields.View = System.Windows.Forms.View.Details;
			// lblFormalParams
			this.lblFormalParams.Location = new System.Drawing.Point(8, 168);
			this.lblFormalParams.Name = "lblFormalParams";
			this.lblFormalParams.Size = new System.Drawing.Size(200, 16);
			this.lblFormalParams.TabIndex = 2;
			this.lblFormalParams.Text = "Formal Parameters";
			// lwFormalParams
			this.lwFormalParams.CheckBoxes = true;
			this.lwFormalParams.FullRowSelect = true;
			this.lwFormalParams.Location = new System.Drawing.Point(8, 184);
			this.lwFormalParams.Name = "lwFormalParams";
			this.lwFormalParams.Size = new System.Drawing.Size(456, 136);
			this.lwFormalParams.TabIndex = 3;
			this.lwFormalParams.View = System.Windows.Forms.View.Details;
			// btnOK
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(304, 328);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// btnCancel
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(389, 328);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// frmSelectDataField
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(472, 360);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.lwFormalParams,
																		  this.lblFormalParams,
																		  this.lwDataFields,
																		  this.lblDataFields});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSelectDataField";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Data Fields";
			this.Load += new System.EventHandler(this.frmSelectDataField_Load);
			this.ResumeLayout(false);
		}
		#endregion

		#region Properties
		public DataTable SourceDataFields
		{
			set { _SourceDataFields = value; }
		}

		/// <summary>
		/// Null when the vendor has no formal parameters; the list is then hidden.
		/// </summary>
		public DataTable SourceFormalParameters
		{
			set { _SourceFormalParameters = value; }
		}

		/// <summary>
		/// IDs of the checked data fields, set when the dialog closes with OK.
		/// </summary>
		public ArrayList SelectedDFIDs
		{
			get { return _SelectedDFIDs; }
		}

		/// <summary>
		/// IDs of the checked formal parameters; null when no formal parameters were offered.
		/// </summary>
		public ArrayList SelectedFParamsIDs
		{
			get { return _SelectedFParamsIDs; }
		}
		#endregion

		private void frmSelectDataField_Load(object sender, System.EventArgs e)
		{
			try
			{
				// The RefId of each parameter of the shape names the field it was made from.
				Hashtable used = new Hashtable();
				foreach (DataRow dr in attrHelper.CreateDSParameters(false).Rows)
				{
					// Only the keys are used. A RefId that repeats just overwrites its own entry.
					used[dr["RefId"].ToString()] = null;
				}

				// One set of used IDs filters both lists, so text equal to a used RefId hides the
				// row in either list.
				FillList(lwDataFields, _SourceDataFields, used);
				if (_SourceFormalParameters == null)
				{
					lblFormalParams.Visible = false;
					lwFormalParams.Visible = false;
				}
				else
				{
					FillList(lwFormalParams, _SourceFormalParameters, used);
				}
			}
			catch (VelteviaException be)
			{
				// A failure while loading is traced or processed, and the form still opens with
				// whatever was filled.
				be.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
		}

		private void FillList(ListView list, DataTable source, Hashtable used)
		{
			list.Columns.Clear();
			list.Columns.Add("Name", 150, HorizontalAlignment.Left);
			list.Columns.Add("Type", 100, HorizontalAlignment.Left);
			list.Columns.Add("Description", 180, HorizontalAlignment.Left);
			list.Items.Clear();
			// Columns are set and old items cleared before this test, so a null table gives an
			// empty list that still has its headings.
			if (source == null) return;
			foreach (DataRow dr in source.Rows)
			{
				// IDs are compared as text: an ID value of 5 matches a RefId of "5".
				if (used.ContainsKey(dr["ID"].ToString())) continue;
				ListViewItem item = new ListViewItem(dr["Name"].ToString());
				item.SubItems.Add(dr["TypeName"].ToString());
				item.SubItems.Add(dr["Description"].ToString());
				// The ID is kept as text in Tag so that CheckedIDs can read it back.
				item.Tag = dr["ID"].ToString();
				list.Items.Add(item);
			}
		}

		private static ArrayList CheckedIDs(ListView list)
		{
			ArrayList ids = new ArrayList();
			foreach (ListViewItem item in list.Items)
			{
				// Items keep list order, so the IDs come back in source-row order, without the
				// rows that were skipped.
				if (item.Checked) ids.Add(item.Tag.ToString());
			}
			return ids;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			_SelectedDFIDs = CheckedIDs(lwDataFields);
			// The source table is tested instead of the hidden list, so with no formal parameters
			// the result is null and not an empty list.
			_SelectedFParamsIDs = (_SourceFormalParameters == null) ? null : CheckedIDs(lwFormalParams);
		}
	}
}
