namespace FENROBEX.Server.Managers.DataComposer.ParametersComposer
{
    /// <summary>
    /// Written for the build: BinaryParameterComposer reads Constants.ALL_HARMONICS_NUM and no file
    /// held it. The value is the harmonic number the rest of the server uses for "all harmonics"
    /// (MathProcessor, FromDBParameterComposer and DataComposerManager test HarmonicNum == -1).
    /// </summary>
    internal static class Constants
    {
        public const int ALL_HARMONICS_NUM = -1;
    }
}
