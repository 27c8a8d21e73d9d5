/*
 * Result object for a validation pass: it bundles column-type counts, random data styles, a
 * crosstab option and a hint fixed at construction with a mutable valid flag, problem and solution
 * messages and a series config path. ValidationColumnInfo holds four read-only counts of column
 * kinds and derives the numeric total.
 */
using System;
using System.Windows.Forms;
using Internal=DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal
{
    public class ValidationInfo
    {
		public ValidationInfo( ValidationColumnInfo validationColumnInfo, RandomDataStyles randomDataStyles, bool tryCrosstab, Int64 hint)
		{
            m_bValid                =true;
            m_hint                  =hint;
            m_bTryCrosstab          =tryCrosstab;
			// The chained assignment sets all three strings to empty rather than null, so readers
			// can test them without null checks; the object starts valid.
			m_sSeriesConfigPath     =m_sErrorMessageProblem=m_sErrorMessageSolution=String.Empty;
			m_randomDataStyles      =randomDataStyles;
			m_validationColumnInfo  =validationColumnInfo;
		}

		/// <summary>
		/// Same as the main constructor with a hint of 0.
		/// </summary>
		public ValidationInfo( ValidationColumnInfo validationColumnInfo, RandomDataStyles randomDataStyles, bool tryCrosstab)
        :this(validationColumnInfo, randomDataStyles, tryCrosstab, 0)
        {}

		public ValidationColumnInfo Columns
		{
            get {return m_validationColumnInfo;}
		}

		public RandomDataStyles Styles
		{
            get {return m_randomDataStyles;}
		}
		/// <summary>
		/// Only this flag, the crosstab option and the three strings can change after construction.
		/// </summary>
		public bool IsStillValid
		{
            get {return m_bValid;}
            set {m_bValid=value;}
		}

		public bool TryCrosstab
		{
            get {return m_bTryCrosstab;}
            set {m_bTryCrosstab=value;}
		}

		public string ErrorMessageProblem
		{
            get {return m_sErrorMessageProblem;}
            set {m_sErrorMessageProblem=value;}
		}

		public string ErrorMessageSolution
		{
            get {return m_sErrorMessageSolution;}
            set {m_sErrorMessageSolution=value;}
		}

		public string SeriesConfigPath
		{
            get {return m_sSeriesConfigPath;}
            set {m_sSeriesConfigPath=value;}
		}

		public Int64 Hint
		{
            get {return m_hint;}
		}

		private bool				m_bValid;
        private bool                m_bTryCrosstab;
		private string				m_sSeriesConfigPath;
		private string				m_sErrorMessageProblem;
		private string				m_sErrorMessageSolution;
		private RandomDataStyles	m_randomDataStyles;
		private ValidationColumnInfo	m_validationColumnInfo;
        private Int64               m_hint;
    }

	/// <summary>
	/// Counts are set once in the constructor; no property has a setter.
	/// </summary>
	public class ValidationColumnInfo
	{
		public ValidationColumnInfo( int integrals, int numericNonIntegrals, int strings, int dates)
		{
			m_iIntegrals=integrals;
			m_iNumericNonIntegrals=numericNonIntegrals;
			m_iStrings=strings;
			m_iDates=dates;
		}

		public int Integrals
		{
			get {return m_iIntegrals;}
		}

		public int NumericNonIntegrals
		{
			get {return m_iNumericNonIntegrals;}
		}

		/// <summary>
		/// Computed on each read: 2 integral and 3 non-integral columns give 5.
		/// </summary>
		public int Numerics
		{
            get {return m_iIntegrals+m_iNumericNonIntegrals;}
		}

		public int Strings
		{
			get {return m_iStrings;}
		}

		public int Dates
		{
			get {return m_iDates;}
		}

		private int	m_iIntegrals;
		private int	m_iNumericNonIntegrals;
		private int	m_iStrings;
		private int	m_iDates;
	}
}
