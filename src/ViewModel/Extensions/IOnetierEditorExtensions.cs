/*
 * Closes an editor when it is a WinForms Form and does nothing for any other editor.
 */
using System.Windows.Forms;
using Workstation_Integration;

namespace Workstation.ViewModel.Extensions
{
    public static class IOnetierEditorExtensions
    {
        public static void Close(this IOnetierEditor editor)
        {
            (editor as Form)?.Close();
        }
    }
}
