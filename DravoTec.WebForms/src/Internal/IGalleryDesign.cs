/*
 * Writes sample values into a caller-supplied array using a supplied Random. It also takes a value
 * range and provides desired counts and point labels.
 */
using System;

namespace DravoTec.WebForms.Internal {

	public interface IGalleryDesign {
		void GetRandomData( Double[] dataArray, Random random, int seriesIndex, int seriesCount, int pointIndex, int pointCount );
		void SetRange( Double min, Double max );
		int DesiredSeries { get; }
		int DesiredPoints { get; }
		string GetLabel( int pointIndex );
	}

}
