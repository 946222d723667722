/*
 * Shows one cassette's subtitle text while it plays, tied to one TV at a time. StartSubtitles
 * replaces any running session. Update then counts down remainingTime and shows the text only
 * while this object is within displayRange of the TV, hiding it otherwise or once time runs out.
 */
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class TvSubtitleController : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI subtitleText;
    [SerializeField] float displayRange = 10f;

    InteractableTv playingTv;
    float remainingTime;
    string currentText;

    public void StartSubtitles(string text, float duration, InteractableTv tv)
    {
        playingTv = tv;
        currentText = text;
        remainingTime = duration;
    }

    private void Update()
    {
        if (playingTv == null || remainingTime <= 0f)
        {
            HideSubtitles();
            return;
        }

        remainingTime -= Time.deltaTime;

        // The countdown keeps running out of range: at 12 units with the default range of 10, the
        // text is hidden but time still elapses.
        if (Vector3.Distance(transform.position, playingTv.transform.position) <= displayRange)
        {
            ShowSubtitles();
        }
        else
        {
            HideSubtitles();
        }
    }

    private void ShowSubtitles()
    {
        subtitleText.text = currentText;
        subtitleText.gameObject.SetActive(true);
    }

    private void HideSubtitles()
    {
        subtitleText.text = string.Empty;
        subtitleText.gameObject.SetActive(false);
    }
}
