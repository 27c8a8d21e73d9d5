/*
 * Workspace view model for a plain image diagram. StartLoad downloads the image bytes for the
 * ImageMap on a background task. When the request succeeds, it builds a BitmapImage on the
 * captured dispatcher and publishes it as ImageMapSource.
 */
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Diagram;
using FENROBEX.Data.ImageMap;
using System;
using System.Threading.Tasks;
using FENROBEX.Client.Infrastructers.Data;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using FENROBEX.CommonUI.Data;
using FENROBEX.Client.Infrastructers.Services;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Enums.Overview;

namespace FENROBEX.Client.Infrastructers.ViewModels.Overview
{
    [ComVisible(true)]
    public class ImageWorkspaceViewModel : LineDiagramWorkspace
    {
        private ImageMap _image;
        /// <summary>
        /// A null image throws ArgumentNullException; ID and Image both read from the stored
        /// ImageMap.
        /// </summary>
        public ImageWorkspaceViewModel( ImageMap image, ServerCompositeKey serverKey, IConfigurationService  conf)
            : base(serverKey, conf)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            _image = image;
        }

        public override void StartLoad()
        {
            Task.Run(async () =>
            {
                try
                {
                    FENROBEXResultStatusPair<byte[]> ret = await ConfService.GetImageChunkAndAppendToMemory(this.ServerKey, _image.ID, true);
                    // A non-OK status leaves ImageMapSource unset and logs nothing; only
                    // exceptions reach the logger.
                    if (ret.ResponseStatus == PQZStatus.OK)
                    {
                        // The bitmap is created on the dispatcher thread. Because ImageMapSource
                        // is an auto-property, its change is raised by hand.
                        LDispather.Invoke(() =>
                        {
                            ImageMapSource = Common.BitMapFromByteArray(ret.Response);
                            RaisePropertyChanged("ImageMapSource");
                        });
                    }

                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                }
            });
        }


        public override void CancelChanges()
        {
            
        }

        public BitmapImage ImageMapSource { get; set; }

        public ImageMap Image { get { return this._image; } }

        public override Guid ID
        {
            get
            {
                return this._image.ID;
            }
        }
    }
}
