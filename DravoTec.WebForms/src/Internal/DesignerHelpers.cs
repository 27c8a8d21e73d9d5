/*
 * Static design-time helpers: extracting a text segment, pushing a new data source into components
 * by reflection, loading an external designer assembly once and wrapping a designer instance in a
 * proxy, building a query string of assembly name and versions, and rebuilding entries of a
 * property-descriptor dictionary. The loaded assembly is cached in a static field shared by every
 * caller. BuildAssemblyQuery uses ExtractSegment and GetProductVersion, and each
 * RegisterPropertyOverride overload forwards to the next with defaults.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using System.Web.UI;
using System.Text;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

using Internal=DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// Internal functions/constants to share in assembly
	/// </summary>
	
	internal struct DesignerHelpers
	{
		// fx constants

        internal const double MaxValue=double.MaxValue;
		
		// fx external functions

		private static Assembly _assemDesigner=null;

		/// <summary>
		/// Returns the text after the first sStopString (or from index 0 when it is null) up to the
		/// next cStopChar or the end; e.g. "Foo, Version=1.2, X" with "Version=" and ',' gives
		/// "1.2", and an absent stop string gives "".
		/// </summary>
		internal static string ExtractSegment(string sSeries, string sStopString, char cStopChar)
        {
            int nIndex=0, nEnd=0;

			if (sStopString!=null)
			{
				nIndex=sSeries.IndexOf(sStopString);

				if (nIndex==-1) 
					return String.Empty;
		   		
				nIndex+=sStopString.Length;
			}
            nEnd=sSeries.IndexOf(cStopChar, nIndex);
            
            if (nEnd!=-1)
			    return sSeries.Substring(nIndex, nEnd-nIndex);

            return sSeries.Substring(nIndex);
		}

		internal static void RefreshComponents(IComponent[] components, object dataSource)
		{
			System.Web.UI.Control utilUI;
			for (int i=0; i<components.Length; i++)
			{
				IComponent comp=components[i];    
				IComponentChangeService changeMgr=null;
			
				// Changing/Changed notifications bracket the update only for sited components
				// whose site offers the change service.
				if (comp.Site != null)
					changeMgr = comp.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				if (changeMgr != null)
					changeMgr.OnComponentChanging(comp, null);

				// If the component has no settable Chart member, InvokeMember throws
				// MissingMethodException and, for a web Control source, the control's ID is set
				// into ChartId instead; components lacking both are left unchanged.
				try
				{
					// inform chart object that data source has changed
					comp.GetType().InvokeMember("Chart", BindingFlags.SetProperty, null, comp, new object[]{dataSource});
				}
				catch (MissingMethodException) // for compatibility with Chart for .Net
				{		
					utilUI=dataSource as System.Web.UI.Control;
					if (utilUI!=null)
					{
						try
						{
                            comp.GetType().InvokeMember("ChartId", BindingFlags.SetProperty, null, comp, new object[]{utilUI.ID});
						}
						catch (MissingMethodException) {}
					}
				}
			
				if (changeMgr != null)
					changeMgr.OnComponentChanged(comp, null, null, null);     

				// Drops cached metadata so property browsers query the component again.
				TypeDescriptor.Refresh(comp);
			}
		}

		/// <devdoc>
        /// Helper functions of ChartDesigner
        /// </devdoc>
		// to get a type of the designer
		public static Type LoadDesignerType(string typeName)
        {
            // A failed Load leaves the cache null, so the next call retries; any exception returns
            // null, as does GetType for an unknown name.
            try
            {
                if (_assemDesigner==null)
                    _assemDesigner=Assembly.Load("DravoTec.Designer, Version=7.0.3754.18536");

                if (_assemDesigner==null)
                    return null;

                // Names are looked up in the DravoTec.Designer namespace, e.g. "ChartDesigner"
                // becomes "DravoTec.Designer.ChartDesigner".
                string fullName="DravoTec.Designer."+typeName;

                return _assemDesigner.GetType(fullName);
            }
            catch
            {
                return null;
            }
        }
        
		// create an instance of the chart designer

        private static object GetChartDesigner()
        {
            // for design mode
            Type designerType=LoadDesignerType("ChartDesigner");
            if (designerType!=null)
            {
                // A null name with CreateInstance runs the public parameterless constructor.
                return designerType.InvokeMember(null, System.Reflection.BindingFlags.CreateInstance, null, null, null);
            }
            
            return null;
        }

        public static IExternalDesigner CreateExternalDesigner()
        {
            object utilUIMgr=GetChartDesigner();
            if (utilUIMgr!=null)
            {
                return new DesignerProxy(utilUIMgr);
            }

            return null;
        }

        // product version

        internal static string GetProductVersion(string sAssembly)
        {
            try
            {
                string p=ProductInfo.ResolvePath(sAssembly) + ".dll";
                System.Diagnostics.FileVersionInfo vi=System.Diagnostics.FileVersionInfo.GetVersionInfo(p);
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", vi.FileMajorPart, vi.FileMinorPart, vi.FileBuildPart, vi.FilePrivatePart);
            }
            catch
            {}
            return "";
        }

		// user agent info

        internal static string BuildAssemblyQuery(object caller)
        {
            Assembly assembly;
            if (caller!=null)
                assembly=caller.GetType().Assembly;
            else
                assembly=Assembly.GetExecutingAssembly();

            string version=assembly.FullName;
            string assemblyName=ExtractSegment(version, null, ',');

            StringBuilder sb=new StringBuilder();
            sb.Append("Assembly="); sb.Append(assemblyName);
            sb.Append("&AssemblyVersion="); sb.Append(ExtractSegment(version, "Version=", ','));
            sb.Append("&Version="); sb.Append(GetProductVersion(assemblyName));
            return sb.ToString();
        }

		// to load a string in the default browser
		internal static void ShowInBrowser(string s)
		{
			System.Windows.Forms.WebBrowser browser=new System.Windows.Forms.WebBrowser();
			// True requests a new browser window, so the control itself is never shown.
			browser.Navigate(s, true);
		}

		// to add a new public property with the designer
		public static void RegisterPropertyOverride(string sPropertyName, object obj, IDictionary dict)
		{
			RegisterPropertyOverrideWithMode(sPropertyName,obj, dict, null, ClipFlags.Left);
		}
		public static void RegisterPropertyOverrideWithMode(string sPropertyName, object obj, IDictionary dict, string sNewName, ClipFlags vOptions)
		{
			RegisterPropertyOverrideWithAttributes(sPropertyName,obj, dict, sNewName, vOptions, null);
		}
		/// <summary>
		/// sNewName, defaulting to sPropertyName, must be a public property of obj's runtime type.
		/// With Left, Right or Both the existing entry's attributes are copied, which needs that
		/// entry present, and forced attributes are appended (5 plus 2 gives 7); otherwise only the
		/// property's declared attributes are used and the attributes argument is ignored.
		/// </summary>
		public static void RegisterPropertyOverrideWithAttributes(string sPropertyName, object obj, IDictionary dict, string sNewName, ClipFlags vOptions, Attribute[] attributes)
		{
			PropertyDescriptor pdOriginal=(PropertyDescriptor)dict[sPropertyName];
			Type			   objType=obj.GetType();

			if (sNewName==null)
				sNewName=sPropertyName;

			PropertyInfo       pInfo=objType.GetProperty(sNewName);

			PropertyDescriptor pdDescriptor;
			Attribute[]		   attribsNew;
			
			int i;
			int iNumAttribs=0;

			if ((vOptions & (ClipFlags.Left | ClipFlags.Right | ClipFlags.Both))!=0)
			{
				System.ComponentModel.AttributeCollection attribCollection;
				int					iNumAttribsForced;

				if (attributes!=null)
				{
					iNumAttribsForced=attributes.Length;
				}
				else 
				{
					iNumAttribsForced=0;
				}

				attribCollection=pdOriginal.Attributes;
				iNumAttribs=attribCollection.Count;
				attribsNew=new Attribute[iNumAttribs+iNumAttribsForced];
				attribCollection.CopyTo(attribsNew, 0);

				if (iNumAttribsForced!=0)
					attributes.CopyTo(attribsNew, iNumAttribs);
			}
			else
			{
                object[] attribs=pInfo.GetCustomAttributes(false);
				attribsNew=new Attribute[attribs.Length];
                attribs.CopyTo(attribsNew, 0);
			}

			if ((vOptions & ClipFlags.Right) != 0)
			{
				System.ComponentModel.BrowsableAttribute bAttr;
				
				// Right swaps the first BrowsableAttribute for Browsable(true); if none exists
				// nothing is added.
				for(i=0; i<attribsNew.Length; i++)
				{
					bAttr=attribsNew[i] as System.ComponentModel.BrowsableAttribute;
					if (bAttr!=null)
					{
						attribsNew[i]=new System.ComponentModel.BrowsableAttribute(true);
						break;
					}
				}
			}
				
			pdDescriptor=TypeDescriptor.CreateProperty(obj.GetType(), 
				sNewName, pInfo.PropertyType, 
				attribsNew);

			// A renamed entry is added beside the old one unless Left removes the old name.
			if (sNewName!=sPropertyName)
			{
				if ((vOptions & ClipFlags.Left) != 0)
				{
					dict.Remove(sPropertyName);
				}

				dict[sNewName]=pdDescriptor;
			}
			else
			{
				dict[sPropertyName]=pdDescriptor;
			}
		}
	}
}     
