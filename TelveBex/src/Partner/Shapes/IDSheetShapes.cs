/*
 * Recognizes special Visio masters and shapes, and builds the pool and lane structure of an XML
 * process export. A shape is classified first by a GUID user cell, matched against the string
 * table below, and then by its master's universal name, matched against the
 * cross-functional-flowchart names. The resulting IDSheetShape_SpecialMaster value is what the
 * pool, lane and container tests rely on. The XML methods work on processes/process/nodes/node
 * elements: geometric passes append containers/container entries, later passes fill in missing
 * pool and lane entries or create default pool and lane nodes, and merge passes join pools and
 * lanes of equal text by rewriting container references to one id.
 */
using System;
using Microsoft.Office.Interop.Visio;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using TelveBex.Engine;
using TelveBex.Engine.Structure;
using TelveBex.Engine.Context;
using TelveBex.Utility;

namespace TelveBex.Partner.Shapes
{
    /// <summary>
    /// All members are static and the only fields are the string tables, so the methods need no
    /// setup and no fixed call order. The XML methods change the documents passed to them in place,
    /// and the Visio methods only read the shapes they are given, apart from SetShapeText.
    /// </summary>
    public class IDSheetShapes
    {

        #region UUIDs

        /// <summary>
        /// Each string in this region is compared exactly, with case, against the value read from a
        /// shape's GUID user cell. Each one maps to the enum member with the same suffix in the
        /// lookup chain further down. A recognised master needs both a constant here and a matching
        /// branch there; a constant without a branch is never reported by the lookup.
        /// </summary>
        private static string M_ZBPMN_Start = "D9918058-ED17-42A3-A0B9-750033C698E8";
        private static string M_ZBPMN_Start_Message = "AE7F44B9-3584-4867-B4EF-17D56D57F39D";
        private static string M_ZBPMN_Start_Timer = "36D1D540-7BBA-4415-809A-7D447D5E05DF";
        private static string M_ZBPMN_Start_Rule = "937E11CD-0C40-4B95-91DE-948F150F2960";
        private static string M_ZBPMN_Start_Link = "6E60161C-92A6-4DF8-9B5A-A5EFFE991EEB";
        private static string M_ZBPMN_Start_Multiple = "CDC1E23E-59FA-4407-A41E-934F0A19A7EF";

        /// <summary>
        /// Intermediate-event variants. In the lookup chain they follow the start events, and the
        /// first constant that equals the cell value decides the identity.
        /// </summary>
        private static string M_ZBPMN_Intermediate = "A1A664DA-CFC9-41D0-9035-DC8B073F88E1";
        private static string M_ZBPMN_Intermediate_Message = "C2BDB601-9311-46E5-ABC1-15AE70AF6919";
        private static string M_ZBPMN_Intermediate_Timer = "F2931BE3-4226-47D9-AFB2-A43B17A2B8C3";
        private static string M_ZBPMN_Intermediate_Error = "19790548-FC49-4385-978F-798B7EE41CB7";
        private static string M_ZBPMN_Intermediate_Cancel = "0B6DFC2F-5245-4C14-86D4-67C36D301C91";
        private static string M_ZBPMN_Intermediate_Compensation = "B4F5A1FE-343B-409D-B986-2E24BAE92F42";
        private static string M_ZBPMN_Intermediate_Rule = "9FD9858A-AF61-46F8-AECC-EEF19AAAF781";
        private static string M_ZBPMN_Intermediate_Link = "2FD46400-1E00-4CFE-A594-4561F07BA411";
        private static string M_ZBPMN_Intermediate_Multiple = "614C4D11-5B44-40E0-AB45-3CC41A24639B";

        /// <summary>
        /// End-event variants. The terminate form appears only in this group, with no start or
        /// intermediate counterpart in the table.
        /// </summary>
        private static string M_ZBPMN_End = "649C0B28-C415-42A8-BD38-6D3DC0584517";
        private static string M_ZBPMN_End_Message = "E183695A-6240-4781-AFA4-F2B2C57C65DD";
        private static string M_ZBPMN_End_Error = "FF8A8EED-371B-419F-990B-ABE9C379BE71";
        private static string M_ZBPMN_End_Cancel = "E238627E-A589-4A37-B5F8-874316F2855E";
        private static string M_ZBPMN_End_Compensation = "D4E50D6D-45D2-4584-BF45-04025ED880BD";
        private static string M_ZBPMN_End_Link = "E4E5B88C-6C48-4D9A-9D1D-699DAD0EE7B6";
        private static string M_ZBPMN_End_Multiple = "51108FA4-88F8-434C-8309-40586ACE32EA";
        private static string M_ZBPMN_End_Terminate = "B9A6FB70-37A2-462D-8B18-970501706D15";

        /// <summary>
        /// Task variants combine looping or multiple-instance markers with compensation. Each
        /// combination has its own GUID, so the marker combination is identified entirely by which
        /// GUID the cell holds.
        /// </summary>
        private static string M_ZBPMN_Task = "CF2CFC50-FD30-4557-9758-16E2031A323E";
        private static string M_ZBPMN_Task_Compensation = "9C9FC11F-6789-4E6B-9ACC-34D5F5BD2D30";
        private static string M_ZBPMN_Task_Looping = "19D23D40-1906-4AE0-96EF-1BEEA3B3B600";
        private static string M_ZBPMN_Task_Looping_Compensation = "50CFFF43-F4E5-4B92-A892-859C71EE27FF";
        private static string M_ZBPMN_Task_Multiple = "F1DF29E1-C9F4-45BF-AFA9-624482A9C77C";
        private static string M_ZBPMN_Task_Multiple_Compensation = "6025E215-223C-417E-9737-0623CFAD8853";

        /// <summary>
        /// Collapsed sub-process variants: twelve constants, one for each of plain, looping or
        /// multiple, with or without ad-hoc, with or without compensation (3 × 2 × 2 = 12).
        /// </summary>
        private static string M_ZBPMN_Collapsed_Sub_Process = "702E6040-8D9E-466F-AB10-21172108A1F4";
        private static string M_ZBPMN_Collapsed_Sub_Process_Ad_Hoc = "C32F7327-F569-471B-AEB0-27F55784473F";
        private static string M_ZBPMN_Collapsed_Sub_Process_Compensation = "207842BB-9DC9-4FF1-9168-D630C76C55ED";
        private static string M_ZBPMN_Collapsed_Sub_Process_Ad_Hoc_Compensation = "8DF9AC4D-2F57-4DA6-B21E-DFA3EEBA5B2C";
        private static string M_ZBPMN_Collapsed_Sub_Process_Looping = "401FF8F6-BF0A-4921-92B6-BB93C368964D";
        private static string M_ZBPMN_Collapsed_Sub_Process_Looping_Ad_Hoc = "5675FE8E-D370-4C63-84BB-3DC6BB9991F9";
        private static string M_ZBPMN_Collapsed_Sub_Process_Looping_Compensation = "835956C4-657D-4550-B12A-FF3886C7D814";
        private static string M_ZBPMN_Collapsed_Sub_Process_Looping_Ad_Hoc_Compensation = "606B2429-A30D-45C4-A5A1-FF735D6E192D";
        private static string M_ZBPMN_Collapsed_Sub_Process_Multiple = "3D686296-60BF-424B-97E5-F68CDC260098";
        private static string M_ZBPMN_Collapsed_Sub_Process_Multiple_Ad_Hoc = "9ABCFA85-02C3-4C5F-9B15-8C4DA55706E9";
        private static string M_ZBPMN_Collapsed_Sub_Process_Multiple_Compensation = "14C290D9-CF53-4E56-AB3A-4C225D49A6CD";
        private static string M_ZBPMN_Collapsed_Sub_Process_Multiple_Ad_Hoc_Compensation = "E5D3AB80-51E0-4867-B594-455EB9261E4F";

        /// <summary>
        /// Expanded sub-process variants follow the same twelve-way pattern as the collapsed group,
        /// and so do the transaction constants further down.
        /// </summary>
        private static string M_ZBPMN_Expanded_Sub_Process = "C152BC12-A8C6-4387-971D-205DE9A71FB5";
        private static string M_ZBPMN_Expanded_Sub_Process_Ad_Hoc = "4EC84C40-DB4C-4C4A-9CB9-8251932BFED7";
        private static string M_ZBPMN_Expanded_Sub_Process_Compensation = "EEF06C49-5E48-448A-AADD-1F658398A333";
        private static string M_ZBPMN_Expanded_Sub_Process_Ad_Hoc_Compensation = "DCF6F9A3-6401-4DD1-90D5-51AAD781F930";
        private static string M_ZBPMN_Expanded_Sub_Process_Looping = "E0A509C0-8761-42E7-B4A0-D3C34FCFC58D";
        private static string M_ZBPMN_Expanded_Sub_Process_Looping_Ad_Hoc = "6F61DC6B-F007-4D19-A38F-C8B7376EF46B";
        private static string M_ZBPMN_Expanded_Sub_Process_Looping_Compensation = "18A71C29-8120-4418-99A4-DFA92C988F08";
        private static string M_ZBPMN_Expanded_Sub_Process_Looping_Ad_Hoc_Compensation = "828047FD-E177-4D3B-B4D6-FAB6E118B6F1";
        private static string M_ZBPMN_Expanded_Sub_Process_Multiple = "BC520A4C-AAE4-4084-879C-D329D3E66935";
        private static string M_ZBPMN_Expanded_Sub_Process_Multiple_Ad_Hoc = "953EA424-7EC6-4859-9FD3-39DFD5E1C4EE";
        private static string M_ZBPMN_Expanded_Sub_Process_Multiple_Compensation = "F8EBB33E-7A65-4467-8716-912F54377462";
        private static string M_ZBPMN_Expanded_Sub_Process_Multiple_Ad_Hoc_Compensation = "90CC18A0-3978-447D-A3B6-B322014AD5AF";

        private static string M_ZBPMN_Transaction = "0A68ACE7-19DE-4A2B-A904-86F072078677";
        private static string M_ZBPMN_Transaction_Ad_Hoc = "31B57B70-BAFB-4B79-869D-27AEF922B9C1";
        private static string M_ZBPMN_Transaction_Compensation = "6882C1EC-065A-4ACF-9487-1C35B43024A5";
        private static string M_ZBPMN_Transaction_Ad_Hoc_Compensation = "B070E5A4-6B9D-40EB-83CC-A04A8A0F86CC";
        private static string M_ZBPMN_Transaction_Looping = "DDABCEF1-E7FF-487E-AF21-57B9C2EC7586";
        private static string M_ZBPMN_Transaction_Looping_Ad_Hoc = "1C6C980F-96C2-49B2-8E0B-9C910B79722A";
        private static string M_ZBPMN_Transaction_Looping_Compensation = "46B84E2B-7C1E-43EE-8DD4-BBBE44476F87";
        private static string M_ZBPMN_Transaction_Looping_Ad_Hoc_Compensation = "969B06EB-0D6D-41D6-95E9-9DE79D137792";
        private static string M_ZBPMN_Transaction_Multiple = "E557217A-846F-4504-A261-DD4F2CE3CB3E";
        private static string M_ZBPMN_Transaction_Multiple_Ad_Hoc = "00E6E9C0-99DB-488D-B1B5-CEC145538765";
        private static string M_ZBPMN_Transaction_Multiple_Compensation = "7C351D66-7CEA-4FA9-9288-4BB01F7E71E6";
        private static string M_ZBPMN_Transaction_Multiple_Ad_Hoc_Compensation = "2560BDF9-DF77-4AFC-B5B0-0BB333E4F17F";

        /// <summary>
        /// Gateway variants; each maps to its own enum member with no shared fallback, so a gateway
        /// master whose GUID is not listed here is not identified by this table.
        /// </summary>
        private static string M_ZBPMN_Exclusive_XOR_Data_Based = "BAEA994B-78F8-49CB-B6F4-B9C3E4108056";
        private static string M_ZBPMN_Exclusive_XOR_Event_Based = "256A5DF4-F9C6-44DD-AA35-671DE814D520";
        private static string M_ZBPMN_Inclusive_OR = "786D4A27-F74D-493F-B92F-15D535D174A8";
        private static string M_ZBPMN_Parallel_AND = "5F2C21EC-737E-4902-B58C-19755DFD3C13";
        private static string M_ZBPMN_Complex = "F8047E45-77F1-4FD3-9A88-51472894424F";

        /// <summary>
        /// Connector masters share the table with node masters, so a one-dimensional flow or
        /// association is identified by the same GUID cell as a task or an event.
        /// </summary>
        private static string M_ZBPMN_Normal_Flow = "0C738252-873D-47E4-8056-A0CF9D0D33F8";
        private static string M_ZBPMN_Uncontrolled_Flow = "BC0E8A19-579B-418C-97CD-E9851B69B42F";
        private static string M_ZBPMN_Conditional_Flow = "47AE2630-CDC1-4767-82AA-1E3ED9D6D794";
        private static string M_ZBPMN_Default_Flow = "8FB1928E-3DCB-4D9A-A2E7-E0D1BB66EEDC";
        private static string M_ZBPMN_Exception_Flow = "AF8E2BCE-A8FB-41CE-8164-E2D36EFBD78E";
        private static string M_ZBPMN_Compensation_Association = "0F9BA9FB-4160-4261-8C0D-E833509D0D3D";
        private static string M_ZBPMN_Message_Flow = "99ED1E56-E9EB-45A7-B79E-0222F6160503";
        private static string M_ZBPMN_Association = "DBAEDD02-0F1E-4C75-8385-D727A0905EB0";

        /// <summary>
        /// Pool and lane masters in both orientations. Together with the cross-functional holders
        /// and band below, these four identities are the ones IsShapeAPool and IsShapeALane accept.
        /// </summary>
        private static string M_ZBPMN_Pool_Vertical = "700B6633-7896-485E-AAC1-1767C28CBD44";
        /// <summary>
        /// Unlike its neighbours, this value and the horizontal lane value two lines below are
        /// written in lower case. Matching is case-sensitive, so only a cell holding the lower-case
        /// form is identified as a horizontal pool or lane.
        /// </summary>
        private static string M_ZBPMN_Pool_Horizontal = "d0642e30-ed48-4e72-a122-0f7d6cac45d5";
        private static string M_ZBPMN_Lane_Vertical = "EAFDB4F7-E91B-4E7B-8188-188B9BF4C569";
        private static string M_ZBPMN_Lane_Horizontal = "21386ac9-0902-41f8-9eb2-045904ab2ba8";

        private static string M_ZBPMN_Data_Object = "2B5E58C2-E431-45E8-846D-A29D92B8D8FF";

        private static string M_ZBPMN_Process_Break = "AFA4F79D-EBD5-4C3A-BAEA-5193834C2B10";

        private static string M_ZBPMN_Off_Page_Connector = "D9FD670F-4036-46B2-915E-E59A5C0FAFFC";

        private static string M_ZBPMN_Group = "498FBDAC-A021-4FB0-BD8B-85AE8894367E";

        private static string M_ZBPMN_Text_Annotation = "B8D0F563-56C8-4123-AA6F-3613B5BCB69C";

        #endregion


        /**
         * Cross-Functional-Flowcharts
         */
        #region Cross-Functional-Flowcharts
        private static string Master_CFFS_HorizontalHolder_NameU = "Horizontal holder";
        /// <summary>
        /// Universal master names of cross-functional-flowchart shapes. They are compared exactly,
        /// with case, after the ID number part has been removed from the master name. Horizontal
        /// and vertical holders count as pools and the functional band counts as a lane; the
        /// separator is recognised but is neither.
        /// </summary>
        private static string Master_CFFS_VerticalHolder_NameU = "Vertical holder";
        private static string Master_CFFS_FunctionalBand_NameU = "Functional band";
        private static string Master_CFFS_Separator_NameU = "Separator";
        #endregion

        public IDSheetShapes(){}

