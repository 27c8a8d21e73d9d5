namespace FENROBEX.CommonUI.Utils {
    /// <summary>
    /// Called before an object is written, so implementers can store state that is not serialized
    /// directly.
    /// </summary>
    public interface IShouldSaveBeforeSerializationCUI {
        /// <summary>
        /// Typically implemented as a way to save some data before serializing an object to file.
        /// </summary>
        void SaveBeforeSerialization();
    }
}
