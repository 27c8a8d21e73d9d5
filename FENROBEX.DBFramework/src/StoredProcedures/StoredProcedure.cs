using System.Data.Common;

namespace FENROBEX.DBFramework.StoredProcedures
{
	/// <summary>
	/// Represent a Stored Procedure
	/// </summary>
	public class StoredProcedure
	{
		string _ProcName;
		SPParameters _Parameters;


		/// <summary>
		/// Initializes a new instance of the <see cref="StoredProcedure" /> class.
		/// </summary>
		/// <param name="prmProcName">Name of the SP.</param>
		public StoredProcedure(string prmProcName)
		{
			// An empty name also throws ArgumentNullException, not ArgumentException.
			if (string.IsNullOrEmpty(prmProcName))
			{
				throw new System.ArgumentNullException("prmProcName");
			}

			_ProcName = prmProcName;
			_Parameters = new SPParameters();
		}

		/// <summary>
		/// Gets the SP name.
		/// </summary>
		public string ProcName
		{
			get
			{
				return _ProcName;
			}
		}


		/// <summary>
		/// Gets the SP parameters.
		/// </summary>
		public SPParameters Parameters
		{
			get
			{
				SPParameters result;
				// The lock guards only reading the reference; callers get the shared collection
				// and must synchronize their own changes.
				lock (_Parameters)
				{
					result = _Parameters;
				}

				return result;
			}
		}
	}
}
