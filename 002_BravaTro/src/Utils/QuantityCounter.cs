/*
 * Turns scale weight into a piece count on a background thread. SetUp starts CountLoop, which runs
 * while MainClass._continue holds, and Running switches counting on and off. On each pass the loop
 * reads the weight, and when it moves by more than 0.0005 divides it by the item's piece weight
 * from Global.singleItem.F5. A changed count is shown on the display and stored in
 * Global.singleDocHistoryRecord.F[0]. TearDown waits for the loop, which ends only once _continue
 * is false.
 */
using System;
using System.Linq;
using System.Threading;
using System.Globalization;

namespace BravaTro.Utils
{
    public class QuantityCounter
    {
        private readonly object _criticalSection = new object();
        private Thread _loopThread;
        private bool _running;
        private int _currentQuantity;
        private double _currentWeight;
        private bool _hasError;
        
        public bool Running
        {
            get { return _running; }
            // Switching from off to on resets the quantity, the weight and the error flag, so a
            // piece-weight error is cleared by turning counting off and on again. Setting the
            // current value does nothing.
            set
            {
                lock (_criticalSection)
                {
                    if (_running == value) return;
                    if (value)
                    {
                        _currentQuantity = 0;
                        _currentWeight = 0;
                        _hasError = false;
                    }
                    _running = value;
                }
            }
        }

        public QuantityCounter() { }

        public void SetUp()
        {
            try
            {
                _loopThread = new Thread(CountLoop);
                _loopThread.Start();
            }
            catch (Exception ex)
            {
                Global.logger.AddError("Failed to start quantity counter loop thread.");
                Global.logger.AddDebug(ex.StackTrace);
            }
        }

        public void TearDown()
        {
            try
            {
                // Waits up to 5 seconds and then aborts. If SetUp never created the thread, the
                // resulting exception is caught and logged.
                if (!_loopThread.Join(5000)) _loopThread.Abort();
            }
            catch (Exception ex)
            {
                Global.logger.AddError("Failed to stop quantity counter loop thread.");
                Global.logger.AddDebug(ex.StackTrace);
            }
        }

        private void CountLoop()
        {
            while (MainClass._continue)
            {
                // While counting is off or after a piece-weight error, the loop only checks again
                // every second.
                if (!_running || _hasError)
                {
                    Thread.Sleep(1000);
                    continue;
                }

                double weight;
                int status;
                bool success = WeightTools.GetWeight(out weight, out status);
                // A failed read with status 1 is not treated as an error, and the loop goes on
                // with the weight returned.
                if (!success && status != 1)
                {
                    int lastDisplayType = BravaTro.DisplayTypes.GetLastType();
                    // The cannot-weigh message is not shown over the no-printer screen or the
                    // start screen.
                    if (lastDisplayType != (int)screenType.noPrinter && lastDisplayType != (int)DisplayType.StartScreen)
                    {
                        BravaTro.DisplayTypes.ShowCantGetWeight();
                    }
                    Thread.Sleep(1000);
                    continue;
                }

                // Changes up to 0.0005 are ignored. Because the stored weight starts at 0, a zero
                // reading right after start produces no count.
                if (Math.Abs(_currentWeight - weight) <= 0.0005)
                {
                    Thread.Sleep(500);
                    continue;
                }
                _currentWeight = weight;

                double pieceWeight;
                // Accepts a comma as the decimal separator, so "0,25" parses as 0.25. A null F5
                // becomes "", which fails to parse.
                if (!double.TryParse(
                    Global.singleItem.F5 != null
                        ? Global.singleItem.F5.Replace(",", ".")
                        : "",
                    NumberStyles.Float,
                    CultureInfo.InvariantCulture,
                    out pieceWeight))
                {
                    string errorMessage = string.Format(
                        "Failed to parse weight value \"{0}\" of one piece for item \"{1}\"",
                        Global.singleItem.F5,
                        Global.singleItem.PrinterName);
                    Global.logger.AddError(errorMessage);
                    _hasError = true;
                    Thread.Sleep(500);
                    continue;
                }

                // The count is truncated, not rounded: 1.2 / 0.25 = 4.8 gives 4.
                int quantity = (int)(weight / pieceWeight);
                if (quantity == _currentQuantity)
                {
                    Thread.Sleep(500);
                    continue;
                }
                _currentQuantity = quantity;

                BravaTro.DisplayTypes.ShowPiecesQuantity(quantity);
                Global.singleDocHistoryRecord.F[0] = quantity.ToString();
            }
        }
    }
}
