/*
 * Builds a sink for the given type: File yields a FileLog, and any other value returns null.
 */
namespace BravaTro.Utils.Logging
{
    public static class SinkFactory
    {
        public static Sink CreateSink(SinkType type, string name, Severity minSeverity, bool IsDefault)
        {
            Sink sink = null;
            if (type == SinkType.File)
            {
                sink = new FileLog(name, minSeverity, IsDefault);
            }

            return sink;
        }
    }
}
