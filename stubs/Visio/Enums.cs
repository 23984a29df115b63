// Stand-in for Microsoft Visio's interop (Microsoft.Office.Interop.Visio), which is not available here.
// The enumerations the add-in uses, with the documented values of the Visio type library.
namespace Microsoft.Office.Interop.Visio
{
	public enum VisSectionIndices : short
	{
		visSectionObject = 1,
		visSectionCharacter = 3,
		visSectionConnectionPts = 7,
		visSectionUser = 242,
		visSectionProp = 243,
	}

	public enum VisRowIndices : short
	{
		visRowXFormOut = 1,
		visRowLine = 2,
		visRowFill = 3,
		visRowXForm1D = 4,
		visRowPage = 10,
		visRowLock = 15,
		visRowMisc = 17,
	}

	public enum VisCellIndices : short
	{
		// Object section, XFormOut row
		visXFormPinX = 0,
		visXFormPinY = 1,
		visXFormWidth = 2,
		visXFormHeight = 3,
		visXFormLocPinX = 4,
		visXFormLocPinY = 5,
		visXFormAngle = 6,
		// Object section, XForm1D row
		visBeginX = 0,
		visBeginY = 1,
		visEndX = 2,
		visEndY = 3,
		// Connection points and geometry rows
		visX = 0,
		visY = 1,
		// Object section, Page row
		visPageWidth = 0,
		visPageHeight = 1,
		// Object section, Misc row
		visComment = 13,
		// Shape data (custom properties) section
		visCustPropsValue = 0,
		visCustPropsPrompt = 1,
		visCustPropsLabel = 2,
		visCustPropsFormat = 3,
		visCustPropsSortKey = 4,
		visCustPropsType = 5,
		visCustPropsInvis = 6,
		visCustPropsAsk = 7,
		visCustPropsLangID = 8,
		visCustPropsCalendar = 9,
	}

	public enum VisUnitCodes : short
	{
		visNumber = 32,
		visDate = 40,
		visDurationUnits = 42,
		visUnitsString = 50,
		visInches = 65,
		visFeet = 66,
		visCentimeters = 69,
		visMillimeters = 70,
		visMeters = 71,
		visDegrees = 81,
		visRadians = 83,
		visCurrency = 111,
	}

	public enum VisFromParts : short
	{
		visBegin = 9,
		visEnd = 12,
	}

	public enum VisToParts : short
	{
		visWholeShape = 3,
		visConnectionPoint = 100,
	}

	public enum VisCellVals
	{
		visBold = 1,
		visItalic = 2,
		visUnderline = 4,
		visSmallCaps = 8,
		visFontBold = 1,
		visFontItalic = 2,
		visFontULine = 4,
		visFontSmallCaps = 8,
	}

	public enum VisOpenSaveArgs : short
	{
		visOpenRO = 2,
		visOpenDocked = 4,
		visOpenHidden = 64,
	}

	public enum VisExistsFlags : short
	{
		visExistsAnywhere = 0,
		visExistsLocally = 1,
	}

	public enum VisDocumentTypes
	{
		visTypeDrawing = 1,
		visTypeStencil = 2,
		visTypeTemplate = 3,
	}

	public enum VisWinTypes
	{
		visDrawing = 1,
		visStencil = 2,
		visSheet = 3,
	}

	public enum VisRowTags : short
	{
		visTagDefault = 0,
	}

	public enum VisBoundingBoxArgs : short
	{
		visBBoxUprightWH = 1,
		visBBoxNoNonPrint = 16384,
	}

	public enum VisShapeTypes : short
	{
		visTypePage = 1,
		visTypeGroup = 2,
		visTypeShape = 3,
		visTypeDoc = 6,
	}
}
