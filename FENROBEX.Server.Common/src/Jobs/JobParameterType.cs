using System;
using System.Collections.Generic;

namespace FENROBEX.Server.Common.Jobs
{
    /// <summary>
    /// Enum to determine the library job parameter to be used
    /// </summary>
    public enum JobParameterType
    {
        /// <summary>
        /// Names the type a job parameter value is read as. Unknown comes last, so it is not the
        /// default value.
        /// </summary>
        Bool,
        ByteArray,
        Char,
        DateTime,
        Decimal,
        Double,
        Float,
        Int,
        IntList,
        List,
        ReportInfo,
        ReportParamValueList,
        String,
        StringList,
        TimeFrameDefinition,
        TimeSpan,
        Unknown
    }


}
