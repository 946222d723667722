using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene's one OK/Cancel dialog, placed on the window's root panel. The panel hides itself in
/// Awake; ShowDialog shows it with a text and calls back once with the button pressed, after the
/// panel is hidden again. Hide closes it with no answer.
/// </summary>
[DisallowMultipleComponent]
public class DialogWindow : MonoBehaviour
{
    [SerializeField] private Text messageText;
    [SerializeField] private Button okButton;
    [SerializeField] private Button cancelButton;

    private static DialogWindow instance;

    /// <summary>
    /// The callback of the dialog on screen; cleared once it is answered or hidden.
    /// </summary>
    private Action<DialogResult> pendingCallback;

    private void Awake()
    {
        instance = this;

        if (okButton != null)
        {
            okButton.onClick.AddListener(OnOkClicked);
        }

        if (cancelButton != null)
        {
            cancelButton.onClick.AddListener(OnCancelClicked);
        }

        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Shows the dialog with the text. A dialog already on screen is replaced and never answered.
    /// </summary>
    public static void ShowDialog(string text, Action<DialogResult> callback)
    {
        if (instance == null)
        {
            Debug.LogError("DialogWindow: there is no dialog window in the scene");
            return;
        }

        instance.pendingCallback = callback;
        if (instance.messageText != null)
        {
            instance.messageText.text = text;
        }

        instance.gameObject.SetActive(true);
    }

    /// <summary>
    /// Closes the dialog without calling back; does nothing when none is shown.
    /// </summary>
    public static void Hide()
    {
        if (instance == null)
        {
            return;
        }

        instance.Close();
    }

    private void OnOkClicked()
    {
        Answer(DialogResult.Ok);
    }

    private void OnCancelClicked()
    {
        Answer(DialogResult.Cancel);
    }

    private void Answer(DialogResult result)
    {
        // Closed before the callback runs, so the callback may open the next dialog.
        Action<DialogResult> callback = pendingCallback;
        Close();
        callback?.Invoke(result);
    }

    private void Close()
    {
        pendingCallback = null;
        gameObject.SetActive(false);
    }
}
