/*
 * Holds the options for a DAL request about binary digital-input data: a start and end time,
 * whether every digital input is wanted, explicit channel IDs and names, and whether frequency and
 * tolerance are also fetched. Callers set the properties and call the Add methods before passing
 * the request on. The channel lists only grow, skip duplicates and are exposed as read-only views.
 * FetchAllIODigitalInput and both fetch flags start true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.DAL.Request;

namespace FENROBEX.Node.DAL.Request
{
    public class BinaryIORequest : DALRequest
    {
        #region Private Member Variables

        /// <summary>
        /// The constructor does not set these, so both times stay at DateTime.MinValue until they
        /// are assigned.
        /// </summary>
        private DateTime _StartTime;
        private DateTime _EndTime;
        private bool _FetchAllIODigitalInput;
        List<Int32> _IODigitalInput_ChanelIDs;
        List<String> _IODigitalInput_ChanelNames;
        private bool _FetchFrequency;
        private bool _FetchTolerance;

        #endregion

        #region Constructors
        public BinaryIORequest()
        {
            _FetchAllIODigitalInput = true;
            _IODigitalInput_ChanelIDs = new List<Int32>();
            _IODigitalInput_ChanelNames = new List<String>();
            _FetchFrequency = true;
            _FetchTolerance = true;
        }
        #endregion

        #region Properties
        public DateTime EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        public DateTime StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        public bool FetchAllIODigitalInput
        {
            get { return _FetchAllIODigitalInput; }
            set { _FetchAllIODigitalInput = value; }
        }

        public void AddChanelID_IODigitalInput(int prmChanelID)
        {
            // IDs outside 0..31 are rejected, so 32 or -1 throws, while adding 5 twice keeps a
            // single 5 in the list.
            if (prmChanelID < 0 || prmChanelID > 31)
            {
                throw new ArgumentException("The ChanelID must be between 0 to 31", "prmChanelID");
            }
            if (!_IODigitalInput_ChanelIDs.Contains(prmChanelID))
            {
                _IODigitalInput_ChanelIDs.Add(prmChanelID);
            }
        }

        public void AddChanelName_IODigitalInput(string prmChanelName)
        {
            // An empty name is also rejected with ArgumentNullException, and duplicate names are
            // matched case-sensitively.
            if (String.IsNullOrEmpty(prmChanelName))
            {
                throw new ArgumentNullException("prmChanelName");
            }
            if (!_IODigitalInput_ChanelNames.Contains(prmChanelName))
            {
                _IODigitalInput_ChanelNames.Add(prmChanelName);
            }
        }

        public ICollection<Int32> IODigitalInput_ChanelIDs
        {
            // Returns a wrapper over the live list, so later Add calls show through it, while
            // adding through the wrapper throws NotSupportedException.
            get { return _IODigitalInput_ChanelIDs.AsReadOnly(); }
        }

        public ICollection<String> IODigitalInput_ChanelNames
        {
            get { return _IODigitalInput_ChanelNames.AsReadOnly(); }
        }

        public bool FetchFrequency
        {
            get { return _FetchFrequency; }
            set { _FetchFrequency = value; }
        }

        public bool FetchTolerance
        {
            get { return _FetchTolerance; }
            set { _FetchTolerance = value; }
        }
        #endregion
    }
}
