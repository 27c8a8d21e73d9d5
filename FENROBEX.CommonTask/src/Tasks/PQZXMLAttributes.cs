/*
 * Names of entries that describe parameters, components, feeders and tags, numbered 0 upward in
 * declaration order. Several names also appear in Attributes with different numbers: Item is 2
 * here but 18 there. Values of the two enums therefore cannot be exchanged.
 */
using System;

namespace FENROBEX.Data.Tasks
{
    public enum PQZXMLAttributes
    {
        Parameters,
        NumOfParameters,
        Item,
        Code,
        Name,
        Type,
        Details,
        IsTaggable,
        Description,
        Units,
        Range,
        PossibleValues,
        IsValuesExtendable,
        CanFetchFromDevice,
        IsAdminCanEdit,
        Group,
        Values,
       ComponentsGroup,
       Component,
       CompID,
       FeedersNum,
       TagsGroup,
       TagsOrder,
       SelectedTagsAndValues,
       Path,
       ComponentMeasurementPoints,
       ConfigurationOrder,
       ConfigurationParameterDetailsInXML,
       FeedersList,
       Hierarchy,
       IndexInXML,
       IsDeviceParameterInXML,
       NumberOfConfigurationTags,
       PQZInfo,
       ParameterNameInXML,
       ParameterType,
       SelectedTagValueInXML,
       TagNameInXML
    }
}
