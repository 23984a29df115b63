/*
 * Classifies one drawing shape that is already held as an XML element node. It writes a BPMN type
 * label and a container flag onto that node and rescales the geometry of container-like shapes.
 * The caller passes whether the shape comes from a predefined master and which special master it
 * matches. A shape not from a predefined master, or any enum value without its own case, ends up
 * as a non-container labelled Unknown. Container kinds (expanded sub-processes, transactions,
 * pools, lanes and the holder masters) have their width and height multiplied by the expansion
 * factor, read and written back through the class's node getters and setters. Functional bands
 * also read Visio user cells, replace one dimension with the band's displayed length and shift the
 * node centre so one edge stays where it was.
 */
using System;
using System.Xml;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

using Microsoft.Office.Interop.Visio;

#pragma warning disable 0168



namespace TelveBex.Engine.Structure {
    /// <summary>
    /// Summary description for Structure.
    /// </summary>
    public partial class Structure {
        #region Other Support for Drawings-Comparison

        /// <summary>
        /// This will transform the specified Shape in an element Node
        /// of type BPMN in the tree
        /// </summary>
        /// <param name="nodeElement"></param>
        /// <param name="curShape"></param>
        /// <param name="expFactor"></param>
        /// <param name="isPredefinedMaster"></param>
        /// <param name="enumIdentity"></param>
        private void setBPMNTypeAttribute(XmlElement nodeElement, Microsoft.Office.Interop.Visio.Shape curShape, double expFactor,
                                            bool isPredefinedMaster, TelveBex.Partner.Shapes.IDSheetShape_SpecialMaster enumIdentity) {
            // The predefined-master flag is checked before the enum, so when it is false both
            // enumIdentity and curShape are ignored. The node keeps exactly the size and position
            // already stored on it.
            if (isPredefinedMaster == false) {
                // This handles all "Unknown/GRAPHIC" types, including EMFs, CAD drawings,
                // and many other objects.
                setNodeIsContainer(nodeElement, false);
                // Unknown is the same label the default case writes, so the label alone does not
                // tell a non-master graphic apart from an unrecognised master.
                setNodeBPMNType(nodeElement, "Unknown");
                // Returning here skips the switch entirely, so no expansion factor is applied to
                // such shapes, however large they are.
                return;
            }

            // deltaX and deltaY hold the recomputed centre coordinates of a functional band. Each
            // is overwritten with the node's current centre before it is adjusted, so these
            // starting values never reach the node.
            double deltaX = 1.0;
            double deltaY = 0.0;

            // fieldTypeVal receives the raw formula text of the band's User.Type cell. The four
            // size locals are assigned only inside the matching band branch and are read nowhere
            // else.
            string fieldTypeVal = "";
            double displayW, displayH, originalW, originalH;

            // Each case writes the container flag before the type label, and container cases then
            // scale width and height. Non-container cases leave size and position as they were.
            // Several enum values collapse to one label (both pool orientations become Pool, both
            // lane orientations become Lane), so orientation cannot be recovered from the label.
            switch (enumIdentity) {
                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Start:
                    // Event shapes of every family (start, intermediate and end) are marked
                    // non-container and keep their stored geometry. The label is the event family,
                    // followed by the trigger in parentheses where there is one.
                    setNodeIsContainer(nodeElement, false);
                    // Labels are written verbatim, spaces and parentheses included, so anything
                    // matching on them needs exactly the same text, such as Start (Message) rather
                    // than Start(Message).
                    setNodeBPMNType(nodeElement, "Start");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Start_Message:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Start (Message)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Start_Timer:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Start (Timer)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Start_Rule:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Start (Rule)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Start_Link:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Start (Link)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Start_Multiple:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Start (Multiple)");
                    break;

                // Intermediate events follow the same pattern as start events. The plain
                // Intermediate label is a different string from each of its parenthesised
                // variants.
                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Intermediate:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Intermediate");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Intermediate_Message:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Intermediate (Message)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Intermediate_Timer:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Intermediate (Timer)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Intermediate_Error:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Intermediate (Error)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Intermediate_Cancel:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Intermediate (Cancel)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Intermediate_Compensation:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Intermediate (Compensation)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Intermediate_Rule:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Intermediate (Rule)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Intermediate_Link:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Intermediate (Link)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Intermediate_Multiple:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Intermediate (Multiple)");
                    break;

                // End events, including End (Terminate), keep the node's original dimensions.
                // Terminate appears only as an end variant in this switch; start and intermediate
                // events have no such case.
                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_End:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "End");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_End_Message:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "End (Message)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_End_Error:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "End (Error)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_End_Cancel:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "End (Cancel)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_End_Compensation:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "End (Compensation)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_End_Link:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "End (Link)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_End_Multiple:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "End (Multiple)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_End_Terminate:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "End (Terminate)");
                    break;

