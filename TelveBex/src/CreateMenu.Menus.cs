/*
 * Builds the add-in's Visio menu popup, toolbar and drawing-object context items, and attaches
 * their click handlers. The constructor creates the three contexts and subscribes the application
 * events. AddmnubarExportToMenuBar then fills the popup through AddMenuButton and AddEngineItem,
 * keeps each item in a mnuitm or mnubar field, and last of all sets visibility. SetToolbar and
 * AddAttributeEditingMenu build the toolbar and the context items. The ReRegister methods find
 * existing buttons by tag, point the fields at them again and attach each handler once by removing
 * it before adding it.
 */
using Visio = Microsoft.Office.Interop.Visio;
using Microsoft.Office.Core;

using TelveBex.Engine.Context;
using TelveBex.Utility.Language;
using TelveBex.Utility;

namespace TelveBex
{
    public partial class CreateMenu
    {
        /// <summary>
        /// Takes the application, reads the contexts and subscribes the application events whose
        /// handlers live in this class. The selection and mouse events are subscribed with the
        /// attribute context menu, which they drive.
        /// </summary>
        public CreateMenu( Visio.Application vsoApplication )
        {
            // The menu builders below read GuiContext, VendorContext and VelteviaContext, so all
            // three are created first.
            VelteviaContext = new ExportContext();
            VendorContext = new VendorContext();
            GuiContext = new GUIContext();

            // Export and import are single buttons until an Add*Bar method says otherwise.
            mExportIsButton = true;
            mImportIsButton = true;

            // SetVars runs before the subscriptions below, which go through TheApplication.
            SetVars(vsoApplication);

            TheApplication.DocumentCreated += TheApplication_DocumentCreated;
            TheApplication.DocumentOpened += TheApplication_DocumentOpened;
            TheApplication.BeforeQuit += visioApplication_BeforeQuit;
            TheApplication.VisioIsIdle += App_VisioIsIdle;
            TheApplication.NoEventsPending += App_NoEventsPending;
            TheApplication.BeforeShapeTextEdit += document_BeforeShapeTextEdit;
            TheApplication.ShapeExitedTextEdit += document_ShapeExitedTextEdit;
        }

        #region Menu Creation

