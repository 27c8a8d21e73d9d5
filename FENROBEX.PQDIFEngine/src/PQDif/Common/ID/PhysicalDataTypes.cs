/*
 * Translates physical data type codes between the PhysicalDataType enum and their one-byte values,
 * using two dictionaries that mirror each other. The dictionaries start empty, so
 * PopulatePhysicalDataType must run before any lookup. Without that, GetPhysicalDataType and
 * Getbyte miss on every key. When PQDifUtils.RECOVER_FAULTS is set, their fallback reads also look
 * up the tables and so also need them filled first.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.PQDif.Common.ID
{
    public class PhysicalDataTypes
    {
        /// <summary>
        /// Byte code used for ID_PHYS_TYPE_CHAR1 in both tables, and the fallback key
        /// GetPhysicalDataType uses for unknown bytes.
        /// </summary>
        const int DEAFULT_TYPE_ID = 10;
        const PhysicalDataType DEAFULT_DATA_TYPE = PhysicalDataType.ID_PHYS_TYPE_CHAR1;
        /// <summary>
        /// Enum-to-byte table used by Getbyte. It must hold exactly the reverse pairs of
        /// _PhysicalDataTypeBytes, so a new type has to be added to both populate methods.
        /// </summary>
        private Dictionary<PhysicalDataType, Byte> _PhysicalDataTypeEnums;
        private Dictionary<Byte, PhysicalDataType> _PhysicalDataTypeBytes;

        public PhysicalDataTypes()
        {
            _PhysicalDataTypeBytes = new Dictionary<byte, PhysicalDataType>();
            _PhysicalDataTypeEnums = new Dictionary<PhysicalDataType, byte>();
        }

        /// <summary>
        /// Fills both tables. A second call on the same instance throws, because Dictionary.Add
        /// rejects keys that are already present.
        /// </summary>
        public void PopulatePhysicalDataType()
        {
            PopulatePhysicalDataTypeEnums();
            PopulatePhysicalDataTypeBytes();
        }
        /// <summary>
        /// Looks up the enum for a byte read from data. For example, 22 gives
        /// ID_PHYS_TYPE_INTEGER4, while 5 is not in the table.
        /// </summary>
        public PhysicalDataType GetPhysicalDataType(Byte Byte)
        {
            if (!_PhysicalDataTypeBytes.ContainsKey(Byte))
            {
                // For an unknown byte, this throws PQDIFException unless RECOVER_FAULTS is set. In
                // that case it returns the entry at code 10, which is ID_PHYS_TYPE_CHAR1.
                if (!PQDifUtils.RECOVER_FAULTS)
                    throw new PQDIFException("byte " + Byte.ToString() + " is not exist in the pysical types collection!");
                else
                    return _PhysicalDataTypeBytes[DEAFULT_TYPE_ID];
            }
            return _PhysicalDataTypeBytes[Byte];
        }
        /// <summary>
        /// Inverse of GetPhysicalDataType. An enum value missing from the table either throws or,
        /// under RECOVER_FAULTS, falls back to the byte for ID_PHYS_TYPE_CHAR1, which is 10.
        /// </summary>
        public Byte Getbyte(PhysicalDataType physicalDataType)
        {
            if (!_PhysicalDataTypeEnums.ContainsKey(physicalDataType))
            {
                if (!PQDifUtils.RECOVER_FAULTS)
                    throw new PQDIFException("Physical Data Type " + physicalDataType.ToString() + " is not exist in the collection!");
                else
                    return _PhysicalDataTypeEnums[PhysicalDataType.ID_PHYS_TYPE_CHAR1];
            }
            return _PhysicalDataTypeEnums[physicalDataType];
        }
        /// <summary>
        /// Codes are grouped by tens: booleans 1–3, characters 10–11, signed integers 20–22,
        /// unsigned 30–32, real and complex 40–43, timestamp 50, GUID 60.
        /// </summary>
        private void PopulatePhysicalDataTypeEnums()
        {
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_N_A, 0);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_BOOLEAN1, 1);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_BOOLEAN2, 2);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_BOOLEAN4, 3);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_CHAR1, DEAFULT_TYPE_ID);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_CHAR2, 11);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_INTEGER1, 20);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_INTEGER2, 21);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_INTEGER4, 22);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER1, 30);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER2, 31);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, 32);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_REAL4, 40);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_REAL8, 41);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_COMPLEX8, 42);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_COMPLEX16, 43);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF, 50);
            _PhysicalDataTypeEnums.Add(PhysicalDataType.ID_PHYS_TYPE_GUID, 60);
        }
        /// <summary>
        /// Reverse of PopulatePhysicalDataTypeEnums. Each byte here must pair with the same enum
        /// value as there, or a byte-to-enum-to-byte round trip changes the value.
        /// </summary>
        private void PopulatePhysicalDataTypeBytes()
        {
            _PhysicalDataTypeBytes.Add(0, PhysicalDataType.ID_N_A);
            _PhysicalDataTypeBytes.Add(1, PhysicalDataType.ID_PHYS_TYPE_BOOLEAN1);
            _PhysicalDataTypeBytes.Add(2, PhysicalDataType.ID_PHYS_TYPE_BOOLEAN2);
            _PhysicalDataTypeBytes.Add(3, PhysicalDataType.ID_PHYS_TYPE_BOOLEAN4);
            _PhysicalDataTypeBytes.Add(DEAFULT_TYPE_ID, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            _PhysicalDataTypeBytes.Add(11, PhysicalDataType.ID_PHYS_TYPE_CHAR2);
            _PhysicalDataTypeBytes.Add(20, PhysicalDataType.ID_PHYS_TYPE_INTEGER1);
            _PhysicalDataTypeBytes.Add(21, PhysicalDataType.ID_PHYS_TYPE_INTEGER2);
            _PhysicalDataTypeBytes.Add(22, PhysicalDataType.ID_PHYS_TYPE_INTEGER4);
            _PhysicalDataTypeBytes.Add(30, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER1);
            _PhysicalDataTypeBytes.Add(31, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER2);
            _PhysicalDataTypeBytes.Add(32, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4);
            _PhysicalDataTypeBytes.Add(40, PhysicalDataType.ID_PHYS_TYPE_REAL4);
            _PhysicalDataTypeBytes.Add(41, PhysicalDataType.ID_PHYS_TYPE_REAL8);
            _PhysicalDataTypeBytes.Add(42, PhysicalDataType.ID_PHYS_TYPE_COMPLEX8);
            _PhysicalDataTypeBytes.Add(43, PhysicalDataType.ID_PHYS_TYPE_COMPLEX16);
            _PhysicalDataTypeBytes.Add(50, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF);
            _PhysicalDataTypeBytes.Add(60, PhysicalDataType.ID_PHYS_TYPE_GUID);
        }
    }
}
