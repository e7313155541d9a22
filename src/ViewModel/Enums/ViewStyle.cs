/*
 * Icon or list layout; each Description holds one escaped character, not a word.
 */
using System.ComponentModel;

namespace Workstation.ViewModel.Enums
{
    public enum ViewStyle 
    {
        [Description("\uE8A9")]
        AsIcons,

        [Description("\uE700")]
        AsList
    }
}
