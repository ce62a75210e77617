using System;
using System.Windows.Input;

namespace Sensor_Service_Software.Misc
{
    // Shows the wait cursor until disposed, then the cursor that was shown before.
    public class WaitCursor : IDisposable
    {
        private readonly Cursor _previous;

        public WaitCursor()
        {
            _previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previous;
        }
    }
}
