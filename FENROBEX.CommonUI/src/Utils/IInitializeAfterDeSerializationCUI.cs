namespace FENROBEX.CommonUI.Utils {
    /// <summary>
    /// Arguments are untyped, so each implementer defines what it expects.
    /// </summary>
    public interface IInitializeAfterDeSerializationCUI {
        /// <summary>
        /// responsible for initializing an object that was deserialized
        /// </summary>
        void InitializeAfterDeSerialization(params object[] args);
    }
}
