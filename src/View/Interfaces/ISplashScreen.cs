/*
 * Splash screen contract: show, optionally auto-closing and topmost, then close with a fade-out
 * duration.
 */
using System;

namespace Workstation.View.Interfaces
{
    public interface ISplashScreen
    {
        void Close(TimeSpan fadeoutDuration);

        void Show(bool autoClose);

        void Show(bool autoClose, bool topMost);
    }
}
