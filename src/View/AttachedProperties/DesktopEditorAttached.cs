/*
 * Attaches a dossier editor to an editor window and, whenever a new editor is assigned, sets the
 * window's EditorForm to the form the editor returns from GetForm.
 */
using System.Windows;
using Workstation.View.Interfaces;
using Workstation_Integration;

namespace Workstation.View.AttachedProperties
{
    public class DesktopEditorAttached
    {
        public static readonly DependencyProperty DesktopEditorProperty =
           DependencyProperty.RegisterAttached("DesktopEditor",
               typeof(IDossierEditor),
               typeof(DesktopEditorAttached),
               new FrameworkPropertyMetadata(null, OnDesktopEditorChanged));

        public static IDossierEditor GetDesktopEditor(IEditorWindow window)
        {
            return (IDossierEditor)window.GetValue(DesktopEditorProperty);
        }

        public static void SetDesktopEditor(IEditorWindow window, IDossierEditor value)
        {
            window.SetValue(DesktopEditorProperty, value);
        }

        private static void OnDesktopEditorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as IEditorWindow;
            // Targets that are not IEditorWindow are ignored.
            if (window == null)
            {
                return;
            }

            // Setting the property back to null fails this check, so EditorForm keeps the previous
            // editor's form.
            if (e.NewValue is IDossierEditor)
            {
                var editor = e.NewValue as IDossierEditor;
                window.EditorForm = editor?.GetForm();
            }
        }
    }
}
