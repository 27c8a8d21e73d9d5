/*
 * Holds the options for a DAL request about binary data. These are a time window with a
 * BinaryTimeOption for how to match it, a set of BinaryParameter values, digital-input channel
 * IDs, and flags that choose which extra data is fetched: nominal, multiplier, factor, tolerance,
 * descriptors, network topology and nominal, and device info. Callers fill it through the
 * properties and the Add methods. The two lists only grow, skip duplicates and are exposed as
 * read-only views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.DAL.Request;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.DAL.Request
{
    public class BinaryRequest : DALRequest
    {
        #region Private Member Variables

        private DateTime _StartTime;
        private DateTime _EndTime;
        List<BinaryParameter> _Parameters;
        List<Int32> _IODigitalInput_ChanelIDs;
        private bool _FetchNominal;
        private bool _FetchMultiplier;
        private bool _FetchFactor;
        private bool _FetchTolerance;
        private bool _FetchDigitalIODescriptors;
        private bool _FetchNetworkTopology;
        private bool _FetchNetworkNominal;
        private bool _FetchDeviceInfo;
        /// <summary>
        /// Chooses how the StartTime/EndTime window is matched, and defaults to
        /// BinaryOverlapsTimeRange.
        /// </summary>
        private BinaryTimeOption _TimeOption;

        #endregion

        #region Constructors
        /// <summary>
        /// Turns on nominal, multiplier, tolerance, network topology and network nominal, while
        /// descriptors and device info start off. _FetchFactor is never assigned here, so it stays
        /// false.
        /// </summary>
        public BinaryRequest()
        {
            // Both times start at DateTime.MinValue until the caller sets them.
            _StartTime = DateTime.MinValue;
            _EndTime = DateTime.MinValue;
            _Parameters = new List<BinaryParameter>();
            _IODigitalInput_ChanelIDs = new List<int>();
            _FetchNominal = true;
            _FetchMultiplier = true;
            _FetchTolerance = true;
            _FetchDigitalIODescriptors = false;
            _FetchNetworkTopology = true;
            _FetchNetworkNominal = true;
            _FetchDeviceInfo = false;
            _TimeOption = BinaryTimeOption.BinaryOverlapsTimeRange;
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

        public BinaryTimeOption TimeOption
        {
            get { return _TimeOption; }
            set { _TimeOption = value; }
        }

        public void AddParameter(BinaryParameter prmParam)
        {
            // Duplicates are found with BinaryParameter's own equality, so adding the same value
            // twice leaves one entry.
            if (!_Parameters.Contains(prmParam))
            {
                _Parameters.Add(prmParam);
            }
        }

        public void AddChanelID_IODigitalInput(int prmChanelID)
        {
            // 31 is accepted, 32 or -1 throws ArgumentException, and a repeated ID is ignored.
            if (prmChanelID < 0 || prmChanelID > 31)
            {
                throw new ArgumentException("The ChanelID must be between 0 to 31", "prmChanelID");
            }
            if (!_IODigitalInput_ChanelIDs.Contains(prmChanelID))
            {
                _IODigitalInput_ChanelIDs.Add(prmChanelID);
            }
        }

        public ICollection<BinaryParameter> Parameters
        {
            // This is a read-only wrapper over the live list, so later AddParameter calls show
            // through it, and adding through it throws NotSupportedException.
            get { return _Parameters.AsReadOnly(); }
        }

        public ICollection<Int32> IODigitalInput_ChanelIDs
        {
            get { return _IODigitalInput_ChanelIDs.AsReadOnly(); }
        }

        public bool FetchNominal
        {
            get { return _FetchNominal; }
            set { _FetchNominal = value; }
        }

        public bool FetchMultiplier
        {
            get { return _FetchMultiplier; }
            set { _FetchMultiplier = value; }
        }

        /// <summary>
        /// Defaults to false, unlike most other fetch flags, because the constructor leaves it
        /// unassigned.
        /// </summary>
        public bool FetchFactor
        {
            get { return _FetchFactor; }
            set { _FetchFactor = value; }
        }

        public bool FetchNetworkTopology
        {
            get { return _FetchNetworkTopology; }
            set { _FetchNetworkTopology = value; }
        }

        public bool FetchNetworkNominal
        {
            get { return _FetchNetworkNominal; }
            set { _FetchNetworkNominal = value; }
        }

        public bool FetchDeviceInfo
        {
            get { return _FetchDeviceInfo; }
            set { _FetchDeviceInfo = value; }
        }

        public bool FetchTolerance
        {
            get { return _FetchTolerance; }
            set { _FetchTolerance = value; }
        }

        public bool FetchDigitalIODescriptors
        {
            get { return _FetchDigitalIODescriptors; }
            set { _FetchDigitalIODescriptors = value; }
        }

        #endregion
    }
}
