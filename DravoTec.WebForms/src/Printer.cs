using System;
using System.Drawing.Printing;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
    /// <summary>
    /// Holds the print settings of the <b>Chart</b> component.
    /// </summary>
    public class Printer : IPersistable, IRequiresAmbient, IDisposable
    {
        void IDisposable.Dispose()
        {
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            m_ambient = ambient;
            // The ambient is expected to be the Chart itself; any other ambient makes this cast
            // throw.
            m_chart = (Chart)ambient;
        }

        /// <summary>
        /// Each value is written only when it differs from the default given here; margins are
        /// omitted when empty.
        /// </summary>
        void IPersistable.Serialize(bool reading, IPersistBase persist)
        {
            persist.Serialize("ForceColors", ref m_bForceColors, false);
            persist.Serialize("UsePrinterResolution", ref m_bUsePrinterResolution, false);
            persist.Serialize("Compress", ref m_bCompress, false);
            m_requestedOrientation = (PageOrientation)persist.Serialize("Orientation", (Enum)m_requestedOrientation, (Enum)PageOrientation.Default);
            m_marginsred = (PrintMargins)persist.Serialize("Margins", m_marginsred, "MyMargins", ObjFlags.WriteOmitEmpty);
            persist.Serialize("DrawBackground", ref m_bPrintBackground, false);
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether the chart area must be print in colors as they appear under the designer.
        /// </summary>
        public bool ForceColors
        {
            get { return m_bForceColors; }
            set { m_bForceColors = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the output should be composed of a small set of primitive components or not.
        /// </summary>
        public bool Compress
        {
            get { return m_bCompress; }
            set { m_bCompress = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether printer resolution has preference over the design-time resolution when printing the chart.
        /// </summary>
        public bool UsePrinterResolution
        {
            get { return m_bUsePrinterResolution; }
            set { m_bUsePrinterResolution = value; }
        }

        /// <summary>
        /// Specifies the page orientation that must be used.
        /// </summary>
        public PageOrientation Orientation
        {
            get { return m_requestedOrientation; }
            set { m_requestedOrientation = value; }
        }

        /// <summary>
        /// Specifies the page margins to use when printing.
        /// </summary>
        public System.Drawing.Printing.Margins Margins
        {
            get { return m_marginsred; }
            // The margins are copied into a PrintMargins so they can be persisted; later changes
            // to the passed object do not affect the printer.
            set { m_marginsred = new PrintMargins(value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to specify if the chart background must be drawn or not.
        /// </summary>
        public bool DrawBackground
        {
            get { return m_bPrintBackground; }
            set { m_bPrintBackground = value; }
        }

        #region private

        private Chart m_chart;
        private IAmbient m_ambient;
        private bool m_bForceColors, m_bUsePrinterResolution;
        private bool m_bCompress, m_bPrintBackground;
        private PageOrientation m_requestedOrientation;
        private PrintMargins m_marginsred;

        /// <summary>
        /// Runs the public constructor first so default margins exist before the chart is attached.
        /// </summary>
        internal Printer(Chart chart) : this()
        {
            m_chart = chart;
            m_ambient = (IAmbient)chart;
        }

        #endregion


        #region constructors

        /// <summary>
        /// Initializes a default instance of the printer.
        /// </summary>
        /// <overload>Printer</overload>
        public Printer()
        {
            // The margins default to 50 on every side, matching the defaults PrintMargins uses
            // when saving.
            m_marginsred = new PrintMargins(50, 50, 50, 50);
        }

        #endregion
    }
}
