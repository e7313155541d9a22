/*
 * Exposes a hosted WinForms Form plus WPF-style dependency-property GetValue and SetValue on one
 * editor window.
 */
using System;

namespace Workstation.View.Interfaces
{
    public interface IEditorWindow
    {
        System.Windows.Forms.Form EditorForm { get; set; }

        object GetValue(System.Windows.DependencyProperty dp);

        void SetValue(System.Windows.DependencyProperty dp, Object value);
    }
}
