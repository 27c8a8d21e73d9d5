/*
 * Provides a do-nothing designer host, which DesignerProxy in PreviewController recognizes by type
 * and does not pass on to the loaded wizard. Only the base path and the license read call into
 * ProductInfo. Every other member returns null, empty, false or unchanged values, so each
 * host-dependent step in PreviewController keeps its own default.
 */
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WebForms.Internal;


namespace DravoTec.Designer
{
    public class ELDEVEXDesignerHostEmpty : ISFXDesignerHostService
    {
        #region Implemented ISFXDesignerHostService

        string ISFXDesignerHostService.BasePath
        {
            get
            {
                return ProductInfo.GetSubdirectory( null );
            }
        }

        /// <summary>
        /// Returning null makes StartDesigner keep the data source reported by the wizard instead
        /// of replacing it.
        /// </summary>
        DataTable ISFXDesignerHostService.BuildDesignHostDataTable(object component)
        {
            return null;
        }

        TypeConverter ISFXDesignerHostService.GetDataSourceTypeConverter(out bool SupportBookMark, out bool SupportOleDb)
        {
            SupportBookMark = SupportOleDb = false;

            return null;
        }

        LicenseInfo ISFXDesignerHostService.ReadLicense()
        {
            LicenseInfo result = new LicenseInfo();

            // CompanyName and then UserName are read through the same ref variable, and the reader
            // is disposed once both are copied into the result.
            IPersistBase reader = ProductInfo.ReadMachineConfiguration( null );
            string value = null;
            reader.Serialize( "CompanyName", ref value );
            result.Company = value;
            reader.Serialize( "UserName", ref value );
            result.UserName = value;
            reader.Dispose();

            return result;
        }

        #endregion

        string ISFXDesignerHostService.AssemblyFolder
        {
            get
            {
                return null;
            }
        }

        DesignerHostStyles ISFXDesignerHostService.Style
        {
            get
            {
                // None leaves the CloseWindowAfterChange branch in StartDesigner untaken, so the
                // preview is not closed after a change.
                return DesignerHostStyles.None;
            }
        }

        Point ISFXDesignerHostService.ModifyLocation( Point point, bool toOutside )
        {
            return point;
        }

        void ISFXDesignerHostService.OnCreatedPreviewControl( Control control )
        {
        }

        string ISFXDesignerHostService.ProjectPath
        {
            get { return string.Empty; }
        }
    }
}
