using System;
using System.Data;

namespace TelveBex.CustomControls
{
	/// <summary>
	/// Summary description for IndentLevelController.
	/// </summary>
	internal class IndentLevelController
	{
        #region Constants
        public const string IndentColumnName = "IndentLevel";
        #endregion
        #region Fields
        private string _IdColumn;
        private string _ParentIdColumn;
        private string _OrderColumn;
        private System.Data.DataTable _tableData = null;
        #endregion
		public IndentLevelController(System.Data.DataTable tableData, string IdColumn, string ParentIdColumn, string OrderColumn) 
		{
            _tableData = tableData;
            _IdColumn=IdColumn;
            _ParentIdColumn =ParentIdColumn;
            _OrderColumn =OrderColumn;
		}
        #region Interface Methods
        /// <summary>
        /// Must run once before any other member, since every method reads the indent column this
        /// adds; a second call fails because the column already exists.
        /// </summary>
        public void Initialize()
        {
            AddIndentColumn(_tableData);
            ComputeIndents(_tableData, _IdColumn, _ParentIdColumn);
            // Hooked after the indents are computed, so deleting a row reattaches its children to
            // its parent and pulls their whole subtrees up one level.
            _tableData.RowDeleting +=new DataRowChangeEventHandler(this._tableData_RowDeleting);
        }

        protected void AddIndentColumn(System.Data.DataTable tableData)
        {
            DataColumn c = tableData.Columns.Add(
                IndentColumnName,
                typeof(int));
            c.DefaultValue = 0;
        }

        /// <summary>
        /// Top-level rows are those whose parent id equals the empty string; they get level 0,
        /// their children 1, and so on.
        /// </summary>
        protected void ComputeIndents(DataTable tableData, String IdColumn, 
                                      String ParentIdColumn)
        {
            ComputeIndentsHelper(tableData, IdColumn, ParentIdColumn, 
                string.Empty, 0);
        }

        private void ComputeIndentsHelper(DataTable tableData, String IdColumn, 
            String ParentIdColumn, string ParentId, int CurrentLevel)
        {
            // Ids are spliced into the filter inside single quotes, so an id containing a quote
            // breaks the expression.
            DataRow[] fChildRows = tableData.Select(ParentIdColumn + "='" + 
                ParentId + "'", _OrderColumn + " ASC");
            foreach (DataRow r in fChildRows)
            {
                r.BeginEdit();
                r[IndentColumnName] = CurrentLevel;
                r.EndEdit();
                ComputeIndentsHelper(tableData, IdColumn, ParentIdColumn, 
                    r[IdColumn].ToString(), CurrentLevel+1);
            }
        }
        #region Decrease
        public bool CanDecreaseIndent(string Id)
        {
            // Null, empty or unknown ids answer false instead of throwing.
            if (Id == null || Id == string.Empty)
                return false;
            DataRow[] r = _tableData.Select(
                _IdColumn +"='"+ Id + "'");
            if (r.Length <1)
                return false;
            return (int)r[0][IndentColumnName] >0 ;
        }
        #endregion
        #region Increase
        protected string GetPreviousSibling(string Id)
        {
            if (Id == null || Id == string.Empty)
                return null;
            DataRow[] r = _tableData.Select(
                _IdColumn + "='" + Id + "'" );
            if (r.Length < 1)
                return null;
            DataRow target = r[0];
            r = _tableData.Select(
                _ParentIdColumn + "='" + r[0][_ParentIdColumn].ToString() + "'",
                _OrderColumn + " ASC");
            // Siblings share the parent id and are ranked by the order column; the first sibling
            // has no predecessor.
            for (int i = 0; i < r.Length; i++)
            {
                if (target == r[i])
                {
                    if (i < 1)
                        return null;
                    return r[i - 1][_IdColumn].ToString();
                }
            }
            return null;
        }
        protected string GetNextSibling(string Id)
        {
            if (Id == null || Id == string.Empty)
                return null;
            DataRow[] r = _tableData.Select(
                _IdColumn + "='" + Id + "'" );
            if (r.Length < 1)
                return null;
            DataRow target = r[0];
            r = _tableData.Select(
                _ParentIdColumn + "='" + r[0][_ParentIdColumn].ToString() + "'",
                _OrderColumn + " ASC");
            // Stops one short of the end so the last sibling returns null instead of indexing past
            // the array.
            for (int i = 0; i < r.Length-1; i++)
            {
                if (target == r[i])
                {
                    return r[i + 1][_IdColumn].ToString();
                }
            }
            return null;
        }
        
