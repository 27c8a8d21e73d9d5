/*
 * Keeps a growing time series of values for one parameter. Each update first pads any gap up to
 * the expected total sample count with read-error placeholders, then appends copies of the new
 * values. Callers drop old points with Clear(n), and BaseComponentInstantData may clear the list
 * and insert a NoValue when data stops arriving.
 */
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Server.Common.InstantData
{
    public class RegularDataParameter : DataParameterBase
    {
        public List<BaseValue> Values { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="param">MeasurementParameterBase</param>
        public RegularDataParameter(MeasurementParameterBase param)
            : base(param)
        {
            Values = new List<BaseValue>();
        }

        /// <summary>
        /// Update the _values list
        /// </summary>
        /// <param name="newValues">List<BaseValue></param>
        /// <param name="numOfNewTimeSamples">Number of new time samples</param>
        /// <param name="numOfTotalTimeSamples">Number of total time samples</param>
        /// <param name="isUpdate">Is update?</param>
        public override void UpdateValues(List<BaseValue> newValues, int numOfNewTimeSamples, int numOfTotalTimeSamples,
                                          bool isUpdate)
        {
            // This is the sample count the list will hold once the new samples are appended.
            // Example: Values.Count 3 plus 2 new samples gives 5; with a total of 8, three
            // placeholders are added first, so the 2 new values land at positions 6 and 7 and the
            // list ends at 8.
            int numOfTimeSamplesWithValue = Values.Count + numOfNewTimeSamples;

            //Fill with empty values (NaNs)
            if (numOfTotalTimeSamples > numOfTimeSamplesWithValue)
            {
                // The placeholder type comes from the first new value, or else from the first
                // stored value. If both lists are empty, REAL4 is used.
                FENROBEXType newValuesType = FENROBEXType.REAL4;
                if (newValues.Count > 0)
                {
                    newValuesType = newValues.First().Type;
                }
                else if (Values.Count > 0)
                {
                    newValuesType = Values.First().Type;
                }

                // A single placeholder instance is created and added for every missing slot, so
                // all the padded entries share one object.
                BaseValue valueToFillWithZeros;

                switch (newValuesType)
                {
                    case FENROBEXType.REAL4:
                        {
                            // Each placeholder carries ReadError status, so consumers can tell
                            // padded slots from measured ones. The value is NaN for floats, an
                            // empty list for vectors and 0 for bytes.
                            valueToFillWithZeros = new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, DataValueStatus.ReadError);
                            break;
                        }
                    case FENROBEXType.VREAL4:
                        {
                            valueToFillWithZeros = new BaseDataValue<ListValuesContainer<float>>(new ListValuesContainer<float>(new List<float>()),FENROBEXType.VREAL4, DataValueStatus.ReadError);
                            break;
                        }
                    case FENROBEXType.UINT1:
                        {
                            valueToFillWithZeros = new BaseDataValue<byte>(0, FENROBEXType.UINT1, DataValueStatus.ReadError);
                            break;
                        }
                    default:
                        {
                            valueToFillWithZeros = new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, DataValueStatus.ReadError);
                            break;
                        }
                }
                int numOfBaseValuesToFillWithZEROs = numOfTotalTimeSamples - numOfTimeSamplesWithValue;

                for (int i = 0; i < numOfBaseValuesToFillWithZEROs; ++i)
                {
                    Values.Add(valueToFillWithZeros);
                }
            }

            // Each new value is re-wrapped in a fresh BaseDataValue of its own type. Values whose
            // type is not REAL4, VREAL4 or UINT1 fall through the switch and are not appended.
            foreach (var baseValue in newValues)
            {
                var tmpType = baseValue.Type;
                switch (tmpType)
                {
                    case FENROBEXType.REAL4:
                        {
                            var var = baseValue as BaseDataValue<float>;
                            Values.Add(new BaseDataValue<float>(var.Value, FENROBEXType.REAL4, var.Status));
                            break;
                        }
                    case FENROBEXType.VREAL4:
                        {
                            var var = baseValue as BaseDataValue<ListValuesContainer<float>>;
                            // For vectors, only the wrapper is new; the same ListValuesContainer
                            // instance is passed on.
                            Values.Add(new BaseDataValue<ListValuesContainer<float>>(var.Value, FENROBEXType.VREAL4, var.Status));
                            break;
                        }
                    case FENROBEXType.UINT1:
                        {
                            var var = baseValue as BaseDataValue<byte>;
                            Values.Add(new BaseDataValue<byte>(var.Value, FENROBEXType.UINT1, var.Status));
                            break;
                        }
                }
            }

            //update time
            UpdateTimeAndStatus();
        }

        /// <summary>
        /// The returned list is a new List, but it holds the same value objects.
        /// </summary>
        public override List<BaseValue> GetCopyValuesList()
        {
            return new List<BaseValue>(Values);
        }

        public override void Clear()
        {
            Values.Clear();
        }

        /// <summary>
        /// Removes the oldest points. RemoveRange throws if the count exceeds the number of stored
        /// values.
        /// </summary>
        public override void Clear(int numOfPointsRoRemoveFromStart)
        {
            Values.RemoveRange(0, numOfPointsRoRemoveFromStart);
        }
    }
}
