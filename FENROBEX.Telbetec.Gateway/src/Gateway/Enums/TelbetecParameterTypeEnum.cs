namespace FENROBEX.Telbetec.Gateway.Enums
{
    /// <summary>
    /// Backed by a byte so each type fits one byte; the numbers must stay as they are.
    /// </summary>
    public enum TelbetecParameterTypeEnum : byte
    {
        /* Variable Type List */
        /* DSP Float type : signed 16bit integer value between -32768 to +32767 */
        /* SCALING = 1/32767 SO VALUE = DSP_FLOAT_NUM/32767.0*Full_Scale */
        DSP_FLOAT = 0x00,
        /* IEEE Float type : 4byte signed float */
        IEEE_FLOAT = 0x01,
        /* for Set time Device, year(1byte)-month(1byte)-day(1byte)-hour(1byte)-minute(1byte)-second(1byte)*/
        G3_DATE_TIME = 0x02,
        /* for Serial number */
        G3_SERIAL = 0x03,
        /* BYTE ASCII chracter, ex) VERSION, MODEL_NAME */
        G3_VERSION = 0x04,
        /// <summary>
        /// Model text is ASCII bytes like the version type.
        /// </summary>
        G3_MODEL = 0x05,
        G3_ALARM = 0x06,
        WORD = 0x07,
    }
}
