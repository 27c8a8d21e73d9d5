/*
 * Renders a chart into an in-memory bitmap and streams it in a chosen image format. Optionally it
 * also writes an img tag with an image map. CreateGraphics allocates a bitmap buffer and returns
 * either the map-recording adapter or a plain graphics wrapper. EndStream then paints the buffer,
 * encodes it, disposes it and writes the tag, so CreateGraphics must come before EndStream for
 * anything to be produced. Subclasses reuse RenderBitmap and WriteImageTag and override EndStream.
 */
namespace DravoTec.WebForms.Internal
{
    using System;
    using System.Text;
    using System.Web.UI;
    using System.IO;
    using System.Drawing;
    using System.Drawing.Imaging;

    internal class ImageOutputWriter : IOutputWriter
    {
        protected ImageFormat OutputFormat;
        protected string ContentMimeType;

        protected string ContentExtension;
        protected string WriterType;
        /// <summary>
        /// Encoder looked up by MIME type on the first JPEG save that uses a quality setting. It is
        /// then cached for this instance.
        /// </summary>
        private ImageCodecInfo imageCodecInfo_;
        /// <summary>
        /// Records image-map areas while drawing. It is set to null for the rest of this instance's
        /// life once a render without an image map happens.
        /// </summary>
        private MapGraphicsAdapter graphicsExPaint_;
        /// <summary>
        /// Created by CreateGraphics and set to null by EndStream, so each render needs a fresh
        /// CreateGraphics call.
        /// </summary>
        private GraphicsBuffer graphicsBuffer_;
        #region ctor

        public ImageOutputWriter() { this.graphicsExPaint_ = new MapGraphicsAdapter(); }

        public ImageOutputWriter( ImageFormat format, String mime, String ext, String type )
            : this()
        {
            this.OutputFormat = format;
            this.ContentMimeType = mime;
            this.ContentExtension = ext;
            this.WriterType = type;
        }

        #endregion

        #region IOutputWriter members

        OutputWriterFlags IOutputWriter.Flags
        {
            get
            {
                // Reports 1-bit and 8-bit transparency and 24-bit colour as supported.
                return ( OutputWriterFlags.Supports_1bitTransparency | OutputWriterFlags.Supports_8bitTransparency | OutputWriterFlags.Supports_24bitColor );
            }
        }

        public bool IsEnabled()
        {
            return true;
        }

        String IOutputWriter.Mime
        {
            get
            {
                return ContentMimeType;
            }
        }


        String IOutputWriter.FileExtension
        {
            get
            {
                return ContentExtension;
            }
        }

        /// <summary>
        /// This writer never chains to another one: the getter returns null and the setter ignores
        /// its value.
        /// </summary>
        IOutputWriter IOutputWriter.NextWriter
        {
            get { return null; }
            set
            {
            }
        }

        String IOutputWriter.Type
        {
            get
            {
                return WriterType;
            }
        }

        void IOutputWriter.OnPreRender()
        {
            graphicsExPaint_.Initialize();
        }

        void IOutputWriter.StartStream(
            /*[In]*/ Stream stream,
            /*[In]*/ OutputText output,
            /*[In]*/ OutputInfo info )
        {
            // Does nothing here
        }

        /// <summary>
        /// Allocates a bitmap buffer of the configured width and height. If there is no text output
        /// or the image-map flag is off, the flag is cleared and the adapter dropped, so drawing
        /// goes to a plain GraphicsEx. Otherwise the adapter starts recording against the buffer's
        /// Graphics and the control id.
        /// </summary>
        IGraphicsEx IOutputWriter.CreateGraphics( OutputText text, OutputInfo info )
        {
            Graphics g = ( graphicsBuffer_ = new BitmapGraphicsBuffer() ).RequestBuffer(
                null,
                info.imgSettings.Width, info.imgSettings.Height );

            if ( ( text == null ) || ( ( info.flags & OutputInfoFlags.GenerateImageMap ) == 0 ) )
            {
                info.flags &= ~OutputInfoFlags.GenerateImageMap;
                graphicsExPaint_ = null;
            }

            if ( graphicsExPaint_ != null )
            {
                graphicsExPaint_.BeginRender( g, text, info.controlId );
                return graphicsExPaint_;
            }

            GraphicsEx graphicsEx = new GraphicsEx( g );
            return graphicsEx;
        }

        void IOutputWriter.InitInstance( Control controlInstance )
        {
            ( (ImageMapRenderer) graphicsExPaint_ ).SetMapHost( controlInstance as IMapHost );
        }

