/*
 * Builds a fixed lookup table from real-time data parameter codes to ParameterInfo records that
 * place each value in a device's Modbus register map. It also defines ValueAndTimeObject, which
 * pairs a read value with its timestamp. The static constructor runs BuildParameters once, before
 * the class is first used, so TryGetParmeter always searches a filled dictionary, and no other
 * member writes to it. Entries are bound to ModbusParameterGroup objects, each given a start
 * address, a slot count, a size and a value type, and every ParameterInfo carries both its own
 * address and its index in its group. In every group shown, an entry's address equals the group
 * start plus its index times the registers each value takes, so gaps in the indices match gaps in
 * the addresses.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Node;

namespace FENROBEX.Node.RealTimeData
{
    /// <summary>
    /// Real Time Device Values And Time
    /// </summary>
    public class ValueAndTimeObject
    {
        /// <summary>
        /// Holds whatever the caller passed, including null; the class never checks or converts it,
        /// so a reader must know the runtime type in order to cast it back.
        /// </summary>
        private object _Value = null;
        /// <summary>
        /// Timestamp supplied by the caller; the class never reads the clock itself, so Time is
        /// exactly the moment the caller chose to record.
        /// </summary>
        private DateTime _Time;
        /// <summary>
        /// Constructed From Value And Tiem
        /// </summary>
        /// <param name="Value"></param>
        /// <param name="Time"></param>
        public ValueAndTimeObject(object Value, DateTime Time)
        {
            // Both fields are assigned only here and are exposed through getters without setters,
            // so an instance's value reference and time cannot be replaced after construction. An
            // object passed as Value can still be changed through other references to it.
            _Value = Value;
            _Time = Time;
        }
        /// <summary>
        /// Value
        /// </summary>
        public object Value
        {
            get
            {
                // Returns the stored reference unchanged, so a null given to the constructor comes
                // back as null. A boxed number must be unboxed to its exact type: a boxed float
                // cast straight to double throws InvalidCastException, while casting to float
                // first and then widening works.
                return _Value;
            }
        }
        /// <summary>
        /// Time
        /// </summary>
        public DateTime Time
        {
            get
            {
                // DateTime is a value type, so each call hands back a copy. Its Kind is whatever
                // the caller's DateTime carried, because nothing here converts between local and
                // UTC time.
                return _Time;
            }
        }        
    }
    /// <summary>
    /// Paramter Collection For Device Modbus.
    /// Key:     RealTimeDataParameterCode
    /// Value:   ParameterInfo
    /// </summary>
    internal static class ParameterCollection
    {
        /// <summary>
        /// Table shared by every caller of this static class; it is null only until the static
        /// constructor finishes. Because the key is an enum, each code maps to at most one
        /// ParameterInfo.
        /// </summary>
        private static Dictionary<RealTimeDataParameterCode, ParameterInfo> _Parameters = null;  
        /// <summary>
        /// static
        /// </summary>
        static ParameterCollection()
        {
            // The runtime runs this once, before any static member is used, so TryGetParmeter
            // never sees a null table. If BuildParameters throws, for example because
            // Dictionary.Add meets a code twice, the failure surfaces as a
            // TypeInitializationException on this and every later use of the class.
            BuildParameters();            
        }
        #region "Get"
        /// <summary>
        /// 获取Paramter
        /// Key:RealTimeDataParameterCode
        /// Value:ParameterInfo
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Info"></param>
        /// <returns></returns>
        public static bool TryGetParmeter(RealTimeDataParameterCode Name, out ParameterInfo Info)
        {
           // Passes straight through to Dictionary.TryGetValue. It returns true with Info filled
           // for a code added below, and false with Info set to the default of ParameterInfo for
           // any code that no group below registers. Callers must test the result before using
           // Info.
           return _Parameters.TryGetValue(Name, out Info);
        }
        #endregion       
        #region "Parameter Collection"
        /// <summary>
        /// Build Parameters
        /// </summary>
        private static void BuildParameters()
        {
            // A new dictionary is assigned before any Add. Add throws ArgumentException on a
            // repeated key, so each RealTimeDataParameterCode may appear only once across all the
            // groups below.
            _Parameters = new Dictionary<RealTimeDataParameterCode, ParameterInfo>();
            //0-RMS1=============================================================                                                  
            ModbusParameterGroup mpg = new ModbusParameterGroup(ModbusGroupName.RMS, 1103,
                    10, 4, ValueType.Float);            
            // First RMS group: start 1103, 10 slots, Float. Each entry's address is 1103 plus
            // twice its index, so RMS_V12 at index 0 sits at 1103. The 4 and ValueType.Float
            // passed to each entry repeat the group's own size and type.
            _Parameters.Add(RealTimeDataParameterCode.RMS_V12,
                new ParameterInfo(RealTimeDataParameterCode.RMS_V12, 4, ValueType.Float, 299, 1103, ModbusFunctionCode.FunctionCode4, mpg,0));
            // Every entry in this table passes ModbusFunctionCode.FunctionCode4, the Modbus
            // function that reads input registers, so all of them are read with that one request
            // type.
            _Parameters.Add(RealTimeDataParameterCode.RMS_V23,
                new ParameterInfo(RealTimeDataParameterCode.RMS_V23, 4, ValueType.Float, 300, 1105, ModbusFunctionCode.FunctionCode4, mpg,1));
            _Parameters.Add(RealTimeDataParameterCode.RMS_V31,
                new ParameterInfo(RealTimeDataParameterCode.RMS_V31, 4, ValueType.Float, 301, 1107, ModbusFunctionCode.FunctionCode4, mpg,2));
            _Parameters.Add(RealTimeDataParameterCode.RMS_V1,
                new ParameterInfo(RealTimeDataParameterCode.RMS_V1, 4, ValueType.Float, 302, 1109, ModbusFunctionCode.FunctionCode4, mpg,3));
            _Parameters.Add(RealTimeDataParameterCode.RMS_V2,
                new ParameterInfo(RealTimeDataParameterCode.RMS_V2, 4, ValueType.Float, 303, 1111, ModbusFunctionCode.FunctionCode4, mpg,4));
            // RMS_V3 at index 5 lands on 1103 + 2 × 5 = 1113, the last of the six voltage slots.
            _Parameters.Add(RealTimeDataParameterCode.RMS_V3,
                new ParameterInfo(RealTimeDataParameterCode.RMS_V3, 4, ValueType.Float, 304, 1113, ModbusFunctionCode.FunctionCode4, mpg,5));

            //Address From 1115 to 1117..              

            _Parameters.Add(RealTimeDataParameterCode.RMS_I1,
                new ParameterInfo(RealTimeDataParameterCode.RMS_I1, 4, ValueType.Float,306, 1117, ModbusFunctionCode.FunctionCode4, mpg,7));
            // Index 6 (1103 + 12 = 1115) has no entry, which is why RMS_I1 above jumps to index 7
            // and address 1117. The group's count of 10 still spans indices 0 through 9, the empty
            // slot included, and RMS_I3 at index 9 sits at 1103 + 18 = 1121.
            _Parameters.Add(RealTimeDataParameterCode.RMS_I2,
                new ParameterInfo(RealTimeDataParameterCode.RMS_I2, 4, ValueType.Float,307, 1119, ModbusFunctionCode.FunctionCode4, mpg,8));
            _Parameters.Add(RealTimeDataParameterCode.RMS_I3,
                new ParameterInfo(RealTimeDataParameterCode.RMS_I3, 4, ValueType.Float,308, 1121, ModbusFunctionCode.FunctionCode4, mpg,9));

            //1-RMS2============================================================:
            ModbusParameterGroup mpg2 = new ModbusParameterGroup(ModbusGroupName.RMS, 3401,
                12, 4, ValueType.Float);
            // Second RMS group: start 3401, 12 slots, Float, with the same rule of two registers
            // per index. Vab2 is index 0 at 3401.
            _Parameters.Add(RealTimeDataParameterCode.Vab2,
                new ParameterInfo(RealTimeDataParameterCode.Vab2, 4, ValueType.Float,8448, 3401, ModbusFunctionCode.FunctionCode4,mpg2,0));
            _Parameters.Add(RealTimeDataParameterCode.Vbc2,
                new ParameterInfo(RealTimeDataParameterCode.Vbc2, 4, ValueType.Float,8449, 3403, ModbusFunctionCode.FunctionCode4, mpg2,1));
            _Parameters.Add(RealTimeDataParameterCode.Vca2,
                new ParameterInfo(RealTimeDataParameterCode.Vca2, 4, ValueType.Float,8450, 3405, ModbusFunctionCode.FunctionCode4, mpg2,2));
            _Parameters.Add(RealTimeDataParameterCode.Va2,
                new ParameterInfo(RealTimeDataParameterCode.Va2, 4, ValueType.Float, 8451, 3407, ModbusFunctionCode.FunctionCode4, mpg2, 3));
            _Parameters.Add(RealTimeDataParameterCode.Vb2,
                new ParameterInfo(RealTimeDataParameterCode.Vb2, 4, ValueType.Float, 8452, 3409, ModbusFunctionCode.FunctionCode4, mpg2, 4));
            // Vc2 at index 5 gives 3401 + 10 = 3411, closing the six voltages of this group.
            _Parameters.Add(RealTimeDataParameterCode.Vc2,
                new ParameterInfo(RealTimeDataParameterCode.Vc2, 4, ValueType.Float, 8453, 3411, ModbusFunctionCode.FunctionCode4, mpg2, 5));
                                    
            //Start Address Is 3413        
            _Parameters.Add(RealTimeDataParameterCode.Ia2,
                new ParameterInfo(RealTimeDataParameterCode.Ia2, 4, ValueType.Float,8454, 3413, ModbusFunctionCode.FunctionCode4, mpg2, 6));
            // Ia2 and Ib2 continue at indices 6 and 7 (3413, 3415), and Ic2 below takes index 8,
            // 3401 + 16 = 3417.
            _Parameters.Add(RealTimeDataParameterCode.Ib2,
                new ParameterInfo(RealTimeDataParameterCode.Ib2, 4, ValueType.Float,8455, 3415, ModbusFunctionCode.FunctionCode4, mpg2, 7));            
            //Start Address Is 3417
            _Parameters.Add(RealTimeDataParameterCode.Ic2,
                new ParameterInfo(RealTimeDataParameterCode.Ic2, 4, ValueType.Float,8456, 3417, ModbusFunctionCode.FunctionCode4, mpg2, 8));
            //Start Address Is 3421--3450                        
            _Parameters.Add(RealTimeDataParameterCode.Seq_V2,
                new ParameterInfo(RealTimeDataParameterCode.Seq_V2, 4, ValueType.Float,8457, 3421, ModbusFunctionCode.FunctionCode4, mpg2, 10));
            // Index 9 (3419) is left empty, so Seq_V2 above is index 10 at 3421 and Seq_I2 is
            // index 11 at 3423, the last slot the count of 12 allows. A new entry here needs an
            // index and address kept in step, and an index of 12 or more would fall outside the
            // group's count.
            _Parameters.Add(RealTimeDataParameterCode.Seq_I2,
                new ParameterInfo(RealTimeDataParameterCode.Seq_I2, 4, ValueType.Float,8458, 3423, ModbusFunctionCode.FunctionCode4, mpg2, 11));            

            /**************************************************************************************/
            //2----Power P1..
            ModbusParameterGroup mpg3 = new ModbusParameterGroup(ModbusGroupName.Power, 1025,
                23, 4, ValueType.Float);
            //Active Power Per Phase
            _Parameters.Add(RealTimeDataParameterCode.ActivePower_L1,
                new ParameterInfo(RealTimeDataParameterCode.ActivePower_L1, 4, ValueType.Float, 271, 1025, ModbusFunctionCode.FunctionCode4, mpg3, 0));
            // Power group: start 1025, 23 slots, Float. Per-phase active power takes indices 0 to
            // 2, at addresses 1025, 1027 and 1029.
            _Parameters.Add(RealTimeDataParameterCode.ActivePower_L2,
                new ParameterInfo(RealTimeDataParameterCode.ActivePower_L2, 4, ValueType.Float, 272, 1027, ModbusFunctionCode.FunctionCode4, mpg3, 1));
            _Parameters.Add(RealTimeDataParameterCode.ActivePower_L3,
                new ParameterInfo(RealTimeDataParameterCode.ActivePower_L3, 4, ValueType.Float, 273, 1029, ModbusFunctionCode.FunctionCode4, mpg3, 2));
            // Indices 3 to 5 (1031 to 1035) have no entry, so the total jumps to index 6, 1025 +
            // 12 = 1037. Index 7 (1039) is also left empty.
            _Parameters.Add(RealTimeDataParameterCode.ActivePower_Total,
                new ParameterInfo(RealTimeDataParameterCode.ActivePower_Total, 4, ValueType.Float, 274, 1037, ModbusFunctionCode.FunctionCode4, mpg3, 6));//3 Skip
            //Apparent Power Per Phase
            _Parameters.Add(RealTimeDataParameterCode.ApparentPower_L1,
                new ParameterInfo(RealTimeDataParameterCode.ApparentPower_L1, 4, ValueType.Float, 276, 1041, ModbusFunctionCode.FunctionCode4, mpg3, 8));
            // Apparent power starts at index 8 (1041), eight slots after active power, with L2 and
            // L3 at 9 and 10. Indices 11 to 13 (1047 to 1051) are skipped.
            _Parameters.Add(RealTimeDataParameterCode.ApparentPower_L2,
                new ParameterInfo(RealTimeDataParameterCode.ApparentPower_L2, 4, ValueType.Float, 277, 1043, ModbusFunctionCode.FunctionCode4, mpg3, 9));
            _Parameters.Add(RealTimeDataParameterCode.ApparentPower_L3,
                new ParameterInfo(RealTimeDataParameterCode.ApparentPower_L3, 4, ValueType.Float, 278, 1045, ModbusFunctionCode.FunctionCode4, mpg3, 10));
            // Total at index 14 gives 1025 + 28 = 1053, again four slots after its L3 value, and
            // index 15 (1055) stays empty.
            _Parameters.Add(RealTimeDataParameterCode.ApparentPower_Total,
                new ParameterInfo(RealTimeDataParameterCode.ApparentPower_Total, 4, ValueType.Float, 279, 1053, ModbusFunctionCode.FunctionCode4, mpg3, 14));

            //Reactive Power Per Phase
            _Parameters.Add(RealTimeDataParameterCode.ReactivePower_L1,
                new ParameterInfo(RealTimeDataParameterCode.ReactivePower_L1, 4, ValueType.Float, 281, 1057, ModbusFunctionCode.FunctionCode4, mpg3, 16));
            // Reactive power repeats the pattern another eight slots on: L1 at index 16 (1057), L2
            // at 17 (1059), L3 at 18 (1061).
            _Parameters.Add(RealTimeDataParameterCode.ReactivePower_L2,
                new ParameterInfo(RealTimeDataParameterCode.ReactivePower_L2, 4, ValueType.Float, 282, 1059, ModbusFunctionCode.FunctionCode4, mpg3, 17));
            _Parameters.Add(RealTimeDataParameterCode.ReactivePower_L3,
                new ParameterInfo(RealTimeDataParameterCode.ReactivePower_L3, 4, ValueType.Float, 283, 1061, ModbusFunctionCode.FunctionCode4, mpg3, 18));
            // Index 22 gives 1025 + 44 = 1069, the last slot that 23 entries allow, with 19 to 21
            // empty. Each of the three power kinds thus fills an eight-slot band with its total
            // four slots after L3.
            _Parameters.Add(RealTimeDataParameterCode.ReactivePower_Total,
                new ParameterInfo(RealTimeDataParameterCode.ReactivePower_Total, 4, ValueType.Float, 284, 1069, ModbusFunctionCode.FunctionCode4, mpg3, 22));
            //3-IO========================================================================
            //RELAY 1..12..                
            ////---------------[IO_RELAY]--------------////
            ModbusParameterGroup gp4 = new ModbusParameterGroup(ModbusGroupName.IO_RELAY, 4139, 12, 2, ValueType.ShortInt);
            // Relay group: start 4139, 12 slots, ShortInt with 2 passed as size. Here the address
            // grows by one per index, so card n, output k is index 3(n−1) + (k−1): card 1 DO1 is
            // index 0 at 4139.
            _Parameters.Add(RealTimeDataParameterCode.IO_RELAY_CARD_1_DO1, new ParameterInfo(RealTimeDataParameterCode.IO_RELAY_CARD_1_DO1,2, ValueType.ShortInt,  4283, 4139, ModbusFunctionCode.FunctionCode4, gp4,0));
            _Parameters.Add(RealTimeDataParameterCode.IO_RELAY_CARD_1_DO2, new ParameterInfo(RealTimeDataParameterCode.IO_RELAY_CARD_1_DO2,2 ,ValueType.ShortInt,  4256, 4140, ModbusFunctionCode.FunctionCode4, gp4, 1));
            _Parameters.Add(RealTimeDataParameterCode.IO_RELAY_CARD_1_DO3, new ParameterInfo(RealTimeDataParameterCode.IO_RELAY_CARD_1_DO3,2 ,ValueType.ShortInt,  4257, 4141, ModbusFunctionCode.FunctionCode4, gp4, 2));
            _Parameters.Add(RealTimeDataParameterCode.IO_RELAY_CARD_2_DO1, new ParameterInfo(RealTimeDataParameterCode.IO_RELAY_CARD_2_DO1,2, ValueType.ShortInt,  4258, 4142, ModbusFunctionCode.FunctionCode4, gp4, 3));
            _Parameters.Add(RealTimeDataParameterCode.IO_RELAY_CARD_2_DO2, new ParameterInfo(RealTimeDataParameterCode.IO_RELAY_CARD_2_DO2,2 ,ValueType.ShortInt,  4259, 4143, ModbusFunctionCode.FunctionCode4, gp4, 4));
            _Parameters.Add(RealTimeDataParameterCode.IO_RELAY_CARD_2_DO3, new ParameterInfo(RealTimeDataParameterCode.IO_RELAY_CARD_2_DO3,2, ValueType.ShortInt,  4260, 4144, ModbusFunctionCode.FunctionCode4, gp4, 5));
            // Card 3 DO1 is index 3 × 2 + 0 = 6, address 4139 + 6 = 4145.
            _Parameters.Add(RealTimeDataParameterCode.IO_RELAY_CARD_3_DO1, new ParameterInfo(RealTimeDataParameterCode.IO_RELAY_CARD_3_DO1,2, ValueType.ShortInt,  4261, 4145, ModbusFunctionCode.FunctionCode4, gp4, 6));
            _Parameters.Add(RealTimeDataParameterCode.IO_RELAY_CARD_3_DO2, new ParameterInfo(RealTimeDataParameterCode.IO_RELAY_CARD_3_DO2,2, ValueType.ShortInt,  4262, 4146, ModbusFunctionCode.FunctionCode4, gp4, 7));
            _Parameters.Add(RealTimeDataParameterCode.IO_RELAY_CARD_3_DO3, new ParameterInfo(RealTimeDataParameterCode.IO_RELAY_CARD_3_DO3,2, ValueType.ShortInt,  4263, 4147, ModbusFunctionCode.FunctionCode4, gp4, 8));
            _Parameters.Add(RealTimeDataParameterCode.IO_RELAY_CARD_4_DO1, new ParameterInfo(RealTimeDataParameterCode.IO_RELAY_CARD_4_DO1,2, ValueType.ShortInt,  4264, 4148, ModbusFunctionCode.FunctionCode4, gp4, 9));
            _Parameters.Add(RealTimeDataParameterCode.IO_RELAY_CARD_4_DO2, new ParameterInfo(RealTimeDataParameterCode.IO_RELAY_CARD_4_DO2,2, ValueType.ShortInt,  4265, 4149, ModbusFunctionCode.FunctionCode4, gp4, 10));
            // Card 4 DO3 is index 11 at 4150, filling the last of the 12 slots. The digital output
            // group below starts at 4151, directly after this block.
            _Parameters.Add(RealTimeDataParameterCode.IO_RELAY_CARD_4_DO3, new ParameterInfo(RealTimeDataParameterCode.IO_RELAY_CARD_4_DO3,2, ValueType.ShortInt,  4266, 4150, ModbusFunctionCode.FunctionCode4, gp4, 11));
                

            ////---------------[IO_DIG_OUT]----------////
            ModbusParameterGroup gp5 = new ModbusParameterGroup(ModbusGroupName.IO_DIGITAL_OUTPUT, 4151, 16, 2, ValueType.ShortInt);            
            // Digital output group: start 4151, 16 slots, ShortInt, four outputs per card on four
            // cards. Card n, output k is index 4(n−1) + (k−1), one register per index.
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_1_DO1, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_1_DO1,2, ValueType.ShortInt, 4267, 4151, ModbusFunctionCode.FunctionCode4, gp5, 0));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_1_DO2, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_1_DO2, 2, ValueType.ShortInt, 4268, 4152, ModbusFunctionCode.FunctionCode4, gp5, 1));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_1_DO3, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_1_DO3,2, ValueType.ShortInt,  4269, 4153, ModbusFunctionCode.FunctionCode4, gp5, 2));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_1_DO4, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_1_DO4,2, ValueType.ShortInt,  4270, 4154, ModbusFunctionCode.FunctionCode4, gp5, 3));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_2_DO1, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_2_DO1, 2, ValueType.ShortInt, 4271, 4155, ModbusFunctionCode.FunctionCode4, gp5, 4));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_2_DO2, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_2_DO2,2, ValueType.ShortInt,  4272, 4156, ModbusFunctionCode.FunctionCode4, gp5, 5));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_2_DO3, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_2_DO3,2, ValueType.ShortInt,  4273, 4157, ModbusFunctionCode.FunctionCode4, gp5, 6));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_2_DO4, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_2_DO4,2, ValueType.ShortInt,  4274, 4158, ModbusFunctionCode.FunctionCode4, gp5, 7));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_3_DO1, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_3_DO1, 2, ValueType.ShortInt, 4275, 4159, ModbusFunctionCode.FunctionCode4, gp5, 8));
            // Card 3 output 2 is index 4 × 2 + 1 = 9, address 4151 + 9 = 4160.
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_3_DO2,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_3_DO2, 2, ValueType.ShortInt, 4276, 4160, ModbusFunctionCode.FunctionCode4, gp5, 9));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_3_DO3,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_3_DO3, 2, ValueType.ShortInt, 4277, 4161, ModbusFunctionCode.FunctionCode4, gp5, 10));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_3_DO4,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_3_DO4, 2, ValueType.ShortInt, 4278, 4162, ModbusFunctionCode.FunctionCode4, gp5, 11));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_4_DO1,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_4_DO1, 2, ValueType.ShortInt, 4279, 4163, ModbusFunctionCode.FunctionCode4, gp5, 12));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_4_DO2,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_4_DO2, 2, ValueType.ShortInt, 4280, 4164, ModbusFunctionCode.FunctionCode4, gp5, 13));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_4_DO3,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_4_DO3, 2, ValueType.ShortInt, 4281, 4165, ModbusFunctionCode.FunctionCode4, gp5, 14));
            // Index 15 at 4166 is the last of the 16 slots.
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_4_DO4,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_OUT_CARD_4_DO4,2, ValueType.ShortInt,  4281, 4166, ModbusFunctionCode.FunctionCode4, gp5, 15));
                                

            ////---------------[IO_DIG_IN]---------/////
            ModbusParameterGroup gp6 = new ModbusParameterGroup(ModbusGroupName.IO_DIGITAL_INPUT, 4075, 32, 2, ValueType.ShortInt);            
            // Digital input group: start 4075, 32 slots, ShortInt, eight entries per card on four
            // cards. Card n, entry k is index 8(n−1) + (k−1), and its address is 4075 plus that
            // index.
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_1_DO1, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_1_DO1, 2, ValueType.ShortInt,  4294, 4075, ModbusFunctionCode.FunctionCode4, gp6, 0));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_1_DO2, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_1_DO2,2, ValueType.ShortInt,  4295, 4076, ModbusFunctionCode.FunctionCode4, gp6, 1));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_1_DO3, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_1_DO3, 2, ValueType.ShortInt, 4296, 4077, ModbusFunctionCode.FunctionCode4, gp6, 2));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_1_DO4, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_1_DO4, 2, ValueType.ShortInt,  4297, 4078, ModbusFunctionCode.FunctionCode4, gp6, 3));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_1_DO5, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_1_DO5,2, ValueType.ShortInt,  4298, 4079, ModbusFunctionCode.FunctionCode4, gp6, 4));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_1_DO6, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_1_DO6,2, ValueType.ShortInt,  4299, 4080, ModbusFunctionCode.FunctionCode4, gp6, 5));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_1_DO7, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_1_DO7, 2, ValueType.ShortInt, 4300, 4081, ModbusFunctionCode.FunctionCode4, gp6, 6));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_1_DO8, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_1_DO8, 2, ValueType.ShortInt, 4301, 4082, ModbusFunctionCode.FunctionCode4, gp6, 7));            
            // Card 2 begins at index 8, 4075 + 8 = 4083.
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_2_DO1,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_2_DO1, 2, ValueType.ShortInt, 4302, 4083, ModbusFunctionCode.FunctionCode4, gp6, 8));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_2_DO2, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_2_DO2,2, ValueType.ShortInt,  4303, 4084, ModbusFunctionCode.FunctionCode4, gp6, 9));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_2_DO3, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_2_DO3, 2, ValueType.ShortInt, 4304, 4085, ModbusFunctionCode.FunctionCode4, gp6, 10));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_2_DO4, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_2_DO4, 2, ValueType.ShortInt, 4305, 4086, ModbusFunctionCode.FunctionCode4, gp6, 11));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_2_DO5, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_2_DO5, 2, ValueType.ShortInt, 4306, 4087, ModbusFunctionCode.FunctionCode4, gp6, 12));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_2_DO6, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_2_DO6, 2, ValueType.ShortInt, 4307, 4088, ModbusFunctionCode.FunctionCode4, gp6, 13));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_2_DO7, new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_2_DO7, 2, ValueType.ShortInt, 4308, 4089, ModbusFunctionCode.FunctionCode4, gp6, 14));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_2_DO8,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_2_DO8, 2, ValueType.ShortInt, 4309, 4090, ModbusFunctionCode.FunctionCode4, gp6, 15));
            // Card 3 begins at index 16, 4075 + 16 = 4091.
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_3_DO1,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_3_DO1, 2, ValueType.ShortInt, 4310, 4091, ModbusFunctionCode.FunctionCode4, gp6, 16));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_3_DO2,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_3_DO2, 2, ValueType.ShortInt, 4311, 4092, ModbusFunctionCode.FunctionCode4, gp6, 17));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_3_DO3,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_3_DO3, 2, ValueType.ShortInt, 4312, 4093, ModbusFunctionCode.FunctionCode4, gp6, 18));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_3_DO4,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_3_DO4,2, ValueType.ShortInt,  4313, 4094, ModbusFunctionCode.FunctionCode4, gp6, 19));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_3_DO5,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_3_DO5, 2, ValueType.ShortInt, 4314, 4095, ModbusFunctionCode.FunctionCode4, gp6, 20));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_3_DO6,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_3_DO6, 2, ValueType.ShortInt, 4315, 4096, ModbusFunctionCode.FunctionCode4, gp6, 21));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_3_DO7,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_3_DO7,2, ValueType.ShortInt,  4316, 4097, ModbusFunctionCode.FunctionCode4, gp6, 22));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_3_DO8,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_3_DO8, 2, ValueType.ShortInt, 4317, 4098, ModbusFunctionCode.FunctionCode4, gp6, 23));
            // Card 4 begins at index 24, 4075 + 24 = 4099.
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_4_DO1,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_4_DO1,2, ValueType.ShortInt,  4318, 4099, ModbusFunctionCode.FunctionCode4, gp6, 24));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_4_DO2,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_4_DO2, 2, ValueType.ShortInt, 4319, 4100, ModbusFunctionCode.FunctionCode4, gp6, 25));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_4_DO3,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_4_DO3, 2, ValueType.ShortInt, 4320, 4101, ModbusFunctionCode.FunctionCode4, gp6, 26));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_4_DO4,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_4_DO4, 2, ValueType.ShortInt, 4321, 4102, ModbusFunctionCode.FunctionCode4, gp6, 27));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_4_DO5,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_4_DO5, 2, ValueType.ShortInt, 4322, 4103, ModbusFunctionCode.FunctionCode4, gp6, 28));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_4_DO6,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_4_DO6, 2, ValueType.ShortInt, 4323, 4104, ModbusFunctionCode.FunctionCode4, gp6, 29));
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_4_DO7,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_4_DO7, 2, ValueType.ShortInt, 4324, 4105, ModbusFunctionCode.FunctionCode4, gp6, 30));
            // Index 31 at 4106 closes the 32-slot block; this whole range lies below the relay
            // group's start of 4139, so the three IO groups do not overlap.
            _Parameters.Add(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_4_DO8,  new ParameterInfo(RealTimeDataParameterCode.IO_DIGITAL_IN_CARD_4_DO8, 2, ValueType.ShortInt, 4325, 4106, ModbusFunctionCode.FunctionCode4, gp6, 31));
        }    
        #endregion
    }

}
