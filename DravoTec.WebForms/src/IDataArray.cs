namespace DravoTec.WebForms {
	/// <summary>
	/// Values addressed by series and point. A shared array holds one series that every series
	/// reads; the one-index form reads that series.
	/// </summary>
	public interface IDataArray {
		double this[int series, int point] { get; set; }
		double this[int point] { get; set; }
		bool HasData { get; }
		bool Shared { get; set; }
	}
}
