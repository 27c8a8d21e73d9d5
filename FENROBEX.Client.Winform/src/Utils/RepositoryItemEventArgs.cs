using System;

namespace FENROBEX.Client.Winform.Utils
{
    /// <summary>
    /// evnet args class for repository item changes
    /// </summary>
    public class RepositoryItemEventArgs : EventArgs
    {
        #region Declaration
        private string _ItemID;
        private bool _IsDeleted;
        private bool _IsNew;

        /// <summary>
        /// Get - Modified Node ID
        /// </summary>
        public string ItemID
        {
            get
            {
                return _ItemID;
            }
        }

        /// <summary>
        /// Get - Is modified node deleted
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                return _IsDeleted;
            }
        }

        /// <summary>
        /// Get - Is modified node new
        /// </summary>
        public bool IsNew
        {
            get
            {
                return _IsNew;
            }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="itemID">Modified Item ID</param>
        /// <param name="isDeleted">Is modified Item Deleted?</param>
        /// <param name="isNew">Is modified Item new?</param>
        public RepositoryItemEventArgs(string itemID, bool isNew, bool isDeleted)
        {
            _ItemID = itemID;
            _IsNew = isNew;
            _IsDeleted = isDeleted;
        }
    }
}
