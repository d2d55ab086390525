using System;
using System.Drawing;
using System.Windows.Forms;

namespace NewControl.Utils
{
    /// <summary>
    /// Полоса прогресса с надписью и таймером ожидания: пока идёт отсчёт, TimerEnabled() возвращает true,
    /// по истечении времени отсчёт прекращается сам. Остановить отсчёт можно и из рабочего потока.
    /// </summary>
    public class MyProgressBar : ProgressBar
    {
        /// <summary>
        /// Надпись поверх полосы
        /// </summary>
        public string caption = "";

        private readonly Timer _timer = new Timer { Interval = 100 };
        private volatile bool _timerEnabled;
        private DateTime _startTime;
        private int _seconds;
        private bool _fillByTime; // заполнять полосу по ходу отсчёта

        public MyProgressBar()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            _timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// Запуск отсчёта
        /// </summary>
        /// <param name="seconds">время ожидания в секундах</param>
        /// <param name="fillByTime">заполнять полосу по мере отсчёта (иначе значение задаёт вызывающий)</param>
        public void StartTimer(int seconds, bool fillByTime)
        {
            _seconds = seconds;
            _fillByTime = fillByTime;
            _startTime = DateTime.Now;
            _timerEnabled = true;
            if (fillByTime)
                Value = Minimum;
            _timer.Start();
        }

        /// <summary>
        /// Остановка отсчёта; можно вызывать из любого потока
        /// </summary>
        public void StopTimer()
        {
            _timerEnabled = false;
            if (!InvokeRequired)
                _timer.Stop();
        }

        /// <summary>
        /// Идёт ли отсчёт
        /// </summary>
        public bool TimerEnabled()
        {
            if (_timerEnabled && (DateTime.Now - _startTime).TotalSeconds >= _seconds)
                _timerEnabled = false;
            return _timerEnabled;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (!TimerEnabled())
                _timer.Stop();
            else if (_fillByTime)
                Value = Math.Min(Maximum, Minimum + (int)((Maximum - Minimum) * (DateTime.Now - _startTime).TotalSeconds / _seconds));
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var rect = ClientRectangle;
            e.Graphics.FillRectangle(Brushes.White, rect);
            if (Maximum > Minimum)
            {
                var width = (int)((long)rect.Width * (Value - Minimum) / (Maximum - Minimum));
                e.Graphics.FillRectangle(Brushes.LightSkyBlue, 0, 0, width, rect.Height);
            }
            e.Graphics.DrawRectangle(Pens.DodgerBlue, 0, 0, rect.Width - 1, rect.Height - 1);
            TextRenderer.DrawText(e.Graphics, caption, Font, rect, Color.Black,
                                  TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
