/*
 * Byte codes 0 to 4 naming value kinds, from Int to Collection.
 */
namespace SharedApp.Data.Enums
{
    public enum TypesEnum : byte { Int = (byte)0, Float = (byte)1, String = (byte)2, Bool = (byte)3, Collection = (byte)4 }
}
