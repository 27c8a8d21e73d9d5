/*
 * Keeps an XML parameter tree and its Guid cached for one physical name, and rebuilds them through
 * GenerateTree under a shared lock whenever the instance is flagged invalid. A new instance starts
 * invalid, so the first read of GetTreeXML or TreeID builds the tree. Invalidate only raises the
 * flag, leaving the rebuild to the next read. The constructor also hooks the DAL configuration's
 * eConfigChanged event, and starts every visibility setting as the string "true" with the
 * harmonics limit at the 50 Hz constant.
 */
using System;
using FENROBEX.DAL;
using FENROBEX.DAL.Database;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.DAL;
using FENROBEX.Server.Common.RequestManager;
using System.Xml.XPath;
using FENROBEX.Logger;
using System.Xml.Schema;
using System.Resources;

namespace FENROBEX.Node.DataComposers
{
    public partial class ParameterTree
    {
        private const string TREE_VERSION = "1.0.0.0";
        private const string TRUE = "true";
        private const string FALSE = "false";
        private const string VISIBLE = "Visible";
        private const string ATTRIBUTES = "Attributes";
        private const string PARAMETER = "Parameter";
        private const string PHASE = "Phase";
        private const string COMPUTATIONTYPE = "ComputationType";
        private const string PQSCADACODE = "PQSCADACode";

        protected const string MAX_HARMONICS_IN_50HZ = "50";
        protected const string MAX_HARMONICS_IN_60HZ = "42";

        /// <summary>
        /// While true, the next GetTreeXML or TreeID read calls GenerateTree before returning
        /// cached values.
        /// </summary>
        private bool _IsInvalid;
        private INodeDAL _DAL;
        private string _PhysicalName;
        private string _LastTreeXML;
        private Guid _LastTreeID;

        /// <summary>
        /// Guards the check-and-rebuild so concurrent readers never run GenerateTree at the same
        /// time.
        /// </summary>
        private Object _Lock = new Object();
        private BinaryInfoRecord _LastInfo;
        private string _VisibleStatusVoltageDelta;
        private string _VisibleStatusCurrentDelta;
        private string _VisibleStatusCurrentWYE;
        private string _VisibleStatusVoltageWYE;

        private string _VisibleStatusI5;
        private string _VisibleStatusV5;
        private string _VisibleStatusVN;
        private string _VisibleStatusIN;
        private string _VisibleStatusV1;
        private string _VisibleStatusV12;
        private string _VisibleStatusI1;

        private string _VisibleStatusPowerL1;
        private string _VisibleStatusPowerL12;        

        private string _VisableUnbalance;
        private string _VisableTotalPower;

        private string _MaxNumberOfHarmonics;

        public ParameterTree(INodeDAL DAL, string PhysicalName)
        {
            _DAL = DAL;
            // Because the configuration's event holds this handler, the configuration object keeps
            // this instance reachable for as long as the configuration lives.
            _DAL.Configuration.eConfigChanged += new ConfigChangedHandler(Configuration_eConfigChanged);
            // Forces the first read to build the tree.
            _IsInvalid = true;
            _PhysicalName = PhysicalName;
            _VisibleStatusCurrentDelta = TRUE;
            _VisibleStatusVoltageDelta = TRUE;
            _VisibleStatusCurrentWYE = TRUE;
            _VisibleStatusVoltageWYE = TRUE;

            _VisibleStatusI5 = TRUE;
            _VisibleStatusV5 = TRUE;
            _VisibleStatusVN = TRUE;
            _VisibleStatusIN = TRUE;
            _VisibleStatusV1 = TRUE;
            _VisibleStatusV12 = TRUE;
            _VisibleStatusI1 = TRUE;

            _VisibleStatusPowerL1 = TRUE;
            _VisibleStatusPowerL12 = TRUE;

            _VisableUnbalance = TRUE;
            _VisableTotalPower = TRUE;

            // Default limit used until something else sets it.
            _MaxNumberOfHarmonics = MAX_HARMONICS_IN_50HZ;
        }

        public string GetTreeXML()
        {
            lock (_Lock)
            {
                if (_IsInvalid)
                {
                    try
                    {
                        GenerateTree();
                    }
                    catch
                    {
                        // Leaving the flag set makes the next call retry, and this caller receives
                        // an empty string instead of an exception.
                        _IsInvalid = true;
                        _LastTreeXML = String.Empty;
                    }
                }
            }
            // Read after the lock is released.
            return _LastTreeXML;
        }

        /// <summary>
        /// Unlike GetTreeXML, this rebuilds without catching exceptions, so a
        /// failed rebuild throws to the caller here.
        /// </summary>
        public Guid TreeID
        {
            get
            {
                lock (_Lock)
                {
                    if (_IsInvalid)
                    {
                        GenerateTree();
                    }
                    return _LastTreeID;
                }
            }
        }

        public void Invalidate()
        {
            // Does not rebuild; the cost moves to the next read.
            _IsInvalid = true;
        }
    }
}
