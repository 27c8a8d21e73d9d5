using System;
using System.Drawing;
using System.IO;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	public delegate void AxisEventHandler(object sender, AxisEventArgs e);
	public delegate void AxisLabelEventHandler(object sender, AxisLabelEventArgs e);
	public delegate void PointLabelEventHandler(object sender, PointLabelEventArgs e);
	public delegate void CustomPaintEventHandler(object sender, CustomPaintEventArgs e);
	public delegate void PaintMarkerEventHandler(object sender, PaintMarkerEventArgs e);
	public delegate void ConditionalAttributesEventHandler(object sender, ConditionalAttributesEventArgs e);
	public delegate void CommandUIEventHandler(object sender, CommandUIEventArgs e);
	public delegate void ChangedByUserEventHandler(object sender, ChangedByUserEventArgs e);
	public delegate void UserZoomingEventHandler(object sender, UserZoomingEventArgs e);
	public delegate void HitTestEventHandler(object sender, HitTestEventArgs e);
	public delegate void PersonalizeEventHandler(object sender, PersonalizeEventArgs e);
	public delegate void UserCallbackEventHandler(object sender, UserCallbackEventArgs e);

	/// <summary>Raised when the user scrolls an axis.</summary>
	public class AxisEventArgs : System.ComponentModel.HandledEventArgs
	{
		private Axis axis;

		public AxisEventArgs(Axis axis)
		{
			this.axis = axis;
		}

		public Axis Axis
		{
			get { return axis; }
		}
	}

	/// <summary>
	/// Lets a handler replace the text of an axis label; TextChanged tells whether Text was set.
	/// </summary>
	public class AxisLabelEventArgs : AxisEventArgs
	{
		private string text;
		private bool textChanged;

		public AxisLabelEventArgs(Axis axis, string text) : base(axis)
		{
			this.text = text;
		}

		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				textChanged = true;
			}
		}

		public bool TextChanged
		{
			get { return textChanged; }
		}
	}

	/// <summary>
	/// Lets a handler replace or hide (Handled) the label of one point.
	/// </summary>
	public class PointLabelEventArgs : AxisLabelEventArgs
	{
		private int series;
		private int point;

		public PointLabelEventArgs(string text, int series, int point, Axis axis) : base(axis, text)
		{
			this.series = series;
			this.point = point;
		}

		public int Series
		{
			get { return series; }
		}

		public int Point
		{
			get { return point; }
		}
	}

	/// <summary>Carries the graphics and size of the chart to the PrePaint and PostPaint events.</summary>
	public class CustomPaintEventArgs : System.ComponentModel.HandledEventArgs
	{
		private Graphics graphics;
		private int width;
		private int height;

		public CustomPaintEventArgs(Graphics graphics, int width, int height)
		{
			this.graphics = graphics;
			this.width = width;
			this.height = height;
		}

		public Graphics Graphics
		{
			get { return graphics; }
		}

		public int Width
		{
			get { return width; }
		}

		public int Height
		{
			get { return height; }
		}
	}

	/// <summary>Raised before and after a point marker is painted, at the marker's position.</summary>
	public class PaintMarkerEventArgs : System.ComponentModel.HandledEventArgs
	{
		private Graphics graphics;
		private int series;
		private int point;
		private System.Drawing.Point position;

		public PaintMarkerEventArgs(Graphics graphics, int series, int point, System.Drawing.Point position)
		{
			this.graphics = graphics;
			this.series = series;
			this.point = point;
			this.position = position;
		}

		public Graphics Graphics
		{
			get { return graphics; }
		}

		public int Series
		{
			get { return series; }
		}

		public int Point
		{
			get { return point; }
		}

		public System.Drawing.Point Position
		{
			get { return position; }
		}
	}

	/// <summary>
	/// Lets a handler pick the conditional attributes of a point; Attributes is the index of the
	/// rule, -1 for none.
	/// </summary>
	public class ConditionalAttributesEventArgs : EventArgs
	{
		private int series;
		private int point;
		private int attributes = -1;

		public ConditionalAttributesEventArgs(int series, int point)
		{
			this.series = series;
			this.point = point;
		}

		public int Series
		{
			get { return series; }
			set { series = value; }
		}

		public int Point
		{
			get { return point; }
			set { point = value; }
		}

		public int Attributes
		{
			get { return attributes; }
			set { attributes = value; }
		}
	}

	/// <summary>A toolbar or menu command; a handler that sets Handled stops the default action.</summary>
	public class CommandUIEventArgs : System.ComponentModel.HandledEventArgs
	{
		private int command;
		private int subCommand;
		private IHitTestElement hitElement;

		public CommandUIEventArgs(int command, int subCommand, IHitTestElement hitElement)
		{
			this.command = command;
			this.subCommand = subCommand;
			this.hitElement = hitElement;
		}

		public int Command
		{
			get { return command; }
		}

		public int SubCommand
		{
			get { return subCommand; }
		}

		public IHitTestElement HitElement
		{
			get { return hitElement; }
		}
	}

	public class ChangedByUserEventArgs : EventArgs
	{
	}

	/// <summary>The rectangle, in pixels, the user dragged to zoom.</summary>
	public class UserZoomingEventArgs : System.ComponentModel.HandledEventArgs
	{
		private int x1, y1, x2, y2;

		public UserZoomingEventArgs(int x1, int y1, int x2, int y2)
		{
			this.x1 = x1;
			this.y1 = y1;
			this.x2 = x2;
			this.y2 = y2;
		}

		public int X1 { get { return x1; } }
		public int Y1 { get { return y1; } }
		public int X2 { get { return x2; } }
		public int Y2 { get { return y2; } }
	}

	/// <summary>The chart element a click hit.</summary>
	public class HitTestEventArgs : EventArgs
	{
		private IHitTestElement hitElement;

		public HitTestEventArgs(IHitTestElement hitElement)
		{
			this.hitElement = hitElement;
		}

		public IHitTestElement HitElement
		{
			get { return hitElement; }
		}
	}

	/// <summary>A personalization load or save; Stream holds the saved state.</summary>
	public class PersonalizeEventArgs : System.ComponentModel.HandledEventArgs
	{
		private PersonalizeAction action;
		private Stream stream;

		public PersonalizeEventArgs(PersonalizeAction action, Stream stream)
		{
			this.action = action;
			this.stream = stream;
		}

		public PersonalizeAction Action
		{
			get { return action; }
		}

		public Stream Stream
		{
			get { return stream; }
			set { stream = value; }
		}
	}

	/// <summary>The argument of a client callback.</summary>
	public class UserCallbackEventArgs : EventArgs
	{
		private string argument;
		private string result;

		public UserCallbackEventArgs(string argument)
		{
			this.argument = argument;
		}

		public string Argument
		{
			get { return argument; }
		}

		/// <summary>The text the handler sends back to the browser.</summary>
		public string Result
		{
			get { return result; }
			set { result = value; }
		}
	}
}
