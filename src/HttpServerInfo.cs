using System;

/// <summary>
/// Which server a client talks to and how its bodies are compressed each way.
/// </summary>
[Serializable]
public class HttpServerInfo
{
    public ServerType serverType;
    public CompressionAlgorithm RequestCompression;
    public CompressionAlgorithm ResponseDecompression;
}
