/*
 * Contract for a channel's formatted data: pack to raw bytes, trim to an inclusive cycle range,
 * join or zero-pad runs of cycles, report size and free storage, with nullable multiply factors
 * and a DC offset.
 */
namespace FENROBEX.Data.Binary.Chunks.Data.Channels
{
    public interface IFormatedData
    {
        byte[] GetRawData();

        void TrimData(int startCycle, int endCycle);

        long GetSizeInBytes();

        void FreeData();

        float? MultFactor
        {
            get;
            set;
        }

        float? DCOffset
        {
            get;
            set;
        }

        float? MultFactorVI
        {
            get;
            set;
        }

        void UnionData(IFormatedData newData, uint numOfPrevCycles, uint numOfNewCycles);

        void PadEndDataWithZero(uint numOfNewCycles);

        void PadStartDataWithZero(uint numOfNewCycles);
    }
}
