/*
 * Renders a chart bitmap as an image, like its base class, and adds a workaround for partly
 * transparent backgrounds on certain browsers. EndStream saves the bitmap to the response stream
 * and then decides how to write the HTML tag. If the control's background colour has alpha below
 * 255, the browser reports ActiveX support, its version is at least 5.5 and below 7, and the
 * user-agent check does not exclude it, EnhancePngHtmlTag rewrites the tag. The rewritten tag
 * loads the PNG through the AlphaImageLoader style filter and points the plain image at a spacer.
 * The config flags are static, so they are read once and shared by every instance.
 */
namespace DravoTec.WebForms.Internal
{
    using System;

    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Text;
    using System.IO;
    using System.Web.UI;
    using System.Drawing.Imaging;
    using System.Web;
    using System.Security;
    using System.Security.Permissions;
    using System.Runtime.InteropServices;

    internal sealed class AlphaImageWriter : ImageOutputWriter, IOutputWriter
    {
        /// <summary>
        /// Shared by all instances and read from the "PngWriter" config only once, when the first
        /// partly transparent background is met. servers defaults to false, so the user-agent check
        /// runs until config says otherwise.
        /// </summary>
        private static bool servers, configRead;
        /// <summary>
        /// Starts true so the first call reads the back colour. A config value of false later makes
        /// every call use opaque black, which skips the filter path.
        /// </summary>
        private static bool alphaLoader = true;

        public AlphaImageWriter( ImageFormat format, String mime, String ext, String type )
            : base( format, mime, ext, type )
        { }


        /// <summary>
        /// Copies only the four format settings into a new writer of this type, so the clone also
        /// gets the alpha-filter handling.
        /// </summary>
        IOutputWriter IOutputWriter.Clone()
        {
            return new AlphaImageWriter( OutputFormat, ContentMimeType, ContentExtension, WriterType );
        }

        #region Supporting code

        /// <summary>
        /// Inserts the filter declaration into info.extraTags. If a style attribute exists, the
        /// filter goes right after its opening quote. Otherwise a new style attribute is appended.
        /// For extraTags `class="c" style="width:5px"`, st becomes the index just past `style="`,
        /// giving `class="c" style="filter:...(src='URL'); width:5px"`.
        /// </summary>
        private static void EnhancePngHtmlTag( OutputInfo info )
        {
            System.Text.StringBuilder tag = new System.Text.StringBuilder();
            int st = -1;

            if ( info.extraTags != null )
            {
                // The 7 added below is the length of `style="`, so st points at the first
                // character of the style value.
                if ( ( st = info.extraTags.IndexOf( "style=\"" ) ) != -1 )
                {
                    st += 7;
                    tag.Append( info.extraTags.Substring( 0, st ) );
                }
                else
                {
                    tag.Append( info.extraTags );
                    tag.Append( " " );
                }
            }

            // This also covers null extraTags, which leaves st at -1 and opens a fresh style
            // attribute.
            if ( st == -1 )
                tag.Append( "style=\"" );

            tag.Append( "filter:progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" );
            tag.Append( info.ContentUrl );
            tag.Append( "'); " );

            if ( st != -1 )
                tag.Append( info.extraTags.Substring( st ) );
            else
                tag.Append( "\"" );

            // ContentUrl is read into the filter before the folder and name change below, so the
            // filter keeps the real image while the img element is pointed at spacer.gif.
            info.extraTags = tag.ToString();

            info.contentUrlFolder = OutputSettings.GetDownloadPath();
            info.contentUrlName = "spacer.gif";
        }

        #endregion

        #region IOutputWriter Members

        public override void EndStream( /*[In]*/ System.IO.Stream stream,
            /*[In]*/ OutputText output,
            /*[In]*/ OutputInfo info )
        {
            // Returns without writing anything if no graphics buffer was created for this render.
            Bitmap bitmap = this.RenderBitmap( info );
            if ( bitmap == null )
                return;

            using ( bitmap )
            {
                if ( stream != null )
                    bitmap.Save( new StreamWrapper( stream ), this.OutputFormat );
            }

            if ( output == null )
                return;

            // Opaque black is the default, so with alphaLoader false the alpha test below always
            // fails and a plain tag is written.
            Color c = Color.Black;
            System.Web.UI.WebControls.WebControl control = info.control;
            if ( alphaLoader )
                c = control.BackColor;

            if ( c.A != 255 )
            {
                if ( !configRead )
                {
                    IPersistBase config = info.serverControl.GetConfigReader( "PngWriter" );
                    config.Serialize( "AlphaLoader", ref alphaLoader, true );
                    config.Serialize( "Servers", ref servers, false );
                    configRead = true;
                }

                HttpRequest request = OutputSettings.GetRequest( control );
                HttpBrowserCapabilities capabilities = null;
                if ( request != null )
                    capabilities = request.Browser;

                int nIEMajorVersion = 0;
                double nIEMinorVersion = 0;
                if ( capabilities != null )
                {
                    nIEMajorVersion = capabilities.MajorVersion;
                    nIEMinorVersion = capabilities.MinorVersion;
                }

                // Worked cases: version 5.5 passes because 5 == 5 and .5 < 5.5 is false but minor
                // .5 > .5 is false, so 5.5 fails, while 5.6 and 6.0 pass and 7.0 fails.
                if (
                    ( alphaLoader ) &&
                    ( capabilities != null ) &&
                    ( capabilities.ActiveXControls ) &&
                    ( ( nIEMajorVersion > 5 ) || ( ( nIEMajorVersion == 5 ) && ( nIEMinorVersion > .5 ) ) ) &&
                    ( nIEMajorVersion < 7 )
                    )
                {
                    bool skipAlphaFilter = false;
                    if ( !servers )
                    {
                        try
                        {
                            const string ntToken = "Windows NT ";

                            string agent = request.UserAgent;
                            // The three characters after the "Windows NT " token are compared.
                            // Agents with "5.0" or "5.2" skip the filter.
                            int ntIndex = agent.IndexOf( ntToken );
                            if ( ntIndex != -1 )
                            {
                                agent = agent.Substring( ntIndex + ntToken.Length, 3 );
                                if ( ( agent == "5.0" ) || ( agent == "5.2" ) )
                                {
                                    skipAlphaFilter = true;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    if ( !skipAlphaFilter )
                        AlphaImageWriter.EnhancePngHtmlTag( info );
                }
            }

            // Runs on every path that has an output, whether or not the tag was rewritten.
            WriteImageTag( output, info );
        }

        #endregion
    } // eof class AlphaImageWriter
}