        /// <summary>
        /// Fills the add-in popup: engine selection, export, import, validation, mapping, the
        /// FileNet advanced items, options, utilities, help and licence items. Visibility per
        /// vendor is set last by UpdateMenuForFileNet and ConfigureMenu.
        /// </summary>
        private void AddmnubarExportToMenuBar( CommandBars applicationCommandBars, CommandBarPopup menuPopup )
        {
            try
            {
                CommandBar cmdBar = menuPopup.CommandBar;

                // The engine list is offered only when more than one engine is shown.
                GuiContext.EngineCount = 0;
                GuiContext.CountEngines();
                // With one engine or none, the popup is not built and every engine-selection field
                // keeps its earlier value.
                if ( GuiContext.EngineCount > 1 )
                {
                    // The last argument marks the control as temporary, and leaving Before missing
                    // appends it at the end of the bar.
                    mnubarMultiEngine = cmdBar.Controls.Add(MsoControlType.msoControlPopup,
                        missing, missing, missing, true);
                    mnubarMultiEngine.Caption = GUILanguage.Instance.GetMessageString("tagMnuSelect");
                    mnubarMultiEngine.Tag = "Lornerio.MultiEngine";

                    // Casting to CommandBarPopup gives the sub-bar that holds the engine items.
                    CommandBar engineBar = ( (CommandBarPopup) mnubarMultiEngine ).CommandBar;
                    // Each call returns null when its Display flag is off, so any of these fields
                    // may be null after this block.
                    mnuitmXPDLSelect = AddEngineItem(engineBar, GuiContext.DisplayXPDLv2, "XPDL 2.0", "XPDL", "Lornerio.SetXPDL2", XPDL2_Select_Click);
                    mnuitmBPMNSelect = AddEngineItem(engineBar, GuiContext.DisplayBPMNv1, "BPMN 1.0", "BPMN", "Lornerio.SetBPMN1", BPMN1_Select_Click);
                    mnuitmBEPLSelect = AddEngineItem(engineBar, GuiContext.DisplayBPEL, "BPEL", "BPEL", "Lornerio.SetBPEL", BPEL_Select_Click);
                    mnuitmAdobeSelect = AddEngineItem(engineBar, GuiContext.DisplayAdobe, "Adobe", "Adobe", "Lornerio.SetAdobe", Adobe_Select_Click);
                    mnuitmAppianSelect = AddEngineItem(engineBar, GuiContext.DisplayAppian, "Appian", "Appian", "Lornerio.SetAppian", Appian_Select_Click);
                    mnuitmALVEROSelect = AddEngineItem(engineBar, GuiContext.DisplayALVERO, "ALVERO", "ALVERO", "Lornerio.SetALVERO", ALVERO_Select_Click);
                    mnuitmFileNetSelect = AddEngineItem(engineBar, GuiContext.DisplayFilenet, "FileNet", "FileNet", "Lornerio.SetFileNetXPDL", Filenet_Select_Click);
                    mnuitmFujitsuSelect = AddEngineItem(engineBar, GuiContext.DisplayFujitsu, "Fujitsu", "Fujitsu", "Lornerio.SetFujitsu", Fujitsu_Select_Click);
                    mnuitmGlobal360Select = AddEngineItem(engineBar, GuiContext.DisplayGlobal360, "Global 360", "Global360", "Lornerio.SetGlobal360", Global360_Select_Click);
                    mnuitmMetastormSelect = AddEngineItem(engineBar, GuiContext.DisplayMetastorm, "Metastorm", "Metastorm", "Lornerio.SetMetastorm", Metastorm_Select_Click);
                    mnuitmSavvionSelect = AddEngineItem(engineBar, GuiContext.DisplaySavvion, "Savvion", "Savvion", "Lornerio.SetSavvion", Savvion_Select_Click);
                    mnuitmTibcoSelect = AddEngineItem(engineBar, GuiContext.DisplayTibco, "Tibco", "Tibco", "Lornerio.SetTibco", Tibco_Select_Click);
                    // This caption comes from the language strings, and its vendor string has a
                    // space that AddEngineItem removes for its second comparison.
                    mnuitmTibcoStudioSelect = AddEngineItem(engineBar, GuiContext.DisplayTibcoStudio,
                        GUILanguage.Instance.GetMessageString("tagMnuExpTibcoStudio"), "Tibco Studio", "Lornerio.SetTibcoStudio", TibcoStudio_Select_Click);
                    mnuitmXMLSelect = AddEngineItem(engineBar, GuiContext.DisplayXML, "XML", "XML", "Lornerio.SetXML", XML_Select_Click);
                    mnuitmRTFSelect = AddEngineItem(engineBar, GuiContext.DisplayRTF, "RTF", "RTF", "Lornerio.SetRTF", RTF_Select_Click);
                    mnuitmCSVSelect = AddEngineItem(engineBar, GuiContext.DisplayCSV, "CSV", "CSV", "Lornerio.SetCSV", CSV_Select_Click);
                    mnuitmMSWordSelect = AddEngineItem(engineBar, GuiContext.DisplayMSWord, "MS Word", "MSWord", "Lornerio.SetMSWord", MSWord_Select_Click);
                }

                AddExport(menuPopup);
                // The same Import flag decides the import entry here, the import options item
                // below and the toolbar import buttons.
                if ( GuiContext.Import )
                {
                    AddImport(menuPopup);
                }

                if ( GuiContext.Validation )
                {
                    mnubarValidate = cmdBar.Controls.Add(MsoControlType.msoControlPopup,
                        missing, missing, missing, true);
                    mnubarValidate.Caption = GUILanguage.Instance.GetMessageString("tagMnuValidate");
                    mnubarValidate.Tag = TAG_LORNERIO_VALIDATE;

                    CommandBar validateBar = ( (CommandBarPopup) mnubarValidate ).CommandBar;
                    if ( GuiContext.BPMN_Validation )
                    {
                        // The lines, mapping and all-checks items below are added whether or not
                        // this first validation item is.
                        mnuitmBPMNValidate = AddMenuButton(validateBar, "tagMnuValidateBPMN", "Lornerio.ValidateBPMN", Validate_BPMN_Click);
                    }
                    mnuitmLineValidate = AddMenuButton(validateBar, "tagMnuValidateLines", "Lornerio.ValidateLines", Validate_Line_Click);
                    mnuitmMappingValidate = AddMenuButton(validateBar, "tagMnuValidateMapping", "Lornerio.ValidateMapping", Validate_Mapping_Click);
                    mnuitmValidateAll = AddMenuButton(validateBar, "tagMnuValidateAll", TAG_LORNERIO_VALIDATE_ALL, Button_ValidateAll_Click);

                    // FileNet has one validate item in place of the popup.
                    mnuitmValidateFN = AddMenuButton(cmdBar, "tagMnuValidate", TAG_LORNERIO_VALIDATE_FN, Button_ValidateAll_Click);
                }

                // Mapping, options and help each get two items, an ordinary one and one with an
                // _FN tag, and both items of a pair share one handler.
                mnuitmMapping = AddMenuButton(cmdBar, "tagMnuMapping", TAG_LORNERIO_MAPPING, Mapping_Click);

                // FileNet reaches the export and import options, mapping and application options
                // through this popup.
                mnubarAdvancedOptions = cmdBar.Controls.Add(MsoControlType.msoControlPopup,
                    missing, missing, missing, true);
                mnubarAdvancedOptions.Caption = GUILanguage.Instance.GetMessageString("tagAdvanced");
                mnubarAdvancedOptions.Tag = TAG_LORNERIO_ADVANCED;

                CommandBar advancedBar = ( (CommandBarPopup) mnubarAdvancedOptions ).CommandBar;
                mnuitmExportOptions = AddMenuButton(advancedBar, "tagMnuExportOptions", "Lornerio.ExportOptions", Button_ExportOptions_Click);
                if ( GuiContext.Import )
                {
                    // Without import, the advanced popup holds only the export options, mapping
                    // and application options items.
                    mnuitmImportOptions = AddMenuButton(advancedBar, "tagMnuImportOptions", "Lornerio.ImportOptions", Button_ImportOptions_Click);
                }
                mnuitmMappingFN = AddMenuButton(advancedBar, "tagMnuMapping", TAG_LORNERIO_MAPPING_FN, Mapping_Click);
                mnuitmOptionsFN = AddMenuButton(advancedBar, "tagMnuAppOptions", TAG_LORNERIO_OPTIONS_FN, Options_Click);

                mnuitmConfigALVERO = AddMenuButton(cmdBar, "tagMnuConfigALVERO", "Lornerio.ConfigALVERO", ConfigALVERO_Click);
                mnuitmOptions = AddMenuButton(cmdBar, "tagMnuOptions", TAG_LORNERIO_OPTIONS, Options_Click);

                if ( GuiContext.Utilities )
                {
                    AddPopupUtilities(cmdBar, GuiContext);
                }

                mnuitmHelp = AddMenuButton(cmdBar, "tagMnuHelp", TAG_LORNERIO_HELP, Help_Click);
                mnuitmHelpFN = AddMenuButton(cmdBar, "tagMnuHelp", TAG_LORNERIO_HELP_FN, Help_Click);
                mnuitmOnline = AddMenuButton(cmdBar, "tagMnuZynOnline", "Lornerio.Online", LornerioOnline_Click);
                mnuitmVendOnline = AddMenuButton(cmdBar, "tagMnuVendOnline", "Lornerio.VendOnline", VendorOnline_Click);
                mnuitmContact = AddMenuButton(cmdBar, "tagMnuZynContact", "Lornerio.Contact", ContactLornerio_Click);
                if ( GuiContext.LicenseCheck )
                {
                    mnuitmActivate = AddMenuButton(cmdBar, "tagMnuActivate", "Lornerio.Activate", ActivateProduct_Click);
                }
                mnuitmAbout = AddMenuButton(cmdBar, "tagMnuAbout", "Lornerio.About", About_Click);

                // Both run after every item has been created, so the fields they read are already
                // set.
                UpdateMenuForFileNet();
                ConfigureMenu();
            }
            catch ( VelteviaException oex )
            {
                // The error is traced and then rethrown to the caller.
                oex.TraceError();
                throw oex;
            }
            catch ( System.Exception ex )
            {
                // Any other exception is wrapped, processed, and the wrapper is thrown.
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Adds a button at the end of the bar, captioned from the language strings.
        /// </summary>
        private CommandBarButton AddMenuButton( CommandBar cmdBar, string captionName, string tag,
            _CommandBarButtonEvents_ClickEventHandler clickHandler )
        {
            // Appends a temporary button at the end of the bar.
            CommandBarButton button = (CommandBarButton) cmdBar.Controls.Add(
                MsoControlType.msoControlButton, missing, missing, missing, true);
            button.Caption = GUILanguage.Instance.GetMessageString(captionName);
            button.Tag = tag;
            // The handler is attached directly. The ReRegister methods later remove and add it
            // again so that it runs only once.
            button.Click += clickHandler;
            return button;
        }

        /// <summary>
        /// Adds one engine-selection item when the engine is shown. The current vendor's item gets
        /// the selection mark, and its tag is kept for MarkCurrentEngine.
        /// </summary>
        private CommandBarButton AddEngineItem( CommandBar cmdBar, bool display, string caption, string vendor,
            string tag, _CommandBarButtonEvents_ClickEventHandler clickHandler )
        {
            if ( !display )
            {
                return null;
            }

            CommandBarButton button = (CommandBarButton) cmdBar.Controls.Add(
                MsoControlType.msoControlButton, missing, missing, missing, true);
            button.Caption = caption;
            button.Tag = tag;
            button.Click += clickHandler;

            // Tibco Studio is also written without the space.
            if ( vendor == VelteviaContext.CurrentVendor || vendor.Replace(" ", "") == VelteviaContext.CurrentVendor )
            {
                button.FaceId = 6290;
                // Only the matching item gets the mark, so with no match currentSelectItemTag
                // keeps its earlier value.
                currentSelectItemTag = tag;
            }
            return button;
        }

        private void AddExportButton( CommandBarPopup menuPopup )
        {
            mExportIsButton = true;

            // Both buttons exist; ConfigureMenu shows the one that fits the vendor.
            mnubarExport = mnuitmCurrentExport = (CommandBarButton) menuPopup.Controls.Add(
                MsoControlType.msoControlButton, missing, missing, missing, true);
            mnuitmCurrentExport.Tag = TAG_LORNERIO_EXPORT;
            UpdateExportButton(TAG_LORNERIO_EXPORT);

            // Both export buttons are created every time, each with its own tag so it can be found
            // again by tag.
            mnuitmCurrentExportALVERO = (CommandBarButton) menuPopup.Controls.Add(
                MsoControlType.msoControlButton, missing, missing, missing, true);
            mnuitmCurrentExportALVERO.Tag = TAG_LORNERIO_EXPORT_ALVERO;
            UpdateExportButton(TAG_LORNERIO_EXPORT_ALVERO);
        }

        private void AddImportButton( CommandBarPopup menuPopup )
        {
            mImportIsButton = true;

            // Same pattern as AddExportButton: two import buttons, the first also kept in
            // mnubarImport.
            mnubarImport = mnuitmCurrentImport = (CommandBarButton) menuPopup.Controls.Add(
                MsoControlType.msoControlButton, missing, missing, missing, true);
            mnuitmCurrentImport.Tag = TAG_LORNERIO_IMPORT;
            UpdateImportButton(TAG_LORNERIO_IMPORT);

            mnuitmCurrentImportALVERO = (CommandBarButton) menuPopup.Controls.Add(
                MsoControlType.msoControlButton, missing, missing, missing, true);
            mnuitmCurrentImportALVERO.Tag = TAG_LORNERIO_IMPORT_ALVERO;
            UpdateImportButton(TAG_LORNERIO_IMPORT_ALVERO);
        }

        private void PopulatePopupUtilities( CommandBar cmdBar, GUIContext currentGuiContext )
        {
            // Appends the six utility buttons to cmdBar in menu order, each with its own tag
            // constant.
            mnuitmCloseAllDiagrams = AddMenuButton(cmdBar, "tagMnuCloseAllDiagrams", TAG_LORNERIO_UTILITIES_CLOSE_DIAGRAMS, Utilities_Close_Diagrams_Click);
            mnuitmCloseAllStencils = AddMenuButton(cmdBar, "tagMnuCloseAllStencils", TAG_LORNERIO_UTILITIES_CLOSE_STENCILS, Utilities_Close_Stencils_Click);
            mnuitmAddNewPages = AddMenuButton(cmdBar, "tagMnuAddNewPages", TAG_LORNERIO_UTILITIES_ADD_PAGES, Utilities_Add_Pages_Click);
            mnuitmExportToImage = AddMenuButton(cmdBar, "tagMnuExportToImage", TAG_LORNERIO_UTILITIES_EXPORT_TO_IMAGE, Utilities_Export_To_Image_Click);
            mnuitmGoToPage = AddMenuButton(cmdBar, "tagMnuGoToPage", TAG_LORNERIO_UTILITIES_GOTO_PAGE, Utilities_GoTo_Page_Click);
            mnuitmShapeSubstitute = AddMenuButton(cmdBar, "tagMnuShapeSubstitute", TAG_LORNERIO_UTILITIES_SHAPE_SUBSTITUTE, Utilities_Shape_Substitute_Click);
        }

        /// <summary>
        /// Builds the add-in toolbar, named after the vendor, or refills it when it is already
        /// there.
        /// </summary>
        private void SetToolbar( bool bTemporary )
        {
            toolbarZyn = null;
            // There is no break, so if two bars share the vendor's display name, the last one
            // found is used.
            foreach ( CommandBar cmdBar in applicationCommandBars )
            {
                if ( cmdBar.Name == VendorContext.DisplayName )
                {
                    toolbarZyn = cmdBar;
                }
            }

            if ( toolbarZyn == null )
            {
                // A new bar goes at the top, is not a menu bar, and lasts beyond this session only
                // when bTemporary is false.
                toolbarZyn = applicationCommandBars.Add(VendorContext.DisplayName, MsoBarPosition.msoBarTop, false, bTemporary);
            }
            else
            {
                // An existing bar is reset before its buttons are added again.
                toolbarZyn.Reset();
            }

            // Toolbar buttons carry a null tag, so they are reached only through the tb fields.
            tbExport = AddMenuButton(toolbarZyn, "tagMnuExport", null, tbExport_Click);
            tbExportOptions = AddMenuButton(toolbarZyn, "tagMnuExportOptions", null, tbExportOptions_Click);
            if ( GuiContext.Import )
            {
                tbImport = AddMenuButton(toolbarZyn, "tagMnuImport", null, tbImport_Click);
                tbImportOptions = AddMenuButton(toolbarZyn, "tagMnuImportOptions", null, tbImportOptions_Click);
            }
            tbMapping = AddMenuButton(toolbarZyn, "tagMnuMapping", null, tbMapping_Click);
            if ( GuiContext.Validation )
            {
                tbValidation = AddMenuButton(toolbarZyn, "tagMnuValidateAll", null, tbValidation_Click);
            }
            tbHelp = AddMenuButton(toolbarZyn, "tagMnuHelp", null, tbHelp_Click);

            // The bar is shown whether it was found or newly created.
            toolbarZyn.Visible = true;
        }

        /// <summary>
        /// Adds the shape, file and process attribute items to the drawing-object context menu,
        /// once per session. Items left by an earlier load are removed first.
        /// </summary>
        public void AddAttributeEditingMenu()
        {
            try
            {
                // The flag blocks a second run in the same session, and with it a second
                // subscription of the two events below.
                if ( _bAttrMenuAdded )
                {
                    return;
                }

                CommandBar cmdBarDrwObjSel = GetDrawObjSelectedCmdBar();
                if ( cmdBarDrwObjSel == null )
                {
                    // The flag stays false here, so a later call tries again.
                    return;
                }

                // AddContextMenuButton attaches no handler. ReRegisterEditAttributes_Click finds
                // the three new buttons by tag and attaches one handler to each.
                mnuEditAttributes = AddContextMenuButton(cmdBarDrwObjSel, "ShapeContext", "tagMnuEditVelteviaAttributes");
                mnuEditFileAttributes = AddContextMenuButton(cmdBarDrwObjSel, "FileContext", "titlePackageAttributes");
                mnuEditProcessAttributes = AddContextMenuButton(cmdBarDrwObjSel, "ProcessContext", "titleProcessAttributes");
                ReRegisterEditAttributes_Click(cmdBarDrwObjSel);

                // The context items follow the selection.
                TheApplication.SelectionChanged += app_SelectionChanged;
                TheApplication.MouseDown += app_MouseDown;

                // Set only after both events are subscribed, so an exception earlier in this
                // method leaves it false.
                _bAttrMenuAdded = true;
            }
            catch ( VelteviaException oex )
            {
                oex.TraceError();
            }
            catch ( System.Exception ex )
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }

        private CommandBarButton AddContextMenuButton( CommandBar cmdBarDrwObjSel, string tag, string captionName )
        {
            // FindControl looks for a button with this tag. The result, or null, is handed to
            // DeleteAllOldMenuButtons together with the tag.
            CommandBarButton menuItem = (CommandBarButton) cmdBarDrwObjSel.FindControl(
                MsoControlType.msoControlButton, missing, tag, missing, missing);
            DeleteAllOldMenuButtons(cmdBarDrwObjSel, menuItem, tag);

            // The new button is appended as temporary and replaces whatever was just removed.
            menuItem = (CommandBarButton) cmdBarDrwObjSel.Controls.Add(
                MsoControlType.msoControlButton, missing, missing, missing, true);
            menuItem.Caption = GUILanguage.Instance.GetMessageString(captionName);
            menuItem.Tag = tag;
            return menuItem;
        }

        #endregion // Menu Creation

        #region Click Re-registration

        /// <summary>
        /// Attaches the handler to the button exactly once: a copy attached earlier is removed
        /// first.
        /// </summary>
        private static _CommandBarButtonEvents_ClickEventHandler ReRegisterClick( CommandBarButton button,
            _CommandBarButtonEvents_ClickEventHandler clickHandler )
        {
            // Removing a handler that is not attached changes nothing, so this is harmless on a
            // new button.
            button.Click -= clickHandler;
            button.Click += clickHandler;
            // The handler is returned so that callers can keep it in their evt_ fields.
            return clickHandler;
        }

        private void ReRegister_Export_Click( string tag )
        {
            CommandBarButton button = GetCmdBarItemFromTag(tag);
            // If no button has the tag, the fields keep their old values.
            if ( button == null )
            {
                return;
            }

            // The second export tag refreshes its own pair of fields, and any other tag refreshes
            // the plain export pair. Both pairs use Button_Export_Click.
            if ( tag == TAG_LORNERIO_EXPORT_ALVERO )
            {
                mnuitmCurrentExportALVERO = button;
                evt_mnuitmCurrentExportALVERO = ReRegisterClick(button, Button_Export_Click);
            }
            else
            {
                mnuitmCurrentExport = button;
                evt_mnuitmCurrentExport = ReRegisterClick(button, Button_Export_Click);
            }
        }

        private void ReRegister_Import_Click( string tag )
        {
            CommandBarButton button = GetCmdBarItemFromTag(tag);
            if ( button == null )
            {
                return;
            }

            // Same split as for export: the second import tag, or any other tag for the plain
            // import button, with Button_Import_Click for both.
            if ( tag == TAG_LORNERIO_IMPORT_ALVERO )
            {
                mnuitmCurrentImportALVERO = button;
                evt_mnuitmCurrentImportALVERO = ReRegisterClick(button, Button_Import_Click);
            }
            else
            {
                mnuitmCurrentImport = button;
                evt_mnuitmCurrentImport = ReRegisterClick(button, Button_Import_Click);
            }
        }

        private void ReRegister_VendorOnline_Click()
        {
            CommandBarButton button = GetCmdBarItemFromTag("Lornerio.VendOnline");
            if ( button != null )
            {
                mnuitmVendOnline = button;
                // Unlike the export and import methods, the returned handler is not stored here.
                ReRegisterClick(button, VendorOnline_Click);
            }
        }

        private void ReRegisterEditAttributes_Click( CommandBar cmdbarContext )
        {
            // Each of the three tags is looked up on its own, so a missing button is skipped
            // without affecting the other two.
            CommandBarButton button = (CommandBarButton) cmdbarContext.FindControl(
                MsoControlType.msoControlButton, missing, "ShapeContext", missing, missing);
            if ( button != null )
            {
                ReRegisterClick(button, mnuEditAttributes_Click);
            }

            button = (CommandBarButton) cmdbarContext.FindControl(
                MsoControlType.msoControlButton, missing, "FileContext", missing, missing);
            if ( button != null )
            {
                ReRegisterClick(button, mnuEditFileAttributes_Click);
            }

            button = (CommandBarButton) cmdbarContext.FindControl(
                MsoControlType.msoControlButton, missing, "ProcessContext", missing, missing);
            if ( button != null )
            {
                ReRegisterClick(button, mnuEditProcessAttributes_Click);
            }
        }

        #endregion // Click Re-registration
    }
}
