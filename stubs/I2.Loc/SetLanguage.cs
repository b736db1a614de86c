// Stand-in for I2 Localization's language button component: sets the current language it names.
using UnityEngine;

namespace I2.Loc
{
    public class SetLanguage : MonoBehaviour
    {
        public string language;

        public void Apply()
        {
            LocalizationManager.CurrentLanguage = language;
        }
    }
}
