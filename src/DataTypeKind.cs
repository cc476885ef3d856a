/// <summary>
/// The number type that a field's bytes are read as or written from, by the field converters.
/// </summary>
public enum DataTypeKind
{
    SByte,
    Byte,
    Int16,
    UInt16,
    Int32,
    UInt32,
    Int64,
    UInt64,
    Float,
    Double
}
