/*
 * Event data naming the selected secondary view, plus an optional harmonic selection or a pair of
 * waveform voltage and current selections, depending on which constructor is used. All properties
 * have private setters, so they cannot change after construction.
 */
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Data.RealTime.Enums;
using SharedApp.RealTimeData.Enums;
using System;

namespace FENROBEX.Mobile.Data.RealTime
{
	public class FragmentPageArgs : EventArgs
	{
		public SecondarySelectionType SelectionType { get; private set; }
		public HarmonicPrmSelectionType HarmonicSelectionType { get; private set; }
		public WaveformPrmSelectionType WaveformVoltPrmSelectType { get; private set; }
		public WaveformPrmSelectionType WaveformCurrentPrmSelectType { get; private set; }

		/// <summary>
		/// HarmonicSelectionType and both waveform properties keep their enum default, the zero
		/// value, with this constructor.
		/// </summary>
		public FragmentPageArgs(SecondarySelectionType selectionType)
		{
			SelectionType = selectionType;
		}

		public FragmentPageArgs(SecondarySelectionType selectionType, HarmonicPrmSelectionType harmonicSelectionType)
		{
			SelectionType = selectionType;
			HarmonicSelectionType = harmonicSelectionType;
		}

		/// <summary>
		/// The harmonic selection stays at its default when the waveform selections are given.
		/// </summary>
		public FragmentPageArgs(SecondarySelectionType selectionType, WaveformPrmSelectionType waveformVoltPrmSelectionType,
			WaveformPrmSelectionType waveformCurrentPrmSelectionType)
		{
			SelectionType = selectionType;
			WaveformVoltPrmSelectType = waveformVoltPrmSelectionType;
			WaveformCurrentPrmSelectType = waveformCurrentPrmSelectionType;
		}
	}
}