        /// <summary>
        /// Only the format, MIME type, extension and type are copied. The cached codec, the buffer
        /// and the map adapter state start fresh.
        /// </summary>
        IOutputWriter IOutputWriter.Clone()
        {
            return new ImageOutputWriter( OutputFormat, ContentMimeType, ContentExtension, WriterType );
        }

        String IOutputWriter.ScriptSufix
        {
            get
            {
                return "Image";
            }
        }

        #endregion

        /// <summary>
        /// Writes the recorded image map first, while the adapter still exists. The buffer is then
        /// painted with 1-bit transparency when Transparent1Bit is set. Returns null if no buffer
        /// is pending.
        /// </summary>
        protected Bitmap RenderBitmap( OutputInfo info )
        {
            if ( this.graphicsExPaint_ != null )
                this.graphicsExPaint_.WriteMap();
            if ( this.graphicsBuffer_ == null )
                return null;
            return this.graphicsBuffer_.PaintBuffer( ( info.outputWriterFlags & OutputWriterFlags.Transparent1Bit ) != 0 );
        }

        public virtual void EndStream(
            /*[In]*/ Stream stream,
            /*[In]*/ OutputText output,
            /*[In]*/ OutputInfo info )
        {
            #region Output HTTP Stream

            Bitmap bitmap = this.RenderBitmap( info );
            if ( bitmap == null )
                return;

            // For JPEG a nonzero Quality means one encoder parameter. For example, Quality 80
            // gives one Quality parameter of 80. Zero, or any other format, uses the plain Save.
            int nCountEncoderParams = 0;
            if ( OutputFormat == ImageFormat.Jpeg )
            {
                nCountEncoderParams = info.imgSettings.Quality;
                if ( nCountEncoderParams != 0 )
                    nCountEncoderParams = 1;
            }

            if ( stream != null )
            {
                if ( nCountEncoderParams == 0 )
                {
                    // Save the image to the provided stream (Sync)
                    bitmap.Save( stream, OutputFormat );
                }
                else
                {
                    System.Drawing.Imaging.EncoderParameter[] encoderParams = new System.Drawing.Imaging.EncoderParameter[nCountEncoderParams];
                    int nIndex = 0;

                    encoderParams[nIndex++] =
                        new System.Drawing.Imaging.EncoderParameter(
                        System.Drawing.Imaging.Encoder.Quality,
                        (long) info.imgSettings.Quality );

                    System.Drawing.Imaging.EncoderParameters encoderParameters
                        = new System.Drawing.Imaging.EncoderParameters( nCountEncoderParams );

                    encoderParameters.Param = encoderParams;

                    if ( imageCodecInfo_ == null )
                    {
                        // The first encoder whose MimeType equals ContentMimeType is chosen.
                        ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();
                        for ( int i = 0; i < codecs.Length; i++ )
                        {
                            if ( codecs[i].MimeType == ContentMimeType )
                            {
                                imageCodecInfo_ = codecs[i];
                                break;
                            }
                        }
                    }

                    // Save the image to the provided stream (Sync)
                    bitmap.Save( stream, imageCodecInfo_, encoderParameters );
                }
            }

            // Disposing the bitmap and clearing the buffer means a second EndStream without a new
            // CreateGraphics returns early.
            bitmap.Dispose();
            this.graphicsBuffer_ = null;

            #endregion

            #region And the usemap tag if needed

            // The tag is written after the image is saved, whether or not a stream was given.
            if ( output != null )
            {
                WriteImageTag( output, info );
            }

            #endregion
        }



        /// <summary>
        /// Writes `&lt;img id="X" src="URL" extraTags`, then usemap="#XMap" when the map flag is
        /// set, then the tag attributes, then "/&gt;". With the map flag set and no TagAttributes,
        /// border="0" is used. The context-menu handler is added only together with an image map.
        /// </summary>
        protected static void WriteImageTag( OutputText output, OutputInfo info )
        {
            output.Write( "<img id=\"{0}\" src=\"{1}\" {2}",
                info.controlId, info.ContentUrl, info.extraTags );

            string extraTags = info.imgSettings.TagAttributes;
            if ( ( info.flags & OutputInfoFlags.GenerateImageMap ) != 0 ) {
                output.Write( " usemap=\"#{0}Map\" ", info.controlId );
                if ( extraTags == null )
                    extraTags = "border=\"0\"";
                if ( ( info.flags & OutputInfoFlags.GenerateContextMenu ) != 0 )
                    extraTags += " oncontextmenu=\"return ELDEVEX_OnChartContextMenu();\"";
            }

            if ( extraTags != null )
                output.Write( extraTags );
            output.Write( "/>" );
        }
    } // class ImageOutputWriter
}
