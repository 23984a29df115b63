/*
 * A modal Windows Forms dialog that swaps one kind of shape in the active Visio document for a
 * master taken from a stencil file, or removes it. On Load it enables the page-range choices that
 * have something to work on, lists the unit-matched stencils from the fallback stencil directory,
 * and lists the distinct master names found in the chosen range. Picking an original shape decides
 * whether only 1D or only 2D entries appear in the replacement list. Substitute resolves the
 * stencil and master, then walks the chosen range: for each match it drops the new master in
 * place, copies text, size, locks, glue and custom properties, and deletes the original. Fields
 * shared between handlers carry the checkbox choices, the 1D flag and whether GetStencil found the
 * stencil already open.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Collections;
using System.Web.UI;


using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using Microsoft.Office.Interop.Visio;
using Visio = Microsoft.Office.Interop.Visio;
using TelveBex.Engine.Context;
using TelveBex.Utility;

namespace TelveBex.VisioUI
{
	public class frmShapeSubstitute : System.Windows.Forms.Form
	{
		/// <summary>
		/// File name of the fallback preview picture, appended to ExportContext.GetImagesDirectory
		/// whenever no shape picture can be produced.
		/// </summary>
		private const string UnknownImage		= "Unknown.gif";
		/// <summary>
		/// SetShapeIcon treats a stencil with this name as having no preview and shows the fallback
		/// picture instead.
		/// </summary>
		public static string UnknownStencil		= "unknown";

		/// <summary>
		/// Window.Type values that GetStencil accepts as stencil windows when it looks for an
		/// already open stencil; windows of any other type are skipped.
		/// </summary>
		private const short StencilWindowType				= 2;
		private const short HiddenStencilWindowType			= 9;
		private const short PreviewStencilWindowType		= 7;
		private const short HiddenPreviewStencilWindowType	= 11;

		#region Windows Form Control Variables

		private System.Windows.Forms.Button btnSubstitute;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnHelp;

		private System.Windows.Forms.GroupBox grpbxCopyProperties;

		private System.Windows.Forms.GroupBox grpbxPageRange;
		private System.Windows.Forms.RadioButton rbtnAllPages;
		private System.Windows.Forms.RadioButton rbtnCurrentPage;
		private System.Windows.Forms.RadioButton rbtnSelection;

		private System.Windows.Forms.GroupBox grpbxShape;
		private System.Windows.Forms.Label lblOriginalShape;
		private System.Windows.Forms.ComboBox cboOriginalShape;


		private System.Windows.Forms.ComboBox cboNewShape;
		private System.Windows.Forms.CheckBox chkbxText;
		private System.Windows.Forms.CheckBox chkbxSize;
		private System.Windows.Forms.CheckBox chkbxProtection;
		
		private System.Windows.Forms.GroupBox grpbxNewShape;
		private System.Windows.Forms.Label lblNewShape;
		private System.Windows.Forms.Label lblStencil;
		private System.Windows.Forms.ComboBox cboStencil;

		#endregion

		private System.Windows.Forms.PictureBox pbxOriginalShape;
		private System.Windows.Forms.PictureBox pbxNewShape;

		/// <summary>
		/// The Visio application given to the constructor; every document, page, window and stencil
		/// lookup in this dialog goes through it.
		/// </summary>
		private Visio.Application ThevsoApplication;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Overwritten by every GetStencil call: true when the stencil was found in an open window,
		/// false when GetStencil opened it hidden. Callers close the document only when it is
		/// false, so a stencil the user already had open stays open. It reflects only the most
		/// recent call.
		/// </summary>
		private bool wasStencilOpened			= false;
		/// <summary>
		/// Set on each Substitute click; true when the "None" entry is chosen, which makes the
		/// replacement paths rewire connectors through RemakeConnections instead of dropping a new
		/// master.
		/// </summary>
		private bool dropShape					= false;
		/// <summary>
		/// These three flags mirror the Text, Size and Protection checkboxes by toggling on every
		/// CheckedChanged. They stay in step only because their starting values match the
		/// designer's initial check states, with Text checked and the others unchecked.
		/// </summary>
		private bool setText					= true;
		private bool setSize					= false;
		private bool setProtection				= false;
		/// <summary>
		/// Set for each matched shape just before it is replaced: true when its LockDelete cell was
		/// 1 and had to be cleared so Delete could succeed. ReplaceShape reads it to put the lock
		/// back on the new shape.
		/// </summary>
		private bool setLockDelete				= false;
		/// <summary>
		/// True while the selected original shape is 1D. PopulateNewShapes lists only entries whose
		/// OneD matches, -1 when this is true and 0 when it is false.
		/// </summary>
		private bool isOneD						= false;

		/// <summary>
		/// Only its Units value is read, in PopulateStencils, to pick metric or US stencil files.
		/// </summary>
		private ExportContext VelteviaContext			= new ExportContext();
	
		/// <summary>
		/// Creates the dialog for the given Visio application
		/// </summary>
		public frmShapeSubstitute(Visio.Application vsoApplication)
		{
			InitializeComponent();
			// No Visio calls are made here; the application state is read only once the Load event
			// fires.
			this.ThevsoApplication	= vsoApplication;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Windows Forms. Do not use the code editor to 
		/// modify the contents of this method.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnSubstitute = new System.Windows.Forms.Button();
			this.btnCancel		= new System.Windows.Forms.Button();
			this.btnHelp		= new System.Windows.Forms.Button();
			this.grpbxCopyProperties = new System.Windows.Forms.GroupBox();
			this.chkbxProtection = new System.Windows.Forms.CheckBox();
			this.chkbxSize = new System.Windows.Forms.CheckBox();
			this.chkbxText = new System.Windows.Forms.CheckBox();
			this.grpbxPageRange = new System.Windows.Forms.GroupBox();
			this.rbtnSelection = new System.Windows.Forms.RadioButton();
			this.rbtnCurrentPage = new System.Windows.Forms.RadioButton();
			this.rbtnAllPages = new System.Windows.Forms.RadioButton();
			this.grpbxShape = new System.Windows.Forms.GroupBox();
			this.pbxOriginalShape = new System.Windows.Forms.PictureBox();
			this.cboOriginalShape = new System.Windows.Forms.ComboBox();
			this.lblOriginalShape = new System.Windows.Forms.Label();
			this.cboNewShape = new System.Windows.Forms.ComboBox();
			this.grpbxNewShape = new System.Windows.Forms.GroupBox();
			this.pbxNewShape = new System.Windows.Forms.PictureBox();
			this.cboStencil = new System.Windows.Forms.ComboBox();
			this.lblStencil = new System.Windows.Forms.Label();
			this.lblNewShape = new System.Windows.Forms.Label();
			this.grpbxCopyProperties.SuspendLayout();
			this.grpbxPageRange.SuspendLayout();
			this.grpbxShape.SuspendLayout();
			this.grpbxNewShape.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnSubstitute
			// 
			this.btnSubstitute.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnSubstitute.Location = new System.Drawing.Point(102, 360);
			this.btnSubstitute.Name = "btnSubstitute";
			this.btnSubstitute.TabIndex = 0;
			this.btnSubstitute.Text = "Substitute";
			this.btnSubstitute.Click += new System.EventHandler(this.btnSubstitute_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(182, 360);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			// 
			// btnHelp
			// 
			this.btnHelp.Location = new System.Drawing.Point(262, 360);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.TabIndex = 2;
			this.btnHelp.Text = "Help";
			// 
			// grpbxCopyProperties
			// 
			this.grpbxCopyProperties.Controls.Add(this.chkbxProtection);
			this.grpbxCopyProperties.Controls.Add(this.chkbxSize);
			this.grpbxCopyProperties.Controls.Add(this.chkbxText);
			this.grpbxCopyProperties.Location = new System.Drawing.Point(10, 280);
			this.grpbxCopyProperties.Name = "grpbxCopyProperties";
			this.grpbxCopyProperties.Size = new System.Drawing.Size(328, 72);
			this.grpbxCopyProperties.TabIndex = 3;
			this.grpbxCopyProperties.TabStop = false;
			this.grpbxCopyProperties.Text = "Copy Properties";
			// 
			// chkbxProtection
			// 
			this.chkbxProtection.Location = new System.Drawing.Point(240, 32);
			this.chkbxProtection.Name = "chkbxProtection";
			this.chkbxProtection.Size = new System.Drawing.Size(80, 16);
			this.chkbxProtection.TabIndex = 5;
			this.chkbxProtection.Text = "Protection";
			this.chkbxProtection.CheckedChanged += new System.EventHandler(this.chkbxProtection_CheckedChanged);
			// 
			// chkbxSize
			// 
			this.chkbxSize.Location = new System.Drawing.Point(128, 32);
			this.chkbxSize.Name = "chkbxSize";
			this.chkbxSize.Size = new System.Drawing.Size(48, 16);
			this.chkbxSize.TabIndex = 2;
			this.chkbxSize.Text = "Size";
			this.chkbxSize.CheckedChanged += new System.EventHandler(this.chkbxSize_CheckedChanged);
			// 
			// chkbxText
			// 
			this.chkbxText.Checked = true;
			this.chkbxText.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkbxText.Location = new System.Drawing.Point(16, 32);
			this.chkbxText.Name = "chkbxText";
			this.chkbxText.Size = new System.Drawing.Size(48, 16);
			this.chkbxText.TabIndex = 0;
			this.chkbxText.Text = "Text";
			this.chkbxText.CheckedChanged += new System.EventHandler(this.chkbxText_CheckedChanged);
			// 
			// grpbxPageRange
			// 
			this.grpbxPageRange.Controls.Add(this.rbtnSelection);
			this.grpbxPageRange.Controls.Add(this.rbtnCurrentPage);
			this.grpbxPageRange.Controls.Add(this.rbtnAllPages);
			this.grpbxPageRange.Location = new System.Drawing.Point(10, 200);
			this.grpbxPageRange.Name = "grpbxPageRange";
			this.grpbxPageRange.Size = new System.Drawing.Size(328, 72);
			this.grpbxPageRange.TabIndex = 4;
			this.grpbxPageRange.TabStop = false;
			this.grpbxPageRange.Text = "Page Range";
			// 
			// rbtnSelection
			// 
			this.rbtnSelection.Location = new System.Drawing.Point(240, 32);
			this.rbtnSelection.Name = "rbtnSelection";
			this.rbtnSelection.Size = new System.Drawing.Size(72, 16);
			this.rbtnSelection.TabIndex = 2;
			this.rbtnSelection.Tag = "2";
			this.rbtnSelection.Text = "Selection";
			this.rbtnSelection.Click += new System.EventHandler(this.rbtnSelection_Click);
			// 
			// rbtnCurrentPage
			// 
			this.rbtnCurrentPage.Location = new System.Drawing.Point(128, 32);
			this.rbtnCurrentPage.Name = "rbtnCurrentPage";
			this.rbtnCurrentPage.Size = new System.Drawing.Size(104, 16);
			this.rbtnCurrentPage.TabIndex = 1;
			this.rbtnCurrentPage.Tag = "1";
			this.rbtnCurrentPage.Text = "Current Page";
			this.rbtnCurrentPage.Click += new System.EventHandler(this.rbtnCurrentPage_Click);
			// 
			// rbtnAllPages
			// 
			this.rbtnAllPages.Location = new System.Drawing.Point(16, 32);
			this.rbtnAllPages.Name = "rbtnAllPages";
			this.rbtnAllPages.Size = new System.Drawing.Size(104, 16);
			this.rbtnAllPages.TabIndex = 0;
			this.rbtnAllPages.Tag = "0";
			this.rbtnAllPages.Text = "All Pages";
			this.rbtnAllPages.Click += new System.EventHandler(this.rbtnAllPages_Click);
			// 
			// grpbxShape
			// 
			this.grpbxShape.Controls.Add(this.pbxOriginalShape);
			this.grpbxShape.Controls.Add(this.cboOriginalShape);
			this.grpbxShape.Controls.Add(this.lblOriginalShape);
			this.grpbxShape.Location = new System.Drawing.Point(10, 8);
			this.grpbxShape.Name = "grpbxShape";
			this.grpbxShape.Size = new System.Drawing.Size(328, 88);
			this.grpbxShape.TabIndex = 5;
			this.grpbxShape.TabStop = false;
			this.grpbxShape.Text = "Original Shape";
			// 
			// pbxOriginalShape
			// 
			this.pbxOriginalShape.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pbxOriginalShape.Location = new System.Drawing.Point(264, 22);
			this.pbxOriginalShape.Name = "pbxOriginalShape";
			this.pbxOriginalShape.Size = new System.Drawing.Size(52, 52);
			this.pbxOriginalShape.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbxOriginalShape.TabIndex = 3;
			this.pbxOriginalShape.TabStop = false;
			// 
			// cboOriginalShape
			// 
			this.cboOriginalShape.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboOriginalShape.Location = new System.Drawing.Point(88, 22);
			this.cboOriginalShape.Name = "cboOriginalShape";
			this.cboOriginalShape.Size = new System.Drawing.Size(168, 21);
			this.cboOriginalShape.TabIndex = 2;
			this.cboOriginalShape.SelectedIndexChanged += new System.EventHandler(this.cboOriginalShape_SelectedIndexChanged);
			// 
			// lblOriginalShape
			// 
			this.lblOriginalShape.Location = new System.Drawing.Point(16, 24);
			this.lblOriginalShape.Name = "lblOriginalShape";
			this.lblOriginalShape.Size = new System.Drawing.Size(48, 16);
			this.lblOriginalShape.TabIndex = 0;
			this.lblOriginalShape.Text = "Shape:";
			// 
			// cboNewShape
			// 
			this.cboNewShape.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboNewShape.Location = new System.Drawing.Point(88, 54);
			this.cboNewShape.Name = "cboNewShape";
			this.cboNewShape.Size = new System.Drawing.Size(168, 21);
			this.cboNewShape.TabIndex = 3;
			this.cboNewShape.SelectedIndexChanged += new System.EventHandler(this.cboNewShape_SelectedIndexChanged);
			// 
			// grpbxNewShape
			// 
			this.grpbxNewShape.Controls.Add(this.pbxNewShape);
			this.grpbxNewShape.Controls.Add(this.cboStencil);
			this.grpbxNewShape.Controls.Add(this.lblStencil);
			this.grpbxNewShape.Controls.Add(this.cboNewShape);
			this.grpbxNewShape.Controls.Add(this.lblNewShape);
			this.grpbxNewShape.Location = new System.Drawing.Point(10, 104);
			this.grpbxNewShape.Name = "grpbxNewShape";
			this.grpbxNewShape.Size = new System.Drawing.Size(328, 88);
			this.grpbxNewShape.TabIndex = 6;
			this.grpbxNewShape.TabStop = false;
			this.grpbxNewShape.Text = "Replace With";
			// 
			// pbxNewShape
			// 
			this.pbxNewShape.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pbxNewShape.Location = new System.Drawing.Point(264, 22);
			this.pbxNewShape.Name = "pbxNewShape";
			this.pbxNewShape.Size = new System.Drawing.Size(52, 52);
			this.pbxNewShape.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbxNewShape.TabIndex = 6;
			this.pbxNewShape.TabStop = false;
			// 
			// cboStencil
			// 
			this.cboStencil.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboStencil.Location = new System.Drawing.Point(88, 22);
			this.cboStencil.Name = "cboStencil";
			this.cboStencil.Size = new System.Drawing.Size(168, 21);
			this.cboStencil.TabIndex = 5;
			this.cboStencil.SelectedIndexChanged += new System.EventHandler(this.cboStencil_SelectedIndexChanged);
			// 
			// lblStencil
			// 
			this.lblStencil.Location = new System.Drawing.Point(16, 24);
			this.lblStencil.Name = "lblStencil";
			this.lblStencil.Size = new System.Drawing.Size(48, 16);
			this.lblStencil.TabIndex = 4;
			this.lblStencil.Text = "Stencil:";
			// 
			// lblNewShape
			// 
			this.lblNewShape.Location = new System.Drawing.Point(16, 56);
			this.lblNewShape.Name = "lblNewShape";
			this.lblNewShape.Size = new System.Drawing.Size(48, 16);
			this.lblNewShape.TabIndex = 3;
			this.lblNewShape.Text = "Shape:";
			// 
			// frmShapeSubstitute
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(346, 392);
			this.Controls.Add(this.grpbxNewShape);
			this.Controls.Add(this.grpbxShape);
			this.Controls.Add(this.grpbxPageRange);
			this.Controls.Add(this.grpbxCopyProperties);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnSubstitute);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmShapeSubstitute";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Shape Substitute";
			this.Load += new System.EventHandler(this.frmShapeSubstitute_Load);
			this.grpbxCopyProperties.ResumeLayout(false);
			this.grpbxPageRange.ResumeLayout(false);
			this.grpbxShape.ResumeLayout(false);
			this.grpbxNewShape.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Disables each range button that would have nothing to act on: All Pages when the
		/// document has at most one page, Selection when nothing is selected, and Current Page when
		/// the active page has no shapes.
		/// </summary>
		private void frmShapeSubstitute_Load(object sender, System.EventArgs e)
		{
			if (this.ThevsoApplication.ActiveDocument.Pages.Count <= 1)
			{
				this.rbtnAllPages.Enabled = false;
			}

			if (this.ThevsoApplication.ActiveWindow.Selection.Count == 0)
			{
				this.rbtnSelection.Enabled = false;
			}

			if (this.ThevsoApplication.ActivePage.Shapes.Count == 0)
			{
				this.rbtnCurrentPage.Enabled = false;
			}

			// Stencils must be filled first. Filling the original-shape list selects its first
			// entry, and that handler reads cboStencil.SelectedItem and may call PopulateNewShapes
			// with it.
			this.PopulateStencils();

			// Falls back to Current Page whenever All Pages is disabled. The argument passed is
			// the same code as the chosen radio button's Tag: 0 for all pages, 1 for the current
			// page.
			if (this.rbtnAllPages.Enabled)
			{
				this.rbtnAllPages.Checked = true;
				this.PopulateOriginalShapes(0);
			}
			else
			{
				this.rbtnCurrentPage.Checked = true;
				this.PopulateOriginalShapes(1);
			}		
		}

		/// <summary>
		/// Runs before the dialog closes, since this button's DialogResult is OK. The combo items
		/// are ListViewItems: Text holds the shape or stencil name, and the stencil's Tag holds its
		/// full file path.
		/// </summary>
		private void btnSubstitute_Click(object sender, System.EventArgs e)
		{
			ListViewItem lviNewShape		= (ListViewItem)this.cboNewShape.SelectedItem;
			ListViewItem lviOriginalShape	= (ListViewItem)this.cboOriginalShape.SelectedItem;

			// When the old and new names are the same, the method returns without changing
			// anything. The dropped shapes join the same Shapes collections that the replacement
			// loops re-read, so with an identical name they would count as matches too.
			if (lviOriginalShape.Text == lviNewShape.Text)
			{
				return;
			}

			// "None" is the entry that PopulateNewShapes always puts first; choosing it removes
			// the shapes without replacing them.
			if (lviNewShape.Text == "None")
			{
				dropShape = true;
			}
			else
			{
				dropShape = false;
			}

			ListViewItem stencilObj						= (ListViewItem)this.cboStencil.SelectedItem;
			// GetStencil reuses an open stencil window or opens the file hidden and read-only, and
			// it sets wasStencilOpened, which decides the Close call at the end of this handler.
			Visio.Document newStencilObj				= this.GetStencil(ThevsoApplication, stencilObj.Text, stencilObj.Tag.ToString());
			// The master is looked up by universal name in the stencil's Masters. For removal it
			// stays null, because ReplaceShape is then never called.
			Visio.Master newShapeObj					= dropShape ? null : newStencilObj.Masters.get_ItemU(lviNewShape.Text);

			// Screen updating is off while the shapes change and is turned back on at the end. An
			// exception in between would leave it off, because the three replacement methods catch
			// their own errors.
			this.ThevsoApplication.ShowChanges			= false;

			// The three radio buttons share one group box, so at most one of these branches runs.
			if(this.rbtnAllPages.Checked)
			{
				Visio.Pages pages						= this.ThevsoApplication.ActiveDocument.Pages;
				this.ReplaceShapeAllPages(ref pages, newShapeObj, lviOriginalShape.Text.ToString());
			}

			if(this.rbtnCurrentPage.Checked)
			{
				Visio.Page activePageObj				= this.ThevsoApplication.ActivePage;
				this.ReplaceShapeCurrentPage(ref activePageObj, newShapeObj, lviOriginalShape.Text.ToString());
			}

			if(this.rbtnSelection.Checked)
			{
				Visio.Selection visSelectionObj			= this.ThevsoApplication.ActiveWindow.Selection;
				Visio.Page activePageObj				= this.ThevsoApplication.ActivePage;
				this.ReplaceShapeCurrentSelection(ref activePageObj, visSelectionObj, newShapeObj, lviOriginalShape.Text.ToString());				
			}

			// The stencil is closed only when GetStencil had to open it.
			if(!wasStencilOpened)
			{
				newStencilObj.Close();
			}

			this.ThevsoApplication.ShowChanges			= true;
		}

		/// <summary>
		/// The three range buttons rebuild the original-shape list using the same 0, 1 and 2 codes
		/// that their Tag values hold.
		/// </summary>
		private void rbtnAllPages_Click(object sender, System.EventArgs e)
		{
			this.PopulateOriginalShapes(0);

		}

		private void rbtnCurrentPage_Click(object sender, System.EventArgs e)
		{
			this.PopulateOriginalShapes(1);
		}

		private void rbtnSelection_Click(object sender, System.EventArgs e)
		{
			this.PopulateOriginalShapes(2);
		}

		/// <summary>
		/// Rebuilds the replacement list from the newly chosen stencil; Text is the stencil file
		/// name and Tag is its full path.
		/// </summary>
		private void cboStencil_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ListViewItem stencilObj		= (ListViewItem)this.cboStencil.SelectedItem;
			this.PopulateNewShapes(stencilObj.Text, stencilObj.Tag.ToString());
		}

		/// <summary>
		/// Refreshes the replacement preview. The "None" entry goes through the same lookup; unless
		/// the stencil has a shape of that name, GetShapeImage returns the fallback picture.
		/// </summary>
		private void cboNewShape_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ListViewItem stencilObj		= (ListViewItem)this.cboStencil.SelectedItem;
			ListViewItem shapeObj		= (ListViewItem)this.cboNewShape.SelectedItem;

			this.SetShapeIcon(shapeObj.Text, stencilObj.Text, stencilObj.Tag.ToString(), ref this.pbxNewShape);
		}

		/// <summary>
		/// Each entry's Tag holds the shape's OneD value as text: "0" for a 2D shape and "-1" for a
		/// 1D one. Any failure, including a name that GetDiagramShape cannot find, is passed to
		/// VelteviaException.ProcessError.
		/// </summary>
		private void cboOriginalShape_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		  try
		  {
			ListViewItem shapeObj		= (ListViewItem)this.cboOriginalShape.SelectedItem;
			ListViewItem stencilObj		= (ListViewItem)this.cboStencil.SelectedItem;

			bool refields				= false;

			// True only when the dimensionality changes. For example, with isOneD false and a Tag
			// of "-1", the replacement list has to switch from 2D to 1D entries. Selecting another
			// shape of the same kind keeps the current list and its selection.
			if((this.isOneD && shapeObj.Tag.ToString() == "0") || (!this.isOneD && shapeObj.Tag.ToString() == "-1"))
			{
				refields				= true;
			}

			// Every Tag other than "0" is treated as 1D. Unchecking Size here also fires
			// chkbxSize_CheckedChanged, which keeps setSize in step.
			if (shapeObj.Tag.ToString() == "0")
			{
				this.chkbxSize.Enabled	= true; 
				this.isOneD				= false;
			}
			else
			{
				// can't change the size of a 1D Visio shape.
				this.chkbxSize.Checked	= false;
				this.chkbxSize.Enabled	= false;
				this.isOneD				= true;
			}

			// isOneD has already been updated above, so the rebuilt list uses the new
			// dimensionality.
			if (refields)
			{
				this.PopulateNewShapes(stencilObj.Text, stencilObj.Tag.ToString());
			}

			// The preview comes from the first shape in the document with this name, even when the
			// chosen range is the current page or the selection.
			Visio.Shape shape		= this.GetDiagramShape(shapeObj.Text);
			System.Drawing.Image image;
			
			if (shape.MasterShape != null)
			{
				// We must extract this form the Master is not null. If not, the image comes out all distorted.
				image	= VisioImageExtractor.GetImage(shape.MasterShape.Picture, 48, 48);
			}
			else
			{
				image	= VisioImageExtractor.GetImage(shape.Picture, 48, 48);
			}

			// A null image from the extractor is replaced by the fallback file.
			if (image == null)
				image	= Image.FromFile(ExportContext.GetImagesDirectory + UnknownImage);

			this.pbxOriginalShape.Image	= image;
		  }
		  catch(Exception aex)
		  {
			VelteviaException bex = new VelteviaException(aex);
			bex.ProcessError();
		  }
		}

		/// <summary>
		/// These handlers flip the flag rather than reading Checked. They stay correct because
		/// every change, including the programmatic uncheck of Size, raises CheckedChanged exactly
		/// once.
		/// </summary>
		private void chkbxText_CheckedChanged(object sender, System.EventArgs e)
		{
			setText	= !setText;
		}

		private void chkbxSize_CheckedChanged(object sender, System.EventArgs e)
		{
			setSize	= !setSize;
		}

		private void chkbxProtection_CheckedChanged(object sender, System.EventArgs e)
		{
			setProtection	= !setProtection;
		}

		/// <summary>
		/// Builds the list of distinct shape names in the range: 0 for all pages, 1 for the active
		/// page, 2 for the active window's selection; any other code leaves the list empty. Only
		/// top-level shapes are read. Names come from GetShapeName, so masters "Server" and
		/// "Server.12" both show up as one entry, "Server". Each entry's Tag keeps the OneD value
		/// of the first shape met with that name.
		/// </summary>
		private void PopulateOriginalShapes(int nSelection)
		{
			this.cboOriginalShape.Items.Clear();

			// aloBaseShapes holds bare names for the duplicate check, and aloAuxShapes holds the
			// matching ListViewItems in first-seen order.
			ArrayList aloBaseShapes		= new ArrayList();
			ArrayList aloAuxShapes		= new ArrayList();
			ListViewItem lviStencil		= null;

			// Items are ListViewItems, so DisplayMember makes the combo show their Text.
			this.cboOriginalShape.DisplayMember = "Text";
			this.cboOriginalShape.ValueMember	= "Tag";

			switch(nSelection)
			{
				case 0:											// All Pages
					foreach (Visio.Page aPage in this.ThevsoApplication.ActiveDocument.Pages)
					{
						foreach (Visio.Shape shpObj in aPage.Shapes)
						{
							string shapeStencilName	= this.GetShapeName(shpObj);

							if(!aloBaseShapes.Contains(shapeStencilName))
							{
								lviStencil		= new ListViewItem(shapeStencilName);
								lviStencil.Tag	= shpObj.OneD.ToString();
								aloAuxShapes.Add(lviStencil);
								aloBaseShapes.Add(shapeStencilName);
							}	
						}	
					}
					break;
					
				case 1:											// Current Page
					foreach (Visio.Shape shpObj in this.ThevsoApplication.ActivePage.Shapes)
					{
						string shapeStencilName	= this.GetShapeName(shpObj);
						
						if(!aloBaseShapes.Contains(shapeStencilName))
						{
							lviStencil			= new ListViewItem(shapeStencilName);
							lviStencil.Tag		= shpObj.OneD.ToString();
							aloAuxShapes.Add(lviStencil);
							aloBaseShapes.Add(shapeStencilName);
						}			
					}
					break;
					
				case 2:											// Selection
					Visio.Selection visSelectionObj	= this.ThevsoApplication.ActiveWindow.Selection;

					if(visSelectionObj.Count > 0)
					{
						foreach (Visio.Shape shpObj in visSelectionObj)
						{
							string shapeStencilName	= this.GetShapeName(shpObj);
					
							if(!aloBaseShapes.Contains(shapeStencilName))
							{
								lviStencil			= new ListViewItem(shapeStencilName);
								lviStencil.Tag		= shpObj.OneD.ToString();
								aloAuxShapes.Add(lviStencil);
								aloBaseShapes.Add(shapeStencilName);
							}			
						}	
					}
					break;
			}
     
			for (int i=0; i < aloAuxShapes.Count; i++)
			{
				this.cboOriginalShape.Items.Add((ListViewItem)aloAuxShapes[i]);
			}

			if (this.cboOriginalShape.Items.Count > 0)
			{
				//  Select the first item in the list
				lviStencil	= (ListViewItem)this.cboOriginalShape.Items[0];
				// Setting SelectedIndex fires the selection handler, which sets isOneD in both
				// directions and rebuilds the new-shape list when it changes. Only a 1D first
				// entry sets isOneD here afterwards.
				this.cboOriginalShape.SelectedIndex	= 0;

				if (lviStencil.Tag.ToString() == "-1")
				{
					this.isOneD = true;
				}
			}
		}

		/// <summary>
		/// Always starts the list with "None", then adds the stencil's masters and after them the
		/// shapes on its pages, keeping only those whose OneD matches isOneD. Names are not checked
		/// for duplicates across the two sources. Every item's Tag is the stencil file argument. If
		/// anything throws, the error goes to VelteviaException.TraceError and the list keeps
		/// whatever was added before the failure.
		/// </summary>
		private void PopulateNewShapes(string stencilName, string stencilFileName)
		{
  		  try
		  {
			this.cboNewShape.Items.Clear();
			Visio.Document visStencil		= this.GetStencil(ThevsoApplication, stencilName, stencilFileName);
			ListViewItem lviStencilDoc		= new ListViewItem("None");
			lviStencilDoc.Tag				= "None";
			this.cboNewShape.Items.Add(lviStencilDoc);

			this.cboNewShape.DisplayMember	= "Text";
			this.cboNewShape.ValueMember	= "Tag";

			// Visio collections are 1-based, hence the loop from 1 to Count.
			for (int i=1; i <= visStencil.Masters.Count; i++)
			{
				Visio.Master shpObj			= visStencil.Masters.get_Item(i);

				if (!isOneD)
				{
					if (shpObj.OneD == 0)	
					{
						lviStencilDoc		= new ListViewItem(shpObj.Name);
						lviStencilDoc.Tag	= stencilFileName;
						this.cboNewShape.Items.Add(lviStencilDoc);
					}
				}
				else
				{
					if (shpObj.OneD == -1)		
					{
						lviStencilDoc		= new ListViewItem(shpObj.Name);
						lviStencilDoc.Tag	= stencilFileName;
						this.cboNewShape.Items.Add(lviStencilDoc);
					}
				}
			}

			for (int i=1; i <= visStencil.Pages.Count; i++)
			{
				Visio.Page stencilPage		= visStencil.Pages.get_Item(i);

				for (int j=1; j <= stencilPage.Shapes.Count; j++)
				{
					Visio.Shape shpObj		= stencilPage.Shapes[j];

					if (!isOneD)
					{
						if (shpObj.OneD == 0) 
						{
							lviStencilDoc		= new ListViewItem(shpObj.Name);
							lviStencilDoc.Tag	= stencilFileName;
							this.cboNewShape.Items.Add(lviStencilDoc);
						}
					}
					else
					{
						if (shpObj.OneD == -1)		
						{
							lviStencilDoc		= new ListViewItem(shpObj.Name);
							lviStencilDoc.Tag	= stencilFileName;
							this.cboNewShape.Items.Add(lviStencilDoc);
						}
					}
				}
			}

			// Selecting index 0 picks "None" and raises cboNewShape_SelectedIndexChanged, which
			// updates the preview.
			if(this.cboNewShape.Items.Count > 0)
			{
				this.cboNewShape.SelectedIndex	= 0;
			}
          }
          catch (Exception aex)
          {
			VelteviaException bex = new VelteviaException(aex);
			bex.TraceError();
          }
		}

		/// <summary>
		/// Lists the stencil files in the first fallback stencil directory; a null directory leaves
		/// the list empty. Units "Metric" chooses the pattern "*_M.vss", and every other value,
		/// "US" included, chooses "*_U.vss". Each item's Text is the file name, which GetStencil
		/// compares with open documents, and its Tag is the full path it opens. Unlike the other
		/// handlers, errors are rethrown after being traced, so they abort the Load handler.
		/// </summary>
		private void PopulateStencils()
		{
		  try
		  {
			string stencilDirectory		= TelveBex.Utility.Language.GUILanguage.Instance.GetFirstStencilFallbackDirectory();

			if (stencilDirectory != null)
			{
				//Get the list of all stencils available in the user's stencil path.
				string unit;
				switch(this.VelteviaContext.Units)
				{
					case "Metric":
						unit	= "m";
						break;
						
					case "US":
					default:
						unit	= "u";
						break;
				}
				
				DirectoryInfo di			= new DirectoryInfo(stencilDirectory);
				FileInfo[] uiDirFiles		= di.GetFiles("*_" + unit.ToUpper() + ".vss");
				
				foreach (FileInfo fileItem in uiDirFiles) 
				{
					ListViewItem lviStencil		= new ListViewItem(fileItem.Name);
					lviStencil.Tag				= fileItem.FullName;
					this.cboStencil.Items.Add(lviStencil);
				
					this.cboStencil.DisplayMember	= "Text";
					this.cboStencil.ValueMember		= "Tag";
				}

				// Selecting the first stencil raises cboStencil_SelectedIndexChanged, which fills
				// the replacement list.
				if(this.cboStencil.Items.Count > 0)
				{
					this.cboStencil.SelectedIndex	= 0;
				}
			}
		  }
		  catch(VelteviaException bex)
		  {
			bex.TraceError();
			throw bex;
		  }
		  catch(Exception ex)
		  {
			VelteviaException bex				= new VelteviaException(ex);
			bex.ProcessError();	
			throw bex;
		  }
		}

		/// <summary>
		/// Scans the top-level shapes of every page by 1-based index. For each match it clears
		/// LockDelete, records that in setLockDelete, replaces the shape or rewires its connectors,
		/// and then deletes it. An exception stops the remaining pages and goes to TraceError.
		/// </summary>
		private void ReplaceShapeAllPages(ref Visio.Pages pageCollection, Visio.Master newShapeObj, string originalShapeName)
		{
		  try
		  {
			Visio.Page activePageObj		= null;	

			foreach(Visio.Page pageObj in pageCollection)
			{
				activePageObj				= pageObj;

				for (int i=1; i <= pageObj.Shapes.Count; i++)
				{
					Visio.Shape shpObj		= pageObj.Shapes[i];

					if(this.GetShapeName(shpObj) == originalShapeName)
					{
						// A LockDelete value of 1 would block the Delete call below, so it is
						// cleared first; ReplaceShape can restore it on the new shape.
						if (shpObj.get_Cells("LockDelete").ResultIU == 1)
						{
							shpObj.get_Cells("LockDelete").ResultIU	= 0;
							this.setLockDelete						= true;
						}
						else
						{
							this.setLockDelete						= false;
						}

						if (dropShape)
						{
							RemakeConnections(shpObj, ref activePageObj);
						}
						else
						{
							ReplaceShape(shpObj, newShapeObj, ref activePageObj);
						}

						shpObj.Delete();

						// Deleting shifts the later shapes down by one. With shapes [A, B, C] and
						// B matched at i = 2, C moves to index 2, and stepping i back makes the
						// loop visit index 2 again.
						i		= i - 1;
					}
				}
			}

			// Afterwards, removes masters from the document's master list whose Name equals the
			// chosen name exactly, with the same index step-back after each deletion.
			for (int i=1; i <= this.ThevsoApplication.ActiveDocument.Masters.Count; i++)
			{
				Visio.Master masterObj		= this.ThevsoApplication.ActiveDocument.Masters.get_Item(i);

				if(masterObj.Name == originalShapeName)
				{
					masterObj.Delete();
					i						= i - 1;
				}
			}
		  }
		  catch(Exception aex)
		  {
			VelteviaException bex				= new VelteviaException(aex);
			bex.TraceError();
		  }
		}

		/// <summary>
		/// The same per-shape steps as the all-pages path, applied to one page, with the same index
		/// step-back after each deletion. Document masters are left in place here.
		/// </summary>
		private void ReplaceShapeCurrentPage(ref Visio.Page pageObj, Visio.Master newShapeObj, string originalShapeName)
		{
			try
			{
				for (int i=1; i <= pageObj.Shapes.Count; i++)
				{
					Visio.Shape shpObj			= pageObj.Shapes[i];

					if(this.GetShapeName(shpObj) == originalShapeName)
					{
						if (shpObj.get_Cells("LockDelete").ResultIU == 1)
						{
							shpObj.get_Cells("LockDelete").ResultIU	= 0;
							this.setLockDelete						= true;
						}
						else
						{
							this.setLockDelete						= false;
						}

						if (dropShape)
						{
							RemakeConnections(shpObj, ref pageObj);
						}
						else
						{
							ReplaceShape(shpObj, newShapeObj, ref pageObj);
						}

						shpObj.Delete();

						i				= i - 1;
					}
				}
			}
			catch(Exception aex)
			{
				VelteviaException bex		= new VelteviaException(aex);
				bex.TraceError();
			}
		}

		/// <summary>
		/// Works in two passes over the same Selection: the first replaces or rewires every match,
		/// and the second deletes the matches. Document masters are left in place.
		/// </summary>
		private void ReplaceShapeCurrentSelection(ref Visio.Page activePageObj, Visio.Selection visSelectionObj, 
												  Visio.Master newShapeObj, string originalShapeName)
		{
		  try
		  {
			foreach(Visio.Shape shpObj in visSelectionObj)
			{
				if(this.GetShapeName(shpObj) == originalShapeName)
				{
					if (shpObj.get_Cells("LockDelete").ResultIU == 1)
					{
						shpObj.get_Cells("LockDelete").ResultIU	= 0;
						this.setLockDelete						= true;
					}
					else
					{
						this.setLockDelete						= false;
					}

					if (dropShape)
					{
						RemakeConnections(shpObj, ref activePageObj);
					}
					else
					{
						ReplaceShape(shpObj, newShapeObj, ref activePageObj);
					}
				}
			}

			foreach(Visio.Shape shpObj in visSelectionObj)
			{
				if(this.GetShapeName(shpObj) == originalShapeName)
				{
					shpObj.Delete();
				}
			}
		  }
		  catch(Exception aex)
		  {
			VelteviaException bex	= new VelteviaException(aex);
			bex.TraceError();
		  }
		}

		/// <summary>
		/// Drops the new master at the original's pin, copies text, size and lock cells according
		/// to the flags, re-glues connections that involve the original and its sub-shapes, and
		/// appends the original's custom-property rows. The original is not deleted here. The
		/// callers delete it only after this returns, because its Connects and FromConnects, which
		/// this method reads, are lost on deletion.
		/// </summary>
		private void ReplaceShape(Visio.Shape originalShapeObj, Visio.Master newMasterObj, ref Visio.Page pageObj)
		{
			// PinX and PinY are read in internal units, and Drop places the new shape's pin at the
			// same page position.
			double shpPinX					= originalShapeObj.get_CellsSRC(
																(short)VisSectionIndices.visSectionObject,
																(short)VisRowIndices.visRowXFormOut,
																(short)VisCellIndices.visXFormPinX).ResultIU;
			double shpPinY					= originalShapeObj.get_CellsSRC(
																(short)VisSectionIndices.visSectionObject,
																(short)VisRowIndices.visRowXFormOut,
																(short)VisCellIndices.visXFormPinY).ResultIU;

			string originalShapeText		= originalShapeObj.Characters.Text.ToString();
			Visio.Shape newShapeObj			= pageObj.Drop(newMasterObj, shpPinX, shpPinY);
			
			// Read once right after the drop: the new shape's connection points in page
			// coordinates, or null when it has none. The nearest-point branches below run only
			// when the new shape has rows, so they never see null.
			ArrayList connPoints			= this.GetShapeConnectionPoints(newShapeObj);
			// Text is copied only when the original has some, so the new master's own default text
			// otherwise stays.
			if (this.setText && originalShapeObj.Text != string.Empty)
				newShapeObj.Text			= originalShapeObj.Text;

			if (this.setSize)
			{
				newShapeObj.get_Cells("Width").ResultIU		= originalShapeObj.get_Cells("Width").ResultIU;
				newShapeObj.get_Cells("Height").ResultIU	= originalShapeObj.get_Cells("Height").ResultIU;
			}

			if (this.setProtection)
			{	
				newShapeObj.get_Cells("LockWidth").ResultIU			= originalShapeObj.get_Cells("LockWidth").ResultIU;
				newShapeObj.get_Cells("LockHeight").ResultIU		= originalShapeObj.get_Cells("LockHeight").ResultIU;
				newShapeObj.get_Cells("LockAspect").ResultIU		= originalShapeObj.get_Cells("LockAspect").ResultIU;	
				newShapeObj.get_Cells("LockMoveX").ResultIU			= originalShapeObj.get_Cells("LockMoveX").ResultIU;
				newShapeObj.get_Cells("LockMoveY").ResultIU			= originalShapeObj.get_Cells("LockMoveY").ResultIU;
				newShapeObj.get_Cells("LockRotate").ResultIU		= originalShapeObj.get_Cells("LockRotate").ResultIU;
				// Because the caller already cleared the original's LockDelete, this copies 0;
				// setLockDelete puts the 1 back.
				newShapeObj.get_Cells("LockDelete").ResultIU		= originalShapeObj.get_Cells("LockDelete").ResultIU;
				newShapeObj.get_Cells("LockSelect").ResultIU		= originalShapeObj.get_Cells("LockSelect").ResultIU;
				newShapeObj.get_Cells("LockTextEdit").ResultIU		= originalShapeObj.get_Cells("LockTextEdit").ResultIU;
				newShapeObj.get_Cells("LockFormat").ResultIU		= originalShapeObj.get_Cells("LockFormat").ResultIU;
				newShapeObj.get_Cells("LockCrop").ResultIU			= originalShapeObj.get_Cells("LockCrop").ResultIU;

				if (this.setLockDelete)
				{
					newShapeObj.get_Cells("LockDelete").ResultIU	= 1;	// Keep original shape LockDelete cell status.
				}
			}

			Visio.Connects conns			= null;
			Visio.Connect conn				= null;
			// Connects lists the places where the original itself is glued to other shapes. A
			// ToPart below 100 glues to the target's PinX; otherwise it glues to
			// Connections.X(ToPart − 99), so a ToPart of 100 maps to Connections.X1 and 102 maps
			// to Connections.X3. Only begin and end glue is moved.
			if (originalShapeObj.Connects.Count > 0)
			{
				for (int i=1; i <= originalShapeObj.Connects.Count; i++)
				{
					conn					= originalShapeObj.Connects[i];
					Visio.Shape connToShape	= conn.ToSheet;
					string toCellName		= conn.ToPart < 100 ? "PinX" : "Connections.X" + (conn.ToPart - 99);
					if (conn.FromPart == (short)VisFromParts.visEnd)
					{
						newShapeObj.get_CellsU("EndX").GlueTo(connToShape.get_CellsU(toCellName));
					}
					else if (conn.FromPart == (short)VisFromParts.visBegin)
					{
						newShapeObj.get_CellsU("BeginX").GlueTo(connToShape.get_CellsU(toCellName));
					}
				}
			}

			// FromConnects lists the connectors glued to the original. If neither shape has
			// connection points, they glue to the new PinX. If only the new shape has points, the
			// connect's own 1-based index i picks Connections.X{i}. If only the original has
			// points, or the glue was not to a point, they use PinX; otherwise the nearest point
			// is used.
			if (originalShapeObj.FromConnects.Count > 0)
			{
				conns								= originalShapeObj.FromConnects;
				for (int i=1; i <= conns.Count; i++)
				{
					conn							= conns[i];
					int	nNewShapeRowCount			= newShapeObj.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);
					int	nOriginalShapeRowCount		= originalShapeObj.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);
					string fromCellPinX				= "Connections.X";
					string requestedRowIndex		= string.Empty;

					if (nOriginalShapeRowCount == 0)
					{
						if (nNewShapeRowCount == 0)
						{
							fromCellPinX			= "PinX";
						}
						else
						{
							fromCellPinX			= fromCellPinX + i;
						}
					}
					else
					{
						if (nNewShapeRowCount == 0 || conn.ToPart < 100)
						{
							fromCellPinX			= "PinX";
						}
						else
						{
							// Measures the horizontal and vertical distances from the original's
							// glued point, row ToPart − 100, to each of the new shape's points.
							// For example, with an original point at (2.0, 3.0) and new points at
							// (2.1, 3.0) in row 1 and (1.5, 3.5) in row 2, the distances are (0.1,
							// 0) and (0.5, 0.5).
							System.Web.UI.Pair shpConnPoint				= 
											     this.GetShapeConnectionPoint(originalShapeObj, conn.ToPart - 100);
							ArrayList sortedConnPoints					= new ArrayList();

							// Capacity equals Count here only because GetShapeConnectionPoints
							// trims its list with TrimToSize before returning it.
							for (int j = 0; j < connPoints.Capacity; j++)
							{
								Pair connPointIndex			= (Pair)connPoints[j];
								Pair connPointCoords		= (Pair)connPointIndex.First;
								
								double x					= double.Parse(connPointCoords.First.ToString()) - 
															  double.Parse(shpConnPoint.First.ToString());
								double y					= double.Parse(connPointCoords.Second.ToString()) -
															  double.Parse(shpConnPoint.Second.ToString());
								
								if (x < 0)
								{
									x						= x * -1;
								}

								if (y < 0)
								{
									y						= y * -1;
								}

								Pair relativeConnPointCoords= new Pair(new Pair(x, y), connPointIndex.Second.ToString());
								sortedConnPoints.Add(relativeConnPointCoords);
							}
			        
							sortedConnPoints.TrimToSize();
							// After sorting, the first entry is the point with the smallest
							// horizontal distance, with the vertical distance used only to break
							// ties. In the example above, row 1 wins and the glue target becomes
							// Connections.X1.
							sortedConnPoints			= this.SortConnectionPointsArray(sortedConnPoints);
							Pair resultantShapeConnPoint= (Pair)sortedConnPoints[0];
							requestedRowIndex			= resultantShapeConnPoint.Second.ToString();
							fromCellPinX				= fromCellPinX + requestedRowIndex;
						}
					}

					Visio.Shape connFromShape		= conn.FromSheet;

					if (conn.FromPart == (short)VisFromParts.visEnd)
					{
						connFromShape.get_CellsU("EndX").GlueTo(newShapeObj.get_CellsU(fromCellPinX));
					}
					else if (conn.FromPart == (short)VisFromParts.visBegin)
					{
						connFromShape.get_CellsU("BeginX").GlueTo(newShapeObj.get_CellsU(fromCellPinX));
					}
				}
			}

			// Repeats the incoming-glue step for connectors glued to the original's sub-shapes,
			// still gluing them to the new top-level shape. Two things differ: the
			// no-points-on-original case uses the sub-shape's index, and the nearest point is
			// measured from the sub-shape's own point.
			if (originalShapeObj.Shapes.Count > 0)
			{
				for (int shpChildIndex = 1; shpChildIndex <= originalShapeObj.Shapes.Count; shpChildIndex++)
				{
					if (originalShapeObj.Shapes[shpChildIndex].FromConnects.Count > 0)
					{
						conns							= originalShapeObj.Shapes[shpChildIndex].FromConnects;
						for (int i=1; i <= conns.Count; i++)
						{
							conn						= conns[i];
							int	nNewShapeRowCount		= newShapeObj.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);
							int	nOriginalShapeRowCount	= originalShapeObj.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);
							string fromCellPinX			= "Connections.X";
							string requestedRowIndex	= string.Empty;

							if (nOriginalShapeRowCount == 0)
							{
								if (nNewShapeRowCount == 0)
								{
									fromCellPinX		= "PinX";
								}
								else
								{
									fromCellPinX		= fromCellPinX + shpChildIndex;
								}
							}
							else
							{
								if (nNewShapeRowCount == 0 || conn.ToPart < 100)
								{
									fromCellPinX		= "PinX";
								}
								else
								{								
									System.Web.UI.Pair shpConnPoint				= this.GetShapeConnectionPoint(
																						originalShapeObj.Shapes[shpChildIndex],
																						conn.ToPart - 100);
									ArrayList sortedConnPoints					= new ArrayList();

									for (int j = 0; j < connPoints.Capacity; j++)
									{
										Pair connPointIndex		= (Pair)connPoints[j];
										Pair connPointCoords	= (Pair)connPointIndex.First;
								
										double x				= double.Parse(connPointCoords.First.ToString()) - 
																  double.Parse(shpConnPoint.First.ToString());
										double y				= double.Parse(connPointCoords.Second.ToString()) -
																  double.Parse(shpConnPoint.Second.ToString());
								
										if (x < 0)
										{
											x					= x * -1;
										}
								
										if (y < 0)
										{
											y					= y * -1;
										}

										Pair relativeConnPointCoords	= new Pair(new Pair(x, y), 
																			connPointIndex.Second.ToString());
										sortedConnPoints.Add(relativeConnPointCoords);
									}
			        
									sortedConnPoints.TrimToSize();
									sortedConnPoints			= this.SortConnectionPointsArray(sortedConnPoints);
									Pair resultantShapeConnPoint= (Pair)sortedConnPoints[0];
									requestedRowIndex			= resultantShapeConnPoint.Second.ToString();
									fromCellPinX				= fromCellPinX + requestedRowIndex;
								}
							}

							Visio.Shape connFromShape		= conn.FromSheet;

							if (conn.FromPart == (short)VisFromParts.visEnd)
							{
								connFromShape.get_CellsU("EndX").GlueTo(newShapeObj.get_CellsU(fromCellPinX));
							}
							else if (conn.FromPart == (short)VisFromParts.visBegin)
							{
								connFromShape.get_CellsU("BeginX").GlueTo(newShapeObj.get_CellsU(fromCellPinX));
							}
						}
					}
				}
			}

			// Appends a copy of every custom-property row of the original after the new shape's
			// existing rows. For example, if the new shape already has 2 rows, the first copied
			// row is added at index 2 and written through cells named "Prop.Row_3". Rows with
			// matching labels are not merged.
			short nPropertyCount					= originalShapeObj.get_RowCount((short)VisSectionIndices.visSectionProp);
			short nNewPropertyCount					= newShapeObj.get_RowCount((short)VisSectionIndices.visSectionProp);
			short nPropertyCountAux					= nNewPropertyCount;

			for (int i = 0; i < nPropertyCount; i++)
			{
				string prop_Label					= originalShapeObj.get_CellsSRC(
																  (short)VisSectionIndices.visSectionProp, 
																  (short)i, 
																  (short)VisCellIndices.visCustPropsLabel).Formula;

				string prop_Prompt					= originalShapeObj.get_CellsSRC(
																  (short)VisSectionIndices.visSectionProp, 
																  (short)i, 
																  (short)VisCellIndices.visCustPropsPrompt).Formula;

				string prop_Type					= originalShapeObj.get_CellsSRC(
																  (short)VisSectionIndices.visSectionProp, 
																  (short)i, 
																  (short)VisCellIndices.visCustPropsType).Formula;

				string prop_Format					= originalShapeObj.get_CellsSRC(
																  (short)VisSectionIndices.visSectionProp, 
																  (short)i, 
																  (short)VisCellIndices.visCustPropsFormat).Formula;

				string prop_Value					= originalShapeObj.get_CellsSRC(
																  (short)VisSectionIndices.visSectionProp, 
																  (short)i, 
																  (short)VisCellIndices.visCustPropsValue).Formula;

				string prop_SortKey					= originalShapeObj.get_CellsSRC(
																  (short)VisSectionIndices.visSectionProp, 
																  (short)i, 
																  (short)VisCellIndices.visCustPropsSortKey).Formula;

				string prop_Invisible				= originalShapeObj.get_CellsSRC(
																  (short)VisSectionIndices.visSectionProp, 
																  (short)i, 
																  (short)VisCellIndices.visCustPropsInvis).Formula;

				string prop_Ask						= originalShapeObj.get_CellsSRC(
																  (short)VisSectionIndices.visSectionProp, 
																  (short)i, 
																  (short)VisCellIndices.visCustPropsAsk).Formula;

				string prop_LangID					= originalShapeObj.get_CellsSRC(
																  (short)VisSectionIndices.visSectionProp, 
																  (short)i, 
																  (short)VisCellIndices.visCustPropsLangID).Formula;

				string prop_Calendar				= originalShapeObj.get_CellsSRC(
																  (short)VisSectionIndices.visSectionProp, 
																  (short)i, 
																  (short)VisCellIndices.visCustPropsCalendar).Formula;


				newShapeObj.AddRow(				(short)VisSectionIndices.visSectionProp,
												(short)nPropertyCountAux, 
												(short)VisRowTags.visTagDefault);

				// Each copied formula gets a leading "=" before it is written to the new cell.
				newShapeObj.get_Cells("Prop.Row_" + ((nPropertyCountAux) + 1) + ".Label").Formula		= "=" + prop_Label;
				newShapeObj.get_Cells("Prop.Row_" + ((nPropertyCountAux) + 1) + ".Prompt").Formula		= "=" + prop_Prompt;
				newShapeObj.get_Cells("Prop.Row_" + ((nPropertyCountAux) + 1) + ".Type").Formula		= "=" + prop_Type;
				newShapeObj.get_Cells("Prop.Row_" + ((nPropertyCountAux) + 1) + ".Format").Formula		= "=" + prop_Format;
				newShapeObj.get_Cells("Prop.Row_" + ((nPropertyCountAux) + 1) + ".Value").Formula		= "=" + prop_Value;
				newShapeObj.get_Cells("Prop.Row_" + ((nPropertyCountAux) + 1) + ".SortKey").Formula		= "=" + prop_SortKey;
				newShapeObj.get_Cells("Prop.Row_" + ((nPropertyCountAux) + 1) + ".Invisible").Formula	= "=" + prop_Invisible;
				newShapeObj.get_Cells("Prop.Row_" + ((nPropertyCountAux) + 1) + ".LangID").Formula		= "=" + prop_LangID;
				newShapeObj.get_Cells("Prop.Row_" + ((nPropertyCountAux) + 1) + ".Calendar").Formula	= "=" + prop_Calendar;

				nPropertyCountAux++;
			}
		}
	
		/// <summary>
		/// Used when shapes are removed without replacement. A 1D shape returns at once and is
		/// simply deleted by the caller. For a 2D shape, every connector glued to it or its
		/// sub-shapes is deleted, after recording what its other end was glued to. A new connector
		/// is then dropped for each pairing of upstream and downstream targets. For example,
		/// connectors A→X and X→B around X are replaced by one connector A→B, and two upstream with
		/// three downstream targets give six connectors.
		/// </summary>
		private void RemakeConnections(Visio.Shape shpObj, ref Visio.Page pageObj)
		{
			if (shpObj.OneD == -1)		// Originally it was a 1D shape
			{
				return;
			}

			ArrayList shpToIdPair		= new ArrayList();
			ArrayList idToShpPair		= new ArrayList();
			Visio.Connects conns		= null;

			if (shpObj.FromConnects.Count > 0)
			{
				conns						= shpObj.FromConnects;
				// Deleting a connector changes the collection, so it is read again after each
				// deletion and entry 1 is always taken; the loop ends when nothing is glued to the
				// shape any more.
				while (conns.Count > 0)
				{
					Visio.Connect connObj			= conns[1];
					Visio.Shape connectedShpObj		= connObj.FromSheet;
						
					for (int j=1; j <= connectedShpObj.Connects.Count; j++)
					{
						Visio.Connect connObj2		= connectedShpObj.Connects[j];
						Visio.Shape connShape2		= connObj2.ToSheet;

						// A connector whose end is on the removed shape adds its begin target to
						// shpToIdPair. One whose begin is on it adds its end target to
						// idToShpPair. The connector's glue to the removed shape itself is
						// skipped, because only the opposite end is collected.
						if (connObj.FromPart == (short)VisFromParts.visEnd)
						{
							if (connObj2.FromPart == (short)VisFromParts.visBegin)
							{
								if (connShape2 != null)
								{
									shpToIdPair.Add(new Pair(connShape2, connObj2.ToPart));
								}
							}
						}
						else if (connObj.FromPart == (short)VisFromParts.visBegin)
						{
							if (connObj2.FromPart == (short)VisFromParts.visEnd)
							{
								if (connShape2 != null)
								{
									idToShpPair.Add(new Pair(connShape2, connObj2.ToPart));
								}
							}
						}
					}			
					connectedShpObj.Delete();	// Delete Shapes connected as from
					conns						= shpObj.FromConnects;
				}
			}

			if (shpObj.Shapes.Count > 0)
			{
				for (int i = 1; i <= shpObj.Shapes.Count; i++)
				{
					if (shpObj.Shapes[i].FromConnects.Count > 0)
					{
						conns				= shpObj.Shapes[i].FromConnects;
						while (conns.Count > 0)
						{
							Visio.Connect connObj		= conns[1];
							Visio.Shape connectedShpObj	= connObj.FromSheet;
						
							for (int k=1; k <= connectedShpObj.Connects.Count; k++)
							{
								Visio.Connect connObj2	= connectedShpObj.Connects[k];
								Visio.Shape connShape2	= connObj2.ToSheet;

								if (connObj.FromPart == (short)VisFromParts.visEnd)
								{
									if (connObj2.FromPart == (short)VisFromParts.visBegin)
									{
										if (connShape2 != null)
										{
											shpToIdPair.Add(new Pair(connShape2, connObj2.ToPart));
										}
									}
								}
								else if (connObj.FromPart == (short)VisFromParts.visBegin)
								{
									if (connObj2.FromPart == (short)VisFromParts.visEnd)
									{
										if (connShape2 != null)
										{
											idToShpPair.Add(new Pair(connShape2, connObj2.ToPart));
										}
									}
								}
							}			
							connectedShpObj.Delete();	// Delete Shapes connected as from
							conns					= shpObj.Shapes[i].FromConnects;
						}
					}
				}
			}

			for (int i=0; i < shpToIdPair.Count; i++)
			{
				Pair pair					= (Pair)shpToIdPair[i];
				Visio.Shape shpTo			= (Visio.Shape)pair.First;
				string beginNumCell			= null;

				// Same mapping as in ReplaceShape: a ToPart below 100 means PinX, otherwise
				// Connections.X(ToPart − 99).
				if(Convert.ToInt16(pair.Second.ToString()) < 100)
				{
					beginNumCell			= "PinX";
				}
				else
				{
					beginNumCell			= "Connections.X" + (Convert.ToInt16(pair.Second.ToString()) - 99);
				}

				for (int j=0; j < idToShpPair.Count; j++)
				{
					// The drop position (2, 2) only matters until both ends are glued on the next
					// lines.
					Visio.Shape droppedConnect	= pageObj.Drop(this.ThevsoApplication.ConnectorToolDataObject, 2, 2);
					Pair pair2					= (Pair)idToShpPair[j];
					Visio.Shape shpFrom			= (Visio.Shape)pair2.First;
					string endNumCell			= null;
			
					if(Convert.ToInt16(pair2.Second.ToString()) < 100)
					{
						endNumCell				= "PinX";
					}
					else
					{
						endNumCell				= "Connections.X" + (Convert.ToInt16(pair2.Second.ToString()) - 99);
					}

					droppedConnect.get_CellsU("BeginX").GlueTo(shpTo.get_CellsU(beginNumCell));
					droppedConnect.get_CellsU("EndX").GlueTo(shpFrom.get_CellsU(endNumCell));
				}
			}
		}

		/// <summary>
		/// Returns null when the shape has no connection-point rows. Otherwise it returns Pair((x,
		/// y), row + 1) for each row, where x = PinX − LocPinX + row X, and y is found the same
		/// way. For example, PinX 4, LocPinX 1 and a point X of 0.5 give 3.5. No rotation or flip
		/// is applied. The 1-based row number matches the Connections.X{n} cell names.
		/// </summary>
		private ArrayList GetShapeConnectionPoints(Visio.Shape shpObj)
		{
			ArrayList connPointsCoords		= new ArrayList();
			int	shpConnectionPointsCount	= shpObj.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);
			
			if (shpConnectionPointsCount > 0)
			{
				double shpLocPinX			= shpObj.get_CellsSRC((short)VisSectionIndices.visSectionObject, 
																  (short)VisRowIndices.visRowXFormOut,
																  (short)VisCellIndices.visXFormPinX).ResultIU;

				double shpLocLocPinX		= shpObj.get_CellsSRC((short)VisSectionIndices.visSectionObject,
																  (short)VisRowIndices.visRowXFormOut,
																  (short)VisCellIndices.visXFormLocPinX).ResultIU;

				shpLocPinX					= shpLocPinX - shpLocLocPinX;

				double shpLocPinY			= shpObj.get_CellsSRC((short)VisSectionIndices.visSectionObject,
																  (short)VisRowIndices.visRowXFormOut,
																  (short)VisCellIndices.visXFormPinY).ResultIU;

				double shpLocLocPinY		= shpObj.get_CellsSRC((short)VisSectionIndices.visSectionObject,
																  (short)VisRowIndices.visRowXFormOut,
																  (short)VisCellIndices.visXFormLocPinY).ResultIU;

				shpLocPinY					= shpLocPinY - shpLocLocPinY;

				for(int i=0; i <= (shpConnectionPointsCount - 1); i++)
				{
					double connPointX		= shpLocPinX + shpObj.get_CellsSRC((short)VisSectionIndices.visSectionConnectionPts, 
																			   (short)i,
																			   (short)VisCellIndices.visX).ResultIU;

					double connPointY		= shpLocPinY + shpObj.get_CellsSRC((short)VisSectionIndices.visSectionConnectionPts, 
																			   (short)i,
																			   (short)VisCellIndices.visY).ResultIU;

					Pair connPoint			= new Pair(connPointX, connPointY);
					
					connPointsCoords.Add(new Pair(connPoint, (i + 1)));
				}

				connPointsCoords.TrimToSize();
			}
			else
			{
				return null;
			}

			return connPointsCoords;
		}

		/// <summary>
		/// Same calculation as GetShapeConnectionPoints for a single 0-based row, returned as a
		/// bare (x, y) Pair; it returns null when the shape has no connection points. ReplaceShape
		/// passes ToPart − 100 as the row.
		/// </summary>
		private Pair GetShapeConnectionPoint(Visio.Shape shpObj, int nRow)
		{
			int shpConnectionPointsCount	= shpObj.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);
			
			if (shpConnectionPointsCount > 0)
			{
				double shpLocPinX			= shpObj.get_CellsSRC((short)VisSectionIndices.visSectionObject, 
																  (short)VisRowIndices.visRowXFormOut,
																  (short)VisCellIndices.visXFormPinX).ResultIU;

				double shpLocLocPinX		= shpObj.get_CellsSRC((short)VisSectionIndices.visSectionObject,
																  (short)VisRowIndices.visRowXFormOut,
																  (short)VisCellIndices.visXFormLocPinX).ResultIU;

				shpLocPinX					= shpLocPinX - shpLocLocPinX;

				double shpLocPinY			= shpObj.get_CellsSRC((short)VisSectionIndices.visSectionObject,
																  (short)VisRowIndices.visRowXFormOut,
																  (short)VisCellIndices.visXFormPinY).ResultIU;

				double shpLocLocPinY		= shpObj.get_CellsSRC((short)VisSectionIndices.visSectionObject,
																  (short)VisRowIndices.visRowXFormOut,
																  (short)VisCellIndices.visXFormLocPinY).ResultIU;

				shpLocPinY					= shpLocPinY - shpLocLocPinY;

				double connPointX			= shpLocPinX + shpObj.get_CellsSRC((short)VisSectionIndices.visSectionConnectionPts, 
																			   (short)nRow,
																			   (short)VisCellIndices.visX).ResultIU;

				double connPointY			= shpLocPinY + shpObj.get_CellsSRC((short)VisSectionIndices.visSectionConnectionPts, 
																			   (short)nRow,
																			   (short)VisCellIndices.visY).ResultIU;

				Pair connPoint				= new Pair(connPointX, connPointY);
					
				return connPoint;
			}

			return null;
		}

		/// <summary>
		/// Sorts in place, ascending by the x of each entry's first Pair and then by y, using a
		/// full i×j double loop that swaps whenever entry i is less than entry j. For example, the
		/// distances (0.5, 0.5), (0.1, 0) and (0.1, 0.2) end up ordered (0.1, 0), (0.1, 0.2), (0.5,
		/// 0.5). It relies on Capacity equalling Count, which holds because the caller calls
		/// TrimToSize first.
		/// </summary>
		private ArrayList SortConnectionPointsArray(ArrayList connPoints)
		{
			for (int i = 0; i < connPoints.Capacity; i++)
			{
				for (int j = 0; j < connPoints.Capacity; j++)
				{
					object temp					= null;
					Pair connPointIndexi		= (Pair)connPoints[i];
					Pair connPointi				= (Pair)connPointIndexi.First;
					Pair connPointIndexj		= (Pair)connPoints[j];
					Pair connPointj				= (Pair)connPointIndexj.First;

					if (double.Parse(connPointi.First.ToString()) == double.Parse(connPointj.First.ToString()))
					{
						if (double.Parse(connPointi.Second.ToString()) < double.Parse(connPointj.Second.ToString()))
						{
							temp				= connPoints[i];
							connPoints[i]		= connPoints[j];
							connPoints[j]		= temp;
						}
					}
					else if (double.Parse(connPointi.First.ToString()) < double.Parse(connPointj.First.ToString()))
					{
						temp					= connPoints[i];
						connPoints[i]			= connPoints[j];
						connPoints[j]			= temp;
					}
				}
			}

			return connPoints;
		}

		/// <summary>
		/// Given a shape and a stencil, glues to the designated picture box
		/// the Shape Icon as was set in the print blueprint.
		/// </summary>
		protected void SetShapeIcon(string shapeName, string stencilName, string stencilFileName, 
									ref PictureBox pbxTarget)
		{
		  try
		  {
			// Dispose previous image (if any) to avoid locking the picture.
			if(pbxTarget.Image != null)
				pbxTarget.Image.Dispose();

			string stencilFound				= string.Empty;

			// A stencil is used only when both names are non-null and the stencil is not the
			// UnknownStencil marker; otherwise the fallback file is shown.
			if(shapeName != null && stencilName != null && stencilName != UnknownStencil)
			{
			    stencilFound				= stencilName;
			}
								
			if (stencilFound != string.Empty)
			{
				pbxTarget.Image	= this.GetShapeImage(stencilName, stencilFileName, shapeName,48,48);
			}
			else
			{
				pbxTarget.Image	= Image.FromFile(ExportContext.GetImagesDirectory + UnknownImage);
			}
		  }
		  catch
		  {
			// Catch if the StencilFileName provided is null or there is no file under that path.
			// Or there is a deeper exception (i.e. GetShapeImage can't extract the image.
			try
			{
				pbxTarget.Image = Image.FromFile(ExportContext.GetImagesDirectory + UnknownImage);
			}
			catch
			{
				try 
				{
					System.IO.Stream stream =
						this.GetType().Assembly.GetManifestResourceStream(
						"TelveBex.Resources.Unknown.gif");
					// The embedded resource is copied into a new Bitmap so the stream can be
					// closed; an Image made by FromStream needs its stream to stay open.
					if (stream != null)
					{
						using (Image img = Image.FromStream(stream))
							pbxTarget.Image = new Bitmap(img);
						stream.Close();	
					}
					else
						pbxTarget.Image = null;

				} catch {
					pbxTarget.Image = null;
				}
			}
		  }
		}

		/// <summary>
		/// Searches the stencil's pages first and then its masters. A later page match replaces an
		/// earlier one, because break leaves only the inner loop. A master match replaces any page
		/// match and uses the master's first shape. It returns the fallback file when nothing is
		/// found or no image comes out. The finally block closes the stencil if GetStencil opened
		/// it, on every exit path.
		/// </summary>
		private System.Drawing.Image GetShapeImage(	string stencilName, 
														string stencilFileName,
														string shapeName, int width, int height )
		{
			Visio.Document vsdStencil = null;
			try
			{
				vsdStencil = this.GetStencil(ThevsoApplication, stencilName, stencilFileName);

				if(vsdStencil != null)
				{
					Visio.Shape vsoShape = null;

					// Find the correct shape in this stencil
					foreach(Visio.Page page in vsdStencil.Pages)
					{
						for(int i = 1; i <= page.Shapes.Count; i++)
						{
							if(page.Shapes[i].Name == shapeName)
							{
								vsoShape = page.Shapes[i];
								break;
							}
						}
					}

					// Not all shapes are in PAGES, many of them are in MASTERS 
					// .. look for it also under there.
					for (int i = 1; i <= vsdStencil.Masters.Count; i++)
						if(vsdStencil.Masters.get_Item(i).Name == shapeName)
						{
							// Default picture is the first of the Shapes of the Master, if any.
							Visio.Master master = vsdStencil.Masters.get_Item(i);

							if (master.Shapes.Count > 0)
							{
								vsoShape = master.Shapes[1];
							}
							break;
						}

					if(vsoShape != null && vsoShape.Picture != null)
					{
						// Get image from EMF
						System.Drawing.Image newImage = VisioImageExtractor.GetImage(vsoShape.Picture, width, height);	
						vsoShape =null;
						
						// If no image, return a blank unknown
						if(newImage != null)
							return newImage;
					}
				}

				// Return blank unknown.
				return Image.FromFile (ExportContext.GetImagesDirectory + UnknownImage);
			}
			catch (Exception aex)
			{
				throw aex;
			}
			finally 
			{
				if(vsdStencil != null && !this.wasStencilOpened)
				{
					vsdStencil.Close();
				}
			}
		}

		/// <summary>
		/// Returns the first top-level shape, in page order, whose GetShapeName equals the name, or
		/// null when there is none.
		/// </summary>
		private Visio.Shape GetDiagramShape(string shapeName)
		{
			foreach (Visio.Page page in this.ThevsoApplication.ActiveDocument.Pages)
			{
				foreach(Visio.Shape shape in page.Shapes)
				{
					if(this.GetShapeName(shape) == shapeName)
					{
						return shape;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// For a given shape instance, gets the name of its master shape.
		/// </summary>
		private string GetShapeName(Visio.Shape shpObj)
		{
			try
			{
				// A failure reading the master name, such as a shape with no master, falls back to
				// the shape's own universal name in the catch below.
				string returnedValue			= shpObj.Master.NameU;

				// Cuts the name at the first dot, so "Server.12" becomes "Server" and copies of
				// one master share one name.
				if (returnedValue.IndexOf('.') != -1)
				{
					returnedValue		        = returnedValue.Substring(0,returnedValue.IndexOf('.'));
				}

				return returnedValue;
			}
			catch(Exception)
			{
				return shpObj.NameU;
			}
		}

		/// <summary>
		/// Return the outline stencil requested. 
		/// Search first if it is opened, else it opens it.
		/// </summary>
		private Visio.Document GetStencil(Visio.Application visApplication, 
									string stencilName, string stencilFileName)
		{
			// Looks through the child windows of each application window, both 1-based, for a
			// stencil-type window whose document Name equals the stencil name, and reuses that
			// document if found. Otherwise it opens the file hidden and read-only. A rooted file
			// name is used as it is; any other name is appended to the fallback directory with no
			// separator added. Any exception returns null.
			Visio.Windows windowsObj		= this.ThevsoApplication.Windows;
			Visio.Windows windowsAux		= null;
			Visio.Window windowObj			= null;

			try
			{
				for (int j=1; j <= windowsObj.Count; j++)
				{
					windowsAux				= windowsObj.get_ItemEx(j).Windows;
					for (int i=1; i <= windowsAux.Count; i++)
					{
						windowObj			= windowsAux.get_ItemEx(i);

						if (windowObj.Type == StencilWindowType ||
							windowObj.Type == HiddenStencilWindowType ||
							windowObj.Type == PreviewStencilWindowType ||
							windowObj.Type == HiddenPreviewStencilWindowType)
						{
							if (windowObj.Document.Name == stencilName)
							{
								wasStencilOpened = true;
								return windowObj.Document;
							}
						}
					}
				}

				wasStencilOpened			= false;

				string stencilDirectory		= TelveBex.Utility.Language.GUILanguage.Instance.GetFirstStencilFallbackDirectory();
				string stencilPath			= Path.IsPathRooted(stencilFileName) ? stencilFileName : stencilDirectory + stencilFileName;

				return visApplication.Documents.OpenEx(stencilPath, 
																(short)(VisOpenSaveArgs.visOpenHidden | 
																		VisOpenSaveArgs.visOpenRO));
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