                // Tasks are non-containers whatever their loop, multi-instance or compensation
                // markers. Combined markers are joined in a fixed order inside the parentheses, as
                // in Task (Looping, Compensation), with Looping or Multiple always before
                // Compensation.
                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Task:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Task");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Task_Compensation:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Task (Compensation)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Task_Looping:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Task (Looping)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Task_Looping_Compensation:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Task (Looping, Compensation)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Task_Multiple:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Task (Multiple)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Task_Multiple_Compensation:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Task (Multiple, Compensation)");
                    break;

                // Collapsed sub-processes are marked non-container and are not scaled, unlike the
                // expanded sub-processes below, even though they carry the same marker
                // combinations. Markers are ordered Looping or Multiple, then Ad-Hoc, then
                // Compensation.
                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Collapsed Sub-Process");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Ad_Hoc:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Collapsed Sub-Process (Ad-Hoc)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Compensation:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Collapsed Sub-Process (Compensation)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Ad_Hoc_Compensation:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Collapsed Sub-Process (Ad-Hoc, Compensation)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Looping:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Collapsed Sub-Process (Looping)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Looping_Ad_Hoc:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Collapsed Sub-Process (Looping, Ad-Hoc)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Looping_Compensation:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Collapsed Sub-Process (Looping, Compensation)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Looping_Ad_Hoc_Compensation:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Collapsed Sub-Process (Looping, Ad-Hoc, Compensation)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Multiple:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Collapsed Sub-Process (Multiple)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Multiple_Ad_Hoc:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Collapsed Sub-Process (Multiple, Ad-Hoc)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Multiple_Compensation:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Collapsed Sub-Process (Multiple, Compensation)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Collapsed_Sub_Process_Multiple_Ad_Hoc_Compensation:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Collapsed Sub-Process (Multiple, Ad-Hoc, Compensation)");
                    break;

                // Expanded sub-processes are containers, so their box grows by expFactor. The
                // current width is read before the new one is written: with a stored width of 2.0
                // and expFactor 1.5, the node ends at 3.0.
                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Expanded Sub-Process");
                    // Width and height are scaled by the same factor, which keeps the aspect
                    // ratio. An expFactor of 1.0 leaves the box unchanged, and 0.0 would shrink it
                    // to zero size.
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Ad_Hoc:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Expanded Sub-Process (Ad-Hoc)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Compensation:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Expanded Sub-Process (Compensation)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Ad_Hoc_Compensation:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Expanded Sub-Process (Ad-Hoc, Compensation)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Looping:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Expanded Sub-Process (Looping)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Looping_Ad_Hoc:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Expanded Sub-Process (Looping, Ad-Hoc)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Looping_Compensation:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Expanded Sub-Process (Looping, Compensation)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Looping_Ad_Hoc_Compensation:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Expanded Sub-Process (Looping, Ad-Hoc, Compensation)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Multiple:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Expanded Sub-Process (Multiple)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Multiple_Ad_Hoc:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Expanded Sub-Process (Multiple, Ad-Hoc)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Multiple_Compensation:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Expanded Sub-Process (Multiple, Compensation)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Expanded_Sub_Process_Multiple_Ad_Hoc_Compensation:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Expanded Sub-Process (Multiple, Ad-Hoc, Compensation)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                // Transactions get the same container flag and scaling as expanded sub-processes,
                // with the same set of marker suffixes in the same order.
                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Transaction:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Transaction");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Transaction_Ad_Hoc:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Transaction (Ad-Hoc)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Transaction_Compensation:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Transaction (Compensation)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Transaction_Ad_Hoc_Compensation:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Transaction (Ad-Hoc, Compensation)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Transaction_Looping:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Transaction (Looping)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Transaction_Looping_Ad_Hoc:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Transaction (Looping, Ad-Hoc)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Transaction_Looping_Compensation:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Transaction (Looping, Compensation)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Transaction_Looping_Ad_Hoc_Compensation:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Transaction (Looping, Ad-Hoc, Compensation)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Transaction_Multiple:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Transaction (Multiple)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Transaction_Multiple_Ad_Hoc:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Transaction (Multiple, Ad-Hoc)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Transaction_Multiple_Compensation:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Transaction (Multiple, Compensation)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Transaction_Multiple_Ad_Hoc_Compensation:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Transaction (Multiple, Ad-Hoc, Compensation)");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                // Gateways are non-containers. The exclusive gateway is split by whether its
                // decision is data-based or event-based, which gives two separate labels.
                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Exclusive_XOR_Data_Based:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Exclusive XOR (Data-Based)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Exclusive_XOR_Event_Based:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Exclusive XOR (Event-Based)");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Inclusive_OR:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Inclusive OR");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Parallel_AND:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Parallel AND");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Complex:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Complex");
                    break;

                // Connector masters for sequence flows, message flows and associations are
                // classified here as well. Only the label tells them apart; no size or position is
                // touched.
                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Normal_Flow:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Normal Flow");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Uncontrolled_Flow:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Uncontrolled Flow");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Conditional_Flow:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Conditional Flow");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Default_Flow:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Default Flow");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Exception_Flow:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Exception Flow");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Compensation_Association:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Compensation Association");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Message_Flow:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Message Flow");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Association:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Association");
                    break;

                // Vertical and horizontal pools both become a container labelled Pool and are
                // scaled the same way, so orientation is not recorded on the node.
                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Pool_Vertical:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Pool");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Pool_Horizontal:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Pool");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                // Lanes mirror pools: either orientation becomes a scaled container labelled Lane.
                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Lane_Vertical:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Lane");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Lane_Horizontal:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Lane");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                // Data objects, process breaks and off-page connectors are non-containers with
                // unchanged geometry.
                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Data_Object:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Data Object");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Process_Break:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Process Break");
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Off_Page_Connector:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Off-Page Connector");
                    break;

                // Group is labelled but still marked non-container, so this method does not mark
                // it as holding the shapes it surrounds.
                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Group:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Group");
                    break;

                // Text annotations are non-containers. This method neither reads nor stores any
                // text the shape carries.
                case Partner.Shapes.IDSheetShape_SpecialMaster.ZBPMN_Text_Annotation:
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Text Annotation");
                    break;

                // A functional band is first marked as a Lane container, before its kind is known.
                // If the kind turns out to be neither horizontal nor vertical, the default branch
                // runs afterwards and sets the flag to false and the label to Unknown. An
                // unrecognised band therefore ends up like an unknown shape, with no scaling.
                case Partner.Shapes.IDSheetShape_SpecialMaster.CFFS_FunctionalBand:
                    setNodeIsContainer(nodeElement, true);
                    setNodeBPMNType(nodeElement, "Lane");
                    // FormulaU returns the cell's formula text, not its evaluated value, so a
                    // string literal comes back wrapped in double quotes; that is why the
                    // comparisons below include escaped quote characters. If the shape lacks a
                    // User.Type cell, Visio raises an exception here rather than falling through
                    // to default.
                    fieldTypeVal = curShape.Cells["User.Type"].FormulaU;
                    // With ignoreCase false the comparison is case-sensitive and returns 0 only
                    // for equal text, so a formula that differs only in letter case falls through
                    // to default.
                    if (string.Compare(fieldTypeVal, "\":hzband:region:\"", false) == 0) {
                        // For Horizontal Band, the icon is Vertical
                        displayW = curShape.Cells["User.Blength"].ResultIU;
                        // The width is replaced rather than scaled: it becomes the band length
                        // from User.Blength, read in internal units via ResultIU and then
                        // multiplied by expFactor.
                        setNodeWidth(nodeElement, expFactor * displayW);
                        // User.Lwidth supplies the original width. The difference between
                        // displayed and original width drives the centre shift below.
                        originalW = curShape.Cells["User.Lwidth"].ResultIU;
                        // The centre is read after the width has been rewritten, and the shift is
                        // computed from the two cell values, not from the node's new width.
                        deltaX = this.getNodeXCenterPos(nodeElement);
                        // Half the extra width is added to the centre, so the box grows to the
                        // right. Example with expFactor 1.0: centre x 5.0, Blength 8.0 and Lwidth
                        // 2.0 give width 8.0 and centre 5.0 + (8.0 - 2.0) / 2 = 8.0. If the node
                        // was 2.0 wide before, its left edge stays at 4.0.
                        deltaX += expFactor * (displayW - originalW) / 2.0;
                        setNodeXCenterPos(nodeElement, deltaX);
                        // Height is scaled from the node's stored value, not read from a cell, so
                        // only the width comes from the band geometry.
                        setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                        // Breaking inside the branch leaves the whole switch, so the goto default
                        // below runs only when neither band type matched.
                        break;
                    } else if (string.Compare(fieldTypeVal, "\":vtband:region:\"", false) == 0) {
                        // For Vertical Band, the icon is Horizontal
                        displayH = curShape.Cells["User.BHeight"].ResultIU;
                        // For vertical bands the roles swap: height comes from User.BHeight in
                        // internal units, multiplied by expFactor.
                        setNodeHeight(nodeElement, expFactor * displayH);
                        originalH = curShape.Cells["User.Lheight"].ResultIU;
                        deltaY = this.getNodeYCenterPos(nodeElement);
                        // The shift is original minus displayed height, the opposite sign to the
                        // horizontal case, so a taller band moves its centre to a lower y. Example
                        // with expFactor 1.0: centre y 4.0, Lheight 2.0 and BHeight 6.0 give
                        // centre 4.0 + (2.0 - 6.0) / 2 = 2.0. If the node was 2.0 high before, its
                        // upper edge stays at 5.0.
                        deltaY += expFactor * (originalH - displayH) / 2.0;
                        setNodeYCenterPos(nodeElement, deltaY);
                        // Width is scaled from the node's stored value, so only the height comes
                        // from the band geometry.
                        setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                        break;
                    }
                    // otherwise, we want to default the next segment
                    // because we don't know what kind of
                    // functional band it is.
                    goto default;

                // Horizontal and vertical holders both become a scaled container labelled Pool,
                // the same result as the BPMN pool masters.
                case Partner.Shapes.IDSheetShape_SpecialMaster.CFFS_HorizontalHolder:
                    setNodeIsContainer(nodeElement, true);

                    setNodeBPMNType(nodeElement, "Pool");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                case Partner.Shapes.IDSheetShape_SpecialMaster.CFFS_VerticalHolder:
                    setNodeIsContainer(nodeElement, true);

                    setNodeBPMNType(nodeElement, "Pool");
                    setNodeWidth(nodeElement, expFactor * this.getNodeWidth(nodeElement));
                    setNodeHeight(nodeElement, expFactor * this.getNodeHeight(nodeElement));
                    break;

                // Any enum value without a case here, and a functional band whose type formula
                // matched neither band, becomes a non-container labelled Unknown with no scaling
                // or repositioning.
                default:
                    // Takes care of CFFS_SeparatorVertical, etc.
                    setNodeIsContainer(nodeElement, false);
                    setNodeBPMNType(nodeElement, "Unknown");
                    break;
            }
        }

        #endregion
    }
}
