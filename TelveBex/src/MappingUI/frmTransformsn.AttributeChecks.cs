/*
 * Validates the attribute fields of the transforms form and keeps per-language attribute
 * translations in step with their parent attribute rows. SetCurrentAttributeTranslation loads a
 * translation into tbAttrTrans and records it in prevTrans. SaveAttributeTranslation later
 * compares the box against that baseline, then inserts, updates or deletes the translation row and
 * copies the shape-language text to the parent row. ValidateData is the entry point for field
 * checks: it clears error marks, checks name, target shape and node name, checks name uniqueness
 * for new attributes, then runs the type bounds chosen by cmboType and the quantity bounds,
 * marking failing controls through errProvTransforms. The views _vwAttributes and _vwAttrLangs are
 * shared state whose RowFilter several methods rewrite and leave set, so a caller must set its own
 * filter before reading them.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.XPath;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using System.Globalization;
using TelveBex.Engine.Structure;

namespace TelveBex.MappingUI {
    public partial class frmTransformsn : Form {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted literal of a DataView
        /// RowFilter expression; for example it's becomes it''s, which the filter parser reads back
        /// as one quote. Without this, a quote in a name or ID would end the literal early and the
        /// filter expression would fail to parse.
        /// </summary>
        private static string EscapeFilterValue(string value) {
            // A null input returns null, which string concatenation in the callers turns into an
            // empty literal ''.
            if (value == null)
                return null;
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Saves tbAttrTrans as the translation of _CurrentAttributeID in langID. It returns 0 when
        /// there is nothing to save, -1 when the text clashes with an existing name, and 1 after an
        /// insert, update or delete. It relies on prevTrans having been set by
        /// SetCurrentAttributeTranslation for the same attribute and language, and on TransChanged
        /// being raised by the caller when the box was edited.
        /// </summary>
        private int SaveAttributeTranslation(string langID) {
            try {
                if (TransChanged) {
                    // Text that was typed and then restored to the loaded value counts as
                    // unchanged, so no uniqueness check and no write happens.
                    if (tbAttrTrans.Text.Equals(prevTrans))
                        return 0;

                    // The uniqueness check runs before the filter below is set because it rewrites
                    // _vwAttrLangs.RowFilter itself; swapping the order would leave the view
                    // filtered by name instead of by attribute and language.
                    if (!CheckAttributeUniqness(tbAttrTrans.Text, false, langID)) {
                        MessageBox.Show(this, GUILanguage.Instance.GetMessageString("msgDuplicateAttribute"),
                                        GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                        return -1;
                    }

                    DataRowView current = null;
                    // Column 0 holds the attribute ID and column 1 the language ID, so the view
                    // now shows the translation row for this attribute and language, if one
                    // exists.
                    _vwAttrLangs.RowFilter = _vwAttrLangs.Table.Columns[0].ColumnName + "='" + EscapeFilterValue(_CurrentAttributeID) +
                                            "' AND " + _vwAttrLangs.Table.Columns[1].ColumnName + "='" + EscapeFilterValue(langID) + "'";
                    if (_vwAttrLangs.Count > 0) {
                        // Clearing a box that held a translation removes the row rather than
                        // storing an empty string; for example, prevTrans "Price" with an empty
                        // box deletes the row.
                        if (prevTrans.Length > 0 && tbAttrTrans.Text.Length == 0) {

                            // When the removed translation is in the shape's own language, the
                            // parent row, reached through the data set's first relation, falls
                            // back to its AttributeName as its AttributeTranslation. This has to
                            // happen before Delete(0), while the row is still in the filtered
                            // view.
                            if (_dataShapes.ShapeLangID == _vwAttrLangs[0]["LangID"].ToString()) {
                                DataRow parentRowReplica = _vwAttrLangs[0].Row.GetParentRow(_vwAttrLangs[0].Row.Table.DataSet.Relations[0]);
                                if (parentRowReplica != null) {
                                    // set parent
                                    parentRowReplica["AttributeTranslation"] = parentRowReplica["AttributeName"];
                                }
                            }

                            // Deleting through the view marks the row deleted in the underlying
                            // table, and the row then drops out of the filtered view.
                            _vwAttrLangs.Delete(0);
                        }
                        else {
                            // An existing row is overwritten in column 2, the translation text;
                            // BeginEdit and EndEdit commit the change to the underlying row.
                            current = _vwAttrLangs[0];
                            current.BeginEdit();
                            current[2] = tbAttrTrans.Text;
                            current.EndEdit();

                            // Only the translation in the shape language is mirrored to the parent
                            // row, so the parent's AttributeTranslation follows that language's
                            // row after each save.
                            if (_dataShapes.ShapeLangID == current["LangID"].ToString()) {
                                DataRow parentRowReplica = current.Row.GetParentRow(current.Row.Table.DataSet.Relations[0]);
                                if (parentRowReplica != null) {
                                    // set parent
                                    parentRowReplica["AttributeTranslation"] = current[2];
                                }
                            }
                        }
                    }
                    else if (tbAttrTrans.Text.Length > 0) {
                        // No row exists yet and there is text, so a new row is built with the
                        // attribute ID, the language ID and the text in columns 0 to 2, and
                        // EndEdit adds it to the table. An empty box with no existing row writes
                        // nothing and still returns 1.
                        current = _vwAttrLangs.AddNew();
                        current.BeginEdit();
                        current[0] = _CurrentAttributeID;
                        current[1] = langID;
                        current[2] = tbAttrTrans.Text;
                        current.EndEdit();

                        // As in the update branch, a new translation in the shape language also
                        // becomes the parent row's AttributeTranslation, with the parent reached
                        // through the data set's first relation.
                        if (_dataShapes.ShapeLangID == langID) {
                            DataRow parentRowReplica = current.Row.GetParentRow(current.Row.Table.DataSet.Relations[0]);
                            if (parentRowReplica != null) {
                                // set parent
                                parentRowReplica["AttributeTranslation"] = current[2];
                            }
                        }
                    }
                }
                else {
                    return 0;
                }
                return 1;
            }
            catch (VelteviaException err) {
                // A VelteviaException from inner calls is traced and rethrown unwrapped. Any other
                // exception is wrapped once, processed and thrown as a VelteviaException. The same
                // pattern recurs in the other methods here that have a try block.
                err.TraceError();
                throw err;
            }
            catch (Exception exp) {
                VelteviaException expn = new VelteviaException(exp);
                expn.ProcessError();
                throw expn;
            }
        }

        /// <summary>
        /// Loads the stored translation of _CurrentAttributeID for langID into tbAttrTrans and
        /// records it in prevTrans, the baseline that SaveAttributeTranslation compares against.
        /// Both are reset to empty first, so a language with no row shows an empty box. When
        /// _vwAttrLangs is null, neither the box nor prevTrans is touched.
        /// </summary>
        private void SetCurrentAttributeTranslation(string langID) {
            try {
                if (_vwAttrLangs != null) {
                    tbAttrTrans.Text = "";
                    prevTrans = "";
                    _vwAttrLangs.RowFilter = _vwAttrLangs.Table.Columns[0].ColumnName + "='" + EscapeFilterValue(_CurrentAttributeID) +
                                            "' AND " + _vwAttrLangs.Table.Columns[1].ColumnName + "='" + EscapeFilterValue(langID) + "'";
                    if (_vwAttrLangs.Count > 0) {
                        // Column 2 of the matching row holds the translation text.
                        tbAttrTrans.Text = _vwAttrLangs[0][2].ToString();
                        prevTrans = tbAttrTrans.Text;
                    }
                }
            }
            catch (VelteviaException err) {
                err.TraceError();
                throw err;
            }
            catch (Exception exp) {
                VelteviaException expn = new VelteviaException(exp);
                expn.ProcessError();
                throw expn;
            }
        }

        /// <summary>
        /// Returns true when name is used neither as an attribute name nor as a translation within
        /// the shape selected in comboTargetShape. With checkAll true, the translation check spans
        /// every language; with false it is limited to langID. Both views are left with the filters
        /// set here. A null SelectedValue throws and surfaces as a VelteviaException.
        /// </summary>
        private bool CheckAttributeUniqness(string name, bool checkAll, string langID) {
            bool valid = true;
            try {
                _vwAttributes.RowFilter = "AttributeName='" + EscapeFilterValue(name) + "' AND ShapeId='" + EscapeFilterValue(comboTargetShape.SelectedValue.ToString()) + "'";
                if (_vwAttributes.Count > 0)
                    valid = false;

                // The translation lookup is skipped once the name already clashes with an
                // attribute name.
                if (valid) {
                    // Parent.ShapeId reads ShapeId from the parent attribute row through the
                    // relation, so translations of attributes in other shapes do not count as
                    // clashes.
                    if (checkAll)
                        _vwAttrLangs.RowFilter = _vwAttrLangs.Table.Columns[2].ColumnName + "='" + EscapeFilterValue(name) +
                                                 "' AND Parent.ShapeId='" + EscapeFilterValue(comboTargetShape.SelectedValue.ToString()) + "'";
                    else
                        _vwAttrLangs.RowFilter = _vwAttrLangs.Table.Columns[1].ColumnName + "='" + EscapeFilterValue(langID) +
                                                 "' AND " + _vwAttrLangs.Table.Columns[2].ColumnName + "='" + EscapeFilterValue(name) +
                                                 "' AND Parent.ShapeId='" + EscapeFilterValue(comboTargetShape.SelectedValue.ToString()) + "'";
                    if (_vwAttrLangs.Count > 0)
                        valid = false;
                }
                return valid;
            }
            catch (VelteviaException err) {
                err.TraceError();
                throw err;
            }
            catch (Exception exp) {
                VelteviaException expn = new VelteviaException(exp);
                expn.ProcessError();
                throw expn;
            }
        }

        /// <summary>
        /// Checks a new attribute's name. An empty name returns false without a message. A name
        /// already used by an attribute, or by a translation in any language within the target
        /// shape, shows an information box naming the attribute and shape and returns false.
        /// </summary>
        private bool CheckAttributeConstraints() {
            try {
                if (tbAttrName.Text.Length == 0)
                    return false;

                bool valid = true;

                // checkAll is true and langID is null, so the language is left out of the filter
                // and a clash in any language counts.
                if (!CheckAttributeUniqness(tbAttrName.Text, true, null)) {
                    MessageBox.Show(
                        string.Format(GUILanguage.Instance.GetMessageString("msgDuplicateAttribute"), tbAttrName.Text,
                                      comboTargetShape.Text),
                        GUILanguage.Instance.GetMessageString("titleVelteviaMapping"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    valid = false;
                }

                return valid;
            }
            catch (VelteviaException err) {
                err.TraceError();
                throw err;
            }
            catch (Exception exp) {
                VelteviaException expn = new VelteviaException(exp);
                expn.ProcessError();
                throw expn;
            }
        }

        /// <summary>
        /// Removes all error marks before a validation run, so marks from an earlier run do not
        /// linger on fields that are now valid.
        /// </summary>
        private void ClearValidationMarks() {
            try {
                errProvTransforms.SetError(tbTXmlNodeName, null);
                errProvTransforms.SetError(txtQMin, null);
                errProvTransforms.SetError(txtQMax, null);
                errProvTransforms.SetError(tbAttrName, null);
                // The type-specific marks are cleared in a separate method because each type
                // validator also calls it on its own.
                ClearValidationMarksOnType();
            }
            catch (VelteviaException err) {
                err.TraceError();
                throw err;
            }
            catch (Exception exp) {
                VelteviaException expn = new VelteviaException(exp);
                expn.ProcessError();
                throw expn;
            }
        }

        /// <summary>
        /// Clears the marks on the min, max and default text boxes and on the three date pickers.
        /// Each type validator starts with this call, so marks left by a check of another type
        /// disappear.
        /// </summary>
        private void ClearValidationMarksOnType() {
            errProvTransforms.SetError(tbAttrMin, null);
            errProvTransforms.SetError(tbAttrMax, null);
            errProvTransforms.SetError(tbAttrDefault, null);
            errProvTransforms.SetError(dateTPDef, null);
            errProvTransforms.SetError(dateTPMax, null);
            errProvTransforms.SetError(dateTPMin, null);
        }

        /// <summary>
        /// Runs every field check and returns true only if all of them pass. Because valid &amp;=
        /// X() always evaluates X, the type and quantity checks still run after an earlier failure,
        /// so marks appear on every failing group at once. Within each group, only the first
        /// failure is marked.
        /// </summary>
        private bool ValidateData() {
            bool valid = false;
            try {
                ClearValidationMarks();
                valid = true;
                // Each failure sets valid to false through &=, and the later checks still run.
                if (tbAttrName.Text == string.Empty) {
                    errProvTransforms.SetError(tbAttrName, GUILanguage.Instance.GetMessageString("msgValCannotEmpty"));
                    valid &= false;
                }

                // Index 0 is treated as no target shape selected; this fails validation without
                // setting an error mark.
                if (comboTargetShape.SelectedIndex < 1) {
                    valid &= false;
                }

                // The node name must be non-empty and must also pass Utilities.ValidateNMTOKEN.
                if (tbTXmlNodeName.Text == string.Empty || !Utilities.ValidateNMTOKEN(tbTXmlNodeName.Text)) {
                    errProvTransforms.SetError(tbTXmlNodeName, GUILanguage.Instance.GetMessageString("msgInvalidNMTOKEN"));
                    valid &= false;
                }

                // A new attribute (_AttributeEditedIndex == -1) whose basic fields passed gets the
                // name uniqueness check. Every attribute, new or edited, goes through the
                // type-specific min, max and default checks.
                if (valid && _AttributeEditedIndex == -1)
                    valid &= CheckAttributeConstraints();
                valid &= ValidateAttributeTypeData();

                // Quantity bounds come from txtQMin and txtQMax and are checked apart from the
                // type's own min and max fields.
                valid &= ValidateAttributeQuantities();
                return valid;
            }
            catch (VelteviaException err) {
                err.TraceError();
                throw err;
            }
            catch (Exception exp) {
                VelteviaException expn = new VelteviaException(exp);
                expn.ProcessError();
                throw expn;
            }
        }
        /// <summary>
        /// Checks txtQMin and txtQMax as optional non-negative integers with min not above max,
        /// using -1 for an empty box. It returns at the first bad field, so a bad minimum hides any
        /// problem in the maximum. Example: min 5 and max 3 marks both boxes and returns false,
        /// while min 0 with an empty max passes.
        /// </summary>
        private bool ValidateAttributeQuantities() {
            int min = -1;
            int max = -1;
            if (txtQMin.Text.Length > 0) {
                try {
                    min = int.Parse(txtQMin.Text);
                    // A negative number is sent to the same catch as a parse failure, so both show
                    // msgInvalidInt.
                    if (min < 0)
                        throw new Exception();
                }
                catch {
                    errProvTransforms.SetError(txtQMin, GUILanguage.Instance.GetMessageString("msgInvalidInt"));
                    return false;
                }
            }

            if (txtQMax.Text.Length > 0) {
                try {
                    max = int.Parse(txtQMax.Text);
                    if (max < 0)
                        throw new Exception();
                }
                catch {
                    errProvTransforms.SetError(txtQMax, GUILanguage.Instance.GetMessageString("msgInvalidInt"));
                    return false;
                }
            }

            // Order is checked only when both boxes have a value; an empty box imposes no limit.
            if (min != -1 && max != -1 && min > max) {
                if (min > max) {
                    errProvTransforms.SetError(txtQMin, GUILanguage.Instance.GetMessageString("msgMinAboveMax"));
                    errProvTransforms.SetError(txtQMax, GUILanguage.Instance.GetMessageString("msgMaxBelowMin"));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Treats min and max as string length bounds, and the default as text whose length must
        /// fall within them. int.MinValue and int.MaxValue mark empty boxes. Example: min 2, max 5
        /// and default "abcdef" fails with msgDefaultLenOutOfBounds on the default, since its
        /// length of 6 exceeds 5.
        /// </summary>
        private bool ValidateStringAttributeType() {
            ClearValidationMarksOnType();

            int minLength = int.MinValue;
            int maxLength = int.MaxValue;

            if (tbAttrMin.Text.Length > 0) {
                try {
                    minLength = int.Parse(tbAttrMin.Text);
                    // Negative lengths are rejected here. Parse failures, such as letters or a
                    // value beyond int range, land in the catch with the same message.
                    if (minLength < 0) {
                        errProvTransforms.SetError(tbAttrMin, GUILanguage.Instance.GetMessageString("msgInvalidInt"));
                        return false;
                    }
                }
                catch {
                    errProvTransforms.SetError(tbAttrMin, GUILanguage.Instance.GetMessageString("msgInvalidInt"));
                    return false;
                }
            }

            if (tbAttrMax.Text.Length > 0) {
                try {
                    maxLength = int.Parse(tbAttrMax.Text);
                    if (maxLength < 0) {
                        errProvTransforms.SetError(tbAttrMax, GUILanguage.Instance.GetMessageString("msgInvalidInt"));
                        return false;
                    }
                }
                catch {
                    errProvTransforms.SetError(tbAttrMax, GUILanguage.Instance.GetMessageString("msgInvalidInt"));
                    return false;
                }
            }

            if (minLength != int.MinValue && maxLength != int.MaxValue) {
                if (minLength > maxLength) {
                    errProvTransforms.SetError(tbAttrMin, GUILanguage.Instance.GetMessageString("msgMinAboveMax"));
                    errProvTransforms.SetError(tbAttrMax, GUILanguage.Instance.GetMessageString("msgMaxBelowMin"));
                    return false;
                }
            }

            if (tbAttrDefault.Text.Length > 0) {
                // The default's character count is compared with each bound that is set; an empty
                // default skips both checks.
                if (minLength != int.MinValue && tbAttrDefault.Text.Length < minLength) {
                    errProvTransforms.SetError(tbAttrDefault, GUILanguage.Instance.GetMessageString("msgDefaultLenOutOfBounds"));
                    return false;
                }
                if (maxLength != int.MaxValue && tbAttrDefault.Text.Length > maxLength) {
                    errProvTransforms.SetError(tbAttrDefault, GUILanguage.Instance.GetMessageString("msgDefaultLenOutOfBounds"));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Integer bounds may be negative. Both start at int.MinValue as the unset marker, so a
        /// typed -2147483648 is taken as no limit. Each field must parse as int, min may not exceed
        /// max, and a default must parse and lie within any bound that is set. Example: min -5, max
        /// 10 and default 12 marks the default with msgDefaultOutOfBounds.
        /// </summary>
        private bool ValidateIntAttributeType() {
            ClearValidationMarksOnType();
            int min = int.MinValue;
            int max = int.MinValue;

            if (tbAttrMin.Text.Length > 0) {
                try {
                    min = int.Parse(tbAttrMin.Text);
                }
                catch {
                    errProvTransforms.SetError(tbAttrMin, GUILanguage.Instance.GetMessageString("msgInvalidInt"));
                    return false;
                }
            }

            if (tbAttrMax.Text.Length > 0) {
                try {
                    max = int.Parse(tbAttrMax.Text);
                }
                catch {
                    errProvTransforms.SetError(tbAttrMax, GUILanguage.Instance.GetMessageString("msgInvalidInt"));
                    return false;
                }
            }

            // Order is checked only when both bounds are set.
            if (min != int.MinValue && max != int.MinValue) {
                if (min > max) {
                    errProvTransforms.SetError(tbAttrMin, GUILanguage.Instance.GetMessageString("msgMinAboveMax"));
                    errProvTransforms.SetError(tbAttrMax, GUILanguage.Instance.GetMessageString("msgMaxBelowMin"));
                    return false;
                }
            }

            if (tbAttrDefault.Text.Length > 0) {
                int def = int.MinValue;
                try {
                    def = int.Parse(tbAttrDefault.Text);
                }
                catch {
                    errProvTransforms.SetError(tbAttrDefault, GUILanguage.Instance.GetMessageString("msgInvalidInt"));
                    return false;
                }

                // A bound that is unset does not constrain the default.
                if (min != int.MinValue && def < min) {
                    errProvTransforms.SetError(tbAttrDefault, GUILanguage.Instance.GetMessageString("msgDefaultOutOfBounds"));
                    return false;
                }

                if (max != int.MinValue && def > max) {
                    errProvTransforms.SetError(tbAttrDefault, GUILanguage.Instance.GetMessageString("msgDefaultOutOfBounds"));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Follows the integer check for values parsed with float.Parse in the current culture,
        /// reporting parse failures as msgInvalidFloat. NaN is the starting value of each field
        /// before parsing.
        /// </summary>
        private bool ValidateFloatAttributeType() {

            ClearValidationMarksOnType();
            float min = float.NaN;
            float max = float.NaN;

            if (tbAttrMin.Text.Length > 0) {
                try {
                    min = float.Parse(tbAttrMin.Text);
                }
                catch {
                    errProvTransforms.SetError(tbAttrMin, GUILanguage.Instance.GetMessageString("msgInvalidFloat"));
                    return false;
                }
            }

            if (tbAttrMax.Text.Length > 0) {
                try {
                    max = float.Parse(tbAttrMax.Text);
                }
                catch {
                    errProvTransforms.SetError(tbAttrMax, GUILanguage.Instance.GetMessageString("msgInvalidFloat"));
                    return false;
                }
            }

            if (min != float.NaN && max != float.NaN) {
                if (min > max) {
                    errProvTransforms.SetError(tbAttrMin, GUILanguage.Instance.GetMessageString("msgMinAboveMax"));
                    errProvTransforms.SetError(tbAttrMax, GUILanguage.Instance.GetMessageString("msgMaxBelowMin"));
                    return false;
                }
            }

            // The default is parsed only when its box has text.
            if (tbAttrDefault.Text.Length > 0) {
                float def = float.NaN;
                try {
                    def = float.Parse(tbAttrDefault.Text);
                }
                catch {
                    errProvTransforms.SetError(tbAttrDefault, GUILanguage.Instance.GetMessageString("msgInvalidFloat"));
                    return false;
                }

                if (min != float.NaN && def < min) {
                    errProvTransforms.SetError(tbAttrDefault, GUILanguage.Instance.GetMessageString("msgDefaultOutOfBounds"));
                    return false;
                }

                if (max != float.NaN && def > max) {
                    errProvTransforms.SetError(tbAttrDefault, GUILanguage.Instance.GetMessageString("msgDefaultOutOfBounds"));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Follows the same flow for decimal values, with decimal.MinValue and decimal.MaxValue
        /// marking an empty minimum and maximum. Example: min 1.5 with max 1.2 marks the pair with
        /// msgMinAboveMax and msgMaxBelowMin, while min 1, max 3 and default 2.5 passes.
        /// </summary>
        private bool ValidateNumberAttributeType() {
            ClearValidationMarksOnType();
            decimal min = decimal.MinValue;
            decimal max = decimal.MaxValue;

            if (tbAttrMin.Text.Length > 0) {
                try {
                    // NumberFormatInfo.CurrentInfo is the same culture that the other
                    // decimal.Parse calls here use by default, so all three fields accept the same
                    // format.
                    min = decimal.Parse(tbAttrMin.Text, NumberFormatInfo.CurrentInfo);
                }
                catch {
                    errProvTransforms.SetError(tbAttrMin, GUILanguage.Instance.GetMessageString("msgInvalidNumber"));
                    return false;
                }
            }

            if (tbAttrMax.Text.Length > 0) {
                try {
                    max = decimal.Parse(tbAttrMax.Text);
                }
                catch {
                    errProvTransforms.SetError(tbAttrMax, GUILanguage.Instance.GetMessageString("msgInvalidNumber"));
                    return false;
                }
            }

            if (min != decimal.MinValue && max != decimal.MaxValue) {
                if (min > max) {
                    errProvTransforms.SetError(tbAttrMin, GUILanguage.Instance.GetMessageString("msgMinAboveMax"));
                    errProvTransforms.SetError(tbAttrMax, GUILanguage.Instance.GetMessageString("msgMaxBelowMin"));
                    return false;
                }
            }

            if (tbAttrDefault.Text.Length > 0) {
                decimal def = decimal.MinValue;
                try {
                    def = decimal.Parse(tbAttrDefault.Text);
                }
                catch {
                    errProvTransforms.SetError(tbAttrDefault, GUILanguage.Instance.GetMessageString("msgInvalidNumber"));
                    return false;
                }

                // The default is compared only with the bounds that were typed.
                if (min != decimal.MinValue && def < min) {
                    errProvTransforms.SetError(tbAttrDefault, GUILanguage.Instance.GetMessageString("msgDefaultOutOfBounds"));
                    return false;
                }

                if (max != decimal.MaxValue && def > max) {
                    errProvTransforms.SetError(tbAttrDefault, GUILanguage.Instance.GetMessageString("msgDefaultOutOfBounds"));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Works like the number check, except that the bounds must lie between 0 and 100. Example:
        /// min -1 is marked msgMinValueInvalid, max 150 is marked msgMaxValueInvalid, and min 80
        /// with max 20 gets both order marks. The default is compared only with the bounds actually
        /// typed.
        /// </summary>
        private bool ValidatePercentAttributeType() {
            ClearValidationMarksOnType();
            decimal min = decimal.MinValue;
            decimal max = decimal.MaxValue;

            if (tbAttrMin.Text.Length > 0) {
                try {
                    min = decimal.Parse(tbAttrMin.Text, NumberFormatInfo.CurrentInfo);
                }
                catch {
                    errProvTransforms.SetError(tbAttrMin, GUILanguage.Instance.GetMessageString("msgInvalidNumber"));
                    return false;
                }
            }

            if (tbAttrMax.Text.Length > 0) {
                try {
                    max = decimal.Parse(tbAttrMax.Text);
                }
                catch {
                    errProvTransforms.SetError(tbAttrMax, GUILanguage.Instance.GetMessageString("msgInvalidNumber"));
                    return false;
                }
            }

            // Each bound's range check comes before the order check, so an out-of-range bound is
            // reported even when the pair is also inverted.
            if (min != decimal.MinValue && min < 0) {
                errProvTransforms.SetError(tbAttrMin, GUILanguage.Instance.GetMessageString("msgMinValueInvalid"));
                return false;
            }
            if (max != decimal.MaxValue && max > 100) {
                errProvTransforms.SetError(tbAttrMax, GUILanguage.Instance.GetMessageString("msgMaxValueInvalid"));
                return false;
            }

            if (min != decimal.MinValue && max != decimal.MaxValue) {
                if (min > max) {
                    errProvTransforms.SetError(tbAttrMin, GUILanguage.Instance.GetMessageString("msgMinAboveMax"));
                    errProvTransforms.SetError(tbAttrMax, GUILanguage.Instance.GetMessageString("msgMaxBelowMin"));
                    return false;
                }
            }

            if (tbAttrDefault.Text.Length > 0) {
                decimal def = decimal.MinValue;
                try {
                    def = decimal.Parse(tbAttrDefault.Text);
                }
                catch {
                    errProvTransforms.SetError(tbAttrDefault, GUILanguage.Instance.GetMessageString("msgInvalidNumber"));
                    return false;
                }

                // An unset bound leaves the default unconstrained on that side.
                if (min != decimal.MinValue && def < min) {
                    errProvTransforms.SetError(tbAttrDefault, GUILanguage.Instance.GetMessageString("msgDefaultOutOfBounds"));
                    return false;
                }

                if (max != decimal.MaxValue && def > max) {
                    errProvTransforms.SetError(tbAttrDefault, GUILanguage.Instance.GetMessageString("msgDefaultOutOfBounds"));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Date pickers always hold a value, so a min or default picker left at MINDateTime, or a
        /// max picker left at MAXDateTime, is treated as unset and imposes no bound. Example: a min
        /// later than the max marks both pickers, and a default before a set min marks dateTPDef.
        /// </summary>
        private bool ValidateCalendarAttributeType() {
            ClearValidationMarksOnType();
            DateTime min = MINDateTime;
            DateTime max = MAXDateTime;

            if (dateTPMin.Value != MINDateTime)
                min = dateTPMin.Value;
            if (dateTPMax.Value != MAXDateTime)
                max = dateTPMax.Value;

            if (min != MINDateTime && max != MAXDateTime) {
                if (min > max) {
                    errProvTransforms.SetError(dateTPMin, GUILanguage.Instance.GetMessageString("msgMinAboveMax"));
                    errProvTransforms.SetError(dateTPMax, GUILanguage.Instance.GetMessageString("msgMaxBelowMin"));
                    return false;
                }
            }

            // A default picker at MINDateTime means no default, so the default checks are skipped.
            if (dateTPDef.Value != MINDateTime) {
                DateTime def = dateTPDef.Value;

                if (min != MINDateTime && def < min) {
                    errProvTransforms.SetError(dateTPDef, GUILanguage.Instance.GetMessageString("msgDefaultOutOfBounds"));
                    return false;
                }

                if (max != MAXDateTime && def > max) {
                    errProvTransforms.SetError(dateTPDef, GUILanguage.Instance.GetMessageString("msgDefaultOutOfBounds"));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Dispatches on the string in cmboType.SelectedValue to one type validator. A type string
        /// matching no case gets no type checks and returns true. A null SelectedValue throws and
        /// is rethrown as a VelteviaException.
        /// </summary>
        private bool ValidateAttributeTypeData() {
            bool valid = true;
            try {
                switch (cmboType.SelectedValue.ToString()) {
                    case "string":
                        valid = ValidateStringAttributeType();
                        break;
                    case "integer":
                        valid = ValidateIntAttributeType();
                        break;
                    case "float":
                        valid = ValidateFloatAttributeType();
                        break;
                    case "number":
                        valid = ValidateNumberAttributeType();
                        break;
                    case "calendar":
                        valid = ValidateCalendarAttributeType();
                        break;
                    case "percent":
                        valid = ValidatePercentAttributeType();
                        break;
                }
                return valid;
            }
            catch (VelteviaException err) {
                err.TraceError();
                throw err;
            }
            catch (Exception exp) {
                VelteviaException expn = new VelteviaException(exp);
                expn.ProcessError();
                throw expn;
            }
        }
    }
}
