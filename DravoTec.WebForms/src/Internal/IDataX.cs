/*
 * DataChanged is both the only enum value and IDataX's only method.
 */
namespace DravoTec.WebForms.Internal {
	public enum IDataXMethod {
		DataChanged,
	};

	public interface IDataX {
		bool DataChanged();
	}

}
