/*
 * Models stored compliance results. A measure point identifies a compliance check by source,
 * feeder, network and name. A time-stamped wrapper pairs that point with its compliance data,
 * topology, nominal network value and end time. The point overrides equality and hashing so it can
 * act as a lookup key, and its result string is carried along without affecting identity.
 */
using System;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Data.Configurations.Enums;
using TelroLor;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Server.DataBase.Data
{
    public class ComplianceAndMeasurePointAndTime
    {
        /// <summary>
        /// Stores each argument as given without checks; no code outside the class can change the
        /// values later, since every setter is private.
        /// </summary>
        public ComplianceAndMeasurePointAndTime(ComplianceData complianceClass, ComplianceAndMeasurePoint complianceAndMeasurePoint, TopologyEnum complianceTopology, float networkNominal, PQZDateTime dateTime)
        {
            ComplianceDataClass = complianceClass;
            ComplianceMeasuredPoint = complianceAndMeasurePoint;
            ComplianceEndTime = dateTime;
            ComplianceTopology = complianceTopology;
            NetworkNominal = networkNominal;
        }
        public ComplianceData ComplianceDataClass { get; private set; }
        public ComplianceAndMeasurePoint ComplianceMeasuredPoint { get; private set; }
        public PQZDateTime ComplianceEndTime { get; private set; }
        public TopologyEnum ComplianceTopology { get; private set; }
        public float NetworkNominal { get; private set; }

    }

    /// <summary>
    /// This class represents the possible measured network and compliance data to be stored.
    /// Points with the same source, feeder, network and compliance name are equal and share the same hash.
    /// </summary>
    public class ComplianceAndMeasurePoint
    {
        public ComplianceAndMeasurePoint(uint source, uint feeder, uint network, string complianceName, string complianceResult = null)
        {
            Source = source;
            Feeder = feeder;
            Network = network;
            ComplianceName = complianceName;
            ComplianceResult = complianceResult;
        }

        public uint Source { get; private set; }
        public uint Feeder { get; private set; }
        public uint Network { get; private set; }

        public string ComplianceName { get; private set; }

        /// <summary>
        /// This is optional and left out of Equals and GetHashCode, so two points that differ only
        /// in result count as the same key.
        /// </summary>
        public string ComplianceResult { get; private set; }
        public override bool Equals(object obj)
        {
            ComplianceAndMeasurePoint comparableObj = obj as ComplianceAndMeasurePoint;
            if (comparableObj == null)
                return false;

            // The name comparison uses string.Equals, so it is ordinal and case-sensitive.
            if (comparableObj.Source == Source && comparableObj.Feeder == Feeder && comparableObj.Network == Network && comparableObj.ComplianceName.Equals(ComplianceName))
                return true;
            else
                return false;
        }

        public override int GetHashCode()
        {
            // Uses the same four fields as Equals, so equal points get equal hashes. A uint hashes
            // to its own value, so (1,1,2) and (2,2,2) both give 2 before the name is mixed in.
            return Source.GetHashCode() ^ Feeder.GetHashCode() ^ Network.GetHashCode() ^ ComplianceName.GetHashCode();
        }
    }
}
