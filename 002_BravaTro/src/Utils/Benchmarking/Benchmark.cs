/*
 * Times the span from construction to Dispose and logs it at debug level as milliseconds under the
 * given operation name, so it fits around a block in a using statement.
 */
using System;
using System.Diagnostics;

namespace BravaTro.Utils.Benchmarking
{
    public class Benchmark : IDisposable
    {
        private readonly string _operationName;
        private readonly Stopwatch _timer = new Stopwatch();

        public Benchmark(string operationName)
        {
            _operationName = operationName;
            _timer.Start();
        }

        public void Dispose()
        {
            _timer.Stop();
            string message = String.Format("Operation {0} took {1} ms",
                _operationName,
                _timer.ElapsedMilliseconds);
            Global.logger.AddDebug(message);
        }
    }
}
