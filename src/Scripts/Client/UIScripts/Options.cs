/*
 * Shows and hides the options panel and edits its language and audio settings. PlayShowOptions
 * loads the current language and the saved MusicEnable and SFXEnable preferences into the UI, then
 * selects the language button. LeftTrigger and RightTrigger cycle the LocalizationManager language
 * list only while that button stays selected. Saved audio preferences use 1 for on and 2 for off,
 * and PlayerPrefs returns 0 when none was saved.
 */
using TMPro;
using UnityEngine;
using DG.Tweening;
using System.Linq;
using BrunoMikoski.AnimationSequencer;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine.UI;

namespace DralaLio.UI
{
    public class Options : MonoBehaviour
    {
        public enum Language
        {
            English,
            French,
            German,
            Italian,
            Polish
        }

        public AnimationSequencerController
            showOptionsAnimationSequencer,
            hideOptionsAnimationSequencer;

        public Dropdown languageDropDown;
        public Text languageText;
        public Button languageButton;
        public UIMenuArrow rightArrow;
        public UIMenuArrow leftArrow;

        public Toggle musicToggle;
        public Toggle SFXToggle;


        /// <summary>
        /// MainMenuUI.GoToOptionsScreen calls this before activating the panel and playing its show
        /// sequence.
        /// </summary>
        public void Hide()
        {
            // Send it away
            transform.position = new Vector3(-1800f, 0f, 0f);
        }

        public bool IsTransitionPlaying()
        {
            return showOptionsAnimationSequencer.IsPlaying || hideOptionsAnimationSequencer.IsPlaying;
        }

        public void PlayShowOptions()
        {
            string lang = LocalizationManager.CurrentLanguage;
            languageText.text = lang;
            showOptionsAnimationSequencer.Play();
            // Load Music buttons
            int musicEnable = PlayerPrefs.GetInt("MusicEnable");
            // A value of 0 (nothing saved) leaves the toggle in its current state; the same holds
            // for SFX below.
            if (musicEnable == 2)
            {
                musicToggle.isOn = false;
            }
            else if (musicEnable == 1)
            {
                musicToggle.isOn = true;
            }

            // Update SFX Buttons
            int sfxEnable = PlayerPrefs.GetInt("SFXEnable");
            if (sfxEnable == 2)
            {
                SFXToggle.isOn = false;
            }
            else if(sfxEnable == 1)
            {
                SFXToggle.isOn = true;
            }

            // Clearing the selection first makes selecting the language button a real change even
            // if it was already selected. LeftTrigger and RightTrigger act only while it stays
            // selected.
            EventSystem e = EventSystem.current;
            e.SetSelectedGameObject(null);
            e.SetSelectedGameObject(languageButton.gameObject);
            languageButton.Select();
        }

        public void LeftTrigger()
        {
            if(EventSystem.current.currentSelectedGameObject == languageButton.gameObject)
            {
                SingletonMB<SoundManagerDralaLio>.Instance.PlayOnHover();
                leftArrow.Animate();
                List<string> languagesList = LocalizationManager.GetAllLanguages();
                string currentLang = LocalizationManager.CurrentLanguage;
                // Wraps to the end: with 5 languages, index 0 becomes 4. A current language
                // missing from the list gives -1, then -2, which also wraps to the last.
                int currentIndex = languagesList.IndexOf(currentLang);
                currentIndex -= 1;
                if(currentIndex < 0)
                {
                    currentIndex = (languagesList.Count - 1);
                }
                currentLang = languagesList[currentIndex];
                LocalizationManager.CurrentLanguage = currentLang;
                languageText.text = currentLang;

                
            }

        }

        public void RightTrigger()
        {
            if (EventSystem.current.currentSelectedGameObject == languageButton.gameObject)
            {
                SingletonMB<SoundManagerDralaLio>.Instance.PlayOnHover();
                rightArrow.Animate();
                List<string> languagesList = LocalizationManager.GetAllLanguages();
                string currentLang = LocalizationManager.CurrentLanguage;
                int currentIndex = languagesList.IndexOf(currentLang);
                // Wraps to the start: index 4 of 5 becomes 0. A missing language (-1) becomes 0,
                // the first.
                currentIndex += 1;
                if (currentIndex >= languagesList.Count)
                {
                    currentIndex = 0;
                }
                currentLang = languagesList[currentIndex];
                LocalizationManager.CurrentLanguage = currentLang;
                languageText.text = currentLang;
            }
        }

        /// <summary>
        /// Steps through the Language enum and falls back to English. Polish (4) + 1 = 5 is
        /// undefined, so the result is English, and English (0) - 1 = -1 also gives English rather
        /// than Polish.
        /// </summary>
        public Language UpdateLanguageText(Language language, bool next = true)
        {
            int testValue = (int)language;

            if (next)
            {
                testValue += 1;
            }
            else
            {
                testValue -= 1;
            }

            if (!System.Enum.IsDefined(typeof(Language), testValue))
            {
                testValue = 0;
            }

            if (System.Enum.IsDefined(typeof(Language), testValue))
            {
                return (Language)testValue;
            }
            else
            {
                return Language.English;
            }
        }

        public void ToogleMusic()
        {
            // Passes the inverse of the toggle, so a toggle that is on unmutes music; no
            // preference is written here.
            SingletonMB<SoundManagerDralaLio>.Instance.MuteMusic(!musicToggle.isOn);
        }

        public void ToogleSFX()
        {
            // Flips the saved state without reading the toggle: 2 becomes 1 and unmutes, 0 or 1
            // becomes 2 and mutes, and any other value changes nothing.
            int sfxEnable = PlayerPrefs.GetInt("SFXEnable");
            if (sfxEnable == 2)
            {
                // Currenly disabled turn it on
                PlayerPrefs.SetInt("SFXEnable", 1);
                SingletonMB<SoundManagerDralaLio>.Instance.soundPlayer.mute = false;
            }
            else if (sfxEnable == 1 || sfxEnable == 0 )
            {
                PlayerPrefs.SetInt("SFXEnable", 2);
                SingletonMB<SoundManagerDralaLio>.Instance.soundPlayer.mute = true;
            }
        }

        public void PlayHideOptions()
        {
            hideOptionsAnimationSequencer.Play();
        }
    }
}
