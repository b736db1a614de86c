/*
 * Drives an age slider popup. Enabling it resets the slider's range and value, slider moves update
 * the label, and the video button saves the chosen age to PlayerPrefs before asking AdManager for
 * a rewarded video with the callback given to SetData.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AgePopupHelper : MonoBehaviour
{
    public int minAge, maxAge, defaultAge;
    public TextMeshProUGUI ageText;
    public Slider ageSlider;

    int age;

    System.Action<bool> videoCallBack;

    public void OnValueChanged(float value)
    {
        // The cast truncates, so 17.9 becomes 17. A value at or above maxAge gets a plus sign, so
        // with maxAge 65 a value of 65 shows "65+".
        age = (int)value;
        bool over = (age >= maxAge) ? true : false;

        ageText.text = age.ToString() + (over ? "+" : "");
    }

    private void OnEnable()
    {
        age = defaultAge;
        ageSlider.maxValue = maxAge;
        ageSlider.minValue = minAge;
        ageSlider.value = age;
        // Assigning the slider value may not raise its change event when the value is unchanged,
        // so the label is set by an explicit call.
        OnValueChanged(age);
    }

    public void SetData(System.Action<bool> callback)
    {
        videoCallBack = callback;
    }

    public void OnVideoButton()
    {
        PlayerPrefs.SetInt("AD_AGE", age);
        PlayerPrefs.Save();
        Debug.Log("AGE IN PLAYERPREFS: " + PlayerPrefs.GetInt("AD_AGE"));
        // SetData must run before this button is used, or the video is shown with no callback.
        AdManager.Instance.ShowRewardedVideo(videoCallBack);
    }
}
