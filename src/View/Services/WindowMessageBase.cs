/*
 * Base for window messages; each instance gets its own id.
 */
using System;

namespace Workstation.View.Services
{
    public abstract class WindowMessageBase
    {
        public WindowMessageBase()
        {
            // A fresh GUID string per instance keeps ids distinct.
            Id = Guid.NewGuid().ToString();
        }

        public string Id { get; private set; }
    }
}
