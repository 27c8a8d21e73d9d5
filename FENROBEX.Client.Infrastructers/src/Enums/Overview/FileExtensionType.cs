namespace FENROBEX.Client.Infrastructers.Enums.Overview
{
    /// <summary>
    /// Kind of file loaded into an overview.
    /// </summary>
    public enum FileExtensionType
    {
        Image,
        AutoCad,
        // Names the server and other parts use.
        StreamFile,
        Txt,
        ELD_LINE_DIAGRAM,
        Xml,
        Svg,
        LineDiagram,
        ElectronDiagram
    }
}
