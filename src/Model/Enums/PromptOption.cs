/*
 * Prompt handling options with values 0, 2 and 4; 1 and 3 name nothing.
 */
namespace Workstation.Model.Enums
{
    public enum PromptOption
    {
        ShowPromptAndDiscardCurrentAnswers = 0,
        ShowPromptAndUseCurrentAnswers = 2,
        HidePromptAndUseCurrentAnswers = 4
    }
}
