/// <summary>
/// Tags for stored data: a format signature, plus flag sets for list encodings and for compression
/// or encryption methods; DataListInfo.BOTH equals XML | PROTO.
/// </summary>
public enum FileDataSignature
{
    Chunklist = 0,
    XML = 1,
    Protobuf = 2,
    Mesh = 3
}

[System.Flags]
public enum DataListInfo
{
    None = 0,
    XML = 1,
    PROTO = 2,
    BOTH = 3
}

[System.Flags]
public enum DataInfo
{
    None = 0,
    Compressed = 1,
    Encrypted = 2,
    Deflate = 4,
    GZip = 8,
    AES = 16,
    DES = 32,
    NOTUSED2 = 64,
    NOTUSED3 = 96
}
