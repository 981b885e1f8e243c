// Stand-in for the I2 Localization plug-in: the current language among the game's five, and Localize,
// which keeps its term and shows it in the text on its object.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguage { get; set; } = "English";

        public static List<string> GetAllLanguages()
        {
            return new List<string> { "English", "French", "German", "Italian", "Polish" };
        }
    }

    public class Localize : MonoBehaviour
    {
        public string Term;

        public void SetTerm(string primary)
        {
            Term = primary;
            if (GetComponent<TMPro.TMP_Text>() is TMPro.TMP_Text tmpText)
            {
                tmpText.text = primary;
            }
            else if (GetComponent<Text>() is Text text)
            {
                text.text = primary;
            }
        }
    }
}
