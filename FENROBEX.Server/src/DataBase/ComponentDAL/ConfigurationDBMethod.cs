namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// The explicit codes are 0 to 3. Insert is 0, so an unassigned method reads as Insert. Only
    /// UpdateTime changes an existing line's end time without changing its value.
    /// </summary>
    public enum ConfigurationDBMethod
    {
        /// <summary>
        /// In case of configuration parameter attribute that we get from FA not exist in DB
        /// and we get from parser in the same time range we will have the following insert lines:
        /// 4	3	2008-01-01 08:00:01.886444	11000	2008-01-01 08:00:01.886444
        //-------------------
        //4	3	2008-01-01 08:00:01.886444	11000	(NULL)-----------line needed
        //4	3	2008-01-01 08:00:01.886444	41154	2008-01-01 08:00:01.886444-----line needed
        /// </summary>
        Insert = 0,

        /// <summary>
        /// The configuration parameter attrubute and time exists in DB , we don't need to write in DB.
        /// usualy used when the configuration data hold for the same time range as it already exists.
        /// </summary>
        NotInsert=1,

        /// <summary>
        /// The configuration parameter is different and time its enough to change line end time.
        /// </summary>
        UpdateTime=2,

        /// <summary>
        /// In case we need to insert or update a record which is NULL value.
        /// e.g if we need to stop configuration additional variable for future we update can update value to NULL.
        /// </summary>
        UpdateValue=3
    }
}
