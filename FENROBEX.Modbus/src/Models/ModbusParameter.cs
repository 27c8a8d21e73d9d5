/*
 * Describes one Modbus register mapping that XmlSerializer reads from and writes to XML: function
 * code, read and write addresses, value size and type, scaling factor and the value's type in
 * SCADA. Items come either from deserialization, where property initializers fill in any absent
 * elements, or from the full constructor, which Clone uses to copy every mapped setting except the
 * name.
 */
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Xml.Serialization;

namespace FENROBEX.Modbus.Models
{
    /// <summary>
    /// One map item. Missing elements keep these defaults: SOURCE base, float in SCADA, FC 4,
    /// factor 1, no pre-read write.
    /// </summary>
    [XmlRoot("Parameters", Namespace = "")]
    [XmlType(TypeName = "Item")]
    public class ModbusParameter : ICloneable
    {
        [XmlElement(ElementName = "CalculationBase")]
        public CalculationBase CalculationBase { get; set; } = CalculationBase.SOURCE;

        [XmlElement(ElementName = "ValueTypeInScada", Type = typeof(FENROBEXType))]
        public FENROBEXType ParameterValueTypeInScada { get; set; } = FENROBEXType.REAL4;

        [XmlElement(ElementName = "FC")]
        public int FunctionCode { get; set; } = 4;

        /// <summary>
        /// Has no XmlElement attribute, so XmlSerializer reads and writes it under its own property
        /// name, IsNeedToWriteBeforeRead.
        /// </summary>
        public bool IsNeedToWriteBeforeRead { get; set; } = false;

        /// <summary>
        /// The XML element name is spelled "WiteValue" and must match the files.
        /// </summary>
        [XmlElement(ElementName = "WiteValue", IsNullable = false)]
        public string WriteValue { get; set; } = String.Empty;

        /// <summary>
        /// Carries no XmlElement attribute, so it is serialized under its property name, Factor.
        /// </summary>
        public float Factor { get; set; } = 1f;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create items while
        /// deserializing, and the property initializers then supply the defaults.
        /// </summary>
        public ModbusParameter() { }

        public ModbusParameter(int mParameterValueSizeInBytes, FENROBEXType type, int functionCode, int readAddress, int writeAdress, bool isNeedToWriteBeforeRead, string writeValue, float factor, CalculationBase calcBase, FENROBEXType typeInScada)
        {

            // Property initializers run before this body, so every default is replaced by an
            // argument here and ParameterName stays null.
            ParameterValueSizeInBytes = mParameterValueSizeInBytes;
            ParameterValueType = type;
            FunctionCode = functionCode;
            ReadAddress = readAddress;
            WriteAdress = writeAdress;
            IsNeedToWriteBeforeRead = isNeedToWriteBeforeRead;
            WriteValue = writeValue;
            Factor = factor;
            CalculationBase = calcBase;
            ParameterValueTypeInScada = typeInScada;
        }

        [XmlElement(ElementName = "ParamName")]
        public string ParameterName { get; set; }

        [XmlElement(ElementName = "ValueSize")]
        public int ParameterValueSizeInBytes { get; set; }

        [XmlElement(ElementName = "ValueType", Type = typeof(FENROBEXType))]
        public FENROBEXType ParameterValueType { get; set; }

        [XmlElement(ElementName = "ReadAdress")]
        public int ReadAddress { get; set; }

        [XmlElement(ElementName = "WriteAdress")]
        public int WriteAdress { get; set; }

        /// <summary>
        /// ParameterName is not passed to the constructor, so the clone's name is null.
        /// </summary>
        public object Clone()
        {
            return new ModbusParameter(ParameterValueSizeInBytes, ParameterValueType, FunctionCode, ReadAddress, WriteAdress, IsNeedToWriteBeforeRead, WriteValue, Factor, CalculationBase, ParameterValueTypeInScada);
        }
    }
}
