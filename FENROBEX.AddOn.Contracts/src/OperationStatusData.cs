using System;

namespace FENROBEX.AddOn.Contracts
{
    /// <summary>
    /// An operation status as it crosses the pipeline: the status code by its name, since the host view's and
    /// the add-in view's status enums are not the same list (the host's gateway codes add
    /// FailToParseResponse), and its description.
    /// </summary>
    [Serializable]
    public sealed class OperationStatusData
    {
        public OperationStatusData(string code, string description)
        {
            Code = code;
            Description = description;
        }

        public string Code { get; private set; }

        public string Description { get; private set; }
    }
}
