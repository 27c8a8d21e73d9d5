using System;
using System.Drawing;



namespace DravoTec.WebForms.Annotation
{
    public delegate void AnnotationCommandEventHandler(object sender, AnnotationCommandEventArgs e);

    public delegate void AnnotationEventHandler(object sender, AnnotationEventArgs e);

	// AttachMode class - attach mode for objects
	public enum AttachMode
	{
		None = 0,
		Point = 1,
		Elastic = 2,
	}

	// ObjType class - object types
	public enum ObjType
	{
        None = 0,
        Rect = 1,
		Circle = 2,
		Arrow = 3,
		Arc = 4,
		Picture = 5,
		Text = 6,
        Balloon = 7,
	    Group = 8,
        Polygon = 9
	}

	// Annotation commands
	public enum AnnCommandID
	{
		/// <summary>
		/// FirstCommand and Selector share 0x6500, so the command range starts at the selector
		/// tool.
		/// </summary>
		FirstCommand = 0x6500,
		Selector = 0x6500,
		NewRectangle = 0x6501,
        NewCircle = 0x6502,
        NewArrow = 0x6503,
		NewArc = 0x6504,
		NewPicture = 0x6505,
        NewText = 0x6506,
		NewBalloon = 0x6507,
		NewPolygon = 0x6508,
		FillColor = 0x6509,
		BorderColor = 0x650A,
		Cut = 0x650B,
		Copy = 0x650C,
		Paste = 0x650D,
        BringToFront = 0x650E,
		SendToBack = 0x650F,
		Group = 0x6510,
		Ungroup = 0x6511,
		FlipVertical = 0x6512,
		FlipHorizontal = 0x6513,
        RotateRight = 0x6514,
		RotateLeft = 0x6515,
        Attach = 0x6516,
		Detach = 0x6517,
		AttachCenter = 0x6518,
        AttachElastic = 0x6519,
		Lock = 0x651A,
		Delete = 0x651B,
		Object = 0x651C,
        BorderWidth = 0x651D,
		BorderStyle = 0x651E,
        ChangeFont = 0x651F,
		LoadPicture = 0x6520,
		/// <summary>
		/// LastCommand 0x6600 is the end of the range. Reserved 0x65FF sits just below it, and the
		/// defined commands stop at 0x6520.
		/// </summary>
		LastCommand = 0x6600,
        Reserved = 0x65FF
	}

	// Standard attributes
	public enum StdAttr
	{
		Color = 0,
		Border = 1,
        BorderColor = 2,
        BorderWidth = 3,
        BorderStyle = 4,
        Attach = 5,
        Enable = 6,
        Link = 7,
        Visible = 8,
        Pattern = 9
    }

    // HitCode object
	public enum HitFlag
	{
		NoHit = 0x0000,          // No hit
        Move = 0x0010,           // Handle for moving
        Select = 0x0020,         // Handle for adding to selection
        Size = 0x0040,           // Handle for sizing
        SizeUp = 0x0100 | 0x0040,              // Handle for sizing up
        SizeDown = 0x0200 | 0x0040,            // Handle for sizing down
        SizeLeft = 0x0400 | 0x0040,            // Handle for sizing left
        SizeRight = 0x0800 | 0x0040,           // Handle for sizing right
        /// <summary>
        /// Multi is meant to be ORed with other flags.
        /// </summary>
        Multi = 0x1000,          // This hit type doesn't mean anything alone, used in combinations
        Activate = 0x2000,       // Handle for activating
        Modify = 0x4000,         // Handle for modifying other parameters, any non-standard
        Capture = 0x8000,        // Handle to capture objects, inform parent control through event
        /// <summary>
        /// Cursor is the low four bits, kept apart from the handle bits that start at 0x0010.
        /// </summary>
        Cursor = 0x000F,
        // Names the object classes use: no hit, the corner a new object is dragged out from, the
        // two ends of an arrow with their cursors, and the text of a note taken for editing
        // (activated, I-beam cursor).
        hfNone = NoHit,
        C = SizeDown | SizeRight,
        GrabStart = SizeUp | SizeLeft,
        GrabEnd = SizeDown | SizeRight,
        ResizeFromBorderNW = 0x0004,
        ResizeFromBorderNE = 0x0005,
        HitflagDependsOnLeftDown = Size,
        EditLabel = Activate | 0x0007
	}

	// BalloonTailCorner object
	public enum BalloonTailCorner
	{
        TopLeft = 0,
        TopRight = 1,
        BottomRight = 2,
        BottomLeft = 3
	}

    // AnnImageMode object
    public enum AnnImageMode
    {
        Original = 0,
        Stretch = 1,
        Tile = 2
    }

    // Custom command code to be fired by objections
    public enum AnnObjCustCmd
    {
        RightClick = 0
    }

    internal enum AnnotationState
    {
        Value01 = 0,
        Value02 = 1,
        Value03 = 2,
        Value04 = 3,
        Value05 = 4,
        Value06 = 5,
        Value07 = 6,
        Value08 = 7,
        Value09 = 8,
        Value10 = 9,
        Value11 = 10,
        Value12 = 11,
        Value13 = 12,
        Value14 = 13,
        Value15 = 14,
        Value16 = 15,
        Value17 = 16,
        Value18 = 17,
        Value19 = 18,
        Value20 = 19,
        Value21 = 20,
        Value22 = 21,
        Value23 = 22,
        Value24 = 23,
        Value25 = 24,
        Value26 = 25,
        Value27 = 26,
        Value28 = 27,
        Value29 = 28,
        Value30 = 29,
        Value31 = 30,
        Value32 = 31,
        Value33 = 32,
        Value34 = 33,
        Value35 = 34,
        Value36 = 35
    }

    internal enum LinkMode
    {
        Off = 0,
        On = 1,
        Auto = 2
    }

    internal enum DragState
    {
        Idle = 0,
        Dragging = 1,
        Dropped = 2
    }

    internal enum ResizeStage
    {
        Step1 = 0,
        Step2 = 1,
        Step3 = 2,
        Step4 = 3,
        Step5 = 4,
        Step6 = 5,
        Step7 = 6,
        Step8 = 7,
        Step9 = 8
    }

    internal enum ToolMode
    {
        Mode01 = 0,
        Mode02 = 1,
        Mode03 = 2,
        Mode04 = 3,
        Mode05 = 4,
        Mode06 = 5,
        Mode07 = 6,
        Mode08 = 7,
        Mode09 = 8,
        Mode10 = 9,
        Mode11 = 10,
        Mode12 = 11,
        Mode13 = 12,
        Mode14 = 13,
        Mode15 = 14
    }
}
