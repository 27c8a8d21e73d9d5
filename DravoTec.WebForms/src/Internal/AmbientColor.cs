namespace DravoTec.WebForms.Internal
{
    using System.Drawing.Design;
	using System.Drawing;
	
	public struct AmbientColor
	{
		Color color;
		ElementColor element;
	
		public AmbientColor( ElementColor element ) 
		{
			this.element = element;
			this.color = Color.Empty;
		}
	#if SERVER
		public ElementColor Element
		{
			get { return element; }
			set { element = value; }
		}

		public bool IsFromAmbient
		{
			get { return ( color.IsEmpty ); }
		}
		
		public Color Get( IAmbientDisplay ambient )
		{
			if ( color.IsEmpty )
			{
				if ( ambient != null )
					return ambient.GetElementColor( element );
				else
					return Color.Empty;
			}
			else
				return color;
		}
		
		public void Set( Color color )
		{
			this.color = color;
		}
		
		public void Serialize( string tagName, IPersistBase pers )
		{
			pers.Serialize( tagName, ref color );
		}
	#endif
	};
}
