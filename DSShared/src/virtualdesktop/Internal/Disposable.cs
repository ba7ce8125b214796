/*
 * Wraps a callback in an IDisposable so callers can undo an action with a using block or a Dispose
 * call.
 */
namespace DSShared.com.lanmeno.dsclient.virtualdesktop.Internal
{
    using System;

    public class Disposable
    {
        public delegate void Action();

        public static IDisposable Create(Action dispose)
        {
            return new AnonymousDisposable(dispose);
        }

        private class AnonymousDisposable : IDisposable
        {
            public AnonymousDisposable(Action dispose)
            {
                this._dispose = dispose;
            }

            public void Dispose()
            {
                if (this._isDisposed)
                {
                    return;
                }

                // The flag is set before the callback runs, so the callback runs at most once,
                // even if it calls Dispose itself.
                this._isDisposed = true;
                this._dispose.Invoke();
            }

            private bool _isDisposed;

            private readonly Action _dispose;
        }
    }
}
