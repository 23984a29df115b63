/*
 * Builds and maintains the add-in's popup on Visio's active menu bar, translates its captions, and
 * dispatches menu, toolbar and drawing context-menu clicks to export, import, validation, mapping
 * and utility dialogs. SetVars copies the application into the static _App and refreshes the
 * cached document, pages and active page, so it must run before AddMenuToMenuBar or any static
 * helper that reads _App. An export click passes a per-click guard into DoVendorClick, which
 * checks for shapes, gathers page-range settings through SetExtractParameters, picks an exporter
 * by vendor key, writes the file, then offers a report and updates the log. An engine-select click
 * goes through MarkCurrentEngine, which resets the static vendor flags, saves and reloads the
 * vendor configuration, and refreshes captions and item visibility in a fixed order. The idle and
 * no-events-pending notifications clear every per-click guard so the next click is handled again.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Visio = Microsoft.Office.Interop.Visio;
using Microsoft.Office.Core;

using TelveBex.Engine.Attributes;
using TelveBex.Engine.Context;
using TelveBex.Engine.Structure;
using TelveBex.Engine;
using TelveBex.Reporting.HTML;
using TelveBex.Reporting;
using TelveBex.Utility.Language;
using Process = System.Diagnostics.Process;
using TelveBex.Partner.Export;
using TelveBex.Partner.Import;
using TelveBex.Partner.Shapes;
using TelveBex.Utility;

namespace TelveBex
{
    public partial class CreateMenu
    {
        /// <summary>
        /// Menu fields are filled in elsewhere in this partial class; the handlers here assume the
        /// ones they touch already exist.
        /// </summary>
        private CommandBarControl mnubarMultiEngine;
        private CommandBarControl mnubarExport;
        /// <summary>
        /// ActivateProduct_Click sets Enabled on this popup and on several buttons below without
        /// null checks, so each of those fields must be assigned before a successful activation
        /// reaches that handler.
        /// </summary>
        private CommandBarControl mnubarImport;
        private CommandBarControl mnubarValidate;
        private CommandBarControl mnubarAdvancedOptions;
        private CommandBarControl mnubarUtilities;
        private CommandBarButton mnuitmMapping;
        private CommandBarButton mnuitmMappingFN;
        private CommandBarButton mnuitmOptions;
        private CommandBarButton mnuitmOptionsFN;
        private CommandBarButton mnuitmExportOptions;
        private CommandBarButton mnuitmImportOptions;
        private CommandBarButton mnuitmHelp;
        private CommandBarButton mnuitmHelpFN;
        private CommandBarButton mnuitmOnline;
        private CommandBarButton mnuitmVendOnline;
        private CommandBarButton mnuitmContact;
        private CommandBarButton mnuitmActivate;
        private CommandBarButton mnuitmAbout;
        private CommandBarButton mnuitmUtilities;
        private CommandBarButton mnuitmCloseAllDiagrams;
        private CommandBarButton mnuitmCloseAllStencils;
        private CommandBarButton mnuitmAddNewPages;
        private CommandBarButton mnuitmExportToImage;
        private CommandBarButton mnuitmGoToPage;
        private CommandBarButton mnuitmShapeSubstitute;
        private CommandBarButton mnuitmBEPLSelect;
        private CommandBarButton mnuitmXPDLSelect;
        private CommandBarButton mnuitmBPMNSelect;
        private CommandBarButton mnuitmAdobeSelect;
        private CommandBarButton mnuitmAppianSelect;
        private CommandBarButton mnuitmALVEROSelect;
        private CommandBarButton mnuitmFileNetSelect;
        private CommandBarButton mnuitmFujitsuSelect;
        private CommandBarButton mnuitmGlobal360Select;
        private CommandBarButton mnuitmMetastormSelect;
        private CommandBarButton mnuitmSavvionSelect;
        private CommandBarButton mnuitmTibcoSelect;
        private CommandBarButton mnuitmTibcoStudioSelect;
        private CommandBarButton mnuitmXMLSelect;
        private CommandBarButton mnuitmRTFSelect;
        private CommandBarButton mnuitmCSVSelect;
        private CommandBarButton mnuitmMSWordSelect;
        private CommandBarButton mnuitmBPMNValidate;
        private CommandBarButton mnuitmLineValidate;
        private CommandBarButton mnuitmMappingValidate;
        private CommandBarButton mnuitmValidateAll;
        private CommandBarButton mnuitmValidateFN;
        /// <summary>
        /// Static so the currently marked engine item and the export/import buttons stay reachable
        /// from the static helpers.
        /// </summary>
        private static CommandBarButton mnuitmCurrentSelect;
        private static CommandBarButton mnuitmCurrentExport;
        private static CommandBarButton mnuitmCurrentImport;
        private static CommandBarButton mnuitmCurrentExportALVERO;
        private static CommandBarButton mnuitmCurrentImportALVERO;
        private CommandBarButton mnuitmConfigALVERO;

        /// <summary>
        /// Delegates are kept in static fields so the COM event sinks stay referenced and still
        /// fire after re-registration.
        /// </summary>
        private static _CommandBarButtonEvents_ClickEventHandler evt_mnuitmCurrentExport;
        private static _CommandBarButtonEvents_ClickEventHandler evt_mnuitmCurrentImport;
        private static _CommandBarButtonEvents_ClickEventHandler evt_mnuitmCurrentExportALVERO;
        private static _CommandBarButtonEvents_ClickEventHandler evt_mnuitmCurrentImportALVERO;

        /// <summary>
        /// Tag of the top-level popup. Every FindControl lookup for the add-in menu depends on this
        /// exact string.
        /// </summary>
        private const string LornerioTag = "Lornerio";
        /// <summary>
        /// Set by the attribute context-menu handlers to swallow repeated clicks. Cleared only when
        /// Visio reports idle or no pending events.
        /// </summary>
        private static bool _bEventExecuted = false;

        private static bool _bAttrMenuAdded = false;
        /// <summary>
        /// Derived from the current vendor. FileNet and FileNetBPMN swap in a reduced menu set, and
        /// ALVERO swaps the export and import buttons.
        /// </summary>
        private static bool _bVendorFileNetActive = false;
        private static bool _bVendorALVEROActive = false;

        /// <summary>
        /// Captions and visibility are looked up by these tags, so renaming one breaks every
        /// FindControl call that uses it.
        /// </summary>
        private const string TAG_LORNERIO_EXPORT = "Lornerio.Export";
        private const string TAG_LORNERIO_EXPORT_ALVERO = "Lornerio.ExportALVERO";
        private const string TAG_LORNERIO_IMPORT = "Lornerio.Import";
        private const string TAG_LORNERIO_IMPORT_ALVERO = "Lornerio.ImportALVERO";
        private const string TAG_LORNERIO_VALIDATE = "Lornerio.Validate";
        private const string TAG_LORNERIO_VALIDATE_FN = "Lornerio.ValidateFN";
        private const string TAG_LORNERIO_VALIDATE_ALL = "Lornerio.ValidateAll";
        private const string TAG_LORNERIO_ADVANCED = "Lornerio.Advanced";
        private const string TAG_LORNERIO_MAPPING = "Lornerio.Mapping";
        private const string TAG_LORNERIO_MAPPING_FN = "Lornerio.MappingFN";
        private const string TAG_LORNERIO_OPTIONS = "Lornerio.Options";
        private const string TAG_LORNERIO_OPTIONS_FN = "Lornerio.OptionsFN";
        private const string TAG_LORNERIO_HELP = "Lornerio.Help";
        private const string TAG_LORNERIO_HELP_FN = "Lornerio.HelpFN";
        private const string TAG_LORNERIO_UTILITIES = "Lornerio.Utilities";
        private const string TAG_LORNERIO_UTILITIES_CLOSE_DIAGRAMS = "Lornerio.CloseAllDiagrams";
        private const string TAG_LORNERIO_UTILITIES_CLOSE_STENCILS = "Lornerio.CloseAllStencils";
        private const string TAG_LORNERIO_UTILITIES_ADD_PAGES = "Lornerio.AddNewPages";
        private const string TAG_LORNERIO_UTILITIES_EXPORT_TO_IMAGE = "Lornerio.ExportToImage";
        private const string TAG_LORNERIO_UTILITIES_GOTO_PAGE = "Lornerio.GoToPage";
        private const string TAG_LORNERIO_UTILITIES_SHAPE_SUBSTITUTE = "Lornerio.ShapeSubstitute";

        /// <summary>
        /// Id of the command bar whose controls carry the ShapeContext, FileContext and
        /// ProcessContext buttons.
        /// </summary>
        private const int IDCmdBarDrawingObjectSelected = 32777;

        // Some global objects
        public static Global Global
        {
            // Static wrapper over _Global, shared by every instance of this class.
            // MarkCurrentEngine writes through _Global only when it is non-null, while DoMapping,
            // UpdateExportButton, UpdateImportButton and the text-edit handlers read members of
            // Global directly, so it must be set before any of them runs.
            get { return _Global; }
            set { _Global = value; }
        }

        // Context / Current / Selection
        private ExportContext VelteviaContext;
        /// <summary>
        /// VelteviaContext carries the current vendor key, the debug switch, the export-in-progress
        /// flag and the result texts; VendorContext carries the per-vendor menu config, page bounds
        /// and export checkbox values. Both are instance fields, unlike the fresh copies that
        /// LoadMenuTranslations builds for its static pass.
        /// </summary>
        private VendorContext VendorContext;
        /// <summary>
        /// Read for the Import and BPMN_Validation switches. The OEMVersion checks elsewhere read
        /// GUIContext as a type, not through this field.
        /// </summary>
        private GUIContext GuiContext;

        // Application and Document
        private object missing = System.Reflection.Missing.Value;
        /// <summary>
        /// Assigned only inside SetExtractParameters when the page range is 0. DoVendorClick passes
        /// it to writeFileOut as is, so with any other range it holds whatever an earlier call
        /// stored, or null if none did.
        /// </summary>
        private Visio.Selection theSelection;
        /// <summary>
        /// Cached application used by most instance handlers and refreshed by SetVars. The utility
        /// handlers take the application from the clicked control instead, so they do not depend on
        /// this field being current.
        /// </summary>
        private Visio.Application TheApplication;
        private Visio.Documents DocCollection;
        private Visio.Pages PageCollection;
        private Visio.Document TheCurrentDoc;
        /// <summary>
        /// Can be null when no page is active; SetExtractParameters tests it before reading Index
        /// and falls back to bounds of 0.
        /// </summary>
        private Visio.Page TheActivePage;

        /// <summary>
        /// Static copy written by SetVars. DisableMenuItems, LoadMenuTranslations,
        /// GetDrawObjSelectedCmdBar, changeMenuOnSelection and app_MouseDown all read it, so
        /// SetVars must have run at least once before any of them.
        /// </summary>
        private static Visio.Application _App;
        private static CreateMenu _CMInstance;

        /// <summary>
        /// False once the Add*Bar methods run, which routes the Update*Selection calls to the empty
        /// Update*Bar methods.
        /// </summary>
        private bool mImportIsButton;
        /// <summary>
        /// Being bool fields, both start as false, so until something sets them true the Add* and
        /// Update*Selection calls take the bar path.
        /// </summary>
        private bool mExportIsButton;

        /// <summary>
        /// Per-click guards. They stop a single click from running export, import or vendor-online
        /// twice, because handlers can be attached more than once through re-registration.
        /// </summary>
        private bool _bExecutedExportEvent;
        private bool _bExecutedImportEvent;
        private bool _bExecutedVendorOnline;

        /// <summary>
        /// Refreshes the cached application objects before an action. PageCollection is reassigned
        /// only when a document is active; otherwise it keeps its earlier value.
        /// </summary>
        private void SetVars( Visio.Application vsoApplication )
        {
            TheApplication = vsoApplication;
            DocCollection = TheApplication.Documents;
            // ActiveDocument is null when no document is open, which is why the next statement is
            // guarded before Pages is read.
            TheCurrentDoc = TheApplication.Application.ActiveDocument;
            if ( TheCurrentDoc != null )
            {
                PageCollection = TheCurrentDoc.Pages;
            }
            // Stored even when null; later readers such as SetExtractParameters check it before
            // use.
            TheActivePage = TheApplication.Application.ActivePage;
            // The static copies let static members such as DisableMenuItems and
            // LoadMenuTranslations reach the application without an instance.
            _App = vsoApplication;
            _CMInstance = this;
        }

        #region Menu Creation and Management

        /// <summary>
        /// Assigned in AddMenuToMenuBar. UpdateMenuForFileNet reads ActiveMenuBar from it without a
        /// check, so the menu must be built before any engine switch reaches that method.
        /// </summary>
        private CommandBars applicationCommandBars;
        /// <summary>
        /// GetCmdBarItemFromTag and GetCmdPopupItemFromTag search this bar, so it must be set by
        /// AddMenuToMenuBar or UpdateMenuForFileNet before any tag lookup runs.
        /// </summary>
        private CommandBar menuBar;
        /// <summary>
        /// The popup created by AddMenuToMenuBar; its caption and tag are set first, then its child
        /// items are added under it.
        /// </summary>
        private CommandBarPopup menuPopup;
        /// <summary>
        /// Holds the result of the tag lookup in AddMenuToMenuBar. After the delete-then-search
        /// sequence it is null whenever a fresh popup is about to be built.
        /// </summary>
        private CommandBarPopup MenuBarItem;
        /// <summary>
        /// Only used to read the Index of the popup found by id, which decides where the new popup
        /// is inserted.
        /// </summary>
        private CommandBarPopup HelpMenuBarItem;
        /// <summary>
        /// Remembers which engine item carries the selection mark so MarkCurrentEngine can clear it
        /// on the next switch.
        /// </summary>
        private string currentSelectItemTag = null;

        /// <summary>
        /// Reset before each export, then read after writeFileOut to decide whether to offer the
        /// report.
        /// </summary>
        public static bool _bExportSaved = false;

        /// <summary>
        /// Backing field for the static Global property; starts null until something assigns it.
        /// </summary>
        private static Global _Global;

        // Context menu items
        private CommandBarButton mnuEditAttributes;
        /// <summary>
        /// Looked up again on every changeMenuOnSelection call from the bar returned by
        /// GetDrawObjSelectedCmdBar, using the tags ShapeContext, FileContext and ProcessContext,
        /// so their values only reflect the latest lookup.
        /// </summary>
        private CommandBarButton mnuEditFileAttributes;
        private CommandBarButton mnuEditProcessAttributes;
        /// <summary>
        /// Reset to false at the start of changeMenuOnSelection, then set from the first selected
        /// shape when a selection exists.
        /// </summary>
        private bool _bPoolIsSelected;

        // Toolbar
        private CommandBar toolbarZyn;
        /// <summary>
        /// The tb* buttons are served by the tb*_Click handlers at the end of this class, which
        /// call the Do* methods directly, without the per-click guards or handler re-registration
        /// that the menu handlers use.
        /// </summary>
        private CommandBarButton tbExport;
        private CommandBarButton tbImport;
        private CommandBarButton tbImportOptions;
        private CommandBarButton tbExportOptions;
        private CommandBarButton tbMapping;
        private CommandBarButton tbValidation;
        private CommandBarButton tbHelp;

        /// <summary>
        /// Builds the add-in popup on the active menu bar. Any existing copy is removed first, so
        /// calling this again never leaves two popups.
        /// </summary>
        public void AddMenuToMenuBar()
        {
            // _App must already hold the application from SetVars, because the command bars are
            // read from that static copy. Any exception from the steps below is wrapped if needed,
            // processed and rethrown to the caller.
            try
            {
                // Determine if we have a FileNet vendor
                if ( VelteviaContext.CurrentVendor != null )
                {
                    // String.Intern returns the pooled instance of the vendor string; the switch
                    // compares by value either way. Only the two listed keys set a flag, and this
                    // method never clears a flag, so any other vendor leaves both flags as they
                    // were.
                    switch ( String.Intern(VelteviaContext.CurrentVendor) )
                    {
                        case "FileNet":
                            _bVendorFileNetActive = true;
                            break;

                        case "ALVERO":
                            _bVendorALVEROActive = true;
                            break;
                    }
                }

                // Get handle to Visio's command bars collection
                applicationCommandBars = (CommandBars) _App.CommandBars;

                // Get handle to the Visio application's menu bar
                menuBar = applicationCommandBars.ActiveMenuBar;

                // Reset Visio's menu bar
                Utility.Utilities.resetVisioMenubar(menuBar);

                // Check if the menu item already exists; delete if it does
                MenuBarItem = (CommandBarPopup) menuBar.FindControl(
                    MsoControlType.msoControlPopup,
                    missing,
                    LornerioTag,
                    missing,
                    missing);

                // Delete(false) removes the control permanently, so the lookup that follows finds
                // nothing and the popup is rebuilt from scratch.
                if ( MenuBarItem != null )
                {
                    MenuBarItem.Delete(false);
                }

                // Check again if we need to create the menu item, 
                // eg: when there is only a new workbook open
                MenuBarItem = (CommandBarPopup) menuBar.FindControl(
                    MsoControlType.msoControlPopup,
                    missing,
                    LornerioTag,
                    missing,
                    missing);

                // Null is the normal result after the deletion above. If a popup is still found,
                // nothing is rebuilt and the existing one stays as it is.
                if ( MenuBarItem == null )
                {
                    // Defaults to the last position. When the Help popup is found, its index is
                    // used instead, so the new popup goes in at that position.
                    int iPosition = applicationCommandBars.ActiveMenuBar.Controls.Count;
                    // FindControl by id can throw on some menu bars; a failure here only costs the
                    // placement, not the menu.
                    try
                    {
                        HelpMenuBarItem = (CommandBarPopup) menuBar.FindControl(
                                MsoControlType.msoControlPopup,
                               30010,
                              missing,
                              missing,
                              missing);
                    }
                    catch
                    {
                        HelpMenuBarItem = null;
                    }
                    
                    if ( HelpMenuBarItem != null )
                    {
                        // Example: Help found at index 7 gives iPosition 7, so the new popup is
                        // inserted at index 7 and Help moves to 8.
                        iPosition = HelpMenuBarItem.Index;
                    }

                    // Add the menu item to the menu bar as a popup menu
                    menuPopup = (CommandBarPopup) menuBar.Controls.Add(
                        MsoControlType.msoControlPopup,
                        missing,
                        missing,
                        iPosition,
                        true);

                    // The caption comes from VendorContext, so it follows whichever engine is
                    // currently selected.
                    menuPopup.Caption = VendorContext.DisplayName;
                    // The tag must be in place before any later lookup by LornerioTag, such as
                    // DisableMenuItems, LoadMenuTranslations or UpdateMenuForFileNet, can find
                    // this popup.
                    menuPopup.Tag = LornerioTag;

                    // Child items are added only after the popup carries its caption and tag, so
                    // code that searches the menu bar by tag can reach them.
                    AddmnubarExportToMenuBar(applicationCommandBars, menuPopup);

                    if ( VendorContext.ShowToolBar )
                    {
                        SetToolbar(false);
                    }

                    // FileNet skips the vendor-specific pass; its visibility is driven by
                    // UpdateMenuForFileNet instead.
                    if ( !_bVendorFileNetActive )
                    {
                        UpdateVendorSpecific();
                    }
                }
            }
            catch ( VelteviaException oex )
            {
                // A VelteviaException is traced and rethrown as is; any other exception is first
                // wrapped in a VelteviaException and processed. The same pattern recurs in most
                // methods of this class.
                oex.TraceError();
                // Errors are rethrown after logging, so callers of menu creation see the failure.
                throw oex;
            }
            catch ( System.Exception ex )
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Static so it can be called without an instance. It only touches the popup tagged with
        /// LornerioTag, and does nothing if that popup is absent.
        /// </summary>
        public static void DisableMenuItems( int state )
        {
            // State values: 0 re-enables export, mapping and ALVERO config; 1 and 3 disable those
            // plus import; 2 changes nothing.
            const int RUNMODE = 0;
            const int SAVEMENUMODE = 1;
            const int ADVANCEDMENUMODE = 2;
            const int RUNMODESTD = 3;

            // _App is the static copy from SetVars; before SetVars has run it is null and this
            // call throws before any item changes, with no catch here.
            CommandBars cbs = (CommandBars) _App.CommandBars;
            CommandBar cb = cbs.ActiveMenuBar;

            // Only the first popup with LornerioTag on the active menu bar is examined, and the
            // loops below walk only its direct Controls, not nested submenus.
            CommandBarPopup cbp = ( CommandBarPopup ) cb.FindControl(
                MsoControlType.msoControlPopup,
                System.Reflection.Missing.Value,
                LornerioTag,
                System.Reflection.Missing.Value,
                System.Reflection.Missing.Value);

            if ( cbp != null )
            {
                // A state value outside 0 to 3 matches no case and leaves every item as it is,
                // just like ADVANCEDMENUMODE.
                switch ( state )
                {
                    case RUNMODE:
                        // CommandBar control collections are 1-based, hence i starts at 1 and runs
                        // to Count inclusive.
                        for ( int i = 1; i <= cbp.Controls.Count; i++ )
                        {
                            CommandBarControl cbc = cbp.Controls[i];

                            // Controls without a Tag are skipped, so Tag.Equals is never called on
                            // null.
                            if ( cbc != null && cbc.Tag != null )
                            {
                                // RUNMODE does not re-enable import; only modes 1 and 3 touch the
                                // import item.
                                if ( cbc.Tag.Equals(TAG_LORNERIO_EXPORT)
                                    || cbc.Tag.Equals(TAG_LORNERIO_MAPPING)
                                    || cbc.Tag.Equals("Lornerio.ConfigALVERO")
                                        )
                                {
                                    cbc.Enabled = true;
                                }
                            }
                        }
                        break;

                    case SAVEMENUMODE:
                        for ( int i = 1; i <= cbp.Controls.Count; i++ )
                        {
                            CommandBarControl cbc = cbp.Controls[i];
                            if ( cbc != null && cbc.Tag != null )
                            {
                                // The config item tag is written as a literal here and in
                                // LoadMenuTranslationsHelper, UpdateVendorSpecific and
                                // UpdateMenuForFileNet, so every copy must change together.
                                if ( cbc.Tag.Equals(TAG_LORNERIO_EXPORT)
                                    || cbc.Tag.Equals(TAG_LORNERIO_IMPORT)
                                    || cbc.Tag.Equals(TAG_LORNERIO_MAPPING)
                                    || cbc.Tag.Equals("Lornerio.ConfigALVERO")
                                        )
                                {
                                    // Only Enabled changes; Visible is untouched, so items hidden
                                    // for the current vendor stay hidden and the visible ones
                                    // become unavailable.
                                    cbc.Enabled = false;
                                }
                            }
                        }
                        break;

                    // Intentionally a no-op state; the menu is left as it is.
                    case ADVANCEDMENUMODE:
                        break;

                    // Disables the same four tags as SAVEMENUMODE; the two states differ only in
                    // their numbers.
                    case RUNMODESTD:
                        for ( int i = 1; i <= cbp.Controls.Count; i++ )
                        {
                            CommandBarControl cbc = cbp.Controls[i];
                            if ( cbc != null && cbc.Tag != null )
                            {
                                if ( cbc.Tag.Equals(TAG_LORNERIO_EXPORT)
                                    || cbc.Tag.Equals(TAG_LORNERIO_IMPORT)
                                    || cbc.Tag.Equals(TAG_LORNERIO_MAPPING)
                                    || cbc.Tag.Equals("Lornerio.ConfigALVERO")
                                        )
                                {
                                    cbc.Enabled = false;
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Shows exactly one of the normal and ALVERO export buttons, and likewise for import when
        /// import is enabled. Missing items are skipped.
        /// </summary>
        private void ConfigureMenu()
        {
            // We've already created the toolbar items or we don't need them (ie: not ALVERO).
            // Let's just enable/disable depending on the current settings
            CommandBarButton cbp = GetCmdBarItemFromTag(
                TAG_LORNERIO_EXPORT);
            // GetCmdBarItemFromTag searches menuBar recursively, so the export button is found
            // whether it sits directly under the popup or in a submenu, and a null result simply
            // skips the update.
            if ( cbp != null )
            {
                // Example: with _bVendorALVEROActive true the normal export button is hidden and
                // the ALVERO one shown; with false the two swap back.
                cbp.Visible = !_bVendorALVEROActive;
            }

            CommandBarButton cbpALVERO = GetCmdBarItemFromTag(
                TAG_LORNERIO_EXPORT_ALVERO);
            if ( cbpALVERO != null )
            {
                cbpALVERO.Visible = _bVendorALVEROActive;
            }

            // When GuiContext.Import is false, the import buttons keep whatever visibility they
            // already had.
            if ( GuiContext.Import )
            {
                // We've already created the toolbar items or we don't need them (ie: not ALVERO).
                // Let's just enable/disable depending on the current settings
                CommandBarButton cbpim = GetCmdBarItemFromTag(
                    TAG_LORNERIO_IMPORT);
                if ( cbpim != null )
                {
                    // Import is shown only when the vendor also allows an import item. For
                    // example, ALVERO with ImportDisplayMenuItem false hides both import buttons.
                    cbpim.Visible = ( !_bVendorALVEROActive && VendorContext.ImportDisplayMenuItem );
                }

                CommandBarButton cbpimALVERO = GetCmdBarItemFromTag(
                    TAG_LORNERIO_IMPORT_ALVERO);
                if ( cbpimALVERO != null )
                {
                    // Example: _bVendorALVEROActive true and ImportDisplayMenuItem true show only
                    // the ALVERO import; the same vendor with ImportDisplayMenuItem false shows
                    // neither import button.
                    cbpimALVERO.Visible = ( _bVendorALVEROActive && VendorContext.ImportDisplayMenuItem );
                }
            }
        }
        
        /// <summary>
        /// Walks every control and recurses into popups, so captions in nested submenus are
        /// translated too. Untagged controls are skipped for captions but still searched.
        /// </summary>
        private static void LoadMenuTranslationsHelper(CommandBar cmdBar, ExportContext velteviaContext, VendorContext vendorContext)
        {
            // A null bar ends this branch of the recursion without error.
            if (cmdBar == null) return;

            try
            {
                // foreach over Controls visits only this bar's direct children; deeper levels are
                // reached through the recursive call at the end of the loop body.
                foreach (CommandBarControl cbc in cmdBar.Controls)
                {
                    // The tag is read once per control and matched against constants and literals;
                    // a tag that matches no case keeps its current caption.
                    string tag = cbc.Tag;

                    if (tag != null)
                    {                    
                        switch (tag)
                        {
                            // The engine-select popup gets the generic select text, independent of
                            // the current vendor.
                            case "Lornerio.MultiEngine":
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuSelect");
                                break;
                            case TAG_LORNERIO_EXPORT:
                                // The flag is static and reflects the last AddMenuToMenuBar or
                                // MarkCurrentEngine run, so the caption follows the most recent
                                // vendor decision rather than the fresh vendorContext alone.
                                if (_bVendorFileNetActive)
                                {
                                    cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuExportSimple");
                                }
                                else
                                {
                                    // Tibco Studio appears under two spellings; both drop the
                                    // vendor name from the caption.
                                    if (vendorContext.DisplayVendor == "Tibco Studio" || vendorContext.DisplayVendor == "TibcoStudio")
                                    {
                                        cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuExport") + "...";
                                    }
                                    else
                                    {
                                        // Example: with Vendor "BPMN" the caption becomes the
                                        // localized Export text followed by " BPMN...".
                                        cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuExport") + " " + vendorContext.Vendor.ToString() + "...";
                                    }
                                }
                                break;
                            case TAG_LORNERIO_IMPORT:
                                if (_bVendorFileNetActive)
                                {
                                    cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuImportSimple");
                                }
                                else
                                {
                                    // Same two-spelling check as the export case, written in the
                                    // opposite order; either spelling drops the vendor name from
                                    // the caption.
                                    if (vendorContext.DisplayVendor == "TibcoStudio" || vendorContext.DisplayVendor == "Tibco Studio")
                                    {
                                        cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuImport") + "...";
                                    }
                                    else
                                    {
                                        cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuImport") + " " + vendorContext.Vendor.ToString() + "...";
                                    }
                                }
                                break;
                            case TAG_LORNERIO_MAPPING:
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuMapping");
                                break;
                            // The mapping and FN mapping items share one caption text, so both
                            // read the same after translation.
                            case TAG_LORNERIO_MAPPING_FN:
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuMapping");
                                break;
                            case "Lornerio.ConfigALVERO":
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuConfigALVERO");
                                break;
                            case TAG_LORNERIO_OPTIONS:
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuOptions");
                                break;
                            // Unlike the general options item, the FN options item gets the
                            // application-options text.
                            case TAG_LORNERIO_OPTIONS_FN:
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuAppOptions");
                                break;
                            case TAG_LORNERIO_HELP:
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuHelp");
                                break;
                            // The FN help item shares the general help text, so the two read the
                            // same while only one is visible.
                            case TAG_LORNERIO_HELP_FN:
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuHelp");
                                break;
                            case "Lornerio.Online":
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuZynOnline");
                                break;
                            case "Lornerio.VendOnline":
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuVendOnline");
                                break;
                            case "Lornerio.Contact":
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuZynContact");
                                break;
                            case "Lornerio.Activate":
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuActivate");
                                break;
                            case "Lornerio.About":
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuAbout");
                                break;
                            case TAG_LORNERIO_VALIDATE:
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuValidate");
                                break;
                            case "Lornerio.ValidateBPMN":
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuValidateBPMN");
                                break;
                            case "Lornerio.ValidateLines":
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuValidateLines");
                                break;
                            case "Lornerio.ValidateMapping":
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuValidateMapping");
                                break;
                            // The FN validate item shares the general validate text.
                            case TAG_LORNERIO_VALIDATE_FN:
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuValidate");
                                break;
                            case TAG_LORNERIO_VALIDATE_ALL:
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuValidateAll");
                                break;
                            case TAG_LORNERIO_ADVANCED:
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagAdvanced");
                                break;
                            // The ALVERO export caption always includes the vendor name, without
                            // the FileNet or two-spelling checks used for the normal export item.
                            case TAG_LORNERIO_EXPORT_ALVERO:
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuExport") + " " + vendorContext.Vendor.ToString() + "...";
                                break;
                            // This is the engine-select item for the two-spelling vendor, and it
                            // is the only select item that receives a caption here.
                            case "Lornerio.SetTibcoStudio":
                                cbc.Caption = GUILanguage.Instance.GetMessageString("tagMnuExpTibcoStudio");
                                break;
                        }
                    }

                    // The recursion depth matches the menu nesting; each popup's own CommandBar
                    // holds its children.
                    if (cbc is CommandBarPopup)
                    {
                        LoadMenuTranslationsHelper(((CommandBarPopup) cbc).CommandBar, velteviaContext, vendorContext);
                    }
                }
            }
            catch (VelteviaException oex)
            {
                // Because errors are rethrown, one failing control stops translation of every
                // control after it, and each recursion level passes the error outward.
                oex.TraceError();
                throw oex;
            }
            catch (System.Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Fresh contexts are created here rather than using an instance's fields, so captions
        /// reflect whatever those constructors load.
        /// </summary>
        public static void LoadMenuTranslations()
        {
            // Both contexts are created before the try block, so an exception from either
            // constructor leaves this method unwrapped.
            ExportContext velteviaContext = new ExportContext();
            VendorContext vendorContext = new VendorContext();            
            // _App must already be set by SetVars, since this static method has no instance to
            // refresh it from.
            try
            {
                // Get handle to Visio's command bars collection
                CommandBars applicationCommandBars = (CommandBars)_App.CommandBars;

                // Get handle to the Visio application's menu bar
                CommandBar menuBar = applicationCommandBars.ActiveMenuBar;

                // Check if the menu item already exists
                CommandBarPopup MenuBarItem = (CommandBarPopup)menuBar.FindControl(
                    MsoControlType.msoControlPopup,
                    System.Reflection.Missing.Value,
                    LornerioTag,
                    System.Reflection.Missing.Value, System.Reflection.Missing.Value);

                // If the add-in popup is not on the active menu bar, no captions change.
                if (MenuBarItem != null)
                {
                    // Modify caption
                    MenuBarItem.Caption = vendorContext.DisplayName;

                    // The popup's own CommandBar holds the first level of items; the helper
                    // descends into nested popups from there.
                    CommandBar cmdBar = MenuBarItem.CommandBar;
                    if (cmdBar != null)
                    {
                        LoadMenuTranslationsHelper(cmdBar, velteviaContext, vendorContext);
                    }
                }
            }
            catch (VelteviaException oex)
            {
                oex.TraceError();
                throw oex;
            }
            catch (System.Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        #endregion // Menu bar

        #region Menu Event Handlers

        // Activate button
        private void ActivateProduct_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // DoAuthRequest is asked to run an activation request; a false return leaves every
            // item as it was.
            try
            {
                // Only a successful activation request with bIsActivated set re-enables the main
                // items. A failed request leaves them as they were.
                if ( Connect.SoftSecurity.DoAuthRequest(-1) )
                {
                    if ( Connect.SoftSecurity.bIsActivated )
                    {
                        // These fields are written without null checks, so if one is null the
                        // exception lands in the catch below and the items after it stay as they
                        // were.
                        mnubarImport.Enabled = true;
                        mnubarExport.Enabled = true;
                        mnuitmMapping.Enabled = true;
                        mnuitmOptions.Enabled = true;
                        mnuitmHelp.Enabled = true;
                        mnuitmOnline.Enabled = true;
                        mnuitmVendOnline.Enabled = true;
                        mnuitmContact.Enabled = true;
                        mnuitmAbout.Enabled = true;
                    }
                }
            }
            catch ( VelteviaException oex )
            {
                // Errors are handled here and not rethrown, so the click handler always returns
                // normally to Visio; most click handlers below follow this shape.
                oex.TraceError();
            }
            catch ( System.Exception ex )
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }

        // Mapping button
        private void Mapping_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                // Click handlers are re-attached after the modal dialog so the export buttons keep
                // responding.
                DoMapping();
                // If DoMapping throws, these re-registrations are skipped, because control jumps
                // straight to the catch.
                ReRegister_Export_Click(TAG_LORNERIO_EXPORT);
                ReRegister_Export_Click(TAG_LORNERIO_EXPORT_ALVERO);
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

        /// <summary>
        /// Requires an initialized data-shapes document; without one the mapping form never opens.
        /// </summary>
        private void DoMapping()
        {
            bool update = true;
            // Global must be non-null here, since DataShapesDoc is read from it directly. An
            // uninitialised data-shapes document returns quietly, with no message to the user.
            if (  Global.DataShapesDoc == null
                || Global.DataShapesDoc.Initialized == false
                )
            {
                return;
            }

            if ( update )
            {
                // Call up the update form
                MappingUI.frmTransformsn updateForm =
                    new TelveBex.MappingUI.frmTransformsn(this.TheApplication);

                // Handle errors
                try
                {
                    // ShowDialog blocks until the form closes, so Dispose further down runs only
                    // after the user is done.
                    updateForm.ShowDialog();
                }
                catch (VelteviaException oex)
                {
                    oex.TraceError();
                }
                catch (System.Exception ex)
                {
                    // Non-Veltevia errors get the mapping-failure message and mapping title,
                    // unlike the generic wrapping used by most handlers.
                    VelteviaException bex = new VelteviaException(
                        ex,
                        GUILanguage.Instance.GetErrorString((int)GUILanguage.GUIErrors.VGEMapFail),
                        GUILanguage.Instance.GetMessageString("titleVelteviaMapping"));
                    bex.ProcessError();
                }
                // Dispose runs after both success and a caught error, because the catch blocks do
                // not rethrow.
                updateForm.Dispose();
            }
        }
        /// <summary>
        /// The ALVERO config item is shown only for the ALVERO vendor. Vendor-online is hidden for XPDL,
        /// the demo vendor and non-OEM builds; otherwise it is shown and its handler is
        /// re-attached.
        /// </summary>
        private void UpdateVendorSpecific()
        {
            try
            {
                // This overwrites the static mnuitmCurrentSelect with the config item, so after
                // this call the field no longer refers to the engine-select item.
                mnuitmCurrentSelect = GetCmdBarItemFromTag("Lornerio.ConfigALVERO");
                if (mnuitmCurrentSelect != null)
                {
                    // The two conditions are exact opposites, so exactly one of them sets Visible;
                    // string == compares by value.
                    if (VelteviaContext.CurrentVendor == "ALVERO")
                    {
                        mnuitmCurrentSelect.Visible = true;
                    }
                    if (VelteviaContext.CurrentVendor != "ALVERO")
                    {
                        mnuitmCurrentSelect.Visible = false;
                    }
                }
                CommandBarButton mnuitmVendOnlineSelect = GetCmdBarItemFromTag("Lornerio.VendOnline");
                if (mnuitmVendOnlineSelect != null)
                {

                    // Any one of the three conditions hides the item. Example: an OEM build with
                    // vendor BPMN shows it and re-attaches its handler, while the same vendor in a
                    // non-OEM build hides it.
                    if (VendorContext.Vendor == "XPDL" || VendorContext.Vendor == "LornerioDemo" || !GUIContext.OEMVersion)
                    {
                        mnuitmVendOnlineSelect.Visible = false;
                    }
                    else
                    {
                        mnuitmVendOnlineSelect.Visible = true;
                        ReRegister_VendorOnline_Click();
                    }
                }
                // Runs last so the export and import button swap sees the flags as they are now.
                ConfigureMenu();
            }
            catch (VelteviaException oex)
            {
                oex.TraceError();
                throw oex;
            }
            catch (System.Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }
        
        // Options button
        private void Options_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                // The form receives the cached TheApplication as last stored by SetVars; this
                // handler does not refresh it first.
                VisioUI.frmOptions velteviaOptionsForm =
                    new TelveBex.VisioUI.frmOptions(this.TheApplication);
                velteviaOptionsForm.ShowDialog();
                // Dispose is not in a finally, so an exception from ShowDialog skips it and goes
                // straight to the catch.
                velteviaOptionsForm.Dispose();
            }
            catch (VelteviaException oex)
            {
                oex.TraceError();
            }
            catch (System.Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }


        /// <summary>
        /// Shared by the menu help handler and the toolbar help handler; the help file path comes
        /// from ExportContext.GetHelpFile and a launch failure is processed here instead of being
        /// thrown.
        /// </summary>
        private void DoHelp()
        {
            try
            {
                // Display help in default web browser; on Unix the system's opener is named, as
                // it does not open a document given alone.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    Process.Start("xdg-open", "\"" + System.IO.Path.GetFullPath(ExportContext.GetHelpFile) + "\"");
                else
                    Process.Start(ExportContext.GetHelpFile);
            }
            catch (Exception ex)
            {
                // Any exception from Process.Start, such as a missing help file or no registered
                // handler, is wrapped and processed here.
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }

        // Help 
        private void Help_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // Menu help and toolbar help both end in DoHelp, so they behave identically.
            DoHelp();
        }

        // Close all diagrams
        private void Utilities_Close_Diagrams_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // The owning application is taken from the clicked control rather than the cached
            // field.
            Visio.Application theApp = (Visio.Application)Ctrl.Application;

            // With no documents open, only a warning is shown and AlertResponse is never touched.
            if (theApp.Documents.Count > 0)
            {
                // A non-zero AlertResponse makes Visio answer its own prompts while documents
                // close, instead of stopping for the user.
                theApp.AlertResponse = 7;

                // There is no try in this handler, so an exception from CloseAllDiagrams skips the
                // reset to 0 below and leaves the handler.
                CloseAllDiagrams(theApp);

                // Restoring 0 brings back normal prompts for the rest of the session.
                theApp.AlertResponse = 0;
            }
            else
            {
                MessageBox.Show(
                    GUILanguage.Instance.GetMessageString("msgWarnNoOpenedDiagrames"),
                    GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        // Close all diagrams
        public static void CloseAllDiagrams(Visio.Application TheApplication)
        {
            // Always closes the first window and re-reads the count, because each close shrinks
            // the collection and shifts indexes down.
            while (TheApplication.Windows.Count > 0)
            {
                // Example: with three windows open, index 1 is closed three times; after each
                // close the next window has moved into index 1 and Count drops by one.
                TheApplication.Windows.get_ItemEx(1).Close();
            }
        }

        // Close all stencils
        private void Utilities_Close_Stencils_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // No document check is made here; an application with no windows simply gives an empty
            // collection and the loops do nothing.
            Visio.Application theApp = (Visio.Application)Ctrl.Application;

            CloseAllStencils(theApp.Windows);
        }

        /// <summary>
        /// Closes the matching child windows of every top-level window; drawing windows themselves
        /// stay open.
        /// </summary>
        private void CloseAllStencils(Visio.Windows WindCollection)
        {
            Visio.Windows window = null;
            Visio.Window subWindow = null;

            // The outer loop walks top-level windows by 1-based index, and each one's Windows
            // property gives the child windows searched by the inner loop.
            for ( int i = 1; i <= WindCollection.Count; i++ )
            {
                window = WindCollection.get_ItemEx(i).Windows;

                for ( int j = 1; j <= window.Count; j++ )
                {
                    // Example: children A, B and C where only A matches. A closes at j = 1, j
                    // steps back to 0, the loop increments it to 1, and B, now at index 1, is
                    // checked next.
                    subWindow = window.get_ItemEx(j);

                    // shape sheets, stencils, searches
                    if ( subWindow.Type == 2
                        || subWindow.Type == 9
                        || subWindow.Type == 7
                        || subWindow.Type == 11 )
                    {
                        // Close it
                        subWindow.Close();
                        // Closing removes the window from the collection, so the next one moves
                        // into index j. Stepping back avoids skipping it.
                        j--;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the add-pages dialog only when at least one document is open; the form receives
        /// the application taken from the clicked control.
        /// </summary>
        private void Utilities_Add_Pages_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            Visio.Application theApp = (Visio.Application)Ctrl.Application;

            if ( theApp.Documents.Count == 0 )
            {
                MessageBox.Show(
                    GUILanguage.Instance.GetMessageString("msgWarnNoOpenedDiagrames"),
                    GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            else
            {
                try
                {
                    VisioUI.frmAddPages velteviaOptionsForm =
                        new TelveBex.VisioUI.frmAddPages(theApp);
                    velteviaOptionsForm.ShowDialog();
                    velteviaOptionsForm.Dispose();
                }
                catch (VelteviaException oex)
                {
                    oex.TraceError();
                }
                catch (Exception ex)
                {
                    VelteviaException bex = new VelteviaException(ex);
                    bex.ProcessError();
                }
            }
        }

        // GoTo Page button
        private void Utilities_GoTo_Page_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // Same shape as the other utility handlers: warn when no document is open, otherwise
            // show the go-to-page dialog for the clicked control's application.
            Visio.Application theApp = (Visio.Application) Ctrl.Application;

            if (theApp.Documents.Count == 0)
            {
                MessageBox.Show(
                    GUILanguage.Instance.GetMessageString("msgWarnNoOpenedDiagrames"),
                    GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            else
            {
                try
                {
                    // Errors from building or showing the form are handled in the catches below;
                    // Dispose is skipped when ShowDialog throws.
                    VisioUI.frmGotoPage frm = new VisioUI.frmGotoPage(theApp);
                    frm.ShowDialog();
                    frm.Dispose();
                }
                catch (VelteviaException oex)
                {
                    oex.TraceError();
                }
                catch (Exception ex)
                {
                    VelteviaException bex = new VelteviaException(ex);
                    bex.ProcessError();
                }
            }
        }

        // Export to image button
        private void Utilities_Export_To_Image_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // The image-export dialog is opened only when at least one document exists; the check
            // does not look at pages or shapes.
            Visio.Application theApp = (Visio.Application)Ctrl.Application;

            if (theApp.Documents.Count == 0)
            {
                MessageBox.Show(
                    GUILanguage.Instance.GetMessageString("msgWarnNoOpenedDiagrames"),
                    GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            else
            {
                try
                {
                    VisioUI.frmExportToImage frm = new VisioUI.frmExportToImage(theApp);
                    frm.ShowDialog();
                    frm.Dispose();
                }
                catch (VelteviaException oex)
                {
                    oex.TraceError();
                }
                catch (Exception ex)
                {
                    VelteviaException bex = new VelteviaException(ex);
                    bex.ProcessError();
                }
            }
        }

        // Shape substitute button
        private void Utilities_Shape_Substitute_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // Unlike the other utility handlers, this one also requires at least one shape before
            // opening its dialog.
            Visio.Application theApp = (Visio.Application)Ctrl.Application;

            if (theApp.Documents.Count == 0)
            {
                MessageBox.Show(
                    GUILanguage.Instance.GetMessageString("msgWarnNoOpenedDiagrames"),
                    GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            else
            {
                int iCount = 0;
                // Sums shapes over every page of the active document, so one non-empty page is
                // enough to open the dialog. Example: 0 + 3 + 0 = 3 shapes.
                for (int i = 1; i <= theApp.ActiveDocument.Pages.Count; i++)
                {
                    // Documents.Count above zero is taken to mean an active document exists, so
                    // Pages is read from ActiveDocument without a separate check.
                    iCount += theApp.ActiveDocument.Pages[i].Shapes.Count;
                }

                if (iCount == 0)
                {
                    MessageBox.Show(
                        GUILanguage.Instance.GetMessageString("msgWarnNoShapes"),
                        GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
                else
                {
                    try
                    {
                        VisioUI.frmShapeSubstitute frm = new VisioUI.frmShapeSubstitute(theApp);
                        frm.ShowDialog();
                        frm.Dispose();
                    }
                    catch (VelteviaException oex)
                    {
                        oex.TraceError();
                    }
                    catch (Exception ex)
                    {
                        VelteviaException bex = new VelteviaException(ex);
                        bex.ProcessError();
                    }
                }
            }
        }

        // Online
        private void LornerioOnline_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                // The program is chosen by platform at run time; on Windows a fixed browser
                // executable is launched with the site address as its argument.
                Process.Start(Environment.OSVersion.Platform == PlatformID.Unix ? "xdg-open" : "IExplore", "http://www.lornerio.example");
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }

        // Vendor Online
        private void VendorOnline_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                // Guard against the same click running twice before Visio goes idle.
                if ( !_bExecutedVendorOnline )
                {
                    // The address comes from VendorContext.VendorURL, so it follows the engine
                    // currently selected.
                    Process.Start(Environment.OSVersion.Platform == PlatformID.Unix ? "xdg-open" : "IExplore", VendorContext.VendorURL);
                    // Re-registration is skipped when no documents remain open.
                    if ( TheApplication.Documents.Count > 0 )
                    {
                        ReRegister_VendorOnline_Click();
                    }
                    // The guard is set only after a successful launch; an exception jumps to the
                    // catch first, leaving it false so a retry click still runs.
                    _bExecutedVendorOnline = true;
                }
            }
            catch ( Exception ex )
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }

        /// <summary>
        /// Resets the action control and the active menu bar as Visio quits; every exception is
        /// caught below, so none leaves this handler.
        /// </summary>
        private void visioApplication_BeforeQuit( Visio.Application app )
        {       
            try
            {
                // The ToString call forces the CommandBars object to be fetched before the cast;
                // an exception here is caught below.
                Object cmdBar = app.CommandBars;

                cmdBar.ToString();

                // A second read of CommandBars is cast for use; the null test below covers a null
                // cast result.
                CommandBars applicationCommandBars = (CommandBars) app.CommandBars;

                // ActiveMenuBar.Reset restores the built-in menu bar to its default controls,
                // which removes the add-in popup along with any other custom controls on it.
                if ( applicationCommandBars != null )
                {
                    // Removes the toolbar button from Visio. There is an action control only
                    // when the quit came from a command bar button.
                    if ( applicationCommandBars.ActionControl != null )
                    {
                        applicationCommandBars.ActionControl.Reset();
                    }
                    
                    // Get handle to the Visio application's menu bar
                    applicationCommandBars.ActiveMenuBar.Reset();
                }
            }
            catch ( VelteviaException oex )
            {
                oex.TraceError();
            }
            catch ( Exception ex )
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }

        // Contact
        private void ContactLornerio_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // VendorSupport supplies the address for the current engine; only an exactly empty
            // string takes the fallback below.
            string strSupportEmail = VendorContext.VendorSupport;

            // An empty vendor support address falls back to the default support address.
            if ( strSupportEmail == "" )
            {
                strSupportEmail = "support@lornerio.example";
            }

            try
            {
                // Discover the "header" information for the e-mail message
                string productName = GUILanguage.Instance.GetMessageString("ProductName");

                // OEM builds replace this one product name with a short form; any other localised
                // product name is kept as it is.
                if ( GUIContext.OEMVersion && productName == "Lornerio Veltevia Exporter" )
                {
                    productName = "ZBE";
                }

                // Want lornerio support in OEM versions?
                if ( strSupportEmail == "support@lornerio.example" && GUIContext.OEMVersion )
                {
                    strSupportEmail = "";   // Don't add lornerio support
                }

                // Example: an OEM build that fell back to the default address now has an empty
                // address, giving mailto:?subject=... with no recipient filled in.
                string emailMessageHeader = string.Empty;
                // Tibco variants get a shorter subject with no "v" prefix and no vendor name.
                if ( VendorContext.DisplayVendor == "Tibco" || VendorContext.DisplayVendor == "Tibco Studio" || VendorContext.DisplayVendor == "TibcoStudio")
                {
                    // Example: product name P and version string V give the subject "P V", with no
                    // vendor name or support-request text.
                    emailMessageHeader = productName + " " + VelteviaContext.GetVersionString;
                }
                else
                {
                    // Example: product P, version V and vendor key K give "P vV - K " followed by
                    // the localised support-request text.
                    emailMessageHeader = productName +" v"+VelteviaContext.GetVersionString+" - " + VendorContext.Vendor.ToString() + " " + GUILanguage.Instance.GetMessageString("msgSupportReq");
                }

                // Build the mailto command line
                string emailCommandLine = "mailto:" + strSupportEmail + "?subject=" + emailMessageHeader;

                // Send email request
                // Replace " "->"%20", "\n"->"%0D"; on Unix through the system's opener
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    Process.Start("xdg-open", emailCommandLine.Replace(" ", "%20").Replace("\n", "%0D"));
                else
                    Process.Start(emailCommandLine.Replace(" ", "%20").Replace("\n", "%0D"));


            }
            catch ( VelteviaException oex )
            {
                oex.TraceError();
            }
            catch ( Exception ex )
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }

        // About button
        private void About_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                // Like the options form, the about form gets the cached TheApplication without a
                // SetVars refresh.
                VisioUI.frmAbout velteviaAboutForm =
                    new TelveBex.VisioUI.frmAbout(this.TheApplication);
                velteviaAboutForm.ShowDialog();
                velteviaAboutForm.Dispose();
            }
            catch (VelteviaException oex)
            {
                oex.TraceError();
            }
            catch (System.Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }
        #endregion // Button click functions

        /// <summary>
        /// Chooses between the button form and the bar form of the export entry, based on
        /// mExportIsButton.
        /// </summary>
        private void AddExport(CommandBarPopup menuPopup)
        {
            // With mExportIsButton at its default false, AddExportBar runs, which only writes
            // false again and adds no control.
            if (mExportIsButton)
            {
                AddExportButton(menuPopup);
            }
            else
            {
                AddExportBar(menuPopup);
            }
        }
              
        // Export Options button
        private void Button_ExportOptions_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                // Only the normal export handler is re-attached here, whereas Mapping_Click
                // re-attaches both export tags.
                DoExportOptions();
                ReRegister_Export_Click(TAG_LORNERIO_EXPORT);
            }
            catch (VelteviaException oex)
            {
                oex.TraceError();
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }

        /// <summary>
        /// Opens the extract dialog without exporting; false tells SetExtractParameters no report
        /// is pending.
        /// </summary>
        private void DoExportOptions()
        {
            // SetVars is handed the cached TheApplication, so it refreshes documents, pages and
            // the active page from the same application without replacing it.
            try
            {
                // Set global variables
                SetVars(TheApplication);

                // Set the extraction parameters, but don't start the engine
                SetExtractParameters(false);
            }
            catch (VelteviaException oex)
            {
                oex.TraceError();
                throw oex;
            }
            catch (System.Exception ex)
            {
                // Non-Veltevia errors get the export-failure message before being rethrown, and
                // Button_ExportOptions_Click handles them.
                VelteviaException bex = new VelteviaException(
                    ex,
                    GUILanguage.Instance.GetErrorString((int)GUILanguage.GUIErrors.EExportFail),
                    GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// The bar form adds no controls; it only records that export is not a button.
        /// </summary>
        private void AddExportBar(CommandBarPopup menuPopup)
        {
            mExportIsButton = false;
        }       

        // Export button click
        private void Button_Export_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                // Guard against a single click running the export twice. Cleared by the idle and
                // no-events-pending handlers.
                if (!_bExecutedExportEvent)
                {
                    // CurrentVendor is read without a null check; if ToString throws, the catch
                    // runs and the guard stays unset, so the next click tries again.
                    DoVendorClick(VelteviaContext.CurrentVendor.ToString());
                    // Re-registering only when documents remain avoids touching handlers after
                    // everything has closed.
                    if (TheApplication.Documents.Count > 0)
                    {
                        ReRegister_Export_Click(TAG_LORNERIO_EXPORT);
                        ReRegister_Export_Click(TAG_LORNERIO_EXPORT_ALVERO);
                        ReRegister_VendorOnline_Click();
                    }
                    // Set even when DoVendorClick only showed a warning, because that path returns
                    // normally; an exception escaping DoVendorClick skips this line.
                    _bExecutedExportEvent = true;
                }
            }
            catch (VelteviaException oex)
            {
                oex.TraceError();
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }

        /// <summary>
        /// Errors from either path are handled here and not rethrown, so MarkCurrentEngine carries
        /// on with its remaining refresh steps.
        /// </summary>
        private void UpdateExportSelection(string NewCurrent)
        {
            try
            {
                if (mExportIsButton)
                {
                    UpdateExportButton(NewCurrent);
                }
                else
                {
                    UpdateExportBar();
                }
            }
            catch (VelteviaException oex)
            {
                oex.TraceError();
            }
            catch (System.Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }

        /// <summary>
        /// Sets the export caption and re-attaches the handler. Assumes a button with that tag
        /// exists, because Caption is set without a null check.
        /// </summary>
        private void UpdateExportButton(string NewCurrent)
        {
            // The caption is built first and written afterwards; the same text goes to whichever
            // tag this call receives.
            string caption = string.Empty;
            if (_bVendorFileNetActive)
            {
                caption =
                    GUILanguage.Instance.GetMessageString("tagMnuExportSimple");
            }
            else
            {
                // For the two-spelling vendor, the caption depends on Global.CurrentVendor: the
                // XPDL key gives the XPDL export text, anything else the plain export text. Global
                // must be set for this branch.
                if (VendorContext.DisplayVendor == "Tibco Studio" || VendorContext.DisplayVendor == "TibcoStudio")
                {
                    // Customize text based on route
                    if (Global.CurrentVendor.Equals("XPDL"))
                    {
                        caption = GUILanguage.Instance.GetMessageString("tagMnuExportXPDL") + "..."; // VendorName
                    }
                    else
                    {
                        caption = GUILanguage.Instance.GetMessageString("tagMnuExport") + "...";
                    }
                }
                else
                {
                    // Example: vendor key Savvion gives the localised export text followed by "
                    // Savvion...".
                    caption = GUILanguage.Instance.GetMessageString("tagMnuExport") + " " + VendorContext.Vendor.ToString() + "...";
                }
            }

            // MarkCurrentEngine calls this for both the normal and the ALVERO export tags, so both
            // buttons get the same caption text.
            CommandBarButton cbpTmp = GetCmdBarItemFromTag(NewCurrent);
            cbpTmp.Caption = caption;

            ReRegister_Export_Click(NewCurrent);
        }

        /// <summary>
        /// Both idle notifications clear every per-click guard, so the next user click is handled
        /// again.
        /// </summary>
        private void App_NoEventsPending(
             Visio.Application app)
        {
            // _bEventExecuted is static, so clearing it here releases the attribute context-menu
            // guard for every instance, not just this one.
            _bExecutedExportEvent = false;
            _bExecutedImportEvent = false;
            _bExecutedVendorOnline = false;
            _bEventExecuted = false;
        }

        private void App_VisioIsIdle(
             Visio.Application app)
        {
            // Same reset as App_NoEventsPending; whichever of the two notifications arrives first
            // clears the guards.
            _bExecutedExportEvent = false;
            _bExecutedImportEvent = false;
            _bExecutedVendorOnline = false;
            _bEventExecuted = false;
        }

        private void UpdateExportBar()
        {
        }
        #region Extract parameters

        // Show the configuration dialog
        private bool SetExtractParameters(bool reportPending)
        {
            // Holds whether the user pressed OK; it is the value returned to the caller.
            bool bResult;
            try
            {
                bResult = false;
                // A new dialog is built on each call. After it closes, the page range is read from
                // VendorContext rather than from the form.
                VisioUI.frmExtract configForm = new VisioUI.frmExtract();

                // Zero when no document was active during the last SetVars call.
                configForm.PageCount = (PageCollection != null) ? PageCollection.Count : 0;

                // Each link is checked, so a missing page, window or selection gives a count of 0
                // instead of an exception.
                configForm.SelectionCount =
                    (TheActivePage != null && TheActivePage.Application.ActiveWindow != null && TheActivePage.Application.ActiveWindow.Selection != null)
                    ? TheActivePage.Application.ActiveWindow.Selection.Count : 0;

                // InExport tells the form an export is pending: DoVendorClick passes true and
                // DoExportOptions passes false.
                configForm.InExport = reportPending;

                // Display the form and get the response
                if (configForm.ShowDialog() == DialogResult.OK)
                    bResult = true;
                else
                    bResult = false;

                // Collect the response if the export should take place
                if (bResult || reportPending)
                {
                    // A range of 0 uses the current page and also captures the window selection.
                    // This is the only branch that sets theSelection.
                    if (VendorContext.ExportPageRange == 0)
                    {
                        // This block runs on OK, and also on Cancel while an export is pending,
                        // because reportPending alone admits it; the return value still reports
                        // the Cancel.
                        if (TheActivePage != null)
                        {
                            // Example: active page at index 3 gives PageFrom = PageTo = 3, a
                            // single page.
                            VendorContext.PageFrom = TheActivePage.Index;
                            VendorContext.PageTo = TheActivePage.Index;
                        }
                        else
                        {
                            VendorContext.PageFrom = 0;
                            VendorContext.PageTo = 0;
                        }

                        // The selection is read from the live ActiveWindow, not from
                        // TheActivePage's window, and kept in theSelection for DoVendorClick to
                        // pass to writeFileOut.
                        if (TheApplication.ActiveWindow != null)
                        {
                            theSelection = TheApplication.ActiveWindow.Selection;
                        }
                        else
                        {
                            theSelection = null;
                        }
                    }

                    // This test runs after the range-0 block rather than instead of it, so a range
                    // that satisfies both sets the same bounds twice.
                    if (VendorContext.ExportPageRange == VendorContext.ExportPageRangeOption.CurrentPage)
                    {
                        if (TheActivePage != null)
                        {
                            VendorContext.PageFrom = TheActivePage.Index;
                            VendorContext.PageTo = TheActivePage.Index;
                        }
                        else
                        {
                            VendorContext.PageFrom = 0;
                            VendorContext.PageTo = 0;
                        }
                    }
                    else if (VendorContext.ExportPageRange == VendorContext.ExportPageRangeOption.AllPages)
                    {
                        // Without a page collection, for example when no document was active at
                        // the last SetVars call, both bounds become 0.
                        if (PageCollection != null)
                        {
                            // Example: 5 pages give PageFrom 1 and PageTo 5. Without a page
                            // collection, both are 0.
                            VendorContext.PageTo = PageCollection.Count;
                            VendorContext.PageFrom = 1;
                        }
                        else
                        {
                            VendorContext.PageTo = 0;
                            VendorContext.PageFrom = 0;
                        }
                    }
                }

                // Dispose is skipped when an exception escapes; the catch blocks only log and
                // rethrow.
                configForm.Dispose();
                // Reached only when no exception occurred, so the form is disposed on the normal
                // path only.
                return bResult;
            }
            catch (VelteviaException oex)
            {
                // Callers receive the exception: DoExportOptions rethrows it, and DoVendorClick
                // calls this method outside its try blocks, so the error reaches
                // Button_Export_Click.
                oex.TraceError();
                throw oex;
            }
            catch (System.Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }


        #endregion // Extract parameters

        /// <summary>
        /// Exports the active drawing with the named engine. It warns and returns when no document
        /// is open or the layout has no shapes.
        /// </summary>
        private void DoVendorClick(string Vendor)
        {
            // The log object is created up front but written only in the failed-result branch
            // after the export attempt.
            ExportLog updateLog = new ExportLog();

            // Create the vendor export class
            FileExportBase vendorExport = null;

            // Set global variables
            SetVars(TheApplication);

            // Warn and exit if nothing open
            bool bResult = false;
            // SetVars has just run, so PageCollection, TheActivePage and the static copies match
            // the current state before the dialog reads them.
            if (this.TheApplication.Documents.Count > 0)
            {
                // Warn and exit if we have no shapes on the current sheet
                Layout ge = new Layout(TheApplication);
                // The Layout is built for the whole application; HasShapes decides the warning,
                // and the same object is later handed to writeFileOut.
                if (ge.HasShapes())
                {
                    // ByPassSettings skips the dialog entirely and reuses the last saved
                    // VendorContext values.
                    if (VendorContext.ByPassSettings || SetExtractParameters(true))
                    {
                        // The outer try exists only for its finally, which always clears
                        // ExportInProgress; the inner catch takes every exception, so nothing
                        // escapes past the finally.
                        try
                        {
                            try
                            {
                                // Vendor keys are matched exactly and case-sensitively; an unknown
                                // or misspelled key falls to default and exports with the XPDL
                                // exporter.
                                switch (Vendor)
                                {
                                    case "Adobe":
                                        vendorExport = new AdobeExport();
                                        break;

                                    case "Appian":
                                        vendorExport = new AppianExport();
                                        break;

                                    case "ALVERO":
                                        vendorExport = new ALVEROExport();
                                        break;

                                    case "FileNet":
                                        vendorExport = new FilenetExport();
                                        break;

                                    case "FileNetBPMN":
                                        vendorExport = new FileNetBPMNExport();
                                        break;

                                    case "Fujitsu":
                                        vendorExport = new FujitsuExport();
                                        break;

                                    case "Savvion":
                                        vendorExport = new SavvionExport();
                                        break;

                                    case "Tibco":
                                        vendorExport = new TibcoExport();
                                        break;

                                    case "TibcoStudio":
                                    case "Tibco Studio":
                                        // Both spellings of the vendor key share one exporter,
                                        // matching the caption checks elsewhere.
                                        vendorExport = new TibcoStudioExport();
                                        break;

                                    case "XPDL":
                                        vendorExport = new XPDLExport();
                                        break;

                                    case "BPMN":
                                        vendorExport = new BPMNExport();
                                        break;

                                    case "BPEL":
                                        // These vendors show a notice and fall back to the XPDL
                                        // exporter object.
                                        System.Windows.Forms.MessageBox.Show(
                                            "This has not been implemented yet.",
                                            "Veltevia Export",System.Windows.Forms.MessageBoxButtons.OK,
                                            System.Windows.Forms.MessageBoxIcon.Information);
                                        vendorExport = new XPDLExport();
                                        break;

                                    case "Global360":
                                        System.Windows.Forms.MessageBox.Show(
                                            "This has not been implemented yet.",
                                            "Veltevia Export", System.Windows.Forms.MessageBoxButtons.OK,
                                            System.Windows.Forms.MessageBoxIcon.Information);
                                        vendorExport = new XPDLExport();
                                        break;

                                    case "Metastorm":
                                        System.Windows.Forms.MessageBox.Show(
                                            "This has not been implemented yet.",
                                            "Veltevia Export", System.Windows.Forms.MessageBoxButtons.OK,
                                            System.Windows.Forms.MessageBoxIcon.Information);
                                        vendorExport = new XPDLExport();
                                        break;

                                    case "RTF":
                                        vendorExport = new RTFExport();
                                        break;

                                    case "CSV":
                                        vendorExport = new CsvExport();
                                        break;

                                    case "XML":
                                        vendorExport = new XmlExport();
                                        break;

                                    case "MSWord":
                                        vendorExport = new MSWordExport(false);
                                        break;

                                    // Might catch if mapping not properly set or timing issues
                                    default:
                                        vendorExport = new XPDLExport();
                                        break;
                                }

                                // Must be XPDL for TibcoStudio.  Other specify Vendor name
                                if (Vendor != "BPEL")
                                {
                                    // Set parameters from the prompts
                                    vendorExport.XPDLPromptPackageInfo = VendorContext.CK_ExportAnnotatePackage.BooleanValue;
                                    // The package prompt follows its own annotate checkbox, while
                                    // the process checkbox feeds both XPDLPromptProcessInfo and
                                    // PromptProcessInfo.
                                    vendorExport.XPDLPromptProcessInfo = VendorContext.CK_ExportAnnotateProcess.BooleanValue;

                                    vendorExport.PromptProcessInfo = VendorContext.CK_ExportAnnotateProcess.BooleanValue;

                                    // Only the region option sets ExtractRegion; the page range is
                                    // passed separately through MultiPageFrom and MultiPageTo.
                                    vendorExport.ExtractRegion = VendorContext.ExportPageRange == VendorContext.ExportPageRangeOption.RegionSelected;
                                    vendorExport.SeparateIntoProcesses = VendorContext.CK_SeparateIntoProcesses.BooleanValue;
                                    // The shape range value is cast to its enum. All and Connected
                                    // are mutually exclusive, and any other value sets both false.
                                    vendorExport.ExtractAll = (VendorContext.ExportShapeRangeOption)VendorContext.CK_ExportShapeRange.Value == VendorContext.ExportShapeRangeOption.All;
                                    vendorExport.ExtractConnected = (VendorContext.ExportShapeRangeOption)VendorContext.CK_ExportShapeRange.Value == VendorContext.ExportShapeRangeOption.Connected;
                                    // Page bounds come from VendorContext as set by
                                    // SetExtractParameters, or as left by an earlier run when
                                    // ByPassSettings skipped the dialog.
                                    vendorExport.MultiPageFrom = VendorContext.PageFrom;
                                    vendorExport.MultiPageTo = VendorContext.PageTo;
                                    vendorExport.ProcessPerPage = VendorContext.CK_ExportProcessPerPage.BooleanValue;
                                    vendorExport.SeperateFiles = VendorContext.CK_ExportSeparateFilePerProcess.BooleanValue;

                                    // Only vendors in this list are written. Global360 and
                                    // Metastorm get settings but produce no file.
                                    if (Vendor == "Adobe" || Vendor == "Appian" || Vendor == "ALVERO" || Vendor == "FileNet"
                                        || Vendor == "Fujitsu" || Vendor == "Tibco" || Vendor == "TibcoStudio" || Vendor == "Tibco Studio" || Vendor == "Savvion"
                                        || Vendor == "XPDL" || Vendor == "BPMN" || Vendor == "XML"
                                        || Vendor == "RTF" || Vendor == "CSV" || Vendor == "MSWord")
                                    {
                                        _bExportSaved = false;
                                        // ExportInProgress is cleared in the finally below, even
                                        // when writeFileOut throws.
                                        VelteviaContext.ExportInProgress = true;
                                        // A true result skips the prompt, report and log below;
                                        // false is the only path that leads to them.
                                        bResult = vendorExport.writeFileOut(ge, TheApplication, theSelection);

                                        // Display prompt only if we have errors
                                        if (!bResult)
                                        {
                                            string strSuccessState = string.Empty;

                                            // Determine success state of vendor export
                                            if (vendorExport.exportReport.SuccesStatus)
                                            {
                                                // Success counts as success-with-fixes when at least
                                                // one shape or connection was fixed.
                                                if((vendorExport.exportReport.TotalShapesFixed > 0) || (vendorExport.exportReport.TotalConnectionsFixed > 0) )
                                                {
                                                    // Example: success with 2 shapes fixed and 0
                                                    // connections fixed picks the success-with-fix text;
                                                    // 0 and 0 picks plain success.
                                                    strSuccessState = GUILanguage.Instance.GetMessageString("successwfix"); 
                                                }
                                                else
                                                {
                                                    strSuccessState = GUILanguage.Instance.GetMessageString("success"); 
                                                }
                                            }
                                            else
                                            {
                                                strSuccessState = GUILanguage.Instance.GetMessageString("fail"); 
                                            }

                                            // The report prompt is offered only if the exporter
                                            // set _bExportSaved. Otherwise ShowReport is forced
                                            // false.
                                            if (_bExportSaved && vendorExport != null && vendorExport.exportReport != null
                                                && MessageBox.Show(
                                                     string.Format(GUILanguage.Instance.GetMessageString("msgReportExport"), strSuccessState),
                                                     GUILanguage.Instance.GetMessageString("titleExportStatus"),
                                                        MessageBoxButtons.YesNo,
                                                        MessageBoxIcon.Information) == DialogResult.Yes)
                                            {
                                                // ShowReport stays on VelteviaContext, where the
                                                // report block after the finally reads it.
                                                VelteviaContext.ShowReport = true;
                                            }
                                            else
                                            {
                                                // A No answer, a missing report or _bExportSaved
                                                // still false all clear ShowReport here.
                                                VelteviaContext.ShowReport = false;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                // When VelteviaContext.Debug is on, the full exception text is
                                // written to a debug file before the error is reported.
                                if (VelteviaContext.Debug)
                                {
                                    Reporting.Debug debug = new TelveBex.Reporting.Debug();
                                    debug.WriteDebugFile(ex.ToString());
                                }
                                // The error text is built from the extraction-error id and the
                                // exception, then appended with the stack trace when a report
                                // exists.
                                string ErrorMsg = GUILanguage.Instance.BuildErrorString(
                                    (int)GUILanguage.GUIErrors.RErrorInExtraction, ex );
                                // The error goes into the report only when a report exists; the
                                // exception itself is still processed.
                                if (vendorExport != null && vendorExport.exportReport != null)
                                {
                                    vendorExport.exportReport.AddError(ErrorMsg + ex.StackTrace);
                                }
                                VelteviaException bex = new VelteviaException(
                                    ex,
                                    GUILanguage.Instance.GetErrorString((int)GUILanguage.GUIErrors.RErrorInExtraction),
                                    GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                                bex.ProcessError();
                            }
                        }
                        finally
                        {
                            VelteviaContext.ExportInProgress = false;
                        }

                        if (!bResult)
                        {
                            // The active document name is recorded for the report and log whenever
                            // writeFileOut returned false or threw.
                            VelteviaContext.CurrentVisioFile = this.TheApplication.ActiveDocument.Name.ToString();

                            // Print the result
                            if (VelteviaContext.ShowReport && vendorExport != null && vendorExport.exportReport != null)
                            {
                                // Report creation and display errors are handled here, so the log
                                // update below still runs.
                                try
                                {
                                    vendorExport.exportReport.CreateReport();
                                    vendorExport.exportReport.ShowReport();

                                    if (vendorExport.exportReport.SuccesStatus)
                                    {
                                        // ExportResult set here is overwritten below with the same
                                        // text, because the log block also sets it whenever a
                                        // report exists.
                                        VelteviaContext.ExportResult =
                                            GUILanguage.Instance.GetMessageString("success");
                                    }
                                    else
                                    {
                                        VelteviaContext.ExportResult =
                                            GUILanguage.Instance.GetMessageString("fail");
                                    }
                                }
                                catch (VelteviaException oex)
                                {
                                    oex.TraceError();
                                }
                                catch (System.Exception ex)
                                {
                                    VelteviaException bex = new VelteviaException(ex);
                                    bex.ProcessError();
                                }
                            }

                            // Update the log file, taking into account 
                            // that we may not have the Report (e.g. TIBCO)
                            try
                            {
                                // Without an exporter report no errors or report name from this
                                // run are set, but UpdateLog still runs with the export activity
                                // type.
                                if (vendorExport != null && vendorExport.exportReport != null)
                                {
                                    VelteviaContext.ExportResult = vendorExport.exportReport.SuccesStatus
                                        ? GUILanguage.Instance.GetMessageString("success")
                                        : GUILanguage.Instance.GetMessageString("fail");
                                    updateLog.Errors = vendorExport.exportReport.ErrorsString;
                                    updateLog.ExportReportName = vendorExport.exportReport.ReportFileName;
                                }

                                // Logging failures are handled by the catches below and never
                                // reach the export button handler.
                                updateLog.UpdateLog(ExportLog.enumActivityType.Export);
                            }
                            catch (VelteviaException oex)
                            {
                                oex.TraceError();
                            }
                            catch (System.Exception ex)
                            {
                                VelteviaException bex = new VelteviaException(ex);
                                bex.ProcessError();
                            }
                        }
                    }
                }
                else
                {
                    // The no-shapes case and the no-documents case below show the same warning
                    // text.
                    MessageBox.Show(
                        GUILanguage.Instance.GetMessageString("msgWarnNoCurrentSheetExport"),
                              GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                      MessageBoxButtons.OK,
                      MessageBoxIcon.Warning);
                    // Returning here skips the whole export; apart from what SetVars refreshed, no
                    // flags or contexts have changed.
                    return;
                }
            }
            else
            {
                MessageBox.Show(
                       GUILanguage.Instance.GetMessageString("msgWarnNoCurrentSheetExport"),
                       GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                       MessageBoxButtons.OK,
                       MessageBoxIcon.Warning);
                return;
            }
        }
        
        #region TIBCO

         /// <summary>
         /// Opens the engine-specific configuration dialog; unlike most forms here it takes no
         /// application object.
         /// </summary>
         private void ConfigALVERO_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                Partner.SpecificUI.frmALVEROConfig alveroUI = new Partner.SpecificUI.frmALVEROConfig();
                alveroUI.ShowDialog();
                alveroUI.Dispose();
            }

            catch (VelteviaException oex)
            {
                oex.TraceError();
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }

        #endregion

        /// <summary>
        /// Chooses between the button form and the bar form of the import entry, based on
        /// mImportIsButton.
        /// </summary>
        private void AddImport(CommandBarPopup menuPopup)
        {
             // With mImportIsButton at its default false, AddImportBar runs and only writes false
             // again.
             if (mImportIsButton)
             {
                 AddImportButton(menuPopup);
             }
             else
             {
                 AddImportBar(menuPopup);
             }
        }

        // Import Options button click
        private void Button_ImportOptions_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                DoImportOptions();
            }
            catch (VelteviaException oex)
            {
                oex.TraceError();
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
            }
        }

        /// <summary>
        /// Opens the import options form on its own; DoVendorImportClick builds a separate instance
        /// of the same form when an import starts.
        /// </summary>
        private void DoImportOptions()
        {
            try
            {
                // The form is shown but not disposed here.
                VisioUI.frmImportOptions ifrmSettings = new VisioUI.frmImportOptions();
                ifrmSettings.ShowDialog();
            }
            catch (VelteviaException oex)
            {
                oex.TraceError();
            }
            catch (System.Exception ex)
            {
                VelteviaException bex = new VelteviaException(
                    ex,
                    GUILanguage.Instance.GetErrorString((int)GUILanguage.GUIErrors.EExportFail),
                    GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                bex.ProcessError();
            }
        }

        private void AddImportBar(CommandBarPopup menuPopup)
        {
            mImportIsButton = false;
        }

        /// <summary>
        /// Builds the Utilities submenu under the given bar, keeps it in mnubarUtilities, and hands
        /// the submenu's own bar to PopulatePopupUtilities.
        /// </summary>
        private void AddPopupUtilities(CommandBar menuPopup, GUIContext currentGuiContext)
        {
            // Add the Utilities menu item
            mnubarUtilities = menuPopup.Controls.Add(MsoControlType.msoControlPopup,
                missing, missing, missing, true);
            // The caption is set once here from the language strings; LoadMenuTranslationsHelper
            // has no case for the utilities tag, so a later translation pass leaves it as it is.
            mnubarUtilities.Caption = GUILanguage.Instance.GetMessageString("tagMnuUtilities");
            mnubarUtilities.Tag = TAG_LORNERIO_UTILITIES;

            // The control was added as msoControlPopup, which is why it can be cast to
            // CommandBarPopup to reach its CommandBar.
            CommandBarPopup popUp = (CommandBarPopup) mnubarUtilities;

            CommandBar cmdBar = popUp.CommandBar;

            // The submenu's bar and the GUI context passed in decide what the utilities submenu
            // receives.
            PopulatePopupUtilities(cmdBar, currentGuiContext);
        }


        // Import button click
        private void Button_Import_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                // The flag is set before importing so a second click during the import is ignored.
                if (!_bExecutedImportEvent)
                {
                    _bExecutedImportEvent = true;
                    DoVendorImportClick(VelteviaContext.CurrentVendor.ToString());
                    // After the import, handlers for import, vendor-online and both export buttons
                    // are attached again, but only while documents remain open.
                    if (this.TheApplication.Documents.Count > 0)
                    {
                        ReRegister_Import_Click(TAG_LORNERIO_IMPORT);
                        ReRegister_VendorOnline_Click();
                        ReRegister_Export_Click(TAG_LORNERIO_EXPORT);
                        ReRegister_Export_Click(TAG_LORNERIO_EXPORT_ALVERO);
                    }
                    _bExecutedImportEvent = true;
                }
            }
            catch (VelteviaException oex)
            {
                oex.TraceError();
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }

        /// <summary>
        /// Only FileNet, Fujitsu, BPMN, XPDL and ALVERO reach the options step. Every other vendor is
        /// told "not implemented" and returns.
        /// </summary>
        private void DoVendorImportClick(string Vendor)
        {
            bool bResult = false;
            // Starts false, so an exception before the report prompt keeps AddError in the catch
            // and the report display after it from running.
            bool bExportSaved = false;
            // Every path through the first switch assigns result, which the compiler requires
            // before it is compared below.
            DialogResult result;
            VisioUI.frmImportOptions ifrmSettings = null;
            // The not-implemented text is fetched once and reused by every unsupported case in
            // both switches.
            string sTmp = GUILanguage.Instance.GetMessageString("msgNotImplemented");
            FileImportBase vendorImport = null;
            // One Structure instance is created per call and shared with whichever importer is
            // built.
            Structure structure = new Structure();

            // Set global variables
            SetVars(TheApplication);

            switch (Vendor)
            {
                case "FileNet":
                case "Fujitsu":
                case "BPMN":
                case "XPDL":
                case "ALVERO":
                    // The options form is created here even when ByPassSettings means it is never
                    // shown.
                    ifrmSettings = new VisioUI.frmImportOptions();

                    // ByPassSettings treats the options dialog as accepted without showing it.
                    if (VendorContext.ByPassSettings)
                    {
                        result = System.Windows.Forms.DialogResult.OK;
                    }
                    else
                    {
                        result = ifrmSettings.ShowDialog();
                    }

                    break;

                default:
                    System.Windows.Forms.MessageBox.Show(
                        sTmp,
                        GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Information);
                    result = System.Windows.Forms.DialogResult.Cancel;
                    break;
            }

            // Cancel from the dialog, or from the not-implemented path, ends the import here.
            if (result == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            // Any dialog result other than OK or Cancel, such as Abort, skips the import without a
            // message.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    switch (Vendor)
                    {
                        case "Adobe":
                            System.Windows.Forms.MessageBox.Show(
                                sTmp,
                                GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Information);
                            break;

                        case "Appian":
                            System.Windows.Forms.MessageBox.Show(
                                sTmp,
                                GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Information);
                            break;

                        case "ALVERO":
                            // Each admitted vendor builds its matching importer around the shared
                            // structure.
                            vendorImport = new ALVEROImport(structure);
                            break;

                        case "FileNet":
                            vendorImport = new FileNetImport(structure);
                            break;

                        case "FileNetBPMN":
                            vendorImport = new FileNetBPMNImport(structure);
                            break;

                        case "Fujitsu":
                            vendorImport = new FujitsuImport(structure);
                            break;

                        case "Savvion":
                            System.Windows.Forms.MessageBox.Show(
                                sTmp,
                                GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Information);
                            break;

                        case "Tibco":
                            System.Windows.Forms.MessageBox.Show(
                                sTmp,
                                GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Information);
                            break;

                        case "TibcoStudio":
                        case "Tibco Studio":
                            System.Windows.Forms.MessageBox.Show(
                                sTmp,
                                GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Information);
                            break;

                        case "BPMN":
                            vendorImport = new BPMNImport(structure);
                            break;

                        case "XPDL":
                            vendorImport = new XPDLImport(structure);
                            break;

                        case "BPEL":
                            System.Windows.Forms.MessageBox.Show(
                                sTmp,
                                GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Information);
                            break;

                        case "Global360":
                            System.Windows.Forms.MessageBox.Show(
                                sTmp,
                                GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Information);
                            break;

                        case "Metastorm":
                            System.Windows.Forms.MessageBox.Show(
                                sTmp,
                                GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Information);
                            break;

                        // Might catch if mapping not properly set or timing issues
                        default:
                            vendorImport = new XPDLImport(structure);
                            break;
                    }

                    if (Vendor != "BPEL")
                    {
                        switch (Vendor)
                        {
                            // The vendors that passed the options step read their file.
                            case "XPDL":
                            case "FileNet":
                            case "BPMN":
                            case "ALVERO":
                            case "Fujitsu":
                                // readFileIn works against the cached TheApplication; a true
                                // result skips the report prompt and the log update below.
                                bResult = vendorImport.readFileIn(TheApplication);

                                // A false result leads to the report prompt. Answering yes sets
                                // bExportSaved, which here means "show the import report".
                                if (!bResult)
                                {
                                    // No prompt appears when the importer has no report, so
                                    // bExportSaved stays false.
                                    if (vendorImport != null && vendorImport.importReport != null)
                                    {
                                        // Display report yes/no prompt
                                        if (MessageBox.Show(
                                            string.Format(
                                            GUILanguage.Instance.GetMessageString("msgReportImport"),
                                                (vendorImport.importReport.SuccesStatus
                                                    ? GUILanguage.Instance.GetMessageString("success")
                                                    : GUILanguage.Instance.GetMessageString("failed"))),
                                                      GUILanguage.Instance.GetMessageString("titleImportStatus"),
                                        MessageBoxButtons.YesNo,
                                           MessageBoxIcon.Information) == DialogResult.Yes)
                                        {
                                            bExportSaved = true;
                                        }
                                        else
                                        {
                                            bExportSaved = false;
                                        }
                                    }
                                }
                                else { bExportSaved = false; }
                                break;

                            default:
                                break;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    if (VelteviaContext.Debug)
                    {
                        Reporting.Debug debug = new TelveBex.Reporting.Debug();
                        debug.WriteDebugFile(ex.ToString());
                    }
                    string ErrorMsg = GUILanguage.Instance.BuildErrorString(
                        (int)GUILanguage.GUIErrors.ErrorInImport, ex );
                    // AddError runs only when the user has already asked for the report, so the
                    // error lands in the report that is about to be shown.
                    if (bExportSaved && vendorImport != null && vendorImport.importReport != null)
                    {
                        vendorImport.importReport.AddError(ErrorMsg + ex.StackTrace);
                    }
                    VelteviaException bex = new VelteviaException(
                        ex,
                        GUILanguage.Instance.GetErrorString((int)GUILanguage.GUIErrors.ErrorInImport),
                        GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                    bex.ProcessError();
                }

                // The report opens after the catch, so an error caught above still appears in it
                // when the user answered Yes.
                if (bExportSaved && vendorImport != null && vendorImport.importReport != null)
                {
                    vendorImport.importReport.CreateReport();
                    vendorImport.importReport.ShowReport();
                }

                // The log is updated only for a false result, mirroring the export path.
                if (!bResult)
                {
                    // Update the log file
                    ExportLog updateLog = new ExportLog();

                    try
                    {
                        if (vendorImport != null && vendorImport.importReport != null)
                        {
                            // The import result text is stored on VelteviaContext before UpdateLog
                            // runs with the import activity type.
                            VelteviaContext.ImportResult = vendorImport.importReport.SuccesStatus
                                ? GUILanguage.Instance.GetMessageString("success")
                                : GUILanguage.Instance.GetMessageString("fail");

                            updateLog.ImportReportName = vendorImport.importReport.ReportFileName;
                        }
                        updateLog.UpdateLog(ExportLog.enumActivityType.Import);
                    }
                    catch (System.Exception ex)
                    {
                        VelteviaException bex = new VelteviaException(ex);
                        bex.ProcessError();
                    }
                }
            }
        }

        /// <summary>
        /// Unlike UpdateExportSelection, there is no try here, so an error reaches
        /// MarkCurrentEngine's catch and stops the refresh steps after it.
        /// </summary>
        private void UpdateImportSelection(string NewCurrent)
        {
            if (mImportIsButton)
            {
                UpdateImportButton(NewCurrent);
            }
            else
            {
                UpdateImportBar();
            }
        }

        /// <summary>
        /// Builds the import caption with the same rules as UpdateExportButton, using the import
        /// texts instead.
        /// </summary>
        private void UpdateImportButton(string NewCurrent)
        {
            string caption = string.Empty;
            if (_bVendorFileNetActive)
            {
                caption = GUILanguage.Instance.GetMessageString("tagMnuImportSimple");
            }
            else
            {
                // For the two-spelling vendor, Global.CurrentVendor decides between the XPDL
                // import text and the plain import text; Global must be set.
                if (VendorContext.DisplayVendor == "Tibco Studio" || VendorContext.DisplayVendor == "TibcoStudio")
                {
                    // Customize text based on route
                    if (Global.CurrentVendor.Equals("XPDL"))
                    {
                        caption = GUILanguage.Instance.GetMessageString("tagMnuImportXPDL") + "...";
                    }
                    else
                    {
                        caption = GUILanguage.Instance.GetMessageString("tagMnuImport") + "...";
                    }
                }
                else
                {
                    caption = GUILanguage.Instance.GetMessageString("tagMnuImport") + " " + VendorContext.Vendor.ToString() + "...";
                }
            }
            // This also replaces the static mnuitmCurrentSelect with the import button, which
            // MarkCurrentEngine later reassigns.
            CommandBarButton cbpTmp = mnuitmCurrentSelect = GetCmdBarItemFromTag(NewCurrent);
            // Caption is set without a null check, so a missing button with this tag throws to the
            // caller.
            cbpTmp.Caption = caption;

            ReRegister_Import_Click(NewCurrent);
        }

        private void UpdateContactSelection(string NewCurrent)
        {
            UpdateContactButton(NewCurrent);
        }

        /// <summary>
        /// Assumes a control with the tag exists, because Caption is set without a null check.
        /// </summary>
        private void UpdateContactButton(string NewCurrent)
        {
            // Only the caption is refreshed; no handler is re-attached for the contact item.
            CommandBarButton cbpTmp = GetCmdBarItemFromTag(NewCurrent);
            cbpTmp.Caption = GUILanguage.Instance.GetMessageString("tagMnuZynContact");
        }

        private void UpdateImportBar()
        {
        }

        /// <summary>
        /// Switches the active engine. Order matters: save the old config, set the vendor, init
        /// constants, then load menu config, before any caption or visibility refresh reads them.
        /// </summary>
        private void MarkCurrentEngine(
            string Vendor,
            string NewCurrent,
            CommandBarButton mnuitmNewCurrentSelect)
        {
            // Any exception from the steps below is wrapped with the engine-selection failure text
            // and processed, not rethrown, so the click returns normally.
            try
            {
                // Both flags are cleared first so switching away from FileNet or ALVERO turns their
                // special menus off.
                _bVendorFileNetActive = false;
                _bVendorALVEROActive = false;
                // Example: FileNetBPMN sets only the FileNet flag, ALVERO sets only its own flag,
                // and BPMN sets neither, leaving both false.
                switch ( String.Intern(Vendor) )
                {
                    case "FileNet":
                    // FileNetBPMN shares the FileNet menu set.
                    case "FileNetBPMN":
                        _bVendorFileNetActive = true;
                        break;
                    case "ALVERO":
                        _bVendorALVEROActive = true;
                        break;
                }

                // Remove the selection mark from the old item
                mnuitmCurrentSelect = GetCmdBarItemFromTag(currentSelectItemTag);
                // If no item carries the stored tag, this write throws and the catch stops the
                // switch before any configuration is saved or the vendor changes.
                mnuitmCurrentSelect.FaceId = 0;

                // Saved under the old vendor, before CurrentVendor changes.
                VendorContext.SaveConfig();

                // From here on, any code reading VelteviaContext.CurrentVendor sees the new key.
                VelteviaContext.CurrentVendor = Vendor.ToString();

                // Must run before SetVendorMenuConfig, which reads values from Constants.
                Constants.InitConstants(VelteviaContext.CurrentVendor);

                // Take updated values from Constants
                VendorContext.SetVendorMenuConfig();

                // Add the selection mark to the new item
                mnuitmCurrentSelect = GetCmdBarItemFromTag(NewCurrent);
                mnuitmCurrentSelect.FaceId = 6290;
                // Stored so the next switch can clear this item's mark.
                currentSelectItemTag = mnuitmCurrentSelect.Tag.ToString();

                // Update current vendor
                if (_Global != null)
                {
                    // Global is updated only when it exists; readers of Global.CurrentVendor
                    // elsewhere see the new vendor only after this line.
                    _Global.CurrentVendor = Vendor;
                }

                // Update vendor name / language setting
                GUILanguage.Instance.VendorName = VendorContext.DisplayVendor;

                UpdateExportSelection(TAG_LORNERIO_EXPORT);
                UpdateExportSelection(TAG_LORNERIO_EXPORT_ALVERO);
                if (GuiContext.Import)
                {
                    UpdateImportSelection(TAG_LORNERIO_IMPORT);                    
                    UpdateImportSelection(TAG_LORNERIO_IMPORT_ALVERO);
                }
                // UpdateVendorSpecific rethrows its errors, which the catch here turns into the
                // engine-selection failure message.
                UpdateVendorSpecific();
                UpdateContactSelection("Lornerio.Contact");
                // Runs after UpdateVendorSpecific, so its visibility rules for the config and
                // vendor-online items override the earlier ones.
                UpdateMenuForFileNet();                
                // The vendor-online and contact captions are refreshed last, after VendorName on
                // GUILanguage has been updated; both lookups tolerate a missing item.
                CommandBarButton cmdButnVendOnline = GetCmdBarItemFromTag("Lornerio.VendOnline");
                if (cmdButnVendOnline != null)
                {
                    cmdButnVendOnline.Caption = GUILanguage.Instance.GetMessageString("tagMnuVendOnline");
                }
                CommandBarButton cmdButnContact = GetCmdBarItemFromTag("Lornerio.Contact");
                if (cmdButnContact != null)
                {
                    cmdButnContact.Caption = GUILanguage.Instance.GetMessageString("tagMnuZynContact");
                }                
            }
            catch ( System.Exception ex )
            {
                // The selection mark may already have moved when an error occurs late in the
                // sequence, since earlier steps are not undone.
                VelteviaException bex = new VelteviaException(
                    ex,
                    GUILanguage.Instance.GetErrorString((int)GUILanguage.GUIErrors.VGESelectFail),
                    GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                bex.ProcessError();
            }
        }

        /// <summary>
        /// FileNet swaps paired items: the FN validate, advanced and FN help items are shown in
        /// place of the general validate, mapping, options and help items.
        /// </summary>
        private void UpdateMenuForFileNet()
        {
            // Get handle to the Visio application's menu bar
            menuBar = applicationCommandBars.ActiveMenuBar;

            // Relies on applicationCommandBars from AddMenuToMenuBar; the ActiveMenuBar read just
            // above sits outside this try, so a failure there leaves the method unwrapped.
            try
            {
                // Check if the menu item already exists
                CommandBarPopup cmdPop =
                    (CommandBarPopup)menuBar.FindControl(
                        MsoControlType.msoControlPopup,
                        missing,
                        LornerioTag,
                        missing,
                        missing);

                // When the popup is absent, neither its caption nor any item changes.
                if ( cmdPop != null )
                {
                    // Refresh caption based on vendor name
                    cmdPop.Caption = VendorContext.DisplayName;

                    CommandBarButton cmdButtnTmp;

                    cmdButtnTmp = GetCmdBarItemFromTag(TAG_LORNERIO_VALIDATE_FN);
                    if (cmdButtnTmp != null)
                    {
                        cmdButtnTmp.Visible = _bVendorFileNetActive;
                        cmdButtnTmp = null;
                    }

                    // The validate and advanced entries are popups, so they are found with the
                    // popup lookup; the other entries here are buttons.
                    cmdPop = GetCmdPopupItemFromTag(TAG_LORNERIO_VALIDATE);
                    if (cmdPop != null)
                    {
                        cmdPop.Visible = !_bVendorFileNetActive;
                        cmdPop = null;
                    }

                    cmdPop = GetCmdPopupItemFromTag(TAG_LORNERIO_ADVANCED);
                    if (cmdPop != null)
                    {
                        cmdPop.Visible = _bVendorFileNetActive;
                        cmdPop = null;
                    }

                    cmdButtnTmp = GetCmdBarItemFromTag(TAG_LORNERIO_MAPPING);
                    if (cmdButtnTmp != null)
                    {
                        cmdButtnTmp.Visible = !_bVendorFileNetActive;
                        cmdButtnTmp = null;
                    }

                    cmdButtnTmp = GetCmdBarItemFromTag(TAG_LORNERIO_OPTIONS);
                    if (cmdButtnTmp != null)
                    {
                        cmdButtnTmp.Visible = !_bVendorFileNetActive;
                        cmdButtnTmp = null;
                    }

                    cmdButtnTmp = GetCmdBarItemFromTag("Lornerio.ConfigALVERO");
                    if ( cmdButtnTmp != null )
                    {
                        // Shown only when the FileNet flag is off and the vendor is the ALVERO
                        // key, which repeats and then settles UpdateVendorSpecific's decision.
                        cmdButtnTmp.Visible = !_bVendorFileNetActive && VendorContext.Vendor == "ALVERO";
                        cmdButtnTmp = null;
                    }

                    cmdButtnTmp = GetCmdBarItemFromTag("Lornerio.Online");
                    if (cmdButtnTmp != null)
                    {
                        // Online is shown only for non-FileNet, non-OEM builds. Vendor-online is
                        // the opposite case: OEM, not FileNet, not XPDL.
                        cmdButtnTmp.Visible = !_bVendorFileNetActive && !Engine.Context.GUIContext.OEMVersion;
                        cmdButtnTmp = null;
                    }

                    cmdButtnTmp = GetCmdBarItemFromTag("Lornerio.VendOnline");
                    if (cmdButtnTmp != null)
                    {
                        // Example: an OEM build with vendor BPMN and the FileNet flag off shows
                        // vendor-online and, through the Online rule above, hides Online.
                        cmdButtnTmp.Visible = !_bVendorFileNetActive
                            && VendorContext.Vendor != "XPDL"                        
                            && Engine.Context.GUIContext.OEMVersion;
                        cmdButtnTmp = null;
                    }

                    cmdButtnTmp = GetCmdBarItemFromTag("Lornerio.Contact");
                    if (cmdButtnTmp != null)
                    {
                        cmdButtnTmp.Visible = !_bVendorFileNetActive;
                        cmdButtnTmp = null;
                    }

                    // Help and FN help swap like the validate pair, so when both items exist
                    // exactly one of each pair is visible.
                    cmdButtnTmp = GetCmdBarItemFromTag(TAG_LORNERIO_HELP);
                    if ( cmdButtnTmp != null )
                    {
                        cmdButtnTmp.Visible = !_bVendorFileNetActive;
                        cmdButtnTmp = null;
                    }

                    cmdButtnTmp = GetCmdBarItemFromTag(TAG_LORNERIO_HELP_FN);
                    if ( cmdButtnTmp != null )
                    {
                        cmdButtnTmp.Visible = _bVendorFileNetActive;
                        cmdButtnTmp = null;
                    }
                }
            }
            catch ( System.Exception ex )
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }


        /// <summary>
        /// Searches the whole active menu bar recursively and returns the first button with the
        /// tag, or null.
        /// </summary>
        private CommandBarButton GetCmdBarItemFromTag( string tag )
        {
            // Only button-type controls are searched, so a popup with the same tag is never
            // returned and the cast to CommandBarButton holds.
            object recursive = true;
            return (CommandBarButton) menuBar.FindControl(
              MsoControlType.msoControlButton,
              missing,
              tag,
              missing,
              recursive);
        }

        /// <summary>
        /// Popup counterpart of GetCmdBarItemFromTag, used for the validate and advanced entries;
        /// it searches nested popups in the same way.
        /// </summary>
        private CommandBarPopup GetCmdPopupItemFromTag(string tag)
        {
            object recursive = true;
            return (CommandBarPopup) menuBar.FindControl(
              MsoControlType.msoControlPopup,
              missing,
              tag,
              missing,
              recursive);
        }

        /// <summary>
        /// Each select handler passes the vendor key and the tag of its own menu item; the field
        /// argument is not read by MarkCurrentEngine.
        /// </summary>
        private void XPDL2_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // The vendor key is XPDL while the tag names XPDL2; the export and import switches
            // match the key, and the tag only locates the menu item.
            MarkCurrentEngine("XPDL", "Lornerio.SetXPDL2", mnuitmXPDLSelect);
        }

        private void BPMN1_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            MarkCurrentEngine("BPMN", "Lornerio.SetBPMN1", mnuitmBPMNSelect);
        }

        private void BPEL_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // Selecting this engine works, but its export shows a notice and falls back to the
            // XPDL exporter, and its import shows the not-implemented message.
            MarkCurrentEngine("BPEL", "Lornerio.SetBPEL", mnuitmBEPLSelect);
        }

         private void Adobe_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            MarkCurrentEngine("Adobe", "Lornerio.SetAdobe", mnuitmAdobeSelect);
        }

        private void Appian_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            MarkCurrentEngine("Appian", "Lornerio.SetAppian", mnuitmAppianSelect);
        }

        private void ALVERO_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            MarkCurrentEngine("ALVERO", "Lornerio.SetALVERO", mnuitmALVEROSelect);
        }

        private void Filenet_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // The FileNet key sets _bVendorFileNetActive in MarkCurrentEngine, which switches the
            // menu to the reduced FileNet item set.
            MarkCurrentEngine("FileNet", "Lornerio.SetFileNetXPDL", mnuitmFileNetSelect);
        }

        private void Fujitsu_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            MarkCurrentEngine("Fujitsu", "Lornerio.SetFujitsu", mnuitmFujitsuSelect);
        }

        private void Global360_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // Global360 can be selected like any engine; DoVendorClick then shows a notice and
            // writes no file for it.
            MarkCurrentEngine("Global360", "Lornerio.SetGlobal360", mnuitmGlobal360Select);
        }

         private void Metastorm_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            MarkCurrentEngine("Metastorm", "Lornerio.SetMetastorm", mnuitmMetastormSelect);
        }

        private void Savvion_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            MarkCurrentEngine("Savvion", "Lornerio.SetSavvion", mnuitmSavvionSelect);
        }

       private void Tibco_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            MarkCurrentEngine("Tibco", "Lornerio.SetTibco", mnuitmTibcoSelect);
        }

        /// <summary>
        /// The vendor key uses the spaced spelling "Tibco Studio", which the export switch and the
        /// caption checks both accept.
        /// </summary>
        private void TibcoStudio_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            MarkCurrentEngine("Tibco Studio", "Lornerio.SetTibcoStudio", mnuitmTibcoStudioSelect);
        }

        private void XML_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            MarkCurrentEngine("XML", "Lornerio.SetXML", mnuitmXMLSelect);
        }

        private void RTF_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            MarkCurrentEngine("RTF", "Lornerio.SetRTF", mnuitmRTFSelect);
        }

        private void CSV_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            MarkCurrentEngine("CSV", "Lornerio.SetCSV", mnuitmCSVSelect);
        }

        private void MSWord_Select_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            MarkCurrentEngine("MSWord", "Lornerio.SetMSWord", mnuitmMSWordSelect);
        }        

        // Obtain handle to Visio's "DrawingObjectSelected.CommandBar"
        private CommandBar GetDrawObjSelectedCmdBar()
        {
            // Get object for all commandbars within visio
            CommandBars cmdBars;
            // Scans every command bar and returns the first whose Id matches
            // IDCmdBarDrawingObjectSelected; errors are wrapped and rethrown.
            try
            {
                cmdBars = (CommandBars)_App.CommandBars;
                foreach(CommandBar cmdTmp in cmdBars)
                {
                    if(cmdTmp.Id == IDCmdBarDrawingObjectSelected)
                    {
                        return cmdTmp;
                    }
                }
            }
            catch ( System.Exception ex )
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
            // Reached when no bar matches. changeMenuOnSelection calls FindControl on the result
            // directly, so a missing bar throws there.
            return null;
        }

        // This routine is primarily here to 'clean out' any existing menu items,
        // which may have been added by a previous add-in version
        private CommandBarButton DeleteAllOldMenuButtons(CommandBar cmdBarDrwObjSel, CommandBarButton menuItem, string sTag)
        {
            int iCount = 0;
            while(menuItem != null && iCount < 10) 
            {
                // Each pass deletes the current match permanently and searches the same bar again
                // for the tag; the loop ends once the search returns null.
                menuItem.Delete(false);
                menuItem = (CommandBarButton)(cmdBarDrwObjSel.FindControl(MsoControlType.msoControlButton,
                    missing,
                    sTag,
                    missing,
                    missing));
            }

            return menuItem;
        }

        /// <summary>
        /// Caches a FileNet pool's text before editing so the exit handler can detect a rename.
        /// </summary>
        private void document_BeforeShapeTextEdit(Visio.Shape Shape)
        {
            // Global.CurrentVendor is used without a check, so Global must be set before text
            // editing starts.
            if (Global.CurrentVendor.Equals("FileNet"))
            {
                if (IDSheetShapes.IsShapeAPool(Shape))
                {
                    ShapeBase.StoreShapeOldTextInCache(Shape);
                }
            }
        }

        private void document_ShapeExitedTextEdit(Visio.Shape Shape)
        {
            if (Global.CurrentVendor.Equals("FileNet"))
            {
                if (IDSheetShapes.IsShapeAPool(Shape))
                {
                    // The cache entry was filled by document_BeforeShapeTextEdit for this shape;
                    // the new text is read from the shape after editing.
                    string aOldText = ShapeBase.RetriveShapeOldTextFromCache(Shape);
                    string aNewText = IDSheetShapes.GetShapeText(Shape);
                    // A null cached text means nothing was stored for this shape, so no rename is
                    // applied.
                    if (aOldText != null && !aOldText.Equals(aNewText))
                    {
                        // An empty old name is keyed as "(blank_pool)", matching how blank pools
                        // are named elsewhere.
                        string _OldPoolName = aOldText.Length == 0 ? "(blank_pool)" : aOldText;
                        // The helper is built on the document sheet with the old pool name, and
                        // UpdateProcessDataWithNewProcessId then moves that process's data to the
                        // new text.
                        AttributesHelper attHelper = new AttributesHelper(
                            Shape.Document.DocumentSheet,
                            AttributeEditType.Process,
                            _OldPoolName);
                        // Process data is re-keyed first, then pool text is updated across the
                        // document.
                        attHelper.UpdateProcessDataWithNewProcessId(aNewText);

                        // Example: renaming an unnamed pool to Sales re-keys data stored under
                        // (blank_pool), but UpdatePoolsText receives the empty old text, not the
                        // placeholder.
                        Structure.UpdatePoolsText(Shape.Document, aOldText, aNewText, true);
                    }
                }
            }
        }

        private void TheApplication_DocumentCreated(Visio.Document document)
        {
            // Errors are processed here and never leave the event handler.
            try
            {
                // Only drawing documents are handled; stencils and templates are left alone.
                if (document.Type == Visio.VisDocumentTypes.visTypeDrawing)
                {
                    Utility.Utilities.closeDocumentShapeSheetWindow(document);
                }
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }

        private void TheApplication_DocumentOpened(Visio.Document document)
        {
            try
            {
                // An exception from any shape stops both loops and skips the ShapeSheet window
                // step; the catch below processes it.
                if ( document.Type == Visio.VisDocumentTypes.visTypeDrawing )
                {
                    // Sets tooltips on every shape of every page when a drawing opens.
                    foreach ( Microsoft.Office.Interop.Visio.Page p in document.Pages )
                    {
                        foreach ( Microsoft.Office.Interop.Visio.Shape s in p.Shapes )
                        {
                            // Every shape on every page is visited once, so the time spent grows
                            // with the size of the drawing.
                            Engine.Attributes.AttributesHelper.SetShapeTooltip(s, false, AttributeEditType.Attribute);
                        }
                    }

                    Utility.Utilities.closeDocumentShapeSheetWindow(document);
                }
            }
            catch ( Exception ex )
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }

        private void app_SelectionChanged(Visio.Window Ctrl)
        {
            // changeMenuOnSelection rethrows its errors, and there is no catch here, so they leave
            // this event handler.
            changeMenuOnSelection();
        }

        private void app_MouseDown(int Button, int KeyButtonState, double x, double y, ref bool CancelDefault)
        {
            // Only button value 2 is handled; every other button returns without changing the
            // selection.
            if (Button == 2)
            {
                try
                {
                    // Only drawing windows are handled; the early return happens inside the try,
                    // so nothing further runs for other window types.
                    if (_App.ActiveWindow == null || _App.ActiveWindow.Type != (int) Visio.VisWinTypes.visDrawing)
                    {
                        return;
                    }

                    // The search uses the cached TheApplication's active page, while the window
                    // checks around it use the static _App.
                    Visio.Selection selctn =
                        TheApplication.ActivePage.get_SpatialSearch(
                            x,
                            y,
                            8,
                            0.1,
                            4);
                    // The second search with a much smaller tolerance runs only when the first one
                    // found nothing.
                    if (selctn == null || selctn.Count == 0)
                    {
                        selctn = TheApplication.ActivePage.get_SpatialSearch(
                              x,
                              y,
                              4,
                              0.001,
                              4);
                    }

                    // An existing selection is kept when the hit shape is already part of it, so a
                    // multi-selection survives the click; otherwise the hit replaces it.
                    if ( _App.ActiveWindow.Selection == null || _App.ActiveWindow.Selection.Count == 0 )
                    {
                        // With nothing selected yet, whatever the search returned becomes the
                        // selection.
                        _App.ActiveWindow.Selection = selctn;
                    }
                    else if ( selctn != null && selctn.Count > 0 )
                    {
                        // Only the first hit is compared, by shape ID, with each shape in the
                        // current selection.
                        Visio.Shape shape = selctn[1];
                        bool containsItem = false;
                        foreach ( Visio.Shape currShape in _App.ActiveWindow.Selection )
                        {
                            if ( shape.ID == currShape.ID )
                            {
                                containsItem = true;
                                break;
                            }
                        }
                        if ( !containsItem )
                        {
                            _App.ActiveWindow.Selection = selctn;
                        }
                    }
                    else
                    {
                        // An empty or null search result while a selection exists also replaces
                        // that selection.
                        _App.ActiveWindow.Selection = selctn;
                    }
                    // Visibility is refreshed after the selection is adjusted; an error from it is
                    // handled by the catches below rather than leaving the event.
                    changeMenuOnSelection();
                }

                catch (VelteviaException oex)
                {
                    oex.TraceError();
                }
                catch ( Exception ex )
                {
                    VelteviaException bex = new VelteviaException(ex);
                    bex.ProcessError();
                }
            }
        }

        /// <summary>
        /// Sets visibility of the three context items. A pool shows process attributes, other
        /// shapes show shape attributes, and empty space shows file and process attributes.
        /// </summary>
        private void changeMenuOnSelection()
        {
            try
            {
                // Works from the static _App, so SetVars must have run before the first selection
                // change.
                Visio.Application app = _App;
                _bPoolIsSelected = false;

                if (
                    app != null
                    && app.ActiveDocument.Type == Visio.VisDocumentTypes.visTypeDrawing
                    )
                {
                    // Handle a context menu click on a selection (show the current info),
                    // or on an empty space (offer to change the current file's info).
                    CommandBar cmdbarContext = GetDrawObjSelectedCmdBar();

                    // The three buttons are looked up by tag on the drawing-object bar; with the
                    // recursive argument omitted, each search covers only that bar's own controls.
                    mnuEditAttributes =
                        (CommandBarButton) cmdbarContext.FindControl(
                             MsoControlType.msoControlButton,
                             missing,
                            "ShapeContext");

                    mnuEditFileAttributes =
                        (CommandBarButton) cmdbarContext.FindControl(
                             MsoControlType.msoControlButton,
                             missing,
                            "FileContext");

                    mnuEditProcessAttributes =
                        (CommandBarButton) cmdbarContext.FindControl(
                             MsoControlType.msoControlButton,
                             missing,
                            "ProcessContext");

                    // Only the first selected shape decides. Example: a pool and a task with the
                    // pool first show process attributes only; the task first shows shape
                    // attributes only.
                    if ( app.ActiveWindow.Selection.Count > 0 )
                    {
                        Visio.Shape drawSelectedShape = app.ActiveWindow.Selection[1];
                        _bPoolIsSelected = IDSheetShapes.IsShapeAPool(drawSelectedShape);

                        mnuEditAttributes.Visible = ( _bPoolIsSelected == false );
                        mnuEditFileAttributes.Visible = false;
                        mnuEditProcessAttributes.Visible = _bPoolIsSelected;
                    }
                    else
                    {
                        mnuEditAttributes.Visible = false;
                        mnuEditFileAttributes.Visible = true;
                        mnuEditProcessAttributes.Visible = true;
                    }

                    // ALVERO is configured differently, removing edit attribute menu items
                    if ( VelteviaContext.CurrentVendor.Equals( "ALVERO" ) )
                    {
                        mnuEditFileAttributes.Visible = false;
                        mnuEditProcessAttributes.Visible = false;
                    }

                    // Click handlers on the context buttons are re-attached on every visibility
                    // refresh.
                    ReRegisterEditAttributes_Click(cmdbarContext);
                }
            }
            catch ( VelteviaException oex )
            {
                oex.TraceError();
                throw oex;
            }
            catch ( System.Exception ex )
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        private void mnuEditAttributes_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // Swallows repeat clicks until idle; the finally below sets the guard even after an
            // error.
            if ( _bEventExecuted )
                return;
            try
            {
                // The application comes from the clicked control; a failed cast skips the body,
                // but the finally still sets the guard.
                Visio.Application app = Ctrl.Application as Visio.Application;
                if (
                    app != null
                    && app.ActiveDocument.Type == Visio.VisDocumentTypes.visTypeDrawing
                    )
                {
                    string tagData = string.Empty;
                    if (app.ActivePage != null)
                    {
                        // Default key is the active page ID as text, for example page ID 5 gives
                        // "5"; the FileNet branch replaces it below.
                        tagData = app.ActivePage.ID.ToString();
                    }

                    if (app.ActiveWindow.Selection.Count > 0)
                    {
                        Visio.Shape selectdAbsShape = app.ActiveWindow.Selection[1];

                        if (VelteviaContext.CurrentVendor.ToLower() == "filenet")
                        {
                            // FileNet keys shape attributes by the enclosing pool's text. The key
                            // is "(default_process)" with no pool and "(blank_pool)" for an
                            // unnamed pool.
                            tagData = "(default_process)"; // Default!!!
                            Visio.Shape pool = IDSheetShapes.GetPoolContainerForShape(app.ActivePage, selectdAbsShape);
                            if (pool != null)
                            {
                                tagData = pool.Text;
                                if (tagData.Length == 0)
                                {
                                    tagData = "(blank_pool)";
                                }
                            }

                            // FileNet uses frmSpecificAttributes, and every other vendor uses
                            // frmFillShapeAttributes.
                            AttributesUI.frmSpecificAttributes attForm =
                                new AttributesUI.frmSpecificAttributes(
                                    selectdAbsShape, AttributeEditType.Attribute, tagData);
                            attForm.ShowDialog();
                        }
                        else
                        if (VelteviaContext.CurrentVendor.ToLower() == "tibco studio" || VelteviaContext.CurrentVendor.ToLower() == "tibcostudio")
                        {
                            // Unlike FileNet, this branch keeps the page ID key when no pool
                            // encloses the shape and uses the pool text as is, even when empty.
                            Visio.Shape pool = IDSheetShapes.GetPoolContainerForShape(app.ActivePage, selectdAbsShape);
                            if (pool != null)
                            {
                                tagData = pool.Text;
                            }

                            AttributesUI.frmFillShapeAttributes attForm =
                                new AttributesUI.frmFillShapeAttributes(
                                    selectdAbsShape, AttributeEditType.Attribute, tagData);
                            attForm.ShowDialog();
                        }
                        else
                        {
                            AttributesUI.frmFillShapeAttributes attForm =
                                new AttributesUI.frmFillShapeAttributes(
                                    selectdAbsShape, AttributeEditType.Attribute, tagData);
                            attForm.ShowDialog();
                        }
                    }
                    else
                    {
                        // With nothing selected, Yes edits file attributes, No edits attributes of
                        // the current page, and Cancel does nothing.
                        DialogResult results = MessageBox.Show(
                            GUILanguage.Instance.GetMessageString("msgPromptEditFileOrProcessAtts"),
                              GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                          MessageBoxButtons.YesNoCancel,
                          MessageBoxIcon.Question);

                        // Yes edits the document sheet as file attributes with the same "-1" key
                        // for every vendor; only the form type differs.
                        if (results == DialogResult.Yes)
                        {
                            if (VelteviaContext.CurrentVendor.ToLower() == "filenet")
                            {
                                AttributesUI.frmSpecificAttributes attForm =
                                    new AttributesUI.frmSpecificAttributes(
                                        app.ActiveDocument.DocumentSheet,
                                        AttributeEditType.File,
                                        "-1");
                                attForm.ShowDialog();
                            }
                            else
                            {
                                AttributesUI.frmFillShapeAttributes attForm =
                                    new AttributesUI.frmFillShapeAttributes(
                                        app.ActiveDocument.DocumentSheet,
                                        AttributeEditType.File,
                                        "-1");
                                attForm.ShowDialog();
                            }
                        }
                        else if (results == DialogResult.No)
                        {
                            // For FileNet the process key is the default-process name; other
                            // vendors keep the page ID set above.
                            if (VelteviaContext.CurrentVendor.ToLower() == "filenet")
                            {
                                tagData = "(default_process)";
                                AttributesUI.frmSpecificAttributes attForm =
                                    new AttributesUI.frmSpecificAttributes(
                                        app.ActivePage.PageSheet,
                                        AttributeEditType.Process,
                                        tagData);
                                attForm.ShowDialog();
                            }
                            else
                            {
                                AttributesUI.frmFillShapeAttributes attForm =
                                    new AttributesUI.frmFillShapeAttributes(
                                        app.ActivePage.PageSheet,
                                        AttributeEditType.Process,
                                        tagData);
                                attForm.ShowDialog();
                            }
                        }
                    }

                    // Export handlers are re-attached after every branch, including a Cancel
                    // answer.
                    ReRegister_Export_Click(TAG_LORNERIO_EXPORT);
                    ReRegister_Export_Click(TAG_LORNERIO_EXPORT_ALVERO);
                }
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
            finally
            {
                _bEventExecuted = true;
            }
        }

        private void mnuEditFileAttributes_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            if ( _bEventExecuted ) return;            
            
            try
            {
                try
                {
                    Visio.Application app = Ctrl.Application as Visio.Application;
                    if ( app != null && app.ActiveDocument.Type == Visio.VisDocumentTypes.visTypeDrawing )
                    {
                        // With a shape selected, this item opens that shape's attributes with an
                        // empty key; only an empty selection opens file attributes.
                        if ( app.ActiveWindow.Selection.Count > 0 )
                        {
                            Visio.Shape selectdAbsShape = app.ActiveWindow.Selection[1];

                            if (VelteviaContext.CurrentVendor.ToLower() == "filenet")
                            {
                                AttributesUI.frmSpecificAttributes attForm =
                                            new AttributesUI.frmSpecificAttributes(
                                                     selectdAbsShape, AttributeEditType.Attribute, "");
                                attForm.ShowDialog();
                            }
                            else
                            {
                                AttributesUI.frmFillShapeAttributes attForm =
                                   new AttributesUI.frmFillShapeAttributes(
                                      selectdAbsShape, AttributeEditType.Attribute, "");
                                attForm.ShowDialog();
                            }
                        }
                        else
                        {

                            if (VelteviaContext.CurrentVendor.ToLower() == "filenet")
                            {
                                AttributesUI.frmSpecificAttributes attForm =
                                    new AttributesUI.frmSpecificAttributes(
                                             app.ActiveDocument.DocumentSheet, AttributeEditType.File, "-1");
                                attForm.ShowDialog();
                            }
                            else
                            {
                                AttributesUI.frmFillShapeAttributes attForm =
                                    new AttributesUI.frmFillShapeAttributes(
                                               app.ActiveDocument.DocumentSheet, AttributeEditType.File, "-1");
                                attForm.ShowDialog();
                            }
                        }

                        // As in the other attribute handlers, both export handlers are re-attached
                        // after the form closes.
                        ReRegister_Export_Click(TAG_LORNERIO_EXPORT);
                        ReRegister_Export_Click(TAG_LORNERIO_EXPORT_ALVERO);
                    }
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
            finally
            {
                // The inner try handles errors and the outer try only supplies this finally, so
                // the guard is set on every path past the first check.
                _bEventExecuted = true;
            }
        }

        private void mnuEditProcessAttributes_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            if ( _bEventExecuted ) return;
            bool isShape = false;  //If it is a pool then action will be as per a shape.
            try
            {
                Visio.Application app = Ctrl.Application as Visio.Application;
                if (app != null && app.ActiveDocument.Type == Visio.VisDocumentTypes.visTypeDrawing)
                {
                    string poolBlankName = string.Empty;
                    Visio.Shape selectdAbsShape = null;

                    // With a selection, the vendor decides whether the selected shape or the page
                    // sheet is edited.
                    if (app.ActiveWindow.Selection.Count > 0)
                    {
                        // FileNet and Tibco Studio treat the selected shape as a pool and key it
                        // by its text. Other vendors use the page sheet keyed by page id.
                        if (VelteviaContext.CurrentVendor.ToLower() == "filenet" ||
                            VelteviaContext.CurrentVendor.ToLower() == "tibco studio" ||
                            VelteviaContext.CurrentVendor.ToLower() == "tibcostudio")
                        {
                            selectdAbsShape = app.ActiveWindow.Selection[1];
                            poolBlankName = selectdAbsShape.Text;
                            if ((poolBlankName == null) || poolBlankName.Length == 0)
                            {
                                poolBlankName = "(blank_pool)";
                            }

                            isShape = true;
                        }
                        else
                        {
                            if(app.ActivePage!= null)
                            {
                                // Other vendors ignore the selected shape and edit the active
                                // page's sheet keyed by page ID; with no active page, nothing is
                                // opened.
                                selectdAbsShape = app.ActivePage.PageSheet;
                                poolBlankName = app.ActivePage.ID.ToString();
                            }
                        }
                    }
                    else
                    {
                        //This case might occur when there are any Vendor Specific changes in the
                        //Document Sheet of Visio diagram. In such case we will be allowed to update
                        //Process Attributes.(Also we are farcing to check FileNet callse)
                        if (VelteviaContext.CurrentVendor.ToLower() == "filenet")
                        {
                            // With nothing selected, FileNet edits the page sheet under the
                            // default-process key.
                            poolBlankName = "(default_process)";
                            selectdAbsShape = app.ActivePage.PageSheet;
                        }
                        else
                        {
                            if(app.ActivePage!= null)
                            {
                                selectdAbsShape = app.ActivePage.PageSheet;
                                poolBlankName = app.ActivePage.ID.ToString();
                            }
                        }
                    }

                    // Nothing is opened when no target was found, for example when no active page
                    // exists.
                    if (selectdAbsShape != null)
                    {
                        if (VelteviaContext.CurrentVendor.ToLower() == "filenet")
                        {
                            AttributesUI.frmSpecificAttributes attForm =
                                new AttributesUI.frmSpecificAttributes(
                                         selectdAbsShape, AttributeEditType.Process, poolBlankName);
                            // IsPoolSelected is true only on the selection path for FileNet and
                            // the two-spelling vendor.
                            attForm.IsPoolSelected = isShape;
                            attForm.ShowDialog();
                        }
                        else
                        {
                            AttributesUI.frmFillShapeAttributes attForm =
                               new AttributesUI.frmFillShapeAttributes(
                                   selectdAbsShape, AttributeEditType.Process, poolBlankName);
                            attForm.IsPoolSelected = isShape;
                            attForm.ShowDialog();
                        }
                    }

                    // Re-registration runs even when no form was opened because no target was
                    // found.
                    ReRegister_Export_Click(TAG_LORNERIO_EXPORT);
                    ReRegister_Export_Click(TAG_LORNERIO_EXPORT_ALVERO);
                }
            }
            catch (VelteviaException oex)
            {
                oex.TraceError();
            }
            catch ( System.Exception ex )
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
            finally
            {
                _bEventExecuted = true;
            }
        }
        #region
         /// <summary>
         /// Menu entry for the combined check; the same DoAllValidation backs the toolbar
         /// validation button.
         /// </summary>
         private void Button_ValidateAll_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                DoAllValidation();
            }
            catch (VelteviaException oex)
            {
                oex.TraceError();
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
        }

        /// <summary>
        /// Runs line, optional BPMN and mapping checks on one shared structure, then offers a
        /// combined report.
        /// </summary>
        private void DoAllValidation()
        {
            // The document check comes first, so GenerateLayout is reached only with at least one
            // document open.
            if (this.TheApplication.Documents.Count == 0)
            {
                MessageBox.Show(
                    GUILanguage.Instance.GetMessageString("msgWarnNoCurrentDocValidate"),
                    GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // GenerateLayout(true) shows its own warning and returns null for no drawing or no
                // shapes, in which case nothing else runs.
                Layout layout = GenerateLayout(true);
                if (layout != null)
                {
                    bool bLineStatus = false;
                    bool bBPMNStatus = false;
                    bool bMappingStatus = false;
                    HtmlValidationAllReport allValidRpt = new HtmlValidationAllReport();
                    System.Xml.XmlElement process = null;

                    // Validate connections
                    Structure structure = new Structure();
                    structure.CollectShapeAttributes = false;
                    structure.CreateValidationConnectionReport = true;
                    structure.ValidationConnectionReport = new HtmlValidationConnectionReport();
                    // Attribute collection is switched back on before shapes are read, so the
                    // later mapping check sees attributes.
                    structure.CollectShapeAttributes = true;
                    // One process element receives all shapes and connections, and the same
                    // element is later given to the mapping check.
                    process = structure.createAndAddProcessElement();
                    structure.getDocumentShapes(process, layout);
                    structure.getDocumentConnections(process, layout);

                    // Support 1-ended connections for
                    //      BPMN, FN, IP, Fujitsu, and ALVERO
                    bLineStatus = structure.markOneEndedConnections(process, false);
                    // The per-report note and summary are turned off so the combined report shows
                    // them once.
                    structure.ValidationConnectionReport.WriteNote = false;
                    allValidRpt.LineVldStatus = bLineStatus;
                    allValidRpt.AddHtmlReport(structure.ValidationConnectionReport);

                    // Validate BPMN
                    if (GuiContext.BPMN_Validation)
                    {
                        // The BPMN check works from the grammar file alone and does not use the
                        // structure built above.
                        TelveBex.Validation.ValidationExport ValidationExport =
                            new Validation.ValidationExport();
                        // GetDataDirectory is concatenated directly, so it must end with a path
                        // separator.
                        string sFilename = ExportContext.GetDataDirectory + "BPMNGrammar.xml";
                        // ShowReport is set false before validating; the BPMN report, when
                        // produced, is added to the combined report with its summary switched off.
                        ValidationExport.ShowReport = false;
                        bBPMNStatus = ValidationExport.validateExport(sFilename);
                        if (ValidationExport.BPMNValidationReport != null)
                        {
                            ValidationExport.BPMNValidationReport.AllowWriteSummary = false;
                            allValidRpt.AddHtmlReport(ValidationExport.BPMNValidationReport);
                        }
                        allValidRpt.BPMNVldStatus = bBPMNStatus;
                    }
                    
                    // Validate the mapping
                    ShapeBase shapebase = new ShapeBase(structure);
                    shapebase.CreateValidationMappingReport = true;
                    // The mapping status comes from preProcess on the shared process element.
                    bMappingStatus = shapebase.preProcess(process);
                    allValidRpt.AddHtmlReport(shapebase.ValidationMappingReport);
                    allValidRpt.MappingVldStatus = bMappingStatus;

                    // Report on validation results
                    string strPass = GUILanguage.Instance.GetMessageString("success");
                    string strFail = GUILanguage.Instance.GetMessageString("failed");
                    // Example text: results heading, then lines like " - Line validation:
                    // success", then BPMN if enabled, mapping, and the open-report question.
                    string text = GUILanguage.Instance.GetMessageString("msgValidationRes")
                        + ": \n" +
                        "\n - " + GUILanguage.Instance.GetMessageString("msgLineValidation")
                        + ": "
                        + (bLineStatus ? strPass : strFail)
                        + "\n";

                    // BPMN being an optional 3rd level check
                    if (GuiContext.BPMN_Validation)
                    {
                        text +=
                        " - " + GUILanguage.Instance.GetMessageString("msgBPMNValidation") 
                        + ": " 
                        + (bBPMNStatus ? strPass : strFail) 
                        + "\n";
                    }

                    text += 
                        " - " + GUILanguage.Instance.GetMessageString("msgMappingValidation")
                        + ": "
                        + (bMappingStatus ? strPass : strFail)
                        + "\n\n" + GUILanguage.Instance.GetMessageString("msgQOpenReport");
                    // The message lists each result with the pass or fail text and ends with the
                    // open-report question.
                    DialogResult results =
                        MessageBox.Show(
                            text,
                            GUILanguage.Instance.GetMessageString("titleVelteviaValidation"),
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Information);
                    // The combined report is built and shown only on Yes; No leaves the collected
                    // reports unshown.
                    if (results == DialogResult.Yes)
                    {
                        allValidRpt.CreateReport();
                        allValidRpt.ShowReport();
                    }
                }
            }
            catch (VelteviaException oex)
            {
                oex.TraceError();
            }
            catch (System.Exception ex)
            {
                // Errors are processed with the export-failure message and no caption, and are not
                // rethrown.
                VelteviaException bex = new VelteviaException(
                    ex,
                    GUILanguage.Instance.GetErrorString((int)GUILanguage.GUIErrors.EExportFail));
                bex.ProcessError();
            }
        }

        // BPMN button
        private void Validate_BPMN_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // Warn and exit if nothing open
            if (this.TheApplication.Documents.Count > 0)
            {
                // Unlike DoAllValidation, ShowReport is not set here and the validation result is
                // not read.
                try
                {
                    TelveBex.Validation.ValidationExport ValidationExport =
                        new Validation.ValidationExport();
                    string sFilename = ExportContext.GetDataDirectory + "BPMNGrammar.xml";
                    ValidationExport.validateExport(sFilename);
                }
                catch (VelteviaException oex)
                {
                    oex.TraceError();
                }
                catch (System.Exception ex)
                {
                    VelteviaException bex = new VelteviaException(ex);
                    bex.ProcessError();
                }
            }
            else
            {
                // A missing document shows the export-oriented warning text.
                MessageBox.Show(
                    GUILanguage.Instance.GetMessageString("msgWarnNoCurrentSheetExport"),
                    GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        // PR button
        private void Validate_Line_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // There is no document-count check; GenerateLayout handles a missing active drawing
            // with its own warning.
            try
            {
                Layout ge = GenerateLayout(true);
                if (ge != null)
                {
                    System.Xml.XmlElement process = null;
                    Structure structure = new Structure();
                    structure.CollectShapeAttributes = false;
                    structure.CreateValidationConnectionReport = true;
                    structure.ValidationConnectionReport = new HtmlValidationConnectionReport();
                    // Attribute collection ends up on before shapes are read, matching
                    // DoAllValidation.
                    structure.CollectShapeAttributes = true;
                    process = structure.createAndAddProcessElement();
                    structure.getDocumentShapes(process, ge);
                    structure.getDocumentConnections(process, ge);

                    // Support 1-ended connections for
                    //      BPMN, FN, IP, Fujitsu, and ALVERO
                    structure.markOneEndedConnections(process, false);

                    // Add diagram name
                    structure.ValidationConnectionReport.DiagramFileName = ge.TheCurrentDoc.Name;

                    // Present validation results and attributes
                    structure.ValidationConnectionReport.CreateReport();
                    structure.ValidationConnectionReport.ShowReport();
                }
            }
            catch (VelteviaException oex)
            {
                oex.TraceError();
            }
            catch (System.Exception ex)
            {
                VelteviaException bex = new VelteviaException(
                    ex,
                    GUILanguage.Instance.GetErrorString((int)GUILanguage.GUIErrors.EExportFail));
                bex.ProcessError();
            }
        }

        // SCT button
        private void Validate_Mapping_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                Layout ge = GenerateLayout(true);

                if (ge != null)
                {
                    System.Xml.XmlElement process = null;
                    Structure structure = new Structure();
                    // Attribute collection stays off here, unlike the line check and
                    // DoAllValidation.
                    structure.CollectShapeAttributes = false;
                    process = structure.createAndAddProcessElement();
                    structure.getDocumentShapes(process, ge);
                    structure.getDocumentConnections(process, ge);
                    // ShapeBase wraps the structure built above, and preProcess fills the mapping
                    // report that is then shown.
                    ShapeBase shapebase = new ShapeBase(structure);
                    shapebase.CreateValidationMappingReport = true;
                    shapebase.preProcess(process);

                    // Add diagram name
                    shapebase.ValidationMappingReport.DiagramFileName = ge.TheCurrentDoc.Name;

                    shapebase.ValidationMappingReport.CreateReport();
                    shapebase.ValidationMappingReport.ShowReport();
                }
            }
            catch (VelteviaException oex)
            {
                oex.TraceError();
            }
            catch (System.Exception ex)
            {
                VelteviaException bex = new VelteviaException(
                    ex,
                    GUILanguage.Instance.GetErrorString((int)GUILanguage.GUIErrors.EExportFail));
                bex.ProcessError();
            }
        }

        // Common validation subroutines
        private Layout GenerateLayout( bool withwarnings )
        {
            // Returns null with an optional warning when no drawing is active or the layout has no
            // shapes; callers test for null.
            Layout GE = null;
            // ActiveDocument may be null or a non-drawing document; both give the no-sheet
            // warning.
            Visio.Document doc = TheApplication.ActiveDocument;
            if ( doc == null || doc.Type != Visio.VisDocumentTypes.visTypeDrawing )
            {
                if ( withwarnings )
                    MessageBox.Show(
                        GUILanguage.Instance.GetMessageString("msgWarnNoCurrentSheet"),
                        GUILanguage.Instance.GetMessageString("titleVelteviaMapping"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                return null;
            }

            // Create the engine object
            GE = new Layout(TheApplication);

            // Warn and exit if no shapes on the current sheet
            if ( GE.HasShapes() == false )
            {
                // The same warning text covers both the missing drawing and the empty-sheet case.
                if ( withwarnings )
                    MessageBox.Show(
                        GUILanguage.Instance.GetMessageString("msgWarnNoCurrentSheet"),
                        GUILanguage.Instance.GetMessageString("titleVelteviaMapping"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                return null;
            }
            return GE;
        }
        #endregion
        /// <summary>
        /// Goes through the clipboard, so whatever the user had on the clipboard is replaced.
        /// </summary>
        private void SetMenuImage(CommandBarButton menuItem, string imagePath)
        {
            // A missing or unreadable file makes Image.FromFile throw to the caller, since nothing
            // here catches it.
            Image icon = Image.FromFile(imagePath);
            if (icon != null)
            {
                Clipboard.SetDataObject(icon);
                // PasteFace copies the clipboard picture onto the button, so the icon must still
                // be on the clipboard at this moment.
                menuItem.PasteFace();
            }            
        }

        // Export Button click handler
        private void tbExport_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // Calls DoVendorClick directly, without the click guard or handler re-registration
            // used by Button_Export_Click.
            DoVendorClick(VelteviaContext.CurrentVendor);
        }

        // Export options button click handler
        private void tbExportOptions_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // DoExportOptions rethrows its errors, and this handler has no catch, so they leave
            // the handler.
            DoExportOptions();
        }

        private void tbImportOptions_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            DoImportOptions();
        }

        // Import button click handler
        private void tbImport_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // The vendor goes straight to DoVendorImportClick, skipping the import guard and the
            // re-registration after the import.
            DoVendorImportClick(VelteviaContext.CurrentVendor.ToString());
        }

        // Mapping button click handler
        private void tbMapping_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // Skips the export handler re-registration that Mapping_Click performs after the
            // dialog.
            DoMapping();
        }

        // Help button click handler
        private void tbHelp_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            DoHelp();
        }

        private void tbValidation_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // DoAllValidation handles its own errors, so this handler needs no catch.
            DoAllValidation();
        }
    }
}
