namespace DravoTec.WebForms.Internal.Highlight
{
	using System.Drawing;
	using System.Windows.Forms;

#if SERVER
    public class AxisValueResolver: IHighlightResolver
	{
		Axis axis;
		double value;
		Chart chart;
		Pane pane;
		bool showAxisValue;
		protected bool shiftPressed;
		HighlightCondition condition;

		public AxisValueResolver( Chart chart, Axis axis, double value, HighlightCondition valuesTest, bool showAxisValue )
		{
			this.chart = chart;
			this.axis = axis;
			this.value = value;
			this.condition = valuesTest;
			this.showAxisValue = showAxisValue;
			this.shiftPressed =  ( Control.ModifierKeys & Keys.Shift ) == 0 ? false : true;
			this.pane = axis.GetPane();
		}

		public override bool Equals( object obj )
		{
			AxisValueResolver arg = obj as AxisValueResolver;
			return arg != null && axis == arg.axis && value == arg.value 
				&& shiftPressed == arg.shiftPressed;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		static HighlightCondition ReverseTest( HighlightCondition testCondition )
		{
			switch( testCondition )
			{
				case HighlightCondition.GreaterThan:
					testCondition = HighlightCondition.LessThan;
					break;
				
				case HighlightCondition.LessThan:
					testCondition = HighlightCondition.GreaterThan;
					break;
			}

			return testCondition;
		}

		protected virtual HighlightState CheckDataValue( double value )
		{
			HighlightCondition condition = this.condition;

			if ( shiftPressed )
				condition = ReverseTest( condition );

			if ( condition == HighlightCondition.GreaterThan )
			{
				if ( value < this.value ) 
					return HighlightState.Dimmed;
			}
			else
			{
				if ( value > this.value ) 
					return HighlightState.Dimmed;
			}
		
			return HighlightState.Highlighted;
		}
		
		public virtual HighlightState GetState( HighlightType itemType, object item )
		{
			switch( itemType )
			{
			case HighlightType.Axis:
			case HighlightType.AxisValue:
				AxisValue av = (AxisValue) item;
				Axis itemAxis = av.Axis;

				if ( this.axis == itemAxis )
				{
					if ( itemType != HighlightType.AxisValue )
						return HighlightState.Highlighted;

					if ( !this.showAxisValue )
						return HighlightState.Normal;

					if ( this.value == av.Value )
						return HighlightState.Highlighted;

					return HighlightState.Dimmed;
				}

				if ( this.axis.IsY() != itemAxis.IsY() || this.axis.GetPane() != itemAxis.GetPane() )
					return HighlightState.Normal;

				return HighlightState.Dimmed;

			case HighlightType.Series:
			case HighlightType.SeriesPoint:
				SeriesPointInfo spi = (SeriesPointInfo) item;
				int seriesIndex = spi.Series;

				if ( seriesIndex < 0 )
					return HighlightState.Normal;

				if ( this.Series >= 0 && seriesIndex != this.Series )
					return HighlightState.Dimmed;

				SeriesAttributes series = chart.Series[ spi.Series ];

				if ( this.pane != null && this.pane != series.Pane )
					return HighlightState.Normal;

				Axis seriesAxis;
				IDataArray data;

				if ( axis.IsY() )
				{
					seriesAxis = series.AxisY;
					data = chart.Data.Y;
				}
				else
				{
					seriesAxis = series.AxisX;
					data = chart.Data.X;
				}

				if ( seriesAxis != this.axis )
					return HighlightState.Dimmed;

				if ( !data.HasData || this.condition == HighlightCondition.None || itemType != HighlightType.SeriesPoint )
					return HighlightState.Normal;

				int index = spi.Point;
				if ( index < 0 )
					return HighlightState.Highlighted;

				HighlightState result = CheckDataValue( data[ seriesIndex, index ] );
				if ( spi.InBetween && spi.ConnectedMarkers && result == HighlightState.Highlighted )
				{
					int next = index+1;
					if ( next < chart.Data.Points )
						result = CheckDataValue( data[ seriesIndex, next ] );
				}
				return result;

			case HighlightType.Point:
			case HighlightType.Attributes:
				return HighlightState.Normal;

			case HighlightType.CustomGridLine:
				if ( ((CustomGridLine) item ).Axis.GetPane() == this.axis.GetPane() )
					return HighlightState.Dimmed;
				else
					return HighlightState.Normal;
			
			case HighlightType.AxisSection:
				if ( this.showAxisValue )
					return HighlightState.Dimmed;
				return HighlightState.Normal;

			case HighlightType.AxisSectionText:
				AxisSectionTest sectionTest = (AxisSectionTest) item;
				if ( sectionTest.Axis == this.axis )
					return HighlightState.Normal;
				return HighlightState.Dimmed;
			}

			return HighlightState.Normal;
		}// GetState

		protected virtual int Series
		{
			get { return -1; }
		}

		public Highlightable CanHighlight( HighlightType itemType, object item )
		{
			switch( itemType )
			{
			case HighlightType.Series:
				if ( this.condition == HighlightCondition.None || this.Series >= 0 )
					return Highlightable.Yes | Highlightable.Unknown;
				
				break;

			case HighlightType.SeriesPoint:
				if ( this.condition != HighlightCondition.None )
					return Highlightable.Yes | Highlightable.Unknown;
				break;

			case HighlightType.Axis:
			case HighlightType.AxisValue:
				if ( itemType == HighlightType.Axis || this.showAxisValue )
				{
					AxisValue av = (AxisValue) item;
					av.Axis = this.axis;
					av.Value = this.value;
					return Highlightable.Yes;
				}
				break;
			}

			return Highlightable.No;
		}

		bool IHighlightResolver.OnKey( bool toggle, System.Windows.Forms.KeyEventArgs args )
		{
			HighlightCondition oldCondition = condition;
			HighlightCondition newCondition = ReverseTest( this.condition );

			if ( this.shiftPressed == args.Shift || oldCondition == newCondition )
				return false; 
			
			this.shiftPressed = args.Shift;
			return true;
		}

		DravoTec.WebForms.HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
		{
			return new HighlightingEventArgs( axis );
		}
	}

	public sealed class CustomGridLineResolver: AxisValueResolver, IHighlightResolver
	{
		CustomGridLine gridLine;

		public CustomGridLineResolver( Chart chart, CustomGridLine gridLine )
			: base( chart, gridLine.Axis, gridLine.Value, gridLine.Highlight.Condition, false )
		{
			this.gridLine = gridLine;
		}

		HighlightState IHighlightResolver.GetState( HighlightType itemType, object item )
		{
			if ( itemType == HighlightType.CustomGridLine )
			{
				if ( item == gridLine )
					return HighlightState.Highlighted;
				else
					return HighlightState.Dimmed;
			}
			else
				return base.GetState( itemType, item );
		}

		DravoTec.WebForms.HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
		{
			return new HighlightingEventArgs( gridLine );
		}

		protected override int Series
		{
			get { return gridLine.Highlight.Series; }
		}
	}
#endif
}
