/// <summary>
/// Lists compression choices with explicit values; None is zero, so the default value means
/// uncompressed.
/// </summary>
public enum CompressionAlgorithm
{
    None = 0,
    Gzip = 2,
    Brotli = 4
}