        /// <summary>
        /// Identifies a master by its last shape and passes that shape to the shape overload below.
        /// A master with no shapes returns false and leaves enumIdentity untouched. Example: a
        /// master holding three shapes is judged by Shapes[3] alone, whatever the first two shapes
        /// are.
        /// </summary>
        public static bool DetectSpecialMaster_and_AddAttributes(Microsoft.Office.Interop.Visio.Master vMaster,ref IDSheetShape_SpecialMaster enumIdentity)
        {
            bool result = false;
            int vCount = 0;
            Shape oShape = null;

            vCount = vMaster.Shapes.Count;

            if(0<vCount)
            {
                // Visio collections are 1-based, so index vCount addresses the final shape rather
                // than running past the end.
                oShape = vMaster.Shapes[vCount];
                result = IDSheetShapes.DetectSpecialMaster_and_AddAttributes(oShape, ref enumIdentity);
            }
            else
            {
                // Assigning false again here changes nothing. The point is that enumIdentity is
                // not touched for an empty master.
                result = false;
            }

            return result;

        }
        /// <summary>
        /// Reads the text through Characters.Shape when that chain is available and falls back to
        /// the shape's own Text otherwise. A null shape and any exception both give an empty
        /// string, so a caller cannot tell an empty label from a failed read.
        /// </summary>
        public static string GetShapeText(Shape shape)
        {
            if (shape == null)
            {
                return string.Empty;
            }
            try
            {
                if (shape.Characters != null && shape.Characters.Shape != null)
                {
                    return shape.Characters.Shape.Text;
                }
                else
                {
                    return shape.Text;
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes along the same path GetShapeText reads, so a value written here is read back from
        /// the same place. A null shape is ignored and any exception is discarded, so the caller
        /// gets no signal when the write did not happen.
        /// </summary>
        public static void SetShapeText(Shape shape, string text)
        {
            if (shape != null)
            {
                try
                {
                    if (shape.Characters != null && shape.Characters.Shape != null)
                    {
                        shape.Characters.Shape.Text = text;
                    }
                    else
                    {
                        shape.Text = text;
                    }
                }
                catch
                {
                }
            }
        }
	/// <summary>
	/// Returns true only when the shape's Type property equals 2. A null shape gives false rather
	/// than an exception.
	/// </summary>
	public static bool IsShapeAGroup(Shape shape)
	{
		if (shape == null)
			return false;
		return shape.Type == 2;
	}

        // Begin Of SpecialMaster identification
        public static bool DetectSpecialMaster_and_AddAttributes(Microsoft.Office.Interop.Visio.Shape vShape,ref IDSheetShape_SpecialMaster enumIdentity)
        {
            bool result = false;
            string strVisioMasterName = null;
            string sGUID = "";

            // result is still false at this point, so the GUID stage runs for every shape passed
            // in.
            if (!result)
            {
                // If the cell read leaves sGUID at its initial empty string, the length check
                // below skips the table lookup entirely.
                Utilities.getVisioShape_CellValue(vShape, "User.LornerioGUID", ref sGUID);
                // Values shorter than 20 characters cannot equal any table entry, since every
                // entry is a full hyphenated GUID string. They go straight to the master-name
                // stage; for example, a cell holding a short label such as Start is never compared
                // against the table.
                if(sGUID.Length >= 20) // less is to small!
                {
                    result = isVisioMaster_LornerioBpmnShape(sGUID,ref enumIdentity);
                }
            }

            // The name stage runs only when the GUID stage failed and the shape has a master. A
            // shape drawn without a master ends here with false.
            if ((!result) && (vShape.Master != null))
            {
                strVisioMasterName = vShape.Master.NameU;
                // The universal name goes through the utility that removes the Visio ID number
                // before the exact, case-sensitive comparison with the four cross-functional
                // names.
                strVisioMasterName = Utilities.remove_VisioIDNumber_from_ShapeName(strVisioMasterName);
                result = IDSheetShapes.isVisioMaster_CrossFunctionalFlowchartShape(strVisioMasterName, ref enumIdentity);
            }

            return result;
        }

        /// <summary>
        /// Maps a GUID string to its enum identity by walking a chain of comparisons in table order
        /// and stopping at the first equal constant. string.Compare with ignoreCase false is
        /// case-sensitive, so the cell must spell the hexadecimal letters exactly as the constants
        /// do, and braces around the value prevent a match. When nothing matches, including for an
        /// empty or null guid, it returns false and leaves enumIdentity unchanged.
        /// </summary>
        public static bool isVisioMaster_LornerioBpmnShape(string guid,ref IDSheetShape_SpecialMaster enumIdentity)
        {
            bool result = false;

            if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Start, false) == 0)
            {
                // Start events come first in the chain. A match assigns the identity, and the
                // else-if chain then skips every later comparison.
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Start;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Start_Message, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Start_Message;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Start_Timer, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Start_Timer;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Start_Rule, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Start_Rule;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Start_Link, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Start_Link;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Start_Multiple, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Start_Multiple;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Intermediate, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Intermediate;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Intermediate_Message, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Intermediate_Message;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Intermediate_Timer, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Intermediate_Timer;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Intermediate_Error, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Intermediate_Error;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Intermediate_Cancel, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Intermediate_Cancel;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Intermediate_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Intermediate_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Intermediate_Rule, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Intermediate_Rule;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Intermediate_Link, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Intermediate_Link;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Intermediate_Multiple, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Intermediate_Multiple;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_End, false) == 0)
            {
                // End events are reached only after every start and intermediate constant has
                // failed to match, so each lookup pays for one comparison per earlier branch.
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_End;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_End_Message, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_End_Message;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_End_Error, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_End_Error;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_End_Cancel, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_End_Cancel;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_End_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_End_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_End_Link, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_End_Link;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_End_Multiple, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_End_Multiple;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_End_Terminate, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_End_Terminate;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Task, false) == 0)
            {
                // Plain tasks and their looping, multiple and compensation forms are separate enum
                // members. Code that tests for a task must therefore list every variant it wants
                // to accept.
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Task;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Task_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Task_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Task_Looping, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Task_Looping;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Task_Looping_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Task_Looping_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Task_Multiple, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Task_Multiple;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Task_Multiple_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Task_Multiple_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Collapsed_Sub_Process, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Collapsed_Sub_Process_Ad_Hoc, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Ad_Hoc;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Collapsed_Sub_Process_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Collapsed_Sub_Process_Ad_Hoc_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Ad_Hoc_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Collapsed_Sub_Process_Looping, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Looping;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Collapsed_Sub_Process_Looping_Ad_Hoc, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Looping_Ad_Hoc;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Collapsed_Sub_Process_Looping_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Looping_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Collapsed_Sub_Process_Looping_Ad_Hoc_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Looping_Ad_Hoc_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Collapsed_Sub_Process_Multiple, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Multiple;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Collapsed_Sub_Process_Multiple_Ad_Hoc, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Multiple_Ad_Hoc;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Collapsed_Sub_Process_Multiple_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Multiple_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Collapsed_Sub_Process_Multiple_Ad_Hoc_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Multiple_Ad_Hoc_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Expanded_Sub_Process, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Expanded_Sub_Process_Ad_Hoc, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Ad_Hoc;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Expanded_Sub_Process_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Expanded_Sub_Process_Ad_Hoc_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Ad_Hoc_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Expanded_Sub_Process_Looping, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Looping;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Expanded_Sub_Process_Looping_Ad_Hoc, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Looping_Ad_Hoc;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Expanded_Sub_Process_Looping_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Looping_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Expanded_Sub_Process_Looping_Ad_Hoc_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Looping_Ad_Hoc_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Expanded_Sub_Process_Multiple, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Multiple;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Expanded_Sub_Process_Multiple_Ad_Hoc, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Multiple_Ad_Hoc;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Expanded_Sub_Process_Multiple_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Multiple_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Expanded_Sub_Process_Multiple_Ad_Hoc_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Multiple_Ad_Hoc_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Transaction, false) == 0)
            {
                // Transactions have the same twelve-way variant structure as the sub-processes and
                // each variant gets its own identity, so a check for a plain transaction does not
                // cover its looping or ad-hoc forms.
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Transaction;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Transaction_Ad_Hoc, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Transaction_Ad_Hoc;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Transaction_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Transaction_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Transaction_Ad_Hoc_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Transaction_Ad_Hoc_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Transaction_Looping, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Transaction_Looping;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Transaction_Looping_Ad_Hoc, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Transaction_Looping_Ad_Hoc;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Transaction_Looping_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Transaction_Looping_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Transaction_Looping_Ad_Hoc_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Transaction_Looping_Ad_Hoc_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Transaction_Multiple, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Transaction_Multiple;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Transaction_Multiple_Ad_Hoc, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Transaction_Multiple_Ad_Hoc;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Transaction_Multiple_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Transaction_Multiple_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Transaction_Multiple_Ad_Hoc_Compensation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Transaction_Multiple_Ad_Hoc_Compensation;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Exclusive_XOR_Data_Based, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Exclusive_XOR_Data_Based;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Exclusive_XOR_Event_Based, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Exclusive_XOR_Event_Based;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Inclusive_OR, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Inclusive_OR;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Parallel_AND, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Parallel_AND;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Complex, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Complex;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Normal_Flow, false) == 0)
            {
                // Connector identities start here. A flow master is classified by this method
                // exactly like a node master, and the caller tells them apart by the returned enum
                // value.
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Normal_Flow;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Uncontrolled_Flow, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Uncontrolled_Flow;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Conditional_Flow, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Conditional_Flow;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Default_Flow, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Default_Flow;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Exception_Flow, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Exception_Flow;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Compensation_Association, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Compensation_Association;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Message_Flow, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Message_Flow;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Association, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Association;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Pool_Vertical, false) == 0)
            {
                // These four branches produce the BPMN pool and lane identities that IsShapeAPool
                // and IsShapeALane test for, alongside the cross-functional holder and band
                // identities.
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Pool_Vertical;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Pool_Horizontal, false) == 0)
            {
                // Reached only when the cell value equals the lower-case horizontal pool constant
                // exactly. The same GUID in upper case falls through every branch and returns
                // false.
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Pool_Horizontal;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Lane_Vertical, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Lane_Vertical;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Lane_Horizontal, false) == 0)
            {
                // As with the horizontal pool, only the lower-case spelling of the horizontal lane
                // constant matches here.
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Lane_Horizontal;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Data_Object, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Data_Object;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Process_Break, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Process_Break;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Off_Page_Connector, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Off_Page_Connector;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Group, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Group;
                result = true;
            }
            else if (string.Compare(guid, IDSheetShapes.M_ZBPMN_Text_Annotation, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.ZBPMN_Text_Annotation;
                result = true;
            }
            // false here means no constant matched, and enumIdentity still holds the value the
            // caller passed in.
            return result;
        }

        /// <summary>
        /// Maps a normalized universal master name to a cross-functional-flowchart identity using
        /// exact, case-sensitive comparisons; for example, functional band in lower case does not
        /// match. An unknown name returns false and leaves enumIdentity as passed.
        /// </summary>
        public static bool isVisioMaster_CrossFunctionalFlowchartShape(string shapeMasterNameU,ref IDSheetShape_SpecialMaster enumIdentity)
        {

            bool result = false;
            if(string.Compare(shapeMasterNameU, IDSheetShapes.Master_CFFS_HorizontalHolder_NameU, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.CFFS_HorizontalHolder;
                result = true;
            }
            else if (string.Compare(shapeMasterNameU, IDSheetShapes.Master_CFFS_VerticalHolder_NameU, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.CFFS_VerticalHolder;
                result = true;
            }
            else if (string.Compare(shapeMasterNameU, IDSheetShapes.Master_CFFS_FunctionalBand_NameU, false) == 0)
            {
                enumIdentity = IDSheetShape_SpecialMaster.CFFS_FunctionalBand;
                result = true;
            }
            else if (string.Compare(shapeMasterNameU, IDSheetShapes.Master_CFFS_Separator_NameU, false) == 0)
            {
                // The single separator name is reported as the horizontal separator identity; no
                // branch in this method produces any other separator value.
                enumIdentity = IDSheetShape_SpecialMaster.CFFS_SeparatorHorizontal;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Walks every process under the document and tests each of its nodes against the box of
        /// every other container node in the same process. For each enclosing box it appends one
        /// container entry under a containers element. Pages are not compared here, unlike the
        /// per-process variants below, so shapes on different pages can be linked by coordinates
        /// alone, and pool nodes receive no entries. The path processes/process is relative to the
        /// document node, so it finds processes only when the root element is named processes.
        /// </summary>
        public static bool AddToEachShape_aListOfContainersItBelongsTo(XmlDocument xDoc)
        {
            bool result = false;
            bool goOn = true;
            bool isTheShapeInside = true;
            bool isinside = false;
            bool justLooking = true;
            XmlElement shapeElement = null;

            string xpath_process = "processes/process";
            string xpath_node = "nodes/node";
            string xPath_query_others = "nodes/node[@isContainer='True' and @id!='";
            string xPath_query_others_AddOn = "']";
            string xpath_query = "";

            string poolname = "";
            string poolGUID = "";
            string shapename = "";
            string shapeGUID = "";
            string poolBPMNType = "";
            string shapeBPMNType = "";
            XmlNode parentNode = null;
            XmlNode containersNode = null;
            XmlNode child = null;

            XPathNavigator nav = null;
            XPathNodeIterator processList = null;
            XPathNodeIterator nodeList = null;
            XPathNodeIterator nodeList_poolCandidates = null;

            double shapeXCenterPos = 0;
            double shapeYCenterPos = 0;

            double poolXCenterPos = 0;
            double poolYCenterPos = 0;

            double poolHeight = 0;
            double poolWidth = 0;

            double poolLeftXCoord = 0;
            double poolRightXCoord = 0;
            double poolTopYCoord = 0;
            double poolBottomYCoord = 0;

            try
            {
                nav = xDoc.CreateNavigator();

                processList = nav.Select(xpath_process);

                while (processList.MoveNext())
                {
                    // Every node of the process, containers included, may receive entries, so a
                    // lane can be recorded as lying inside a pool.
                    nodeList = processList.Current.Select(xpath_node);
                    while (nodeList.MoveNext())
                    {
                        // true until the first enclosing container is found for the current node;
                        // it decides when the containers element gets created.
                        isTheShapeInside = true;

                        // The navigator was created from an XmlDocument, so each position
                        // implements IHasXmlNode and yields the underlying DOM node, which can
                        // then be modified.
                        parentNode = ((IHasXmlNode)nodeList.Current).GetNode();
                        poolname = Structure.getNodeName(parentNode);
                        Structure.getNodeShape(parentNode);

                        poolGUID = XmlHelper.getAttributeValue(parentNode, "id", "");
                        poolBPMNType = XmlHelper.getAttributeValue(parentNode, "BPMNType", "");
                        // Despite the pool prefix, these hold the center of the node being placed.
                        // The candidate container's box is built from the shape-prefixed values
                        // further down.
                        poolXCenterPos = Structure.getNodeXCenterPos(parentNode);
                        poolYCenterPos = Structure.getNodeYCenterPos(parentNode);

                        // Selects the container nodes of this process other than the current node
                        // by excluding its id. Example: node id A gives
                        // nodes/node[@isContainer='True' and @id!='A'].
                        xpath_query = xPath_query_others + poolGUID + xPath_query_others_AddOn;
                        nodeList_poolCandidates = processList.Current.Select(xpath_query);
                        while (nodeList_poolCandidates.MoveNext())
                        {
                            child = ((IHasXmlNode)nodeList_poolCandidates.Current).GetNode();
                            shapename = Structure.getNodeName(child);
                            Structure.getNodeShape(child);

                            shapeGUID = XmlHelper.getAttributeValue(child, "id", "");
                            shapeBPMNType = XmlHelper.getAttributeValue(child, "BPMNType", "");
                            shapeXCenterPos = Structure.getNodeXCenterPos(child);
                            shapeYCenterPos = Structure.getNodeYCenterPos(child);

                            // A missing height or width is read as 0, which shrinks the box to a
                            // line or a point. Because the containment test is strict, such a
                            // candidate never encloses anything.
                            poolHeight = XmlHelper.getAttributeValue(child, "height", (double)0);
                            poolWidth = XmlHelper.getAttributeValue(child, "width", (double)0);

                            // The box is the candidate's center plus or minus half its size.
                            // Example: center (5, 4), width 6, height 2 gives x from 2 to 8 and y
                            // from 3 to 5. A node centered at (6, 4.5) is inside; one at (8, 4) is
                            // not, because edges are excluded.
                            poolLeftXCoord = shapeXCenterPos - poolWidth / 2;
                            poolRightXCoord = shapeXCenterPos + poolWidth / 2;
                            // Top and bottom only name the two y bounds. The test is symmetric, so
                            // it does not matter whether y grows up or down.
                            poolTopYCoord = shapeYCenterPos - poolHeight / 2;
                            poolBottomYCoord = shapeYCenterPos + poolHeight / 2;

                            isinside = (poolLeftXCoord < poolXCenterPos
                                        && poolXCenterPos < poolRightXCoord
                                        && poolTopYCoord < poolYCenterPos
                                        && poolYCenterPos < poolBottomYCoord);

                            // When the node being placed is itself a pool (compared without case),
                            // appending is blocked for this candidate. justLooking is restored
                            // after each candidate, so the check is repeated for every pair.
                            if (string.Compare(poolBPMNType, "Pool", true) == 0)
                            {
                                // a pool is never placed inside another container
                                justLooking = false;
                            }

                            if (isinside)
                            {
                                if (justLooking)
                                {
                                    if (isTheShapeInside)
                                    {
                                        // The containers element is created lazily on the first
                                        // enclosing candidate, and LastChild is the element just
                                        // appended. A node with no enclosing candidate gets no
                                        // containers element at all.
                                        shapeElement = xDoc.CreateElement("containers");
                                        parentNode.AppendChild(shapeElement);
                                        containersNode = parentNode.LastChild;
                                        isTheShapeInside = false;

                                    }

                                    // Each further enclosing candidate adds one container entry
                                    // under the same containers element. A node inside both a pool
                                    // and a lane ends up with two entries, in the order the
                                    // candidates were selected.
                                    if (shapeElement != null && containersNode != null)
                                    {
                                        shapeElement = xDoc.CreateElement("container");
                                        XmlHelper.setAttributeValue(shapeElement, "id", shapeGUID);
                                        XmlHelper.setAttributeValue(shapeElement, "name", shapename);
                                        XmlHelper.setAttributeValue(shapeElement, "BPMNType", shapeBPMNType);
                                        containersNode.AppendChild(shapeElement);
                                    }

                                }

                            }
                            // Reset for the next candidate, so the pool block above applies only
                            // to the pair just tested.
                            justLooking = true;
                        }
                    }

                }
                if (result)
                {
                    return goOn;
                }
                else
                {
                    return false;
                }
            }
            catch (VelteviaException be)
            {
                // Exceptions already of the project's own type are traced and rethrown. Any other
                // exception is wrapped in that type, processed and thrown, so callers of these
                // methods see only the wrapper type. The empty finally block has no effect.
                be.TraceError();
                throw be;
            }
            catch (System.Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
                throw be;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Per-process placement with a fallback. Each node that is neither a pool nor a default
        /// node is tested against each non-default container on the same page. A node that ends up
        /// with no container receives one entry for every default container instead. Default nodes
        /// themselves are neither placed nor used as ordinary candidates here.
        /// </summary>
        public static void AddToEachShape_itsContainers_ofTheCurrentProcessOrToDefaultContainers(XmlElement curProcess)
        {
            bool wasUsingCurProcess = true;

            bool goOn = false;
            bool isTheShapeInside = true;

            XmlElement shapeElement = null;

            string poolname = "";
            string poolGUID = "";
            string poolPage = "";
            string shapename = "";
            string shapeGUID = "";
            string shapePage = "";
            string poolBPMNType = "";
            string shapeBPMNType = "";
            XmlNode parentNode = null;

            XmlNodeList nodes_inCurrentProcess = null; // all nodes inside a given process -> xpath1
            XmlNodeList poolscandidates_inCurrentProcess = null; // all nodes that can be a pool inside a given process -> xpath2
            XmlNodeList poolscandidates_defContainer = null; // all nodes that should be a pool of the defaultContainers -> xpath3

            double shapeXCenterPos = 0;
            double shapeYCenterPos = 0;

            double poolXCenterPos = 0;
            double poolYCenterPos = 0;

            double poolHeight = 0;
            double poolWidth = 0;

            double poolLeftXCoord = 0;
            double poolRightXCoord = 0;
            double poolTopYCoord = 0;
            double poolBottomYCoord = 0;

            // xpath1 = ./nodes/node[@BPMNType != 'Pool' and (not(@isDefault) or @isDefault='False')]
            // xpath2 = ./nodes/node[@isContainer='True' and (not(@isDefault) or @isDefault='False')]
            // xpath3 = ./nodes/node[@isContainer='True' and @isDefault='True']

            // first xpath: 
            //      for each shape in the process that is not a pool as well as 
            //      not containing isDefault="True" as an attribute

            // second xpath: 
            //      for each shape in the process that is a pool:=isContainer="True" as an attribute and that is 
            //      not containing isDefault="True" as an attribute

            // third oxpath: 
            //      for each shape in the process that is a pool:=isContainer="True" as an attribute and that is 
            //      containing isDefault="True" as an attribute

            // 
            // Criteria for parenting: the center of the child lies between the coordinates 
            // of the upper left corner of the parentcandidate and the lower right corner of the parentcandidate
            // and both are on the same page. A child without any parent gets the default containers.
            //

            try
            {
                
                // A node without a BPMNType attribute is not selected: in XPath, != against a
                // missing attribute compares an empty node-set and yields false. A missing
                // isDefault counts as non-default through the not(@isDefault) alternative.
                nodes_inCurrentProcess = curProcess.SelectNodes("./nodes/node[@BPMNType != 'Pool' and (not(@isDefault) or @isDefault='False')]");
                // Lanes as well as pools are candidates here, because the filter tests isContainer
                // rather than BPMNType.
                poolscandidates_inCurrentProcess = curProcess.SelectNodes("./nodes/node[@isContainer='True' and (not(@isDefault) or @isDefault='False')]");
                // Only containers explicitly marked isDefault='True' serve as fallbacks. The XPath
                // test is on the literal string, so a lower-case true is not matched.
                poolscandidates_defContainer = curProcess.SelectNodes("./nodes/node[@isContainer='True' and @isDefault='True']");

                foreach (XmlNode currentChild in nodes_inCurrentProcess)
                {
                    // true while no containers element has been created for this node. If it is
                    // still true after the candidate loop, the node takes the default containers.
                    wasUsingCurProcess = true;
                    poolname = Structure.getNodeName(currentChild);
                    Structure.getNodeShape(currentChild);
                    poolPage = Structure.getNodePage(currentChild);

                    poolGUID = XmlHelper.getAttributeValue(currentChild, "id", "");
                    poolBPMNType = XmlHelper.getAttributeValue(currentChild, "BPMNType", "");
                    poolXCenterPos = Structure.getNodeXCenterPos(currentChild);
                    poolYCenterPos = Structure.getNodeYCenterPos(currentChild);

                    foreach (XmlNode poolCandidate in poolscandidates_inCurrentProcess)
                    {
                        shapeGUID = XmlHelper.getAttributeValue(poolCandidate, "id", "");
                        // A lane also appears in the first list, since it is not a pool. Comparing
                        // ids stops it from being recorded as its own container.
                        if (shapeGUID != poolGUID)
                        {
                            isTheShapeInside = true;
                            shapename = Structure.getNodeName(poolCandidate);
                            Structure.getNodeShape(poolCandidate);
                            shapePage = Structure.getNodePage(poolCandidate);

                            shapeBPMNType = XmlHelper.getAttributeValue(poolCandidate, "BPMNType", "");
                            shapeXCenterPos = Structure.getNodeXCenterPos(poolCandidate);
                            shapeYCenterPos = Structure.getNodeYCenterPos(poolCandidate);

                            // Height and width are read from the candidate, so the box belongs to
                            // the container and the node being placed is treated as a point at its
                            // center.
                            poolHeight = XmlHelper.getAttributeValue(poolCandidate, "height", (double)0);
                            poolWidth = XmlHelper.getAttributeValue(poolCandidate, "width", (double)0);

                            poolLeftXCoord = shapeXCenterPos - poolWidth / 2;
                            poolRightXCoord = shapeXCenterPos + poolWidth / 2;
                            poolTopYCoord = shapeYCenterPos - poolHeight / 2;
                            poolBottomYCoord = shapeYCenterPos + poolHeight / 2;

                            // Pages are compared case-sensitively. On a mismatch the geometry is
                            // still computed, but the entry is suppressed. Example: a lane on page
                            // P1 and a task at the same coordinates on page P2 are not linked.
                            if (String.Compare(poolPage, shapePage, false) != 0)
                            {
                                // The poolcandidate is not a shape of the same page
                                isTheShapeInside = false;
                            }

                            // Strict inequalities: a center lying exactly on a container edge does
                            // not count as inside.
                            goOn = (poolLeftXCoord < poolXCenterPos
                                    && poolXCenterPos < poolRightXCoord
                                    && poolTopYCoord < poolYCenterPos
                                    && poolYCenterPos < poolBottomYCoord);

                            if (goOn)
                            {
                                if (isTheShapeInside)
                                {
                                    if (wasUsingCurProcess)
                                    {
                                        // Created on the first qualifying container only; later
                                        // matches for the same node reuse parentNode, which at
                                        // this point is the new containers element.
                                        shapeElement = curProcess.OwnerDocument.CreateElement("containers");
                                        currentChild.AppendChild(shapeElement);
                                        parentNode = currentChild.LastChild;
                                        wasUsingCurProcess = false;
                                    }

                                    if (shapeElement != null && parentNode != null)
                                    {
                                        shapeElement = curProcess.OwnerDocument.CreateElement("container");
                                        XmlHelper.setAttributeValue(shapeElement, "id", shapeGUID);
                                        XmlHelper.setAttributeValue(shapeElement, "name", shapename);
                                        XmlHelper.setAttributeValue(shapeElement, "BPMNType", shapeBPMNType);
                                        parentNode.AppendChild(shapeElement);
                                    }
                                }
                            }

                            isTheShapeInside = true;
                        }
                    }


                    // Fallback path, reached only when no non-default container on the same page
                    // enclosed the node. Example: a task on a page without pools, in a process
                    // holding a default pool and a default lane, gets two container entries, one
                    // for each default node.
                    if (wasUsingCurProcess)
                    {
                        foreach (XmlNode poolCandidate in poolscandidates_defContainer)
                        {

                            // Defaults are attached without any geometry or page test; every
                            // default container is listed for the node.
                            isTheShapeInside = true;

                            shapeGUID = XmlHelper.getAttributeValue(poolCandidate, "id", "");
                            shapename = Structure.getNodeName(poolCandidate);
                            Structure.getNodeShape(poolCandidate);



                            shapeBPMNType = XmlHelper.getAttributeValue(poolCandidate, "BPMNType", "");


                            if (wasUsingCurProcess)
                            {
                                shapeElement = curProcess.OwnerDocument.CreateElement("containers");
                                // AppendChild returns the appended element, which becomes
                                // parentNode. The flag is cleared after the first default, so a
                                // single containers element collects all the default entries.
                                parentNode = currentChild.AppendChild(shapeElement);
                                wasUsingCurProcess = false;
                            }

                            if (shapeElement != null && parentNode != null)
                            {
                                shapeElement = curProcess.OwnerDocument.CreateElement("container");
                                XmlHelper.setAttributeValue(shapeElement, "id", shapeGUID);
                                XmlHelper.setAttributeValue(shapeElement, "name", shapename);
                                XmlHelper.setAttributeValue(shapeElement, "BPMNType", shapeBPMNType);
                                parentNode.AppendChild(shapeElement);
                            }
                        }
                    }
                }

            }
            catch (VelteviaException be)
            {
                be.TraceError();
                throw be;
            }
            catch (System.Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
                throw be;
            }
            finally
            {
            }
        }

        /// <summary>
        /// The same geometric pass as the document-wide method above, limited to one process
        /// element and with a page check added. There is no default fallback: a node outside every
        /// drawn container simply gets no containers element. Every node is visited, but entries
        /// are appended only for non-pool nodes, and only for candidates on the same page.
        /// </summary>
        public static bool AddToEachShape_itsContainers_ofTheCurrentProcess(XmlElement curProcess)
        {
            bool result = false;
            bool goOn = true;
            bool isTheShapeInside = true;
            bool justLooking = true;
            XmlElement shapeElement = null;

            string xPath_query_others = "nodes/node[@isContainer='True' and @id!='";
            string xPath_query_others_AddOn = "']";
            string xpath_query = "";
            string xpath_node = "nodes/node";

            string poolname = "";
            string poolGUID = "";
            string poolPage = "";
            string shapename = "";
            string shapeGUID = "";
            string shapePage = "";
            string poolBPMNType = "";
            string shapeBPMNType = "";
            XmlNode parentNode = null;
            XmlNode containersNode = null;
            XmlNode child = null;

            XPathNavigator nav = null;
            XPathNodeIterator nodeList = null;
            XPathNodeIterator nodeList_poolCandidates = null;

            double poolXCenterPos = 0;
            double poolYCenterPos = 0;

            double shapeXCenterPos = 0;
            double shapeYCenterPos = 0;

            double poolHeight = 0;
            double poolWidth = 0;

            double poolLeftXCoord = 0;
            double poolRightXCoord = 0;
            double poolTopYCoord = 0;
            double poolBottomYCoord = 0;

            try
            {
                // The navigator is rooted at the process element, so both the node query and the
                // candidate query are relative to it and cannot reach nodes of other processes.
                nav = curProcess.CreateNavigator();

                nodeList = nav.Select(xpath_node);

                while (nodeList.MoveNext())
                {
                    isTheShapeInside = true;

                    parentNode = ((IHasXmlNode)nodeList.Current).GetNode();
                    poolname = Structure.getNodeName(parentNode);
                    Structure.getNodeShape(parentNode);
                    // The page of the node being placed, compared with each candidate's page
                    // below.
                    poolPage = Structure.getNodePage(parentNode);

                    poolGUID = XmlHelper.getAttributeValue(parentNode, "id", "");
                    poolBPMNType = XmlHelper.getAttributeValue(parentNode, "BPMNType", "");
                    poolXCenterPos = Structure.getNodeXCenterPos(parentNode);
                    poolYCenterPos = Structure.getNodeYCenterPos(parentNode);

                    xpath_query = xPath_query_others + poolGUID + xPath_query_others_AddOn;
                    // Select returns a fresh iterator and does not move nav, so the outer
                    // iteration over nodeList keeps its position while candidates are scanned.
                    nodeList_poolCandidates = nav.Select(xpath_query);
                    while (nodeList_poolCandidates.MoveNext())
                    {
                        child = ((IHasXmlNode)nodeList_poolCandidates.Current).GetNode();
                        shapename = Structure.getNodeName(child);
                        Structure.getNodeShape(child);
                        shapePage = Structure.getNodePage(child);

                        shapeGUID = XmlHelper.getAttributeValue(child, "id", "");
                        shapeBPMNType = XmlHelper.getAttributeValue(child, "BPMNType", "");

                        shapeXCenterPos = Structure.getNodeXCenterPos(child);
                        shapeYCenterPos = Structure.getNodeYCenterPos(child);

                        // A missing size reads as 0 and gives an empty box, as in the
                        // document-wide pass.
                        poolHeight = XmlHelper.getAttributeValue(child, "height", (double)0);
                        poolWidth = XmlHelper.getAttributeValue(child, "width", (double)0);

                        poolLeftXCoord = shapeXCenterPos - poolWidth / 2;
                        poolRightXCoord = shapeXCenterPos + poolWidth / 2;
                        poolTopYCoord = shapeYCenterPos - poolHeight / 2;
                        poolBottomYCoord = shapeYCenterPos + poolHeight / 2;

                        // A pool node and a page mismatch both clear justLooking for the current
                        // candidate, which blocks appending; justLooking is set back to true at
                        // the end of each candidate.
                        if (string.Compare(poolBPMNType, "Pool", true) == 0)
                        {
                            // a pool is never placed inside another container
                            justLooking = false;
                        }

                        if (string.Compare(poolPage, shapePage, false) != 0)
                        {
                            // The poolcandidate is not a shape of the same page
                            justLooking = false;
                        }

                        // Same strict center-in-box test as the other passes; for example, a
                        // center exactly on the right edge x = 8 of a box spanning 2 to 8 is
                        // outside.
                        goOn = (poolLeftXCoord < poolXCenterPos
                                    && poolXCenterPos < poolRightXCoord
                                    && poolTopYCoord < poolYCenterPos
                                    && poolYCenterPos < poolBottomYCoord);

                        if (goOn)
                        {
                            if (justLooking)
                            {
                                // Lazy creation as in the other passes: the first qualifying
                                // candidate creates the containers element and the rest append to
                                // it.
                                if (isTheShapeInside)
                                {
                                    shapeElement = curProcess.OwnerDocument.CreateElement("containers");
                                    parentNode.AppendChild(shapeElement);
                                    containersNode = parentNode.LastChild;
                                    isTheShapeInside = false;

                                }

                                if (shapeElement != null && containersNode != null)
                                {
                                    shapeElement = curProcess.OwnerDocument.CreateElement("container");
                                    XmlHelper.setAttributeValue(shapeElement, "id", shapeGUID);
                                    XmlHelper.setAttributeValue(shapeElement, "name", shapename);
                                    XmlHelper.setAttributeValue(shapeElement, "BPMNType", shapeBPMNType);
                                    containersNode.AppendChild(shapeElement);
                                }

                            }

                        }
                        justLooking = true;
                    }
                }
                if (result)
                {
                    return goOn;
                }
                else
                {
                    return false;
                }
            }
            catch (VelteviaException be)
            {
                be.TraceError();
                throw be;
            }
            catch (System.Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
                throw be;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Completes pool and lane membership for the nodes under xnNodes, the nodes element of one
        /// process. It first finds or creates a default pool and a default lane for that pool, then
        /// visits each child node. Pools are skipped, and a lane without a pool gets the default
        /// pool. Any other node takes missing pool and lane entries from a container it belongs to
        /// that is neither pool nor lane, from its lane, or from the defaults, all through
        /// Structure.nodeRegisterContainer.
        /// </summary>
        public static void CheckEachShapeForPoolAndLane(Structure oStructure, ExportContext oBContext, XmlNode xnNodes)
        {
            // A null nodes element returns at once, before any default is created.
            if (xnNodes == null) { return; }

            XmlNode xnPool, xnLane, xnContainer, lContainer;

            XmlNode xePool = null;
            XmlNode xeLane = null;

            string currPoolID = null;
            string currLaneID = null;

            string XPath_currShape;

            string XPath_defPool = "./node[@BPMNType='Pool' and @isDefault='True']";
            // Only a pool carrying isDefault='True' is reused as the fallback; this lookup ignores
            // drawn pools.
            xePool = xnNodes.SelectSingleNode(XPath_defPool);
            if (xePool != null)
            {	// get id from the existing LanePool
                currPoolID = oStructure.getNodeID((XmlElement)xePool);
            }
            else
            {	// create default pool element
                // A new default pool gets a fresh GUID and is appended under the process element,
                // the parent of xnNodes, where addDefaultPool looks for the nodes child.
                currPoolID = Guid.NewGuid().ToString();
                xePool = IDSheetShapes.addDefaultPool((XmlElement)xnNodes.ParentNode, currPoolID, "Default Pool", oBContext.GetUniqueID);
            }

            // Looks for a default lane whose own container list points at the current default
            // pool. The match is the container element, so two ParentNode steps lead from
            // container to containers to the lane node.
            string XPath_defLane = "./node[@BPMNType='Lane' and @isDefault='True']/containers/container[@id='" + currPoolID + "']";
            xeLane = xnNodes.SelectSingleNode(XPath_defLane);
            if(xeLane != null)
            {
                xeLane = xeLane.ParentNode.ParentNode;
                currLaneID = oStructure.getNodeID((XmlElement)xeLane);
            }
            else
            {
                currLaneID = Guid.NewGuid().ToString();
                // No default lane belongs to that pool yet, so one is created with a fresh GUID
                // and a container entry pointing at currPoolID.
                xeLane = IDSheetShapes.addDefaultLaneForProcess((XmlElement)xnNodes, currPoolID, "Pool (Vertical)", currLaneID, "Default Lane", oBContext.GetUniqueID);
            }

            // add containers to shapes which are no Pool and no Lane and have no container
            IEnumerator xniList = xnNodes.GetEnumerator();
            XmlNode xniNode;
            // Enumeration follows the live child list, so default lanes appended inside this loop
            // are visited as well and handled by the lane branch.
            while (xniList.MoveNext())
            {
                xniNode = (XmlNode)xniList.Current;

                // Pool nodes are left as they are; this method fills in no membership for them.
                if (!oStructure.getNodeIsPool((XmlElement)xniNode))
                {   // not a pool ...
                    if (oStructure.getNodeIsLane((XmlElement)xniNode))
                    {   // is a lane
                        xnPool = Structure.getNodeContainerPoolRef(xniNode);
                        if (xnPool is null)
                        {   // a lane without a pool gets the current pool
                            // Registered with an empty name, whereas non-lane nodes below receive
                            // the default pool under the name Pool (Vertical).
                            Structure.nodeRegisterContainer(xniNode, currPoolID, "", "Pool");
                        }

                    }
                    else
                    {   // not a lane
                        // first check if we have a pool or a lane  ...

                        xnContainer = Structure.getNodeContainerPoolRef(xniNode);
                        // The pool reference is tried first and the lane reference second. Only
                        // when neither exists does the node look at other containers.
                        if (xnContainer is null) { xnContainer = Structure.getNodeContainerLaneRef(xniNode); }

                        if (xnContainer is null)
                        {
                            // The node belongs to a container that is neither pool nor lane. That
                            // container's node is looked up by id in the same nodes element, and
                            // its pool and lane entries are copied onto this node. Example: a task
                            // inside such a container that sits in pool P and lane L receives
                            // entries for P and L.
                            lContainer = Structure.getNodeContainerNoPoolOrLane(xniNode);
                            if (lContainer != null)
                            {   // got a container which has no pool or lane
                                string lContainerID = XmlHelper.getAttributeValue(lContainer, "id", String.Empty);
                                XPath_currShape = "./node[@id='" + lContainerID + "']";
                                XmlNode xnShape = xnNodes.SelectSingleNode(XPath_currShape);
                                // If the referenced container node is not a child of this nodes
                                // element, nothing is copied and the default handling below
                                // applies.
                                if (xnShape != null)
                                {
                                    xnPool = Structure.getNodeContainerPoolRef(xnShape);
                                    if (xnPool != null)
                                    {
                                        Structure.nodeRegisterContainer(xniNode,
                                            XmlHelper.getAttributeValue(xnPool, "id", String.Empty),
                                            XmlHelper.getAttributeValue(xnPool, "name", String.Empty),
                                            XmlHelper.getAttributeValue(xnPool, "BPMNType", String.Empty));
                                    }
                                    // The lane is copied independently of the pool, so a container
                                    // that has only one of the two passes on only that one.
                                    xnLane = Structure.getNodeContainerLaneRef(xnShape);
                                    if (xnLane != null)
                                    {
                                        Structure.nodeRegisterContainer(xniNode,
                                            XmlHelper.getAttributeValue(xnLane, "id", String.Empty),
                                            XmlHelper.getAttributeValue(xnLane, "name", String.Empty),
                                            XmlHelper.getAttributeValue(xnLane, "BPMNType", String.Empty));
                                    }
                                }
                            }
                        } 

                        // check for a lane container ...
                        xnLane = Structure.getNodeContainerLaneRef(xniNode);
                        // This check runs after any copy above, so a lane inherited from the
                        // enclosing container now counts and prevents a default lane being added.
                        if (xnLane is null)
                        {   // no lane

                            // did it have a pool container?
                            xnPool = Structure.getNodeContainerPoolRef(xniNode);
                            // Neither reference exists, so the node gets the process's default
                            // pool and default lane, both under fixed vertical names.
                            if (xnPool is null)
                            {   // neither pool nor lane
                                // simply add a pool AND a lane
                                Structure.nodeRegisterContainer(xniNode, currPoolID, "Pool (Vertical)", "Pool");
                                Structure.nodeRegisterContainer(xniNode, currLaneID, "Lane (Vertical)", "Lane");
                            }
                            else
                            {   // we got a pool, so add a default lane for this pool
                                // A pool without a lane: the default lane of that specific pool is
                                // used, so nodes of a drawn pool are not moved into the
                                // process-wide default lane. If none exists, one is created with a
                                // fresh GUID. The XPath lookup then finds it for later nodes of
                                // the same pool, because it is marked as default and points at
                                // that pool.
                                string defaultLaneID2;
                                string XPath_defPL = "./node[@BPMNType='Lane' and @isDefault='True']/containers/container[@id='" + XmlHelper.getAttributeValue(xnPool, "id", String.Empty) + "']";
                                xeLane = xnNodes.SelectSingleNode(XPath_defPL);
                                if (xeLane == null)
                                {   // the pool does not have a default lane, make a new one
                                    defaultLaneID2 = Guid.NewGuid().ToString();
                                    xeLane = IDSheetShapes.addDefaultLaneForProcess((XmlElement)xnNodes,
                                         XmlHelper.getAttributeValue(xnPool, "id", String.Empty)
                                        , "Pool (Vertical)", defaultLaneID2, "Default Lane", oBContext.GetUniqueID);
                                }
                                else
                                {
                                    // Two steps up from the matched container element reach the
                                    // lane node, whose id is then registered on the current node.
                                    xeLane = xeLane.ParentNode.ParentNode;
                                    defaultLaneID2 = XmlHelper.getAttributeValue(xeLane, "id", string.Empty);
                                }
                                Structure.nodeRegisterContainer(xniNode, defaultLaneID2, "Lane (Vertical)", "Lane");
                            }
                        }
                        else
                        {   // the shape contains a lane
                            // The node has a lane but no pool. The pool is taken from the lane
                            // reference when it yields one, and otherwise the default pool is
                            // used.
                            xnPool = Structure.getNodeContainerPoolRef(xniNode);
                            if (xnPool is null)
                            {   // but no pool
                                xnPool = Structure.getNodeContainerPoolRef(xnLane);
                                if (xnPool != null)
                                {
                                    Structure.nodeRegisterContainer(xniNode, XmlHelper.getAttributeValue(xnPool, "id", String.Empty), XmlHelper.getAttributeValue(xnPool, "name", String.Empty), XmlHelper.getAttributeValue(xnPool, "BPMNType", String.Empty));
                                }
                                else
                                {
                                    Structure.nodeRegisterContainer(xniNode, currPoolID, "Pool (Vertical)", "Pool");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Computes the shape's center from its pin and local pin: PinX minus LocPinX plus half the
        /// width, and the same for y. Example: PinX 4, LocPinX 0 and Width 2 give truex 5; with
        /// LocPinX at half the width, the result equals PinX.
        /// </summary>
        public static bool calculateVisioShapeTrueCenterCoordinate(Microsoft.Office.Interop.Visio.Shape vShape, ref double truex, ref double truey)
        {
            bool result = false;

            // ResultIU returns each cell's value in Visio internal units, so all the values
            // combined below share one unit.
            double vXPinPosition = vShape.get_Cells("PinX").ResultIU;
            double vYPinPosition = vShape.get_Cells("PinY").ResultIU;
            double vXLocPinOffset = vShape.get_Cells("LocPinX").ResultIU;
            double vYLocPinOffset =  vShape.get_Cells("LocPinY").ResultIU;
            double vWidth = vShape.get_Cells("Width").ResultIU;
            double vHeight = vShape.get_Cells("Height").ResultIU;
            double vAngle = vShape.get_Cells("Angle").ResultIU;

            truex = vXPinPosition - vXLocPinOffset + vWidth /2;
            truey = vYPinPosition - vYLocPinOffset  + vHeight /2;

            return result;
        }

        /// <summary>
        /// Reads the shape's bounding box through Visio's BoundingBox using the fixed flag in
        /// intBoundType. The four out values are written by that call in the order left, bottom,
        /// right, top.
        /// </summary>
        public static void getShapeBounds(Microsoft.Office.Interop.Visio.Shape vShape,
            out double left, out double bottom, out double right, out double top)
        {
            const short intBoundType = (short)8196;
            vShape.BoundingBox(intBoundType, out left, out bottom, out right, out top);
        }

        /// <summary>
        /// Inclusive containment test for two boxes given as left, bottom, right, top: the first
        /// box must reach at least as far in every direction, so equal boxes count as containing
        /// each other. Example: (0, 0, 10, 10) contains (2, 2, 5, 5) and also itself, but not (2,
        /// 2, 11, 5). The test requires top1 &gt;= top2 and bottom1 &lt;= bottom2, which matches y
        /// growing upward as on a Visio page.
        /// </summary>
        public static bool CoordinatesFirstContainsSecond(double left1, double bottom1, double right1, double top1,
            double left2, double bottom2, double right2, double top2)
        {
            if (left1 <= left2 && right1 >= right2 && top1 >= top2 && bottom1 <= bottom2)
                return true;

            return false;
        }

        /// <summary>
        /// Returns the first shape in the page's Shapes collection, other than the target, that is
        /// a pool and whose bounds contain the target's bounds, or null if there is none. The order
        /// of the collection decides between nested or overlapping pools, not their size. Each page
        /// shape runs full master detection, so the cost grows with the number of shapes on the
        /// page.
        /// </summary>
        public static Microsoft.Office.Interop.Visio.Shape GetPoolContainerForShape(Microsoft.Office.Interop.Visio.Page page,
            Shape shape)
        {
            double targetLeft, targetBottom, targetRight, targetTop;
            getShapeBounds(shape, out targetLeft, out targetBottom, out targetRight, out targetTop);

            foreach (Shape s in page.Shapes)
            {
                // The target is skipped by reference. IsShapeAPool is evaluated for every other
                // shape and may throw the wrapper exception, which ends the search.
                if (s != shape && IsShapeAPool(s))
                {
                    double left, bottom, right, top;
                    getShapeBounds(s, out left, out bottom, out right, out top);
                    if (CoordinatesFirstContainsSecond(left, bottom, right, top,
                        targetLeft, targetBottom, targetRight, targetTop))
                    {
                        return s;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A pool is a BPMN pool in either orientation or a cross-functional holder in either
        /// orientation. enumIdentity starts at None, so a failed detection cannot leave an earlier
        /// value behind, and any exception from detection is rethrown as the project's exception
        /// type.
        /// </summary>
        public static bool IsShapeAPool(Shape oShape)
        {
            bool result = false;
            IDSheetShape_SpecialMaster enumIdentity = IDSheetShape_SpecialMaster.None;

            try
            {
                result = IDSheetShapes.DetectSpecialMaster_and_AddAttributes(oShape, ref enumIdentity) && (
                    enumIdentity == IDSheetShape_SpecialMaster.ZBPMN_Pool_Horizontal
                        || enumIdentity == IDSheetShape_SpecialMaster.ZBPMN_Pool_Vertical
                        || enumIdentity == IDSheetShape_SpecialMaster.CFFS_VerticalHolder
                        || enumIdentity == IDSheetShape_SpecialMaster.CFFS_HorizontalHolder);
            }
            catch (VelteviaException be)
            {
                be.TraceError();
                throw be;
            }
            catch (System.Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
                throw be;
            }

            return result;

        }

        /// <summary>
        /// Lanes are BPMN lanes in either orientation and the cross-functional functional band; the
        /// separator does not count as a lane.
        /// </summary>
        public static bool IsShapeALane(Shape oShape)
        {
            bool result = false;
            IDSheetShape_SpecialMaster enumIdentity = IDSheetShape_SpecialMaster.None;

            try
            {
                result = IDSheetShapes.DetectSpecialMaster_and_AddAttributes(oShape, ref enumIdentity) && (
                    enumIdentity == IDSheetShape_SpecialMaster.ZBPMN_Lane_Horizontal
                        || enumIdentity == IDSheetShape_SpecialMaster.ZBPMN_Lane_Vertical
                        || enumIdentity == IDSheetShape_SpecialMaster.CFFS_FunctionalBand);
            }
            catch (VelteviaException be)
            {
                be.TraceError();
                throw be;
            }
            catch (System.Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
                throw be;
            }

            return result;

        }

        /// <summary>
        /// Master overload: identification uses the master's last shape, as the master overload of
        /// DetectSpecialMaster_and_AddAttributes does, so a master without shapes is not a lane.
        /// </summary>
        public static bool IsShapeALane(Master oMaster)
        {
            bool result = false;
            IDSheetShape_SpecialMaster enumIdentity = IDSheetShape_SpecialMaster.None;

            try
            {
                result = IDSheetShapes.DetectSpecialMaster_and_AddAttributes(oMaster, ref enumIdentity) && (
                    enumIdentity == IDSheetShape_SpecialMaster.ZBPMN_Lane_Horizontal
                        || enumIdentity == IDSheetShape_SpecialMaster.ZBPMN_Lane_Vertical
                        || enumIdentity == IDSheetShape_SpecialMaster.CFFS_FunctionalBand);
            }
            catch (VelteviaException be)
            {
                be.TraceError();
                throw be;
            }
            catch (System.Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
                throw be;
            }

            return result;

        }

        /// <summary>
        /// Master overload of the pool test, with the same four accepted identities as the shape
        /// overload above and the same last-shape rule.
        /// </summary>
        public static bool IsShapeAPool(Master oMaster)
        {
            bool result = false;
            IDSheetShape_SpecialMaster enumIdentity = IDSheetShape_SpecialMaster.None;

            try
            {
                result = IDSheetShapes.DetectSpecialMaster_and_AddAttributes(oMaster, ref enumIdentity) && (
                    enumIdentity == IDSheetShape_SpecialMaster.ZBPMN_Pool_Horizontal
                        || enumIdentity == IDSheetShape_SpecialMaster.ZBPMN_Pool_Vertical
                        || enumIdentity == IDSheetShape_SpecialMaster.CFFS_VerticalHolder
                        || enumIdentity == IDSheetShape_SpecialMaster.CFFS_HorizontalHolder);
            }
            catch (VelteviaException be)
            {
                be.TraceError();
                throw be;
            }
            catch (System.Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
                throw be;
            }

            return result;

        }

        /// <summary>
        /// Runs detection up to twice: once for the pool test and, only when that fails, again for
        /// the lane test.
        /// </summary>
        public static bool IsShapeAContainer(Shape oShape)
        {
            return IsShapeAPool(oShape) || IsShapeALane(oShape);
        }

        /// <summary>
        /// Merges pools of equal text across the whole document in place. For each pool, every
        /// earlier pool in document order is compared by text, ignoring case. On a match, the
        /// earlier pool takes over the later pool's newid, text and id, and every container
        /// reference to the earlier id is rewritten to the later one. Both pool nodes stay in the
        /// document, now sharing one id, and the lanes under the current pool are merged
        /// afterwards.
        /// </summary>
        public static bool mergeSameNamePoolsLanes(XmlElement globalDoc)
        {
            bool result = false;
            string parentPoolGUID = null;

            string selectPoolsXPath = "//nodes/node[@BPMNType='Pool']";

            XmlNodeList poolList = null;
            IEnumerator poolListIter = null; ;
            int curPoolIndex = 0;
            string curPoolName = "";
            XmlElement curPool = null;

            IEnumerator poolListIter2 = null;
            int curPoolIndex2 = 0;
            string curPoolName2 = "";
            XmlElement curPool2 = null;

            try
            {
                // A path starting with // selects from the document root, so pools in every
                // process are found, not only those below globalDoc.
                poolList = globalDoc.SelectNodes(selectPoolsXPath);
                if (poolList != null)
                {
                    // Two enumerators over the same list keep independent positions. The second is
                    // reset for each outer pool and walks only the earlier positions.
                    poolListIter = poolList.GetEnumerator();	// first iterator, move this always one position
                    poolListIter2 = poolList.GetEnumerator();	// second iterator

                    curPoolIndex = 0;
                    poolListIter.Reset();
                    while (poolListIter.MoveNext())
                    {
                        curPool = (XmlElement)poolListIter.Current;
                        curPoolName = XmlHelper.getAttributeValue(curPool, "text", "");

                        curPoolIndex2 = 0;
                        poolListIter2.Reset();
                        // MoveNext runs before the index test, so the inner enumerator steps one
                        // past the last compared pool. It is reset before its next use. Example:
                        // at outer index 2, the pools at indexes 0 and 1 are compared.
                        while (poolListIter2.MoveNext() && curPoolIndex2 < curPoolIndex)
                        {
                            curPool2 = (XmlElement)poolListIter2.Current;
                            curPoolName2 = XmlHelper.getAttributeValue(curPool2, "text", "");

                            // Worked case: pools Sales (id p1) and sales (id p2). At p2's turn, p1
                            // matches, takes p2's newid, the text sales and id p2, and every
                            // container with id p1 changes to p2.
                            if (string.Compare(curPoolName2, curPoolName, true) == 0)
                            {
                                parentPoolGUID = XmlHelper.getAttributeValue(curPool, "newid", "");
                                XmlHelper.setAttributeValue(curPool2, "newid", parentPoolGUID);
                                XmlHelper.setAttributeValue(curPool2, "text", curPoolName);
                                parentPoolGUID = XmlHelper.getAttributeValue(curPool, "id", "");

                                // References are rewritten before the earlier pool's id changes,
                                // because the old id is read from curPool2 as the argument;
                                // setting the id first would make the search use the new id and
                                // find nothing.
                                change_ContainerGUID_toString(globalDoc, XmlHelper.getAttributeValue(curPool2, "id", ""), parentPoolGUID);

                                XmlHelper.setAttributeValue(curPool2, "id", parentPoolGUID);
                                result = true;
                            }
                            curPoolIndex2++;
                        }


                        parentPoolGUID = XmlHelper.getAttributeValue(curPool, "id", "");
                        // References to the earlier pool now carry this pool's id, so the lane
                        // query below finds the lanes of both same-name pools in one pass.
                        result = IDSheetShapes.mergeSameNameLanes(globalDoc, parentPoolGUID);

                        curPoolIndex++;
                    }
                }

                return result;
            }
            catch (VelteviaException be)
            {
                be.TraceError();
                throw be;
            }
            catch (System.Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
                throw be;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Merges pools of equal text by keeping the first occurrence. Each later pool with the
        /// same text, ignoring case, has its container references rewritten to the first pool's id
        /// and its original geometry copied into the first pool's extended data, and is then
        /// removed from the document. The lanes under each surviving pool are merged afterwards
        /// with mergeSameNameLanes.
        /// </summary>
        public static bool mergeSameNamePoolsLanesNew(XmlElement globalDoc)
        {
            bool result = false;
            string parentPoolGUID = null;

            string selectPoolsXPath = "//nodes/node[@BPMNType='Pool']";

            XmlNodeList poolList = null;

            string curPoolName = "";
            XmlElement curPool = null;
            string cmpPoolName = "";
            XmlElement cmpPool = null;

            Structure structure = null;
            ArrayList doint = null;

            try
            {
                // The Structure instance is used only for the original-geometry getters and the
                // extended-data setter below.
                structure = new Structure();
                doint = new ArrayList();
                poolList = globalDoc.SelectNodes(selectPoolsXPath);
                if (poolList != null)
				{
                    for (int pli = 0; pli < poolList.Count; pli++)
					{
						curPool = (XmlElement)poolList[pli];
						// Pools already absorbed are skipped, matched by object identity, so of
						// three pools with one name the first absorbs both others. Example: Sales
						// (p1), Ops (p2), sales (p3): p3's references become p1 and p3 is removed,
						// while p1 and p2 remain.
						if (!doint.Contains(curPool))
						{
                            curPoolName = XmlHelper.getAttributeValue(curPool, "text", "");

							for (int plix = pli+1; plix<poolList.Count; plix++)
							{
								cmpPool = (XmlElement)poolList[plix];
								cmpPoolName = XmlHelper.getAttributeValue(cmpPool, "text", "");
								if (string.Compare(cmpPoolName, curPoolName, true) == 0)
								{
									parentPoolGUID = XmlHelper.getAttributeValue(curPool, "id", "");
									// The absorbed pool's id is read here, before its removal, so
									// every container entry pointing at it moves to the surviving
									// pool.
									change_ContainerGUID_toString(globalDoc, XmlHelper.getAttributeValue(cmpPool, "id", ""), parentPoolGUID);

									// we need the graphics for later export
									if (structure.getNodeXOriginalCenterPos(cmpPool, out var mx) && structure.getNodeYOriginalCenterPos(cmpPool, out var my)
											&& structure.getNodeOriginalHeight(cmpPool, out var mh) && structure.getNodeOriginalWidth(cmpPool, out var mw))
									{
										// Geometry is copied only when all four original values of
										// the absorbed pool can be read, and the absorbed pool's
										// page is stored together with them on the surviving pool.
										string mp = structure.getNodePage(cmpPool);
										structure.setExtendedDataOriginalGraphicInfo(curPool, mp, mx, my, mh, mw);
									}

                                    // Removal is deferred: the absorbed pool is only recorded
                                    // here, so positions in poolList stay as they were for the
                                    // rest of the scan.
                                    doint.Add(cmpPool);
				                    result = true;
                                }
							}

							// Because absorbed pools' references now carry this id, the lane merge
							// for this pool also reaches the lanes that belonged to them.
							parentPoolGUID = XmlHelper.getAttributeValue(curPool, "id", "");
							result = IDSheetShapes.mergeSameNameLanes(globalDoc, parentPoolGUID);
                        }
                    }
                    // Recorded pools are detached from their parents once every comparison is
                    // done, the last recorded first.
                    for (int ix=doint.Count-1; ix >= 0; ix--)
					{
						XmlNode cmpPoolx = doint[ix] as XmlNode;
						cmpPoolx.ParentNode.RemoveChild(cmpPoolx);
						cmpPoolx = null;
					}
                }

                return result;
            }
            catch (VelteviaException be)
            {
                be.TraceError();
                throw be;
            }
            catch (System.Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
                throw be;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Lane counterpart of the newer pool merge, for lanes whose containers point at
        /// parentPoolGUID. The first lane of each name is kept; later lanes with the same text,
        /// ignoring case, have their container references rewritten to it and are then removed. No
        /// geometry is copied here.
        /// </summary>
        public static bool mergeSameNameLanesNew(XmlElement globalDoc, string parentPoolGUID)
        {
            bool result = false;

            // The pool id is inserted into the query text. A lane qualifies when any of its
            // container entries lists the pool, in every process of the document because of the
            // leading //.
            string selectLanesXPath = "//nodes/node[@BPMNType='Lane' " +
                "and containers/container[@id='" + parentPoolGUID + "']]";

            XmlNodeList laneList = null;

            string curLaneName = "";
            XmlElement curLane = null;
            string cmpLaneName = "";
            XmlElement cmpLane = null;

            ArrayList doint = null;

            try
            {
                doint = new ArrayList();
                laneList = globalDoc.SelectNodes(selectLanesXPath);
                if (laneList != null)
                {
                    for (int pli = 0; pli < laneList.Count; pli++)
                    {
                        curLane = (XmlElement)laneList[pli];
						// Lanes already absorbed are skipped, so each name is handled once by its
						// first occurrence.
						if (!doint.Contains(curLane) )
						{
                            curLaneName = XmlHelper.getAttributeValue(curLane, "text", "");
							for (int plix = pli + 1; plix < laneList.Count; plix++)
							{
								cmpLane = (XmlElement)laneList[plix];
								cmpLaneName = XmlHelper.getAttributeValue(cmpLane, "text", "");
								if (string.Compare(cmpLaneName, curLaneName, true) == 0)
								{
									// parentPoolGUID is reused to hold the surviving lane's id.
									// The query was already built from the original value, so the
									// selection is unaffected.
									parentPoolGUID = XmlHelper.getAttributeValue(curLane, "id", "");
									change_ContainerGUID_toString(globalDoc, XmlHelper.getAttributeValue(cmpLane, "id", ""), parentPoolGUID);

                                    doint.Add(cmpLane);
				                    result = true;
								}
							}
						}
					}
					// As with pools, lanes are removed only after every comparison, the last
					// recorded first.
					for (int ix=doint.Count-1; ix >= 0; ix--)
					{
						XmlNode cmpLanex = doint[ix] as XmlNode;
						cmpLanex.ParentNode.RemoveChild(cmpLanex);
						cmpLanex = null;
					}
					

                }

                return result;
            }
            catch (VelteviaException be)
            {
                be.TraceError();
                throw be;
            }
            catch (System.Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
                throw be;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Merges the lanes of one pool the same way mergeSameNamePoolsLanes merges pools. Both
        /// lane nodes stay; the earlier one takes over the later one's id, newid and text, and
        /// container references to the earlier id are rewritten. Unlike the pool version, the later
        /// lane's original geometry is also copied onto the earlier lane when all four values can
        /// be read.
        /// </summary>
        public static bool mergeSameNameLanes(XmlElement globalDoc, string parentPoolGUID)
        {
            bool result = false;
            string parentLaneGUID = null;

            string selectLanesXPath = "//nodes/node[@BPMNType='Lane' " +
                "and containers/container[@id='" + parentPoolGUID + "']]";

            XmlNodeList laneList = null;
            IEnumerator laneListIter = null; ;
            int curLaneIndex = 0;
            string curLaneName = "";
            XmlElement curLane = null;

            IEnumerator laneListIter2 = null;
            int curLaneIndex2 = 0;
            string curLaneName2 = "";
            XmlElement curLane2 = null;
            Structure structure = new Structure();

            try
            {
                laneList = globalDoc.SelectNodes(selectLanesXPath);
                if (laneList != null)
                {
                    // Two enumerators over one list, as in the pool merge: the second is reset per
                    // outer lane and covers only earlier positions.
                    laneListIter = laneList.GetEnumerator();	// first iterator, move this always one position
                    laneListIter2 = laneList.GetEnumerator();	// second iterator

                    curLaneIndex = 0;
                    laneListIter.Reset();
                    while (laneListIter.MoveNext())
                    {
                        curLane = (XmlElement)laneListIter.Current;
                        curLaneName = XmlHelper.getAttributeValue(curLane, "text", "");

                        curLaneIndex2 = 0;
                        laneListIter2.Reset();
                        // MoveNext is evaluated before the index test, as in the pool merge, so
                        // the inner enumerator may step one past the compared range before the
                        // next reset.
                        while (laneListIter2.MoveNext() && curLaneIndex2 < curLaneIndex)
                        {
                            curLane2 = (XmlElement)laneListIter2.Current;
                            curLaneName2 = XmlHelper.getAttributeValue(curLane2, "text", "");

                            if (string.Compare(curLaneName2, curLaneName, true) == 0)
                            {
                                // References are rewritten while the earlier lane still holds its
                                // own id, because that id is read as the old value for the search.
                                parentLaneGUID = XmlHelper.getAttributeValue(curLane, "id", "");
                                change_ContainerGUID_toString(globalDoc, XmlHelper.getAttributeValue(curLane2, "id", ""), parentLaneGUID);


                                XmlHelper.setAttributeValue(curLane2, "id", parentLaneGUID);
                                parentLaneGUID = XmlHelper.getAttributeValue(curLane, "newid", "");
                                XmlHelper.setAttributeValue(curLane2, "newid", parentLaneGUID);
                                XmlHelper.setAttributeValue(curLane2, "text", curLaneName);

                                // we need the graphics for later export
                                if (structure.getNodeXOriginalCenterPos(curLane, out var mx) && structure.getNodeYOriginalCenterPos(curLane, out var my)
                                    && structure.getNodeOriginalHeight(curLane, out var mh) && structure.getNodeOriginalWidth(curLane, out var mw))
                                {
                                    // The later lane's page is stored with its geometry in the
                                    // earlier lane's extended data.
                                    string mp = structure.getNodePage(curLane);
                                    structure.setExtendedDataOriginalGraphicInfo(curLane2, mp, mx, my, mh, mw);
                                }



                                result = true;

                            }
                            curLaneIndex2++;
                        }
                        curLaneIndex++;
                    }
                }

                return result;
            }
            catch (VelteviaException be)
            {
                be.TraceError();
                throw be;
            }
            catch (System.Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
                throw be;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Rewrites the id of every containers/container element that carries oldGUID to newGUID.
        /// The leading // starts the search at the document root, so references in every process
        /// change, not only those below globalDoc. Example: oldGUID p1 and newGUID p2 turn every
        /// container id='p1' into id='p2'.
        /// </summary>
        private static void change_ContainerGUID_toString(XmlElement globalDoc, string oldGUID, string newGUID)
        {
            string selectPoolsXPath = "//containers/container[@id='" + oldGUID + "']";

            XmlNodeList reflist = null;
            IEnumerator listIter = null; ;
            XmlElement curRef = null;


            reflist = globalDoc.SelectNodes(selectPoolsXPath);
            if (reflist != null)
            {
                listIter = reflist.GetEnumerator();
                while (listIter.MoveNext())
                {
                    curRef = (XmlElement)listIter.Current;
                    XmlHelper.setAttributeValue(curRef, "id", newGUID);
                }
            }

        }

        /// <summary>
        /// if no pool and/or lane are found we add a default for this
        /// </summary>
        /// <param name="globalDoc"></param>
        /// <returns>1 for an added pool, 2 for an added lane, 3 for both</returns>
        public static int addDefaultPool_andLane(XmlElement globalDoc, int  poolNewID, int laneNewID, bool oneProcessPerPool)
        {
            int result = 0;

            string XPath_Pool = ".//nodes/node[@BPMNType='Pool']";
            string XPath_Lane = ".//nodes/node[@BPMNType='Lane']";


            XmlNodeList nList = null;
            // Unlike the filters in the per-process placement pass, these include nodes without a
            // BPMNType through not(@BPMNType), since != alone would skip them.
            string containerXPath_others = ".//nodes/node[not(@BPMNType) or (@BPMNType!='Pool' and @BPMNType!='Lane')]";
            string containerXPath = ".//nodes/node[not(@BPMNType) or @BPMNType!='Pool' ]";
            XmlNodeList containerList_others_listIter = null;
            IEnumerator laneList_others_IE = null;
            XmlElement laneList_others_curNode = null;


            XmlDocument newDoc = new XmlDocument();
            XmlNode newNode = null;
            // The initial pool and lane ids equal the vertical pool and lane master GUIDs from the
            // table. The pool id is replaced by a fresh GUID or by an existing pool's id, and the
            // lane id by a fresh GUID before a lane is written.
            string defPoolGUID = "700B6633-7896-485E-AAC1-1767C28CBD44";
            string defPoolName = "Default Pool";
            string defLaneGUID = "EAFDB4F7-E91B-4E7B-8188-188B9BF4C569";
            string defLaneName = "Default Lane";

            try
            {
                nList = globalDoc.SelectNodes(XPath_Pool);
                if (nList == null || nList.Count == 0)
                {
                    if (!oneProcessPerPool)
                    {
	                    // .//nodes/node evaluated from the parent also reaches the pools of
	                    // sibling processes.
	                    nList = globalDoc.ParentNode.SelectNodes(XPath_Pool);
                    }
				}
                
                if (nList == null || nList.Count == 0)
                {
	                defPoolGUID = System.Guid.NewGuid().ToString();
					// The new pool gets isDefault='True' through the four-argument addDefaultPool,
					// so the default lookups in CheckEachShapeForPoolAndLane can find it later.
					IDSheetShapes.addDefaultPool(globalDoc, defPoolGUID, defPoolName, poolNewID );
					result++;
					// do the shapes  have a container? (we have default pool, but without registered shapes)
					containerList_others_listIter = globalDoc.SelectNodes(containerXPath);
					if (containerList_others_listIter != null)
					{
						laneList_others_IE = containerList_others_listIter.GetEnumerator();
						while (laneList_others_IE.MoveNext())
						{
							laneList_others_curNode = (XmlElement)laneList_others_IE.Current;
							// first check if we have more than one container-element - silly, but ...
							if (laneList_others_curNode.SelectSingleNode("containers") != null)
							{
								newNode = (XmlElement)laneList_others_curNode.SelectSingleNode("containers");
							}
							else
							{
								newNode = laneList_others_curNode.OwnerDocument.CreateElement("containers");
								laneList_others_curNode.AppendChild(newNode);
							}

							newNode = laneList_others_curNode.OwnerDocument.CreateElement("container");
							XmlHelper.setAttributeValue(newNode, "id", defPoolGUID);
							// The new entry goes into the node's <containers> element, found or
							// just created.
							laneList_others_curNode.SelectSingleNode("containers").AppendChild(newNode);
						}
					}
				}
				else
				{
					// nList[0] is the first pool in document order, which may belong to a sibling
					// process when the parent was searched.
					defPoolGUID= XmlHelper.getAttributeValue(nList[0], "id", string.Empty);
				}

                nList = globalDoc.SelectNodes(XPath_Lane);
                // Lanes are searched only below globalDoc and not in siblings, so each process
                // without lanes gets its own default lane.
                if (nList != null && nList.Count == 0)
                {
					defLaneGUID = System.Guid.NewGuid().ToString();
					IDSheetShapes.addDefaultLane(globalDoc, defPoolGUID, defLaneGUID, defLaneName, laneNewID);
					// Together with the earlier increment, the result reads 0 when nothing was
					// added, 1 for a pool, 2 for a lane and 3 for both.
					result += 2;
					// do the shapes  have a container? (we have default lane, but without registered shapes)
					containerList_others_listIter = globalDoc.SelectNodes(containerXPath_others);
					if (containerList_others_listIter != null)
					{
						laneList_others_IE = containerList_others_listIter.GetEnumerator();
						while (laneList_others_IE.MoveNext())
						{
							laneList_others_curNode = (XmlElement)laneList_others_IE.Current;
							// first check if we have more than one container-element - silly, but ...
							if (laneList_others_curNode.SelectSingleNode("containers") != null)
							{
								newNode = (XmlElement)laneList_others_curNode.SelectSingleNode("containers");
							}
							else
							{
								newNode = laneList_others_curNode.OwnerDocument.CreateElement("containers");
								laneList_others_curNode.AppendChild(newNode);
							}

							newNode = laneList_others_curNode.OwnerDocument.CreateElement("container");
							XmlHelper.setAttributeValue(newNode, "id", defLaneGUID);
							laneList_others_curNode.SelectSingleNode("containers").AppendChild(newNode);
						}
					}
	            }

                return result;
            }
            catch (VelteviaException be)
            {
                be.TraceError();
                throw be;
            }
            catch (System.Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
                throw be;
            }
            finally
            {
            }
        }

		/// <summary>
		/// Gives lane entries to nodes that belong to the process's pool but to no lane. The pool
		/// is the first one in this process; for an activity set without its own pool, it is taken
		/// from the sibling process named by OwnerProcessId. Each such node receives a container
		/// entry for one shared new lane id, and a default lane node with that id is added.
		/// Example: two tasks in pool P without a lane both get the same new lane, and one lane
		/// node is created.
		/// </summary>
		public static void checkForLane(XmlElement processElement, int laneNewID)
		{
			string poolguid;
			// One GUID is drawn per call and used for every added entry and for the lane node, so
			// all the unassigned nodes share a single default lane.
			string laneguid = System.Guid.NewGuid().ToString();
            string laneName="Default Lane";
			bool lanesAdded = false;
            XmlNode poolNode = null;
			string kX_Pool ="./nodes/node[@BPMNType='Pool']"; // parent or grandparent are pools?    
			// The token is replaced by the pool id once the pool is known; the query then matches
			// every container entry that points at that pool.
			string kX_cont = "./nodes/node/containers/container[@id='%%~%%']"; 
            string parentPoolGUID;
            XmlNode gpnode;
            string parentPoolName;
            XmlNodeList nodelist;
            XmlNode parentNode;
            XmlElement cntr;

            try
            {
                poolNode = processElement.SelectSingleNode(kX_Pool);
                if (poolNode == null)
                {
					// Only activity sets look further. A plain process without a pool ends here
					// without changes.
					if (XmlHelper.getAttributeValue(processElement, "IsActivitySet" ,false))
					{
					// in an activity set the parent pool is not reachable - if there is an attribute 
					// OwnerProcessId, the parent node containing the processnode and all containers
					// can be reached with getting the parent
						parentPoolGUID = XmlHelper.getAttributeValue(processElement, "OwnerProcessId" ,string.Empty);
                        if (parentPoolGUID.Length > 0 )
                        {
    						// The owner process is looked up among the processes that share this
    						// element's parent. A missing id or a missing owner leaves poolNode
    						// null, and nothing happens.
    						if ((gpnode = processElement.ParentNode.SelectSingleNode("./process[@id='" + parentPoolGUID + "']")) != null)
    						{
    							poolNode = gpnode.SelectSingleNode(kX_Pool);
    						}
    					}
					} // activityset with parent pool?
				} // if there is no pool in this parent, is there one in the grandparent?
				if (poolNode != null)
				{
					parentPoolGUID = XmlHelper.getAttributeValue(poolNode, "id", string.Empty);
					parentPoolName = XmlHelper.getAttributeValue(poolNode, "name", string.Empty);
					kX_cont = kX_cont.Replace("%%~%%",parentPoolGUID);
					nodelist = processElement.SelectNodes(kX_cont);
					foreach (XmlNode childnode in nodelist)
					{
						parentNode = childnode.ParentNode;
						// childnode is the container entry, its parent is the containers element,
						// and that element's parent is the node. Lane nodes are skipped, and so
						// are nodes whose containers already hold an entry with BPMNType='Lane'; a
						// lane entry without that attribute is not recognised.
						if (!XmlHelper.getAttributeValue(parentNode.ParentNode, "BPMNType", string.Empty).Equals("Lane") 
							&& parentNode.SelectSingleNode("./container[@BPMNType='Lane']") == null )
						{
							cntr = parentNode.OwnerDocument.CreateElement("container");
							XmlHelper.setAttributeValue(cntr, "id", laneguid);
							XmlHelper.setAttributeValue(cntr, "name", laneName);
							XmlHelper.setAttributeValue(cntr, "BPMNType", "Lane");
							parentNode.AppendChild(cntr);
							lanesAdded = true;
						}
					}
					// The lane node is created once, after the loop, and only if some node needed
					// it, so a process whose nodes all have lanes gets no extra lane.
					if (lanesAdded)
					{
						// The nodes element exists here, because the matched container entries lie
						// under ./nodes.
						IDSheetShapes.addDefaultLaneForProcess((XmlElement)processElement.SelectSingleNode("./nodes"), parentPoolGUID, parentPoolName, laneguid, laneName, laneNewID);
					}
				}
            }
            catch (VelteviaException be)
            {
                be.TraceError();
                throw be;
            }
            catch (System.Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
                throw be;
            }
            finally
            {
            }
            
		}

        /// <summary>
        /// adds a default pool and a default lane to this struct for shapes without pools and lanes
        /// </summary>
        /// <param name="globalDoc"></param>
        /// <returns>A reference on the first default pool</returns>
        public static XmlElement addDefaultPoolAndLane(XmlElement globalDoc, int poolNewID, int laneNewID)
        {
            string defPoolGUID = "700B6633-7896-485E-AAC1-1767C28CBD44";
            string defPoolName = "Default Pool";
            string defLaneGUID = "EAFDB4F7-E91B-4E7B-8188-188B9BF4C569";
            string defLaneName = "Default Lane";
            XmlElement defaultPool = null;

            try
            {
                defaultPool = IDSheetShapes.addDefaultPool(globalDoc, defPoolGUID, defPoolName, poolNewID);
                IDSheetShapes.addDefaultLane(globalDoc, defPoolGUID, defLaneGUID, defLaneName, laneNewID);


            }
            catch (VelteviaException be)
            {
                be.TraceError();
                throw be;
            }
            catch (System.Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
                throw be;
            }
            finally
            {
            }

            return defaultPool;
        }

        /// <summary>
        /// Builds a default pool node under globalDoc's nodes child with a fixed attribute set:
        /// position and size 1, vertical pool master, isContainer and isDefault set to True. The
        /// pool gets no containers element. It returns null, and adds nothing, when there is no
        /// nodes child.
        /// </summary>
        private static XmlElement addDefaultPool(XmlElement globalDoc, string poolID, string poolName, int poolNewID)
        {
            string selectProcessNodesXPath = "./nodes";


            XmlElement nodesElement = null;


            XmlNode newNode = null;

            nodesElement = (XmlElement)globalDoc.SelectSingleNode(selectProcessNodesXPath);
            if (nodesElement != null)
            {
                newNode = nodesElement.OwnerDocument.CreateElement("node");

                XmlHelper.setAttributeValue(newNode, "id", poolID);
                // newid goes through the integer overload; the other attributes here are written
                // as strings.
                XmlHelper.setAttributeValue(newNode, "newid", poolNewID);
                XmlHelper.setAttributeValue(newNode, "visioid", "-1");
                XmlHelper.setAttributeValue(newNode, "originalname", poolName);
                XmlHelper.setAttributeValue(newNode, "text", poolName);
                XmlHelper.setAttributeValue(newNode, "xcenterpos", "1");
                XmlHelper.setAttributeValue(newNode, "ycenterpos", "1");
                XmlHelper.setAttributeValue(newNode, "height", "1");
                XmlHelper.setAttributeValue(newNode, "width", "1");
                XmlHelper.setAttributeValue(newNode, "shape", "Pool (Vertical)");
                XmlHelper.setAttributeValue(newNode, "universalname", "Pool (Vertical)");
                XmlHelper.setAttributeValue(newNode, "mastername", "Pool (Vertical)");
                XmlHelper.setAttributeValue(newNode, "toolid", "Veltevia Exporter");
                XmlHelper.setAttributeValue(newNode, "page", "");
                XmlHelper.setAttributeValue(newNode, "fillforeground", "-1");
                XmlHelper.setAttributeValue(newNode, "fillbackground", "-1");
                XmlHelper.setAttributeValue(newNode, "fontname", "Arial");
                XmlHelper.setAttributeValue(newNode, "fontstyle", "Regular");
                XmlHelper.setAttributeValue(newNode, "fontsize", "10");
                XmlHelper.setAttributeValue(newNode, "fontcolor", "");

                // Master id and stencil name are fixed literals written as they are, so every
                // default pool carries the same values.
                XmlHelper.setAttributeValue(newNode, "masteruniqueID", "{407E0CE1-08F3-4564-A63C-6138BB642324}");
                XmlHelper.setAttributeValue(newNode, "stencilname", "Lornerio_BPMN_stencil_v1.0.vss");

                XmlHelper.setAttributeValue(newNode, "isContainer", "True");
                XmlHelper.setAttributeValue(newNode, "BPMNType", "Pool");

                XmlHelper.setAttributeValue(newNode, "mappedid", "673C8923-C95C-478F-B218-9AE4F5A1E268");
                XmlHelper.setAttributeValue(newNode, "mappedname", "Pool");
                XmlHelper.setAttributeValue(newNode, "shouldexport", "True");

                XmlHelper.setAttributeValue(newNode, "isreference", "False");
                XmlHelper.setAttributeValue(newNode, "isactivity", "False");
                XmlHelper.setAttributeValue(newNode, "isjoinsplit", "False");
                XmlHelper.setAttributeValue(newNode, "nodecount", "0");
                // isDefault='True' is what the default lookups in CheckEachShapeForPoolAndLane and
                // the placement pass filter on.
                XmlHelper.setAttributeValue(newNode, "isDefault", "True");

                nodesElement.AppendChild(newNode);
            }
            return (XmlElement)newNode;

        }

        /// <summary>
        /// Looks up globalDoc's nodes child and delegates, so the lane's pool entry gets an empty
        /// name. Nothing happens when there is no nodes child.
        /// </summary>
        private static void addDefaultLane(XmlElement globalDoc, string poolID, string laneID, string laneName, int laneNewID)
        {
            string selectProcessNodesXPath = "./nodes";
            XmlElement nodesElement = null;

            nodesElement = (XmlElement)globalDoc.SelectSingleNode(selectProcessNodesXPath);
            if (nodesElement != null)
            {
                addDefaultLaneForProcess(nodesElement, poolID, string.Empty, laneID, laneName, laneNewID);
            }
        }

        /// <summary>
        /// Appends a default lane node to the given nodes element and gives it a containers element
        /// with one entry for poolID, named sPoolName and typed Pool. The return value is that
        /// inner container element, not the lane node. A null nodes element returns null without
        /// changes.
        /// </summary>
        private static XmlNode addDefaultLaneForProcess(XmlElement processNodesElement, string poolID, string sPoolName,
            string laneID, string laneName, int laneNewID)
        {

            XmlNode newNode = null;

            if (processNodesElement == null) { return null; }

            newNode = processNodesElement.OwnerDocument.CreateElement("node");

            XmlHelper.setAttributeValue(newNode, "id", laneID);
            XmlHelper.setAttributeValue(newNode, "newid", laneNewID);
            XmlHelper.setAttributeValue(newNode, "visioid", "-1");
            XmlHelper.setAttributeValue(newNode, "originalname", "");
            XmlHelper.setAttributeValue(newNode, "text", laneName);
            XmlHelper.setAttributeValue(newNode, "xcenterpos", "1");
            XmlHelper.setAttributeValue(newNode, "ycenterpos", "1");
            XmlHelper.setAttributeValue(newNode, "height", "1");
            XmlHelper.setAttributeValue(newNode, "width", "1");
            XmlHelper.setAttributeValue(newNode, "shape", "Lane (Vertical)");
            XmlHelper.setAttributeValue(newNode, "universalname", "Lane (Vertical)");
            XmlHelper.setAttributeValue(newNode, "mastername", "Lane (Vertical)");
            XmlHelper.setAttributeValue(newNode, "toolid", "Veltevia Exporter");
            XmlHelper.setAttributeValue(newNode, "page", "");
            XmlHelper.setAttributeValue(newNode, "fillforeground", "-1");
            XmlHelper.setAttributeValue(newNode, "fillbackground", "-1");
            XmlHelper.setAttributeValue(newNode, "fontname", "Arial");
            XmlHelper.setAttributeValue(newNode, "fontstyle", "Regular");
            XmlHelper.setAttributeValue(newNode, "fontsize", "10");
            XmlHelper.setAttributeValue(newNode, "fontcolor", "");

            XmlHelper.setAttributeValue(newNode, "masteruniqueID", "{407E0CE1-08F3-4564-A63C-6138BB642324}");
            XmlHelper.setAttributeValue(newNode, "stencilname", "Lornerio_BPMN_stencil_v1.0.vss");

            XmlHelper.setAttributeValue(newNode, "isContainer", "True");
            XmlHelper.setAttributeValue(newNode, "BPMNType", "Lane");

            XmlHelper.setAttributeValue(newNode, "mappedid", "673C8923-C95C-478F-B218-9AE4F5A1E268");
            XmlHelper.setAttributeValue(newNode, "mappedname", "Lane");
            XmlHelper.setAttributeValue(newNode, "shouldexport", "True");

            XmlHelper.setAttributeValue(newNode, "isreference", "False");
            XmlHelper.setAttributeValue(newNode, "isactivity", "False");
            XmlHelper.setAttributeValue(newNode, "isjoinsplit", "False");
            XmlHelper.setAttributeValue(newNode, "nodecount", "0");
            XmlHelper.setAttributeValue(newNode, "isDefault", "True");

            processNodesElement.AppendChild(newNode);
            newNode = processNodesElement.OwnerDocument.CreateElement("containers");
            // LastChild is the lane node just appended, and LastChild.LastChild is its new
            // containers element; the chain relies on nothing else being appended in between.
            processNodesElement.LastChild.AppendChild(newNode);
            newNode = processNodesElement.OwnerDocument.CreateElement("container");
            // lane has to be able to point to a pool. so init always with a pool element
            XmlHelper.setAttributeValue(newNode, "id", poolID);
            XmlHelper.setAttributeValue(newNode, "name", sPoolName);
            XmlHelper.setAttributeValue(newNode, "BPMNType", "Pool");
            processNodesElement.LastChild.LastChild.AppendChild(newNode);

            return newNode;

        }

        /// <summary>
        /// Creates a default pool named after the active page with position and size 1; for
        /// example, page ID 3 gives Default pool 3. Equal width and height give a vertical pool. It
        /// returns null when layout or its active page is missing, before anything is added.
        /// </summary>
        public static XmlElement addDefaultPoolForPage(XmlElement processElement, 
            TelveBex.Engine.Structure.Structure structure,
            TelveBex.Engine.Layout layout)
        {
            if (layout == null || layout.TheActivePage == null) { return null; }

            Page p = layout.TheActivePage;
            string poolname = "Default pool " + p.ID.ToString();
            double dXpos = 1.0;
            double dYpos = 1.0;
            double dWidth = 1.0;
            double dHeight = 1.0;

            string sMappedId = "673C8923-C95C-478F-B218-9AE4F5A1E268";

            return IDSheetShapes.addPoolToAProcess(processElement, structure,
                p.Name, p.ID, poolname, sMappedId, true, dXpos, dYpos, dWidth, dHeight);

        }

        /// <summary>
        /// Creates a pool node through Structure.createAndAddNodeElement and fills in its
        /// attributes, returning null if no element was created. Orientation follows the size: a
        /// width strictly greater than the height gives a horizontal pool, for example 8 by 2,
        /// while 2 by 8 or 1 by 1 gives a vertical one. An empty sMappedId is replaced by a fixed
        /// fallback. The page ID goes into visioid, and the page name into originalname and page.
        /// </summary>
        public static XmlElement addPoolToAProcess(XmlElement processElement,
            Structure structure, string sPageName, int iPageId, string sPoolName, string sMappedId,
            bool bIsDefault, double dXpos, double dYpos, double dWidth, double dHeight)
        {

            XmlElement newNode = null;
            string newNodeShape = "Pool (Vertical)";

            newNode = structure.createAndAddNodeElement(processElement);
            if (newNode == null) { return null; }

            if (dWidth > dHeight) newNodeShape = "Pool (Horizontal)";
            if (sMappedId.Length == 0) { sMappedId = "ee2b41bf-5b07-49ed-822b-6937f45737cc"; }

            XmlHelper.setAttributeValue(newNode, "visioid", iPageId);
            XmlHelper.setAttributeValue(newNode, "originalname", sPageName);
            XmlHelper.setAttributeValue(newNode, "text", sPoolName);
            // text must be set here because in case of having own properties, text will be overwritten 
            // own properties are favored in the export
            XmlHelper.setAttributeValue(newNode, "name", sPoolName);
            XmlHelper.setAttributeValue(newNode, "xoriginal", dXpos.ToString());
            XmlHelper.setAttributeValue(newNode, "yoriginal", dYpos.ToString());
            XmlHelper.setAttributeValue(newNode, "xcenterpos", dXpos.ToString());
            XmlHelper.setAttributeValue(newNode, "ycenterpos", dYpos.ToString());
            XmlHelper.setAttributeValue(newNode, "width", dWidth);
            XmlHelper.setAttributeValue(newNode, "height", dHeight);
            XmlHelper.setAttributeValue(newNode, "shape", newNodeShape);
            XmlHelper.setAttributeValue(newNode, "universalname", newNodeShape);
            XmlHelper.setAttributeValue(newNode, "mastername", newNodeShape);

            XmlHelper.setAttributeValue(newNode, "toolid", "Veltevia Exporter");
            XmlHelper.setAttributeValue(newNode, "page", sPageName);
            XmlHelper.setAttributeValue(newNode, "fillforeground", "-1");
            XmlHelper.setAttributeValue(newNode, "fillbackground", "-1");
            XmlHelper.setAttributeValue(newNode, "fontname", "Arial");
            XmlHelper.setAttributeValue(newNode, "fontstyle", "Regular");
            XmlHelper.setAttributeValue(newNode, "fontsize", "10");
            XmlHelper.setAttributeValue(newNode, "fontcolor", "");

            XmlHelper.setAttributeValue(newNode, "isContainer", "True");
            XmlHelper.setAttributeValue(newNode, "BPMNType", "Pool");

            XmlHelper.setAttributeValue(newNode, "mappedid", sMappedId);
            XmlHelper.setAttributeValue(newNode, "mappedname", "Pool");
            XmlHelper.setAttributeValue(newNode, "stencil", "BPMN_U.vss");
            XmlHelper.setAttributeValue(newNode, "shouldexport", "True");

            XmlHelper.setAttributeValue(newNode, "isreference", "False");
            XmlHelper.setAttributeValue(newNode, "isactivity", "False");
            XmlHelper.setAttributeValue(newNode, "isjoinsplit", "False");
            XmlHelper.setAttributeValue(newNode, "nodecount", "0");
            // bool.ToString gives True or False, the same spelling the XPath filters use in
            // isDefault='True'.
            XmlHelper.setAttributeValue(newNode, "isDefault", bIsDefault.ToString());

            return (XmlElement)newNode;

        }

        /// <summary>
        /// Lane counterpart of addDefaultPoolForPage: the name is Default Lane followed by the page
        /// ID, the lane points at poolId, and a missing layout or active page returns null.
        /// </summary>
        public static XmlElement addDefaultLaneForPage(XmlElement processElement,
            TelveBex.Engine.Structure.Structure structure,
            TelveBex.Engine.Layout layout, string poolId)
        {
            if (layout == null || layout.TheActivePage == null) { return null; }

            Page p = layout.TheActivePage;
            string lanename = "Default Lane " + p.ID.ToString();
            double dXpos = 1.0;
            double dYpos = 1.0;
            double dWidth = 1.0;
            double dHeight = 1.0;

            string sMappedId = "673C8923-C95C-478F-B218-9AE4F5A1E268";

            return IDSheetShapes.addLaneToAProcess(processElement, structure, poolId,
                p.Name, p.ID, lanename, sMappedId, true, dXpos, dYpos, dWidth, dHeight);

        }

        /// <summary>
        /// Same as addPoolToAProcess but for a lane: horizontal when the width exceeds the height,
        /// with its own fallback mapped id, plus a containers element holding one entry for poolId.
        /// That entry carries only the id, unlike the entries written by addDefaultLaneForProcess,
        /// which also set name and BPMNType.
        /// </summary>
        public static XmlElement addLaneToAProcess(XmlElement processElement,
            Structure structure, string poolId, string sPageName, int iPageId, string sLaneName, string sMappedId,
            bool bIsDefault, double dXpos, double dYpos, double dWidth, double dHeight)
        {

            XmlElement newNode = null;
            XmlElement nodesElement = null;
            XmlElement containerElement = null;

            string newNodeShape = "Lane (Vertical)";

            newNode = structure.createAndAddNodeElement(processElement);
            if (newNode == null) { return null; }

            if (dWidth > dHeight) newNodeShape = "Lane (Horizontal)";
            if (sMappedId.Length == 0) { sMappedId = "3bc6d54b-7bcd-43ec-bc04-87a8178effb6"; }

            XmlHelper.setAttributeValue(newNode, "visioid", iPageId);
            XmlHelper.setAttributeValue(newNode, "originalname", sPageName);

            XmlHelper.setAttributeValue(newNode, "text", sLaneName);
            // text must be set here because in case of having own properties, text will be overwritten 
            // own properties are favored in the export
            XmlHelper.setAttributeValue(newNode, "name", sLaneName);
            XmlHelper.setAttributeValue(newNode, "xoriginal", dXpos.ToString());
            XmlHelper.setAttributeValue(newNode, "yoriginal", dYpos.ToString());
            XmlHelper.setAttributeValue(newNode, "xcenterpos", dXpos.ToString());
            XmlHelper.setAttributeValue(newNode, "ycenterpos", dYpos.ToString());
            XmlHelper.setAttributeValue(newNode, "width", dWidth.ToString());
            XmlHelper.setAttributeValue(newNode, "height", dHeight.ToString());
            XmlHelper.setAttributeValue(newNode, "shape", newNodeShape);
            XmlHelper.setAttributeValue(newNode, "universalname", newNodeShape);
            XmlHelper.setAttributeValue(newNode, "mastername", newNodeShape);

            XmlHelper.setAttributeValue(newNode, "toolid", "Veltevia Exporter");
            XmlHelper.setAttributeValue(newNode, "page", sPageName);
            XmlHelper.setAttributeValue(newNode, "fillforeground", "-1");
            XmlHelper.setAttributeValue(newNode, "fillbackground", "-1");
            XmlHelper.setAttributeValue(newNode, "fontname", "Arial");
            XmlHelper.setAttributeValue(newNode, "fontstyle", "Regular");
            XmlHelper.setAttributeValue(newNode, "fontsize", "10");
            XmlHelper.setAttributeValue(newNode, "fontcolor", "");

            XmlHelper.setAttributeValue(newNode, "isContainer", "True");
            XmlHelper.setAttributeValue(newNode, "BPMNType", "Lane");

            XmlHelper.setAttributeValue(newNode, "mappedid", sMappedId);
            XmlHelper.setAttributeValue(newNode, "mappedname", "Lane");
            XmlHelper.setAttributeValue(newNode, "stencil", "BPMN_U.vss");
            XmlHelper.setAttributeValue(newNode, "shouldexport", "True");

            XmlHelper.setAttributeValue(newNode, "isreference", "False");
            XmlHelper.setAttributeValue(newNode, "isactivity", "False");
            XmlHelper.setAttributeValue(newNode, "isjoinsplit", "False");
            XmlHelper.setAttributeValue(newNode, "isDefault", bIsDefault.ToString());
            XmlHelper.setAttributeValue(newNode, "nodecount", "0");

            // Despite its name, nodesElement holds the new lane's containers element here.
            nodesElement = processElement.OwnerDocument.CreateElement("containers");
            newNode.AppendChild(nodesElement);
            containerElement = processElement.OwnerDocument.CreateElement("container");
            XmlHelper.setAttributeValue(containerElement, "id", poolId);
            nodesElement.AppendChild(containerElement);

            return (XmlElement)newNode;

        }

        /// <summary>
        /// Returns the shape itself when it is one-dimensional, otherwise the first direct
        /// sub-shape that is one-dimensional. Indexes 1 to Count are scanned because Visio
        /// collections are 1-based, and sub-shapes more than one level down are not searched. A
        /// null shape or no match returns null. Any exception, including one already of the
        /// project's type, is wrapped anew and thrown.
        /// </summary>
        public static Microsoft.Office.Interop.Visio.Shape GetAssociationConnectorFromShape(Microsoft.Office.Interop.Visio.Shape oShape)
        {
            // check if a visio shape 
            // is a connector
            //
            // oShape  = visioshape

            Microsoft.Office.Interop.Visio.Shape result = null;
            Microsoft.Office.Interop.Visio.Shape tempShape;
            int iShapes = 0;

            if (oShape != null)
            {
                try
                {
                    if (oShape.OneD != 0)
                    {
                        result = oShape;
                    }
                    else
                    {
                        iShapes = oShape.Shapes.Count;
                        if (iShapes > 0)
                        {
                            for (int i = 1; i <= iShapes; i++)
                            {
                                tempShape = oShape.Shapes[i];
                                if (tempShape.OneD != 0)
                                {
                                    result = tempShape;
                                    break;
                                }
                            }

                        }

                    }
                }
                catch (System.Exception e)
                {
                    VelteviaException be = new VelteviaException(e);
                    be.ProcessError();
                    throw be;
                }
            }
            return result;

        }

		/// <summary>
		/// Variant that adds a default lane and pool with the fixed ids below instead of fresh
		/// GUIDs. With global true the queries use //nodes and cover every process; otherwise they
		/// cover only globalDoc's nodes child. The lane is checked first and points at the fixed
		/// pool id whether or not a pool exists, and a pool with that id is added only when there
		/// is none. Returns 1 for the pool, 2 for the lane, 3 for both.
		/// </summary>
		public static int addDefaultPool_andLane(XmlElement globalDoc, int poolNewID, int laneNewID, int newIndex, bool global)
		{
			string xpath_part1 = "//nodes";
			if (!global)
			{
				xpath_part1 = "./nodes";
			}

			int result = 0;

			string XPath_Pool = xpath_part1 + "/node[@BPMNType='Pool']";
			string XPath_Lane = xpath_part1 + "/node[@BPMNType='Lane']";


			XmlNodeList nList = null;
			string containerXPath_others = xpath_part1 + "/node[not(@BPMNType) or (@BPMNType!='Pool' and @BPMNType!='Lane')]";
			string containerXPath = xpath_part1 + "/node[not(@BPMNType) or @BPMNType!='Pool' ]";
			XmlNodeList containerList_others_listIter = null;
			IEnumerator laneList_others_IE = null;
			XmlElement laneList_others_curNode = null;


			XmlDocument newDoc = new XmlDocument();
			XmlNode newNode = null;
			string defPoolGUID = "700B6633-7896-485E-AAC1-1767C28CBD44";
			string defPoolName = "Default Pool";
			string defLaneGUID = "EAFDB4F7-E91B-4E7B-8188-188B9BF4C569";
			string defLaneName = "Default Lane";
			// A positive index is appended to both names; for example, newIndex 2 gives Default
			// Pool 2 and Default Lane 2, while 0 keeps the plain names.
			if (newIndex >= 1)
			{
				defPoolName = defPoolName + " " + newIndex.ToString();
				defLaneName = defLaneName + " " + newIndex.ToString();
			}

			try
			{
				nList = globalDoc.SelectNodes(XPath_Lane);
				if (nList != null && nList.Count == 0)
				{
					IDSheetShapes.addDefaultLane(globalDoc, defPoolGUID, defLaneGUID, defLaneName, laneNewID, global);
					result += 2;
					// do the shapes  have a container? (we have default lane, but without registered shapes)
					containerList_others_listIter = globalDoc.SelectNodes(containerXPath_others);
					if (containerList_others_listIter != null)
					{
						laneList_others_IE = containerList_others_listIter.GetEnumerator();
						while (laneList_others_IE.MoveNext())
						{
							laneList_others_curNode = (XmlElement)laneList_others_IE.Current;
							// first check if we have more than one container-element - silly, but ...
							if (laneList_others_curNode.SelectSingleNode("containers") != null)
							{
								newNode = (XmlElement)laneList_others_curNode.SelectSingleNode("containers");
							}
							else
							{
								newNode = laneList_others_curNode.OwnerDocument.CreateElement("containers");
								laneList_others_curNode.AppendChild(newNode);
							}

							newNode = laneList_others_curNode.OwnerDocument.CreateElement("container");
							XmlHelper.setAttributeValue(newNode, "id", defLaneGUID);
							laneList_others_curNode.SelectSingleNode("containers").AppendChild(newNode);
						}
					}
				}

				nList = globalDoc.SelectNodes(XPath_Pool);
				if (nList != null && nList.Count == 0)
				{
					// With global true, the pool goes into the first process's nodes element in
					// document order.
					IDSheetShapes.addDefaultPool(globalDoc, defPoolGUID, defPoolName, poolNewID, global);
					result++;
					// do the shapes  have a container? (we have default pool, but without registered shapes)
					containerList_others_listIter = globalDoc.SelectNodes(containerXPath);
					if (containerList_others_listIter != null)
					{
						laneList_others_IE = containerList_others_listIter.GetEnumerator();
						while (laneList_others_IE.MoveNext())
						{
							laneList_others_curNode = (XmlElement)laneList_others_IE.Current;
							// first check if we have more than one container-element - silly, but ...
							if (laneList_others_curNode.SelectSingleNode("containers") != null)
							{
								newNode = (XmlElement)laneList_others_curNode.SelectSingleNode("containers");
							}
							else
							{
								newNode = laneList_others_curNode.OwnerDocument.CreateElement("containers");
								laneList_others_curNode.AppendChild(newNode);
							}

							newNode = laneList_others_curNode.OwnerDocument.CreateElement("container");
							XmlHelper.setAttributeValue(newNode, "id", defPoolGUID);
							laneList_others_curNode.SelectSingleNode("containers").AppendChild(newNode);
						}
					}
				}

				return result;
			}
			catch (VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch (System.Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Pool builder that can target the whole document: with global true it writes into the
		/// first //processes/process/nodes element. The node carries fixed visioid digits, an empty
		/// originalname and no isDefault attribute, so lookups filtering on isDefault='True' do not
		/// find it, and the method returns nothing.
		/// </summary>
		private static void addDefaultPool(XmlElement globalDoc, string poolID, string poolName, int poolNewID, bool global)
		{
			string selectProcessNodesXPath = "//processes/process/nodes";
			if (!global)
			{
				selectProcessNodesXPath = "./nodes";
			}
				
			XmlElement nodesElement = null;


			XmlNode newNode = null;

			nodesElement = (XmlElement)globalDoc.SelectSingleNode(selectProcessNodesXPath);
			if (nodesElement != null)
			{
				newNode = nodesElement.OwnerDocument.CreateElement("node");

				XmlHelper.setAttributeValue(newNode, "id", poolID);
                XmlHelper.setAttributeValue(newNode, "newid", poolNewID);
                XmlHelper.setAttributeValue(newNode, "visioid", "999999");
                XmlHelper.setAttributeValue(newNode, "originalname", "");
                XmlHelper.setAttributeValue(newNode, "text", poolName);
				XmlHelper.setAttributeValue(newNode, "xcenterpos", "1");
				XmlHelper.setAttributeValue(newNode, "ycenterpos", "1");
				XmlHelper.setAttributeValue(newNode, "height", "1");
				XmlHelper.setAttributeValue(newNode, "width", "1");
				XmlHelper.setAttributeValue(newNode, "shape", "Pool (Vertical)");
				XmlHelper.setAttributeValue(newNode, "universalname", "Pool (Vertical)");
				XmlHelper.setAttributeValue(newNode, "mastername", "Pool (Vertical)");
				XmlHelper.setAttributeValue(newNode, "toolid", "Veltevia Exporter");
				XmlHelper.setAttributeValue(newNode, "page", "");
				XmlHelper.setAttributeValue(newNode, "fillforeground", "-1");
				XmlHelper.setAttributeValue(newNode, "fillbackground", "-1");
				XmlHelper.setAttributeValue(newNode, "fontname", "Arial");
				XmlHelper.setAttributeValue(newNode, "fontstyle", "Regular");
				XmlHelper.setAttributeValue(newNode, "fontsize", "10");
				XmlHelper.setAttributeValue(newNode, "fontcolor", "");

				XmlHelper.setAttributeValue(newNode, "masteruniqueID", "{407E0CE1-08F3-4564-A63C-6138BB642324}");
				XmlHelper.setAttributeValue(newNode, "stencilname", "Lornerio_BPMN_stencil_v1.0.vss");

				XmlHelper.setAttributeValue(newNode, "isContainer", "True");
				XmlHelper.setAttributeValue(newNode, "BPMNType", "Pool");

				XmlHelper.setAttributeValue(newNode, "mappedid", "673C8923-C95C-478F-B218-9AE4F5A1E268");
				XmlHelper.setAttributeValue(newNode, "mappedname", "Pool");
				XmlHelper.setAttributeValue(newNode, "shouldexport", "True");

				XmlHelper.setAttributeValue(newNode, "isreference", "False");
				XmlHelper.setAttributeValue(newNode, "isactivity", "False");
				XmlHelper.setAttributeValue(newNode, "isjoinsplit", "False");
				XmlHelper.setAttributeValue(newNode, "nodecount", "0");

				nodesElement.AppendChild(newNode);
			}
		}

		/// <summary>
		/// Lane counterpart, with the same choice of target and fixed attributes and no isDefault
		/// attribute. Its containers element holds one entry that carries only the pool id.
		/// </summary>
		private static void addDefaultLane(XmlElement globalDoc, string poolID, string laneID, string laneName, int laneNewID, 
            bool global)
		{
			string selectProcessNodesXPath = "//processes/process/nodes";
			if (!global)
			{
				selectProcessNodesXPath = "./nodes";
			}

			XmlElement nodesElement = null;
			XmlNode newNode = null;

			nodesElement = (XmlElement)globalDoc.SelectSingleNode(selectProcessNodesXPath);
			if (nodesElement != null)
			{
                newNode = nodesElement.OwnerDocument.CreateElement("node");

                XmlHelper.setAttributeValue(newNode, "id", laneID);
                XmlHelper.setAttributeValue(newNode, "newid", laneNewID);
                XmlHelper.setAttributeValue(newNode, "visioid", "999998");
                XmlHelper.setAttributeValue(newNode, "originalname", "");
                XmlHelper.setAttributeValue(newNode, "text", laneName);
                XmlHelper.setAttributeValue(newNode, "xcenterpos", "1");
                XmlHelper.setAttributeValue(newNode, "ycenterpos", "1");
                XmlHelper.setAttributeValue(newNode, "height", "1");
                XmlHelper.setAttributeValue(newNode, "width", "1");
                XmlHelper.setAttributeValue(newNode, "shape", "Lane (Vertical)");
                XmlHelper.setAttributeValue(newNode, "universalname", "Lane (Vertical)");
                XmlHelper.setAttributeValue(newNode, "mastername", "Lane (Vertical)");
                XmlHelper.setAttributeValue(newNode, "toolid", "Veltevia Exporter");
                XmlHelper.setAttributeValue(newNode, "page", "");
                XmlHelper.setAttributeValue(newNode, "fillforeground", "-1");
                XmlHelper.setAttributeValue(newNode, "fillbackground", "-1");
                XmlHelper.setAttributeValue(newNode, "fontname", "Arial");
                XmlHelper.setAttributeValue(newNode, "fontstyle", "Regular");
                XmlHelper.setAttributeValue(newNode, "fontsize", "10");
                XmlHelper.setAttributeValue(newNode, "fontcolor", "");

                XmlHelper.setAttributeValue(newNode, "masteruniqueID", "{407E0CE1-08F3-4564-A63C-6138BB642324}");
                XmlHelper.setAttributeValue(newNode, "stencilname", "Lornerio_BPMN_stencil_v1.0.vss");

                XmlHelper.setAttributeValue(newNode, "isContainer", "True");
                XmlHelper.setAttributeValue(newNode, "BPMNType", "Lane");

                XmlHelper.setAttributeValue(newNode, "mappedid", "673C8923-C95C-478F-B218-9AE4F5A1E268");
                XmlHelper.setAttributeValue(newNode, "mappedname", "Lane");
                XmlHelper.setAttributeValue(newNode, "shouldexport", "True");

                XmlHelper.setAttributeValue(newNode, "isreference", "False");
                XmlHelper.setAttributeValue(newNode, "isactivity", "False");
                XmlHelper.setAttributeValue(newNode, "isjoinsplit", "False");
                XmlHelper.setAttributeValue(newNode, "nodecount", "0");

				nodesElement.AppendChild(newNode);
				newNode = nodesElement.OwnerDocument.CreateElement("containers");
				nodesElement.LastChild.AppendChild(newNode);
				newNode = nodesElement.OwnerDocument.CreateElement("container");
				// lane has to be able to point to a pool. so init always with a pool element
				XmlHelper.setAttributeValue(newNode, "id", poolID);
				nodesElement.LastChild.LastChild.AppendChild(newNode);
			}
		}

		/// <summary>
		/// Maps a few fixed master unique ids to a stencil file name. Surrounding braces are
		/// trimmed first, so {X} and X match alike, but the switch is case-sensitive. One id yields
		/// a base name completed with a units suffix; two ids yield unknown and true; any other id
		/// returns false with stencilname null. Null or empty input returns false at once.
		/// </summary>
		public static bool GetForcedStencil(string masterUniqueId, out string stencilname)
		{
			stencilname = null;
			if (masterUniqueId == null || masterUniqueId.Length == 0)
			{
				return false;
			}

			// TrimStart and TrimEnd remove every leading and trailing brace, not only one.
			masterUniqueId = masterUniqueId.TrimStart(new char[]{'{'});
			masterUniqueId = masterUniqueId.TrimEnd(new char[] { '}' });
			string sStencilBase = string.Empty;

			switch (masterUniqueId)
			{
				case "002A9108-0000-0000-8E40-00608CF305B2":
					sStencilBase = "BASFLO";
					break;
				case "1FC34F8A-0003-0000-8E40-00608CF305B2":
				case "1FC372B2-0003-0000-8E40-00608CF305B2":
					stencilname = "unknown";
					return true;
			}

			// Only the first case sets sStencilBase, so reaching this branch means that id
			// matched; other non-matching ids fall through to false.
			if (sStencilBase.Length > 0)
			{
				// A new ExportContext is built on each call to read Units. Exactly US selects the
				// _U suffix, and any other value selects _M.
				Engine.Context.ExportContext oBContext = new Engine.Context.ExportContext();
				if (oBContext.Units == "US")
				{
					stencilname = sStencilBase + "_U.VSS";
				}
				else
				{
					stencilname = sStencilBase + "_M.VSS";
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Reports which end of a one-dimensional annotation master stays unconnected: Begin for
		/// Annotation and Object callout, End for Category and Label. Every other name, including
		/// null, which matches no case, also gives Begin. Names are compared exactly, with case.
		/// </summary>
		public static enumConnectorsEnd getUnconnectedEndFor1DAnnotation(string sVisioMasterName)
		{
			enumConnectorsEnd unconnectedEnd = enumConnectorsEnd.Begin;
			switch (sVisioMasterName)
			{
				case "Annotation":
				case "Object callout":
					unconnectedEnd = enumConnectorsEnd.Begin;
					break;
				case "Category":
				case "Label":
					unconnectedEnd = enumConnectorsEnd.End;
					break;
			}
			return unconnectedEnd;
		}
	}
}
