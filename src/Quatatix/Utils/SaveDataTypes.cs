/*
 * Tags for the kinds of value a save-data collection holds: scalar types, their nullable forms and
 * collection shapes.
 */
namespace Quatatix.Utils
{
    /// <summary>
    /// Types of save-data values; each NullableX sits at X + 20 so GetStorageType maps it to X
    /// </summary>
    public enum SaveDataTypes
    {
        Null,
        Unknown,

        Bool,
        SignedByte,
        Byte,
        Short,
        UnsignedShort,
        Int,
        UnsignedInt,
        Long,
        UnsignedLong,
        Float,
        Double,
        Decimal,
        Char,
        String,

        /// <summary>
        /// Offset by 20, so NullableBool is 22 and NullableChar is 34; SignedByte and String have
        /// no nullable member.
        /// </summary>
        NullableBool = Bool + 20,
        NullableByte = Byte + 20,
        NullableShort = Short + 20,
        NullableUnsignedShort = UnsignedShort + 20,
        NullableInt = Int + 20,
        NullableUnsignedInt = UnsignedInt + 20,
        NullableLong = Long + 20,
        NullableUnsignedLong = UnsignedLong + 20,
        NullableFloat = Float + 20,
        NullableDouble = Double + 20,
        NullableDecimal = Decimal + 20,
        NullableChar = Char + 20,

        /// <summary>
        /// Pinned at 40, past the nullable range; the members after it count on from 41 to 45.
        /// </summary>
        SaveList = 40,
        SaveDictionary,

        Enumerable,
        List,
        DictionarySaveable,
        ListSaveable
    }
}