        /// <summary>
        /// Implements the business rules found in the document to calculate
        /// the size that one section can have been a document object
        /// </summary>
        /// <param name="id">the id of the section to compute Size</param>
        /// <returns>the value of the size</returns>
        /* RULES
         * Package     =1000
         * Process     =100
         * Activity    =10
         * Transition  =10
         */
        private int CalculateSectionSize(string id)
        {
            DataRow[] r = _tableData.Select(_IdColumn + "='" + id + "'");
            if (r.Length > 0)
            {
                int totalNumber = 0;
                if ((bool)r[0]["ApplyActivity"] || (bool)r[0]["ApplyTransition"])
                {
                    totalNumber = totalNumber + (10);
                }
                if ((bool)r[0]["ApplyProcess"])
                {
                    totalNumber = totalNumber + (100);
                }
                if ((bool)r[0]["ApplyPackage"])
                {
                    totalNumber = totalNumber + (1000);
                }
                return totalNumber;
            }
            return 0;
        }

        /// <summary>
        /// This method Returns the Id of the parent section that corresponds to the id of a given section
        /// </summary>
        /// <param name="Id">the id of the section as input</param>
        /// <returns>the id of the parent section</returns>
        private string GetParentId(string Id)
        {
            DataRow[] r = _tableData.Select(_IdColumn + "='" + Id + "'");
            if (r.Length > 0)
            {
                return r[0][_ParentIdColumn].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Get the maxsize of all the sections on the branch
        /// that starts at a given section.
        /// </summary>
        /// <param name="Id">The first node of the branch</param>
        /// <param name="size">A reference parameter of in-out type</param>
        private void GetMaxSizeOnBranch(string Id, ref int size)
        {
            int currentSize = this.CalculateSectionSize(Id);            
            if (size < currentSize)
            {
                size = currentSize;
            }
            DataRow[] r = _tableData.Select(_ParentIdColumn + "='" + Id + "'");
            if (r.Length > 0)
            {
                foreach (DataRow dr in r)
                {
                    GetMaxSizeOnBranch(dr[_IdColumn].ToString(), ref size);
                }
            }
        }

        /// <summary>
        /// Implements the business rule for moving sections. BR1. Any section can only be placed as
        /// a brother of itself or as a child.
        /// </summary>
        /// <param name="Id">the id of the section to move</param>
        /// <param name="prevId">the id of the destination point</param>
        /// <returns>True or False</returns>
        private bool CanMoveSectionBasedOnRules(string Id, string prevId)
        {
            int size = 0;
            this.GetMaxSizeOnBranch(Id, ref size);
            bool exitLoop = true;
            while (exitLoop)
            {
                int thatsize = this.CalculateSectionSize(prevId);
                if (thatsize > 0 && thatsize <= size)
                {
                    //Violates the rule. Return.
                    return false;
                }
                prevId = this.GetParentId(prevId);
                // Ends the climb at a row with an empty parent id, and also when an id matches no
                // row, since GetParentId then returns an empty string.
                if (prevId == null || prevId.Length == 0)
                {
                    exitLoop = false;
                }
            }
            //passed all the validations. return true.
            return true;

        }

        /// <summary>
        /// Shows a message box as a side effect when the nesting rule fails, so call it only from
        /// user-driven actions.
        /// </summary>
        public bool CanIncreaseIndent(string Id)
        {
            // 1 Cannot increment if the previous sibling does not exist
            string prevId = this.GetPreviousSibling(Id);
            if (prevId == null)
                return false;
            //2 Cannot increment if BR1 fails
            if (!CanMoveSectionBasedOnRules(Id, prevId))
            {
                System.Windows.Forms.MessageBox.Show(Utility.Language.GUILanguage.Instance.GetMessageString("msgDocDefSectionPositionErr"), Utility.Language.GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                return false;
            }

            return true;
        }
        #endregion
        private void _tableData_RowDeleting(object sender, System.Data.DataRowChangeEventArgs e)
        {
            String parentId = e.Row[_ParentIdColumn].ToString();
            String Id = e.Row[_IdColumn].ToString();
            UpdateIndentChildsOnRemoveParentHelper(Id, parentId);
        }
        #region OTHERS
        protected void SetIndentRecursive(String parentId, int val)
        {
            DataRow[] fChildRows = _tableData.Select(
                _ParentIdColumn + "='" + parentId + "'");
            foreach (DataRow r in fChildRows)
            {
                r.BeginEdit();
                r[IndentColumnName] = System.Math.Max((int)r[IndentColumnName] + val, 0);
                r.EndEdit();
                SetIndentRecursive(r[_IdColumn].ToString(), val);
            }
        }
        protected void SetOrderRecursive(string parentId, int val)
        {
            DataRow[] fChildRows = _tableData.Select(
                _ParentIdColumn + "='" + parentId + "'");
            foreach (DataRow r in fChildRows)
            {
                r.BeginEdit();
                r[_OrderColumn] = (int)(r[_OrderColumn]) + val;
                r.EndEdit();
                SetOrderRecursive(r[_IdColumn].ToString(), val);
            }
        }
        protected void UpdateIndentChildsOnRemoveParentHelper(string currentParent, string newparent)
        {
            DataRow[] fChildRows = 
                _tableData.Select(_ParentIdColumn + "='" + currentParent + "'");
            foreach (DataRow r in fChildRows)
            {
                r.BeginEdit();
                r[_ParentIdColumn]= newparent;
                r[IndentColumnName] = System.Math.Max((int)r[IndentColumnName]-1, 0);
                r.EndEdit();
                SetIndentRecursive(r[_IdColumn].ToString(), -1);
            }
        }
        public void IncreaseIndent(string id)
		{
			if (this.CanIncreaseIndent(id))
			{
				DataRow r = this.GetRowById(id);
				r.BeginEdit();
				// The row becomes the last child of its former previous sibling, one level deeper,
				// and its descendants shift by one level with it.
				r[_ParentIdColumn]=this.GetPreviousSibling(id);
				r[IndentColumnName]=(int)r[IndentColumnName]+1 ;
				SetIndentRecursive(id, 1);
				r.EndEdit();
			}
		}
        #region Ascend
        /// <summary>
        /// Returns true or false indicating if the element can be ascended (moved to the previous position)
        /// </summary>
        /// <param name="id">The id of the element</param>
        /// <returns>True/False</returns>
        public bool CanAscend(string id)
        {
            string r = this.GetPreviousSibling(id);
            //Cannot ascend if the previous does not exsts
            if (r == null)
                return false;
            return true;
        }
        /// <summary>
        /// moves the section to be located in a higher position (lower on the order tag).
        /// </summary>
        /// <param name="id">The id of the section to be moved.</param>
        /// <returns>the result of the operation</returns>
		public bool Ascend(String id)
		{
            //first see if it cna indeed be moved.
			if (this.CanAscend(id))
			{                
                //cget current element
                DataRow rOrig = this.GetRowById(id);                

                //now get the previous sibling
                DataRow rPrev = this.GetRowById(this.GetPreviousSibling(id));
                // Swaps the row's subtree with the previous sibling's subtree in the order column,
                // with each node keeping its offset from its subtree root.
                int prevTargetOrder = (int)(rPrev[this._OrderColumn]);
                int origTargetOrder = (int)(rOrig[this._OrderColumn]);

                //Get the next sibling if exists
                DataRow rNext = this.GetRowById(this.GetNextSibling(id));
                int nextTargetOrder = 0;
                if (rNext != null)
                {
                    nextTargetOrder = (int)rNext[this._OrderColumn];                    
                }//else the next target is itself
                else
                {
                    DataRow lastDeepChildRow = this.GetLastLeafPreorder(rOrig[this._IdColumn].ToString());
                    if (lastDeepChildRow != null)
                    {
                        // With no next sibling, the slot after the last preorder descendant stands
                        // in for where that sibling would start.
                        nextTargetOrder = (int)lastDeepChildRow[_OrderColumn] + 1;
                    }
                    else //Current doesnt have children and enter here.
                    {
                        nextTargetOrder = origTargetOrder + 1;
                    }
                }
                //Save the target order of rPrev hold it.
                int realPrevTargetOrder = (int)rPrev[_OrderColumn];

                //now make the current's neighbour to take the current's rigth order.
                rOrig.BeginEdit();
                // For example with prev=2, orig=5 and next=8, orig moves to 2 and prev to 2+8-5=5,
                // and descendants shift by -3 and +3.
                rOrig[_OrderColumn] = rPrev[_OrderColumn];
                rOrig.EndEdit();

                //now make the Previous to take the row's future location according to tis old hierarchy.
                rPrev.BeginEdit();
                rPrev[_OrderColumn] = (int)rPrev[_OrderColumn] + nextTargetOrder - origTargetOrder;
                rPrev.EndEdit();

                //Update the rank of children on all sections.
                this.SetOrderRecursive(id, realPrevTargetOrder - origTargetOrder);
                
                this.SetOrderRecursive(rPrev[this._IdColumn].ToString(), 
                    nextTargetOrder - origTargetOrder);                
				return true;				
			}
			return false;		
		}
        #endregion Ascend
        #region Descend
        /// <summary>
        /// Returns true or false indicating if the element can be descended (moved to the next position)
        /// </summary>
        /// <param name="id">The id of the element</param>
        /// <returns>True/False</returns>
        public bool CanDescend(string id)
        {
            string s = this.GetNextSibling(id);
            //Cannot descend if the next does not exist
            if (s == null)
                return false;
            return true;
        }
        /// <summary>
        /// moves the section to be located in a lower position (higher on the order tag)
        /// </summary>
        /// <param name="id">The id of the section to be moved.</param>
        /// <returns>the result of the operation</returns>
        public bool Descend(string id)
        {            
            //first see if it can be moved.
            if (this.CanDescend(id))
            {
                //now get the next sibling
                DataRow rOrig = this.GetRowById(this.GetNextSibling(id));
                //Get the last one in the hierarchy to set.
                DataRow lastRank = this.GetLastLeafPreorder(rOrig[this._IdColumn].ToString());                
                
                int origPlace1 = 0;
                //Save old rOrig Rank
                int origTargetRank = (int)rOrig[this._OrderColumn];

                if(lastRank !=null)
                {
                    origPlace1 = (int)lastRank[_OrderColumn] + 1;
                }
                else
                {
                    origPlace1 = 1+ origTargetRank;
                }

                //now get the current element
                DataRow rNext = this.GetRowById(id);

                //Save old rPrev Rank
                int origTargetRank1 = (int)rNext[this._OrderColumn];

                //now make the current's neighbour to take the current's rigth order.
                rNext.BeginEdit();
                // For example with current=2, next=5 and next's subtree ending at 7, origPlace1 is
                // 8, so the current row moves to 2+8-5=5 and the next sibling takes 2.
                rNext[_OrderColumn] = (int)rNext[_OrderColumn] + origPlace1 - origTargetRank;
                rNext.EndEdit();

                rOrig.BeginEdit();
                rOrig[_OrderColumn] = origTargetRank1;
                rOrig.EndEdit();

                //Update the rank of children on all sections.
                this.SetOrderRecursive(id, origPlace1 - origTargetRank);

                this.SetOrderRecursive(rOrig[this._IdColumn].ToString(),
                    origTargetRank1 - origTargetRank);
                return true;				
            }
            return false;
        }
        #endregion Descend
        /// <summary>
        /// Follows the last child at each level and returns the final preorder node under parentId,
        /// or null when it has no children.
        /// </summary>
        private DataRow GetLastLeafPreorder(string parentId)
        {
            bool exitLoop=true;
            DataRow result = null;
            while(exitLoop)
            {
                DataRow[] r = _tableData.Select(
                    _ParentIdColumn + "='" + parentId + "'",
                    _OrderColumn + " ASC");
                if (r.Length > 0)
                {
                    result = r[r.Length-1];
                    parentId = result[_IdColumn].ToString();
                }
                else
                {
                    exitLoop = false;
                }
            }
            return result;
        }
        public void DecreaseIndent(string id)
        {
            if (this.CanDecreaseIndent(id))
            {
                DataRow r = this.GetRowById(id);
                // The row moves up to its grandparent; with no parent row found it becomes top
                // level with an empty parent id.
                DataRow parent = this.GetRowById(r[_ParentIdColumn].ToString());
                string newParent=string.Empty;
                if (parent != null)
                {
                    newParent = parent[_ParentIdColumn].ToString();
                }
                // Move the subtree after its later siblings so it ends where the parent's subtree ends.
                while (this.CanDescend(id))
                    this.Descend(id);
                r.BeginEdit();
                // Clamped at 0 so repeated outdents never produce negative indents.
                r[IndentColumnName] = System.Math.Max((int)r[IndentColumnName] - 1, 0);
                r[_ParentIdColumn] = newParent;
                r.EndEdit();
                SetIndentRecursive(id, -1);
            }
        }
		#endregion Others
        protected DataRow GetRowById(string Id)
        {
            if (Id ==null || Id.Length==0)
                return null;
            DataRow[] rows = _tableData.Select(_IdColumn + "='" + Id + "'");
            if (rows.Length == 0)
                return null;
            return rows[0];
        }
        #endregion Interface Methods

        #region Debug methods
        /// <summary>
        /// Reads a TemplateName column, so the table must have one.
        /// </summary>
        public string PrintIndentLevels()
        {
            string result = "";
            System.Data.DataView dv = new DataView(_tableData);
            dv.Sort = _OrderColumn + " ASC";
            foreach (DataRowView r in dv)
            {
                result += string.Format("Name={0}; Number={1}; Indent={2}\r\n",
                    r["TemplateName"].ToString(),
                    r[_OrderColumn].ToString(),
                    r[IndentColumnName].ToString());
            }
            return result;

        }
        #endregion
    }
}
