/// <summary>
/// Maps the parser's picture slots onto display buffers.
/// </summary>
internal interface IIndexMap
{
    int GetCurrentDisplayIndex(int parserIndex);

    int AcquireDisplayIndex(int parserIndex);

    void ReleaseDisplayIndex(int displayIndex);

    void Clear();

    int ParserQueueLength { get; }

    int DisplayQueueLength { get; }

    bool IsEmpty { get; }
}
