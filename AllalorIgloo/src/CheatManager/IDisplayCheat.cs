using System.Collections.Generic;

namespace Allalor.Igloo.CheatManager
{
    /// <summary>
    /// A view of the cheats (DisplayOnGui, DisplayUGui). The CheatManager gives it the categories
    /// and the cheats once, then shows and hides it.
    /// </summary>
    public interface IDisplayCheat
    {
        void SetContent(List<CheatManager.MethodCheat> aMethods);

        void SetCategories(List<CheatManager.CategoryCheat> aCategories);

        void ShowContent();

        void HideContent();
    }
}
