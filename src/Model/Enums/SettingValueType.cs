namespace Workstation.Model.Enums
{
    /// <summary>
    /// Value types of project settings; the numbers are the variant type codes the server uses.
    /// </summary>
    public enum SettingValueType
    {
        VT_I4 = 3
    }
}
