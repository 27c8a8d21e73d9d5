/*
 * Holds tariff records, each starting at a Start time, and finds the record in force at a given
 * time. GetTariffCollection samples a time range at fixed steps, looks up each sample's tariff,
 * and reports each tariff's share in percent. The lookup only works if the records are ordered by
 * Start.
 */
using FENROBEX.Data.TOU.Item;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FENROBEX.Data.TOU.ItemCollection
{
	public class TariffRecordDataCollection
	{
		/// <summary>
		/// Step between samples in GetTariffCollection, in the same units as the record Start
		/// values.
		/// </summary>
		private const long TIME_RESOLUTION = 600000000L;

		private List<TariffRecordData> _TariffRecordCollection;

		public List<TariffRecordData> Items
		{
			get
			{
				return this._TariffRecordCollection;
			}
		}

		public TariffRecordDataCollection()
		{
			this._TariffRecordCollection = new List<TariffRecordData>();
		}

		public void Add(TariffRecordData rec)
		{
			this._TariffRecordCollection.Add(rec);
		}

		public void Clear()
		{
			this._TariffRecordCollection.Clear();
		}

		/// <summary>
		/// Sampling starts at the Start of the record that contains start, not at start itself, and
		/// runs while the sample is below end. The counts then become percentages: with 4 samples,
		/// 3 of tariff A and 1 of tariff B, A gets 75 and B gets 25. If end is not past the first
		/// sample, the result is empty. An empty record list makes the first indexing throw.
		/// </summary>
		public Dictionary<TariffData, double> GetTariffCollection(long start, long end)
		{
			Dictionary<TariffData, double> tariffDatum = new Dictionary<TariffData, double>();
			int num = this.FindTariffRecordIndex(start, 0);
			double sampleCount = 0;
			for (long i = this._TariffRecordCollection[num].Start; i < end; i += TIME_RESOLUTION)
			{
				// The search begins at the first sample's record, so samples never look at earlier
				// records.
				TariffData tariff = this.FindTariff(i, num);
				sampleCount++;
				if (tariffDatum.ContainsKey(tariff))
				{
					tariffDatum[tariff] = tariffDatum[tariff] + 1;
				}
				else
				{
					tariffDatum.Add(tariff, 1);
				}
			}
			foreach (TariffData tariff in tariffDatum.Keys.ToList<TariffData>())
			{
				tariffDatum[tariff] = tariffDatum[tariff] * (100 / sampleCount);
			}
			return tariffDatum;
		}

		/// <summary>
		/// Returns the index i with Start[i] &lt;= timeTicks &lt; Start[i + 1], searching from
		/// startSearchIndex. When no such pair is found, it returns the last index. This happens
		/// for a time at or after the last Start, and also for one before the first Start.
		/// </summary>
		private int FindTariffRecordIndex(long timeTicks, int startSearchIndex)
		{
			int num;
			for (num = startSearchIndex; num < this._TariffRecordCollection.Count - 1; num++)
			{
				TariffRecordData item = this._TariffRecordCollection[num];
				TariffRecordData tariffRecordDatum = this._TariffRecordCollection[num + 1];
				if (item.Start <= timeTicks && tariffRecordDatum.Start > timeTicks)
				{
					return num;
				}
			}
			return num;
		}

		private TariffData FindTariff(long timeTicks, int startSearchIndex)
		{
			int num = this.FindTariffRecordIndex(timeTicks, startSearchIndex);
			return this._TariffRecordCollection[num].Tariff;
		}

		/// <summary>
		/// Creates or overwrites the file and writes one line per record, using the record's
		/// ToString.
		/// </summary>
		public void ToText(string _FilePath)
		{
			using (TextWriter streamWriter = new StreamWriter(_FilePath))
			{
				foreach (TariffRecordData tariffRecordDatum in this._TariffRecordCollection)
				{
					streamWriter.WriteLine(tariffRecordDatum);
				}
				streamWriter.Close();
			}
		}
	}
}
