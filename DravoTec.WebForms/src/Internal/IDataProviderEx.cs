/*
 * Extends IDataProvider with field-map transformation and post-column items. It adds a usage
 * setting, settable series and point counts, and a data-source getter that needs a Chart paired
 * with a setter that does not.
 */
using System.ComponentModel;

namespace DravoTec.WebForms.Internal {
	public interface IDataProviderEx : IDataProvider {
		FieldMapCollection TransformFieldMap(FieldMapCollection fieldMap);
		PropertyDescriptorCollection PostColumnItems();
		bool DynamicSeriesIndex { get; }
		FieldUsage CurrentFieldUsage { get; set; }
		IDataProvider DataProvider { get; }
		bool ForceRandomData { get; set; }
		object GetDataSource( Chart chart );
		void SetDataSource( object dataSource );
		int Series { get; set; }
		int Points { get; set; }
	}
}
