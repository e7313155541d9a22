/*
 * Checks whether this is the only running instance, with a cleanup call.
 */
using System;

namespace Workstation.View.Utils
{
    public interface ISingleInstanceHelper
    {
        void CleanUp();

        Boolean isThisTheOnlyInstanceRunning();
    }
}
