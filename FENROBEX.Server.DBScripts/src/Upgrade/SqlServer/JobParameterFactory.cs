/*
 * Declares a contract for loading an object from an XML string and writing it back out. Also
 * declares an enumeration of job parameter kinds, numbered from zero in declared order, so
 * inserting a member shifts the numbers of all later members.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.DBScripts.Upgrade.SqlServer
{
    public interface IXmlConvertable
    {
        void LoadXml(string prmXMLString);
        string ToXml();
    }

    public enum JobParameterType
    {
        Bool = 0
        , Char
        , DateTime
        , Decimal
        , Double
        , Float
        , Int
        , IntList
        , List
        , ReportInfo
        , ReportParamValueList
        , String
        , StringList
        , TimeFrameDefinition
        , TimeSpan
        , Unknown

    }
}
