/*
 * A mutable record of an item's name, a status text and extra text, exposed as read-write
 * properties, with the extra text under the FieldString name. The one-argument constructor leaves
 * status and extra text null.
 */
namespace FENROBEX.Data.File
{
    /// <summary>
    /// PQZIP Files, proccess statu and additional data
    /// </summary>
    public class StatusItem
    {
        string _ItemName;
        string _Status;
        string _AdditionalData;

        public StatusItem(string itemName, string status, string additionalData)
        {
            _ItemName = itemName;
            _Status = status;
            _AdditionalData = additionalData;
        }

        public StatusItem(string itemName)
        {
            _ItemName = itemName;
        }

        public string ItemName
        {
            get { return _ItemName; }
            set { _ItemName = value; }
        }

        public string Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        public string FieldString
        {
            get { return _AdditionalData; }
            set { _AdditionalData = value; }
        }

        public override string ToString()
        {
            // Only name and status are shown; null fields print as empty text because string
            // concatenation treats null as empty.
            return "ItemName: " + _ItemName + " Status: " + _Status;
        }
    }
}
