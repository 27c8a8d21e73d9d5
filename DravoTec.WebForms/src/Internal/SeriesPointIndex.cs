/*
 * Pairs a series index with a point index; equality and hashing use both values so the pair can
 * serve as a hash key.
 */
namespace DravoTec.WebForms.Internal
{
	public sealed class SeriesPointIndex
	{
		public int series, point;
		public bool inBetween;

		public SeriesPointIndex(int series, int point)
		{
			this.series = series;
			this.point = point;
		}

		public override bool Equals(object obj)
		{
			SeriesPointIndex spi = obj as SeriesPointIndex;
			// inBetween is ignored by equality.
			return (spi != null && spi.series == series && spi.point == point);
		}

		public override int GetHashCode()
		{
			// For example, (1, 2) hashes to 65537.
			return series * 65535 + point;
		}

		public object SeriesInternal
		{
			get
			{
				// A negative series maps to All.
				return (series >= 0) ? (object) series : InternalEnum.All;
			}
		}

		public enum InternalEnum
		{
			All = 0,
		}
	}
}
