/*
 * Registers the chart's client-side JavaScript and resources with the ASP.NET page and moves
 * values through a per-control hidden form field. Web resource URLs and the main client script are
 * tied to a type loaded lazily from the "DravoTec.WebForms.Dhtml" assembly. RegisterCallbacks
 * builds two page-level JavaScript functions from the framework's callback and postback
 * references. BuildCallbackScript produces the calls to those functions.
 */
namespace DravoTec.WebForms.Internal
{
    using System;
    using System.Reflection;
    using System.Globalization;

    using System.ComponentModel.Design;
    using System.Drawing.Text;
    using System.Timers;
    using System.Web.UI;
    using System.Diagnostics.CodeAnalysis;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Drawing.Imaging;


    internal static class ChartScripts
    {

        /// <summary>
        /// Placeholder passed as the event argument so it can be found and replaced by a JavaScript
        /// parameter name afterwards.
        /// </summary>
        private const string Param = "####param####";

        private static Type dummy;

        /// <summary>
        /// Loads the optional assembly by name on first use and caches the type. Assembly.Load
        /// throws if the assembly cannot be found.
        /// </summary>
        private static Type GetDummy() {
            if ( dummy == null ) {
                Assembly optionalAssembly = Assembly.Load( "DravoTec.WebForms.Dhtml" );
                dummy = optionalAssembly.GetType( "DravoTec.WebForms.Dhtml.Dummy" );
            }
            return dummy;
        }

        public static string GetResourceUrl( System.Web.UI.Page page, string name ) {
            return GetResourceUrl( page.ClientScript, name );
        }

        public static string GetResourceUrl( ClientScriptManager manager, string name ) {
            return GetResourceUrl( manager, name, GetDummy() );
        }
        /// <summary>
        /// A null addinType falls back to the type from the optional assembly, which then owns the
        /// embedded resource name.
        /// </summary>
        public static string GetResourceUrl( ClientScriptManager manager, string name, Type addinType ) {
            return manager.GetWebResourceUrl( addinType ?? GetDummy(), name );
        }

        public static void RegisterClientScript(System.Web.UI.Control ctr)
        {
            ClientScriptBridge.RegisterClientScriptResource(
                ctr, GetDummy(), "scripts.dravotecclient.js");
        }

        /// <summary>
        /// Does nothing for a control not yet on a page. Otherwise it registers ELDEVEX_Callback
        /// and ELDEVEX_PostBack, each taking (chartId, clickId).
        /// </summary>
        public static void RegisterCallbacks(System.Web.UI.Control ctr)
        {
            Page page = ctr.Page;
            if ( page == null )
                return;
            string callback = page.ClientScript.GetCallbackEventReference(
                ctr, "'" + Param + "'", "ELDEVEX_OnCallbackReady",
                "chartId", "ELDEVEX_OnCallbackError", true );
            AppendCallbackJavascript( "ELDEVEX_Callback", callback, ctr);
            string postback = page.ClientScript.GetPostBackEventReference(
                ctr, Param );
            AppendCallbackJavascript( "ELDEVEX_PostBack", postback, ctr );
        }

        /// <summary>
        /// Turns a generated call into a reusable function. The quoted control UniqueID is replaced
        /// by chartId and the quoted placeholder by clickId. For example, a call containing
        /// 'Chart1' and '####param####' becomes one that uses chartId and clickId. The block is
        /// registered under typeof(ChartScripts) with the function name as key.
        /// </summary>
        private static void AppendCallbackJavascript( string name, string call, System.Web.UI.Control ctr )
        {
            call = call.Replace( "'" + ctr.UniqueID + "'", "chartId" );
            call = call.Replace( "'" + Param + "'", "clickId" );
            string js = String.Format( CultureInfo.InvariantCulture, "function {0} (chartId, clickId) {{\n", name ) +
                String.Format( CultureInfo.InvariantCulture, "{0};\n", call ) +
                "}\n";
            ClientScriptBridge.RegisterClientScriptBlock( ctr, typeof(ChartScripts), name, js, true );
        }

        /// <summary>
        /// For example, ("Chart1", "p", true) gives ELDEVEX_Callback('Chart1','p'). The values are
        /// inserted as given between single quotes.
        /// </summary>
        public static string BuildCallbackScript( string name, string param, bool bCallback )
        {
            if( bCallback )
                return String.Format( CultureInfo.InvariantCulture, "ELDEVEX_Callback('{0}','{1}')", name, param );
            return String.Format( CultureInfo.InvariantCulture, "ELDEVEX_PostBack('{0}','{1}')", name, param );
        }

        public static void RegisterViewStateValue( System.Web.UI.Control ctr, string val )
        {
            // The field name and the value written by RegisterHiddenField are what
            // GetViewStateValue reads back on the next request.
            string hiddenFieldId = GetHiddenFieldId( ctr.UniqueID );
            ClientScriptBridge.RegisterHiddenField( ctr, hiddenFieldId, val );
        }

        /// <summary>
        /// Returns null when the control has no page or when the form did not post the field.
        /// </summary>
        public static string GetViewStateValue( System.Web.UI.Control ctr )
        {
            if ( ctr.Page == null )
                return null;

            string hiddenFieldId = GetHiddenFieldId( ctr.UniqueID );
            return ctr.Page.Request.Form.Get( hiddenFieldId );
        }

        private static string GetHiddenFieldId(string uniqueId)
        {
            // For example, UniqueID "Chart1" gives "__Chart1_VIEWSTATE".
            return string.Format( CultureInfo.InvariantCulture, "__{0}_VIEWSTATE", uniqueId );
        }
    }
}
